/*
 * State for the headphone page: the chosen sound mode, three bools derived from it, whether a
 * headphone is connected, and audition bookkeeping around one MediaPlayer. Setting
 * CurHeadphoneMode recomputes the three mode flags, and those flags are what call DoNotify; the
 * mode property itself never does. PlayList maps each non-default mode to an mp3 pack URI. The
 * audition flags are plain auto-properties without notification, while AuditionCheckNumber
 * notifies.
 */
using PriteRa.Common;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows;

namespace PriteRa.Model
{
    /// <summary>
    /// 耳机界面 Model类
    /// </summary>
    public class HeadphoneModel : NotifyBase
    {
        /// <summary>
        /// 耳机播放对象
        /// </summary>
        public MediaPlayer Media { get; set; }

        // 耳机适配配置
        private Visibility visibleStatus;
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
        /// 耳机模式
        /// </summary>
        private HeadphoneMode headphoneMode = HeadphoneMode.HD_FIDELITY;
        /// <summary>
        /// The field initializer bypasses this setter, so all three flags start false even though
        /// the mode starts as HD_FIDELITY.
        /// </summary>
        public HeadphoneMode CurHeadphoneMode
        {
            get => headphoneMode;
            set
            {
                this.headphoneMode = value;
                // Each defined mode sets exactly one flag: DEFAULT and HD_FIDELITY map to Low,
                // STRONG_BASS to Medium and SOUND_FIELD to High. A cast value outside the enum
                // clears all three. One assignment makes three DoNotify calls, one per flag.
                this.HeadphoneModeLow = this.CurHeadphoneMode == HeadphoneMode.HD_FIDELITY || this.CurHeadphoneMode == HeadphoneMode.DEFAULT;
                this.HeadphoneModeMedium = this.CurHeadphoneMode == HeadphoneMode.STRONG_BASS;
                this.HeadphoneModeHigh = this.CurHeadphoneMode == HeadphoneMode.SOUND_FIELD;
            }
        }
        /// <summary>
        /// DEFAULT is 0, so an unassigned AuditionMode is DEFAULT; the other members follow as 1, 2
        /// and 3.
        /// </summary>
        public enum HeadphoneMode
        {
            DEFAULT = 0,
            HD_FIDELITY,
            STRONG_BASS,
            SOUND_FIELD
        }
        /// <summary>
        /// 耳机模式
        /// </summary>
        private bool headphoneModeLow;
        public bool HeadphoneModeLow
        {
            get => headphoneModeLow;
            set
            {
                headphoneModeLow = value;
                DoNotify(nameof(HeadphoneModeLow));
            }
        }
        private bool headphoneModeMedium;
        public bool HeadphoneModeMedium
        {
            get => headphoneModeMedium;
            set
            {
                headphoneModeMedium = value;
                DoNotify(nameof(HeadphoneModeMedium));
            }
        }
        private bool headphoneModeHigh;
        public bool HeadphoneModeHigh
        {
            get => headphoneModeHigh;
            set
            {
                headphoneModeHigh = value;
                DoNotify(nameof(HeadphoneModeHigh));
            }
        }
        /// <summary>
        /// 是否接入耳机
        /// </summary>
        private bool isHeadphone;
        public bool IsHeadphone
        {
            get => isHeadphone;
            set
            {
                isHeadphone = value;
                DoNotify(nameof(IsHeadphone));
            }
        }

        /// <summary>
        /// 控制试听次数
        /// </summary>
        private int auditionCheckNumber;
        /// <summary>
        /// Notifies on every set, unlike the audition properties below.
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
        public HeadphoneMode AuditionMode { get; set; }

        #region 试听开关
        /// <summary>
        /// 试听开关
        /// </summary>
        public bool IsAuditionEffectOpen { get; set; }
        #endregion

        #region 播放列表
        /// <summary>
        /// readonly only prevents replacing the dictionary; its entries can still be changed.
        /// DEFAULT has no entry, so the indexer throws KeyNotFoundException for it and TryGetValue
        /// returns false. SiteOfOrigin pack URIs refer to loose files at the application's site of
        /// origin rather than compiled resources.
        /// </summary>
        public readonly Dictionary<HeadphoneMode, string> PlayList = new Dictionary<HeadphoneMode, string>
        {
            // 耳机模式-标准
            { HeadphoneMode.HD_FIDELITY, "pack://SiteOfOrigin:,,,/res/audio/AudioFeature/HUAWEISOUND/headphone_mode_hd_fidelity.mp3" },
            // 耳机模式-低频增强
            { HeadphoneMode.STRONG_BASS, "pack://SiteOfOrigin:,,,/res/audio/AudioFeature/HUAWEISOUND/headphone_mode_strong_bass.mp3" },
            // 耳机模式-声场环绕
            { HeadphoneMode.SOUND_FIELD, "pack://SiteOfOrigin:,,,/res/audio/AudioFeature/HUAWEISOUND/headphone_mode_sound_field.mp3" }
        };
        #endregion
    }
}
