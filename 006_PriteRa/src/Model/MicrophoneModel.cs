/*
 * State for the microphone page: the current noise mode with three derived flags, audition
 * bookkeeping and a table of sample recordings. The constructor builds PlayList once, choosing
 * Chinese or English files from CommonUtils.IsChinese at that moment. Each mode has a raw and a
 * filtered file, matching the two players MediaRaw and MediaFiltered. Setting CurMicrophoneMode
 * recomputes the flags, and those flags are what call DoNotify; the mode property itself never
 * does.
 */
using PriteRa.Common;
using System.Collections.Generic;
using System.Windows.Media;

namespace PriteRa.Model
{
    /// <summary>
    /// 麦克风界面 Model类
    /// </summary>
    public class MicrophoneModel : NotifyBase
    {
        /// <summary>
        /// 麦克风模式
        /// </summary>
        private MicrophoneMode microphoneMode = MicrophoneMode.SILENT_SPACE;
        /// <summary>
        /// The field initializer bypasses this setter, so all three flags start false even though
        /// the mode starts as SILENT_SPACE.
        /// </summary>
        public MicrophoneMode CurMicrophoneMode
        {
            get => microphoneMode;
            set
            {
                this.microphoneMode = value;
                // The order is not the same as in the headphone and speaker models: HD_FIDELITY is
                // Low, PURE_VOCAL is Medium, and SILENT_SPACE and DEFAULT are High. Any value
                // outside the enum clears all three.
                this.MicrophoneModeLow = this.CurMicrophoneMode == MicrophoneMode.HD_FIDELITY;
                this.MicrophoneModeMedium = this.CurMicrophoneMode == MicrophoneMode.PURE_VOCAL;
                this.MicrophoneModeHigh = this.CurMicrophoneMode == MicrophoneMode.SILENT_SPACE || this.CurMicrophoneMode == MicrophoneMode.DEFAULT;
            }
        }
        /// <summary>
        /// DEFAULT is 0, so an unassigned AuditionMode is DEFAULT, which has no PlayList entry.
        /// </summary>
        public enum MicrophoneMode
        {
            DEFAULT = 0,
            SILENT_SPACE,
            PURE_VOCAL,
            HD_FIDELITY
        }
        /// <summary>
        /// 麦克风模式
        /// </summary>
        private bool microphoneModeLow;
        public bool MicrophoneModeLow
        {
            get => microphoneModeLow;
            set
            {
                microphoneModeLow = value;
                DoNotify(nameof(MicrophoneModeLow));
            }
        }
        private bool microphoneModeMedium;
        public bool MicrophoneModeMedium
        {
            get => microphoneModeMedium;
            set
            {
                microphoneModeMedium = value;
                DoNotify(nameof(MicrophoneModeMedium));
            }
        }
        private bool microphoneModeHigh;
        public bool MicrophoneModeHigh
        {
            get => microphoneModeHigh;
            set
            {
                microphoneModeHigh = value;
                DoNotify(nameof(MicrophoneModeHigh));
            }
        }
        #region 播放列表
        /// <summary>
        /// Not readonly, and assigned only in the constructor. Keys are the enum name plus _RAW or
        /// _FILTERED, such as PURE_VOCAL_FILTERED, so lookups must build the same string.
        /// </summary>
        public Dictionary<string, string> PlayList; 
        public MicrophoneModel()
        {
            // Read once per instance, so a later language change does not rebuild the list.
            if(CommonUtils.IsChinese)
            {
                // Six entries, a raw and a filtered file for each of the three non-default modes;
                // no DEFAULT_RAW or DEFAULT_FILTERED key exists.
                PlayList =  new Dictionary<string, string>
                {
                { MicrophoneMode.SILENT_SPACE.ToString() + "_RAW", "pack://SiteOfOrigin:,,,/res/audio/AudioFeature/HUAWEISOUND/microphone_mode_silent_space_raw_chinese.mp3" },
                { MicrophoneMode.SILENT_SPACE.ToString() + "_FILTERED", "pack://SiteOfOrigin:,,,/res/audio/AudioFeature/HUAWEISOUND/microphone_mode_silent_space_filtered_chinese.mp3" },
                { MicrophoneMode.PURE_VOCAL.ToString() + "_RAW", "pack://SiteOfOrigin:,,,/res/audio/AudioFeature/HUAWEISOUND/microphone_mode_pure_vocal_raw_chinese.mp3" },
                { MicrophoneMode.PURE_VOCAL.ToString() + "_FILTERED", "pack://SiteOfOrigin:,,,/res/audio/AudioFeature/HUAWEISOUND/microphone_mode_pure_vocal_filtered_chinese.mp3" },
                { MicrophoneMode.HD_FIDELITY.ToString() + "_RAW", "pack://SiteOfOrigin:,,,/res/audio/AudioFeature/HUAWEISOUND/microphone_mode_hd_fidelity_raw_chinese.mp3" },
                { MicrophoneMode.HD_FIDELITY.ToString() + "_FILTERED", "pack://SiteOfOrigin:,,,/res/audio/AudioFeature/HUAWEISOUND/microphone_mode_hd_fidelity_filtered_chinese.mp3" }
            };
            }
            else
            {
                // Uses the same keys as the Chinese table, so callers look up files the same way
                // whichever language was chosen.
                PlayList = new Dictionary<string, string>
                {
                { MicrophoneMode.SILENT_SPACE.ToString() + "_RAW", "pack://SiteOfOrigin:,,,/res/audio/AudioFeature/HUAWEISOUND/microphone_mode_silent_space_raw_english.mp3" },
                { MicrophoneMode.SILENT_SPACE.ToString() + "_FILTERED", "pack://SiteOfOrigin:,,,/res/audio/AudioFeature/HUAWEISOUND/microphone_mode_silent_space_filtered_english.mp3" },
                { MicrophoneMode.PURE_VOCAL.ToString() + "_RAW", "pack://SiteOfOrigin:,,,/res/audio/AudioFeature/HUAWEISOUND/microphone_mode_pure_vocal_raw_english.mp3" },
                { MicrophoneMode.PURE_VOCAL.ToString() + "_FILTERED", "pack://SiteOfOrigin:,,,/res/audio/AudioFeature/HUAWEISOUND/microphone_mode_pure_vocal_filtered_english.mp3" },
                { MicrophoneMode.HD_FIDELITY.ToString() + "_RAW", "pack://SiteOfOrigin:,,,/res/audio/AudioFeature/HUAWEISOUND/microphone_mode_hd_fidelity_raw_english.mp3" },
                { MicrophoneMode.HD_FIDELITY.ToString() + "_FILTERED", "pack://SiteOfOrigin:,,,/res/audio/AudioFeature/HUAWEISOUND/microphone_mode_hd_fidelity_filtered_english.mp3" }
            };
            }
           
        }
        #endregion

        #region 试听功能
        /// <summary>
        /// 控制试听次数
        /// </summary>
        private int auditionCheckNumber;
        /// <summary>
        /// Notifies on every assignment, unlike the plain audition properties below.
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
        /// 原始
        /// </summary>
        public MediaPlayer MediaRaw { get; set; }
        /// <summary>
        /// 滤噪
        /// </summary>
        public MediaPlayer MediaFiltered { get; set; }
        /// <summary>
        /// 是否正在播放
        /// </summary>
        public bool IsAuditionPlaying { get; set; } = false;
        /// <summary>
        /// 是否在暂停
        /// </summary>
        public bool IsAuditionPaused { get; set; } = false;
        /// <summary>
        /// 试听模式
        /// </summary>
        public MicrophoneMode AuditionMode { get; set; }

        #region 试听开关
        /// <summary>
        /// 试听开关
        /// </summary>
        public bool IsAuditionEffectOpen { get; set; }
        #endregion
        #endregion
    }
}
