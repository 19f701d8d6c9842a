/*
 * Holds the microphone page's state: which capture mode is selected, which options are shown or
 * enabled, and the two preview players. The constructor picks a Chinese or English set of preview
 * clips once, from CommonUtils.IsChinese, so a later language change does not reach an existing
 * instance. Most properties store their value and pass their own name to DoNotify.
 * IsSupportMicrophone also recomputes IsCaptureHeadphone from HeadphoneStatus. HeadphoneStatus and
 * the preview fields are auto-properties that raise no notification.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

using PriteRa.Common;

namespace PriteRa.Models
{
    public class MicrophoneModel : NotifyBase
    {
        // 播放列表
        public Dictionary<string, string> PlayList;

        /// <summary>
        /// Keys are a mode name plus a suffix: SILENT_SPACE with _RAW gives "SILENT_SPACE_RAW", so
        /// each mode has a _RAW and a _FILTERED clip. Only SILENT_SPACE and PURE_VOCAL have clips,
        /// in both languages, so indexing with a key for any other mode throws
        /// KeyNotFoundException.
        /// </summary>
        public MicrophoneModel()
        {
            if (CommonUtils.IsChinese)
            {
                PlayList = new Dictionary<string, string>()
                {
                    { MicrophoneMode.SILENT_SPACE.ToString() + "_RAW", "pack://SiteOfOrigin:,,,/res/audio/AudioFeature/HUAWEISOUND/microphone_mode_silent_space_raw_chinese.mp3" },
                    { MicrophoneMode.SILENT_SPACE.ToString() + "_FILTERED", "pack://SiteOfOrigin:,,,/res/audio/AudioFeature/HUAWEISOUND/microphone_mode_silent_space_filtered_chinese.mp3" },
                    { MicrophoneMode.PURE_VOCAL.ToString() + "_RAW", "pack://SiteOfOrigin:,,,/res/audio/AudioFeature/HUAWEISOUND/microphone_mode_pure_vocal_raw_chinese.mp3" },
                    { MicrophoneMode.PURE_VOCAL.ToString() + "_FILTERED", "pack://SiteOfOrigin:,,,/res/audio/AudioFeature/HUAWEISOUND/microphone_mode_pure_vocal_filtered_chinese.mp3" }
                };
            }
            else
            {
                PlayList = new Dictionary<string, string>()
                {
                    { MicrophoneMode.SILENT_SPACE.ToString() + "_RAW", "pack://SiteOfOrigin:,,,/res/audio/AudioFeature/HUAWEISOUND/microphone_mode_silent_space_raw_english.mp3" },
                    { MicrophoneMode.SILENT_SPACE.ToString() + "_FILTERED", "pack://SiteOfOrigin:,,,/res/audio/AudioFeature/HUAWEISOUND/microphone_mode_silent_space_filtered_english.mp3" },
                    { MicrophoneMode.PURE_VOCAL.ToString() + "_RAW", "pack://SiteOfOrigin:,,,/res/audio/AudioFeature/HUAWEISOUND/microphone_mode_pure_vocal_raw_english.mp3" },
                    { MicrophoneMode.PURE_VOCAL.ToString() + "_FILTERED", "pack://SiteOfOrigin:,,,/res/audio/AudioFeature/HUAWEISOUND/microphone_mode_pure_vocal_filtered_english.mp3" }
                };
            }
        }

        // 界面显示图片
        private ImageSource pictureSource;
        public ImageSource PictureSource
        {
            get => pictureSource;
            set
            {
                pictureSource = value;
                DoNotify("PictureSource");
            }
        }

        // 状态栏未检测到麦克风提示状态
        private Visibility notSupportTipVisibleStatus = Visibility.Collapsed;
        /// <summary>
        /// Starts Collapsed, so the notice stays hidden until it is set.
        /// </summary>
        public Visibility NotSupportTipVisibleStatus
        {
            get => notSupportTipVisibleStatus;
            set
            {
                notSupportTipVisibleStatus = value;
                DoNotify("NotSupportTipVisibleStatus");
            }
        }

        // 麦克风支持状态
        private bool isSupportMicrophone = true;
        /// <summary>
        /// Setting this also sets IsCaptureHeadphone to HeadphoneStatus AND the new value, and
        /// notifies it before IsSupportMicrophone itself. For example, with HeadphoneStatus false,
        /// setting this to true still yields IsCaptureHeadphone false. Both inputs and
        /// IsCaptureHeadphone start true.
        /// </summary>
        public bool IsSupportMicrophone
        {
            get => isSupportMicrophone;
            set
            {
                isSupportMicrophone = value;

                IsCaptureHeadphone = HeadphoneStatus && IsSupportMicrophone;

                DoNotify("IsSupportMicrophone");
            }
        }

        // 单选栏状态
        private bool microphoneModePureVocal;
        private bool microphoneModeSilentSpace;
        private bool microphoneModePeerNr;
        private bool microphoneModeNR;
        private bool microphoneModeHD;

        /// <summary>
        /// Changing this alone does not touch IsCaptureHeadphone, which only picks up the new value
        /// the next time IsSupportMicrophone is assigned.
        /// </summary>
        public bool HeadphoneStatus
        {
            get; set;
        } = true;

        /// <summary>
        /// The five mode flags have independent setters, so selecting one does not clear the
        /// others; callers set each flag themselves.
        /// </summary>
        public bool MicrophoneModePureVocal
        {
            get => microphoneModePureVocal;
            set
            {
                microphoneModePureVocal = value;
                DoNotify("MicrophoneModePureVocal");
            }
        }

        public bool MicrophoneModeSilentSpace
        {
            get => microphoneModeSilentSpace;
            set
            {
                microphoneModeSilentSpace = value;
                DoNotify("MicrophoneModeSilentSpace");
            }
        }

        public bool MicrophoneModePeerNr
        {
            get => microphoneModePeerNr;
            set
            {
                microphoneModePeerNr = value;
                DoNotify("MicrophoneModePeerNr");
            }
        }

        public bool MicrophoneModeNR
        {
            get => microphoneModeNR;
            set
            {
                microphoneModeNR = value;
                DoNotify("MicrophoneModeNR");
            }
        }

        public bool MicrophoneModeHD
        {
            get => microphoneModeHD;
            set
            {
                microphoneModeHD = value;
                DoNotify("MicrophoneModeHD");
            }
        }

        private bool isCaptureHeadphone = true;
        public bool IsCaptureHeadphone
        {
            get => isCaptureHeadphone;
            set
            {
                isCaptureHeadphone = value;
                DoNotify("IsCaptureHeadphone");
            }
        }

        // 界面显示
        private Visibility visibleStatusNR;
        private Visibility visibleStatusHD = Visibility.Collapsed;
        private Visibility isSupportPeerNR;

        /// <summary>
        /// visibleStatusNR and isSupportPeerNR have no initializer, so they start as
        /// Visibility.Visible, the enum's zero value, while visibleStatusHD starts Collapsed.
        /// </summary>
        public Visibility VisibleStatusNR
        {
            get => visibleStatusNR;
            set
            {
                visibleStatusNR = value;
                DoNotify("VisibleStatusNR");
            }
        }

        public Visibility VisibleStatusHD
        {
            get => visibleStatusHD;
            set
            {
                visibleStatusHD = value;
                DoNotify("VisibleStatusHD");
            }
        }

        public Visibility IsSupportPeerNR
        {
            get => isSupportPeerNR;
            set
            {
                isSupportPeerNR = value;
                DoNotify("IsSupportPeerNR");
            }
        }

        /// <summary>
        /// Starts Collapsed, like the HD and not-supported indicators.
        /// </summary>
        private Visibility powerSaveVisibleStatus = Visibility.Collapsed;
        public Visibility PowerSaveVisibleStatus
        {
            get => powerSaveVisibleStatus;
            set
            {
                powerSaveVisibleStatus = value;
                DoNotify("PowerSaveVisibleStatus");
            }
        }

        // power save NR radio button enabled
        // not supported: higher energy
        // supported: intelligent noise reduction
        private bool isNRRadioButtonEnabled = true;
        public bool IsNRRadioButtonEnabled
        {
            get => isNRRadioButtonEnabled;
            set
            {
                isNRRadioButtonEnabled = value;
                DoNotify("IsNRRadioButtonEnabled");
            }
        }

        // 试听次数
        private int auditionCheckNumber;
        /// <summary>
        /// Holds whatever number the caller passes; nothing here validates or resets it.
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

        // 当前播放器
        public MediaPlayer MediaRaw
        {
            get; set;
        }

        /// <summary>
        /// There are two players, one for the _RAW entries of PlayList and one for the _FILTERED
        /// entries. Both start null because nothing in this class creates them.
        /// </summary>
        public MediaPlayer MediaFiltered
        {
            get; set;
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
        public MicrophoneMode AuditionMode
        {
            get; set;
        }

        // 试听音效
        public bool IsAuditionEffectOpen
        {
            get; set;
        }

        // 智能降噪或高清音质定义
        public enum MainMode
        {
            /// <summary>
            /// With no explicit values, INTELLIGENT_NOISE_REDUCTION is 0 and HD_FIDELITY is 1.
            /// </summary>
            INTELLIGENT_NOISE_REDUCTION,
            HD_FIDELITY
        }

        // 当前模式定义
        public enum MicrophoneMode
        {
            /// <summary>
            /// Without explicit values these run from 0 to 4 in declaration order, and DEFAULT,
            /// being 0, is also what an unset AuditionMode holds.
            /// </summary>
            DEFAULT,
            SILENT_SPACE,
            PURE_VOCAL,
            HD_FIDELITY,
            POWER_SAVE
        }

        // powersave mode
        public enum PowerSaveMode
        {
            /// <summary>
            /// BALANCE is 0, so it is the value of any unset PowerSaveMode.
            /// </summary>
            BALANCE,
            HIGH_ENERGY,
            POWER_SAVE
        }
    }
}
