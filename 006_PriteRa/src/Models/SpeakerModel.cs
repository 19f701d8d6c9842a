/*
 * State for the speaker page: the current sound mode with three derived flags, whether the system
 * sound effect is on, the notice visibility, and audition bookkeeping around one MediaPlayer.
 * Setting CurSpeakerMode recomputes the three flags, and those flags are what call DoNotify; the
 * mode property itself never does. PlayList maps each non-default mode to one mp3 pack URI. The
 * audition flags are plain auto-properties without notification.
 */
using PriteRa.Common;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace PriteRa.Models
{
    /// <summary>
    /// 扬声器界面 Model类
    /// </summary>
    public class SpeakerModel : NotifyBase
    {
        // 扬声器适配配置
        private Visibility visibleStatus;
        /// <summary>
        /// Shows the speaker page's notice when the speaker modes do not apply to the current output.
        /// </summary>
        public Visibility VisibleStatus
        {
            get { return visibleStatus; }
            set
            {
                visibleStatus = value;
                DoNotify(nameof(VisibleStatus));
            }
        }

        /// <summary>
        /// 控制试听次数
        /// </summary>
        private int auditionCheckNumber;
        /// <summary>
        /// Notifies on every set; the audition properties below do not.
        /// </summary>
        public int AuditionCheckNumber
        {
            get => auditionCheckNumber;
            set
            {
                auditionCheckNumber = value;
                DoNotify(nameof(AuditionCheckNumber));
            }
        }

        /// <summary>
        /// 扬声器播放对象
        /// </summary>
        public MediaPlayer Media { get; set; }
        /// <summary>
        /// 是否在暂停
        /// </summary>
        public bool IsAuditionPaused { get; set; } = false;
        /// <summary>
        /// 是否正在播放
        /// </summary>
        public bool IsAuditionPlaying { get; set; } = false;
        /// <summary>
        /// 试听模式
        /// </summary>
        public SpeakerMode AuditionMode { get; set; }
        /// <summary>
        /// 试听开关
        /// </summary>
        public bool IsAuditionEffectOpen { get; set; }

        /// <summary>
        /// 扬声器模式
        /// </summary>
        private SpeakerMode speakerMode = SpeakerMode.SMART_VOICE;
        /// <summary>
        /// The field initializer bypasses this setter, so all three flags start false even though
        /// the mode starts as SMART_VOICE.
        /// </summary>
        public SpeakerMode CurSpeakerMode
        {
            get => speakerMode;
            set
            {
                this.speakerMode = value;
                // SMART_VOICE and DEFAULT map to Low, STRONG_BASS to Medium and SOUND_FIELD to
                // High, so each defined mode sets exactly one flag. A value outside the enum
                // clears all three. Each flag makes its own DoNotify call.
                this.SpeakerModeLow = this.CurSpeakerMode == SpeakerMode.SMART_VOICE || this.CurSpeakerMode == SpeakerMode.DEFAULT;
                this.SpeakerModeMedium = this.CurSpeakerMode == SpeakerMode.STRONG_BASS;
                this.SpeakerModeHigh = this.CurSpeakerMode == SpeakerMode.SOUND_FIELD;
            }
        }
        /// <summary>
        /// DEFAULT is 0, so an unassigned AuditionMode is DEFAULT, which has no PlayList entry.
        /// </summary>
        public enum SpeakerMode
        {
            DEFAULT = 0,
            SMART_VOICE,
            STRONG_BASS,
            SOUND_FIELD
        }
        /// <summary>
        /// 扬声器模式
        /// </summary>
        private bool speakerModeLow;
        public bool SpeakerModeLow
        {
            get => speakerModeLow;
            set
            {
                speakerModeLow = value;
                DoNotify(nameof(SpeakerModeLow));
            }
        }
        private bool speakerModeMedium;
        public bool SpeakerModeMedium
        {
            get => speakerModeMedium;
            set
            {
                speakerModeMedium = value;
                DoNotify(nameof(SpeakerModeMedium));
            }
        }
        private bool speakerModeHigh;
        public bool SpeakerModeHigh
        {
            get => speakerModeHigh;
            set
            {
                speakerModeHigh = value;
                DoNotify(nameof(SpeakerModeHigh));
            }
        }
        /// <summary>
        /// 当前是否开启了系统音效
        /// </summary>
        private bool isNativeSpeaker;
        public bool IsNativeSpeaker
        {
            get => isNativeSpeaker;
            set
            {
                isNativeSpeaker = value;
                DoNotify(nameof(IsNativeSpeaker));
            }
        }

        #region 播放列表
        /// <summary>
        /// readonly only fixes the reference; entries can still be changed. DEFAULT has no entry,
        /// so the indexer throws KeyNotFoundException for it and TryGetValue returns false.
        /// </summary>
        public readonly Dictionary<SpeakerMode, string> PlayList = new Dictionary<SpeakerMode, string>
        {
            // 扬声器模式-智慧人声
            { SpeakerMode.SMART_VOICE, "pack://SiteOfOrigin:,,,/res/audio/AudioFeature/HUAWEISOUND/speaker_mode_smart_voice.mp3" },
            // 扬声器模式-低频增强
            { SpeakerMode.STRONG_BASS, "pack://SiteOfOrigin:,,,/res/audio/AudioFeature/HUAWEISOUND/speaker_mode_strong_bass.mp3" },
            // 扬声器模式-声场环绕
            { SpeakerMode.SOUND_FIELD, "pack://SiteOfOrigin:,,,/res/audio/AudioFeature/HUAWEISOUND/speaker_mode_sound_field.mp3" }
        };
        #endregion
    }
}
