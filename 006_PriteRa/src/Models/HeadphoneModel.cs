/*
 * Holds the headphone page's state: the selected sound mode, mirrored into three radio-button
 * flags, plus the preview (audition) player and its bookkeeping. Assigning CurHeadphoneMode is the
 * only path in this class that sets the flags, and each flag setter notifies through DoNotify,
 * while the mode itself raises no notification. Media, IsAuditionPlaying, IsAuditionPaused,
 * AuditionMode and IsAuditionEffectOpen are plain auto-properties that raise no notification.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

using PriteRa.Common;

namespace PriteRa.Models
{
    /// <summary>
    /// Preview clips are looked up in PlayList by mode, which has entries for HD_FIDELITY,
    /// STRONG_BASS and SOUND_FIELD only, so indexing it with DEFAULT throws KeyNotFoundException.
    /// </summary>
    public class HeadphoneModel : NotifyBase
    {
        // 播放列表
        public readonly Dictionary<HeadphoneMode, string> PlayList = new Dictionary<HeadphoneMode, string>()
        {
            {HeadphoneMode.HD_FIDELITY, "pack://SiteOfOrigin:,,,/res/audio/AudioFeature/HUAWEISOUND/headphone_mode_hd_fidelity.mp3"},
            {HeadphoneMode.STRONG_BASS, "pack://SiteOfOrigin:,,,/res/audio/AudioFeature/HUAWEISOUND/headphone_mode_strong_bass.mp3"},
            {HeadphoneMode.SOUND_FIELD, "pack://SiteOfOrigin:,,,/res/audio/AudioFeature/HUAWEISOUND/headphone_mode_sound_field.mp3"}
        };

        // 界面显示状态
        private Visibility visibleStatus;

        // 单选栏状态
        private bool headphoneModeLow;
        private bool headphoneModeMedium;
        private bool headphoneModeHigh;

        // 当前播放器
        public MediaPlayer Media
        {
            get; set;
        }

        // 界面显示状态
        public Visibility VisibleStatus
        {
            get => visibleStatus;
            set
            {
                visibleStatus = value;
                DoNotify("VisibleStatus");
            }
        }

        // 当前模式
        private HeadphoneMode headphoneMode = HeadphoneMode.HD_FIDELITY;
        /// <summary>
        /// Setting the mode recomputes all three flags so that exactly one is true: DEFAULT and
        /// HD_FIDELITY select Low, STRONG_BASS selects Medium and SOUND_FIELD selects High. For
        /// example, assigning STRONG_BASS gives Low false, Medium true and High false. The field
        /// initializer bypasses this setter, so all three flags start false until the first
        /// assignment.
        /// </summary>
        public HeadphoneMode CurHeadphoneMode
        {
            get => headphoneMode;
            set
            {
                headphoneMode = value;

                HeadphoneModeLow = (CurHeadphoneMode == HeadphoneMode.HD_FIDELITY ||
                                    CurHeadphoneMode == HeadphoneMode.DEFAULT);
                HeadphoneModeMedium = CurHeadphoneMode == HeadphoneMode.STRONG_BASS;
                HeadphoneModeHigh = CurHeadphoneMode == HeadphoneMode.SOUND_FIELD;
            }
        }

        // 标志
        public bool HeadphoneModeLow
        {
            get => headphoneModeLow;
            set
            {
                headphoneModeLow = value;
                DoNotify("HeadphoneModeLow");
            }
        }

        public bool HeadphoneModeMedium
        {
            get => headphoneModeMedium;
            set
            {
                headphoneModeMedium = value;
                DoNotify("HeadphoneModeMedium");
            }
        }

        public bool HeadphoneModeHigh
        {
            get => headphoneModeHigh;
            set
            {
                headphoneModeHigh = value;
                DoNotify("HeadphoneModeHigh");
            }
        }


        // 耳机状态
        private bool isHeadphone;
        public bool IsHeadphone
        {
            get => isHeadphone;
            set
            {
                isHeadphone = value;
                DoNotify("IsHeadphone");
            }
        }

        // 试听次数
        private int auditionCheckNumber;
        /// <summary>
        /// Stores whatever number the caller supplies; no range is enforced.
        /// </summary>
        public int AuditionCheckNumber
        {
            get => auditionCheckNumber;
            set
            {
                auditionCheckNumber = value;
                DoNotify("AuditionCheckNumber");
            }
        }

        // 正在播放
        public bool IsAuditionPlaying
        {
            get; set;
        }

        // 是否暂停
        public bool IsAuditionPaused
        {
            get; set;
        }

        // 试听模式
        public HeadphoneMode AuditionMode
        {
            get; set;
        }

        // 试听音效
        public bool IsAuditionEffectOpen
        {
            get; set;
        }

        // 当前模式定义
        public enum HeadphoneMode
        {
            DEFAULT,
            HD_FIDELITY,
            STRONG_BASS,
            SOUND_FIELD
        }
    }
}
