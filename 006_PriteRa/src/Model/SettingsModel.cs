/*
 * Bindable state of the settings page: whether the settings can be edited, two switches for remote
 * audio control and adaptive microphone volume, and a title. Each setter stores the value and then
 * calls DoNotify with the property's name on every assignment.
 */
using PriteRa.Common;

namespace PriteRa.Model
{
    /// <summary>
    /// 设置界面的Model
    /// </summary>
    class SettingsModel : NotifyBase
    {
        private bool buttonEnabled;                         // 相关设置是否可编辑
        private bool isAudioRemoteShareOpen;                         // 音频远端控制开关
        private bool isMicAutoVolumnOpen;                         // 麦克风音量自适应开关

        /// <summary>
        /// 是否可编辑
        /// </summary>
        public bool IsButtonEnabled
        {
            // The backing field is named buttonEnabled, while the property and the name passed to
            // DoNotify are IsButtonEnabled; bindings use the property name.
            get => buttonEnabled;
            set
            {
                buttonEnabled = value;
                DoNotify(nameof(IsButtonEnabled));
            }
        }
        /// <summary>
        /// 音频远端控制开关
        /// </summary>
        public bool IsAudioRemoteShareOpen
        {
            get => isAudioRemoteShareOpen;
            set
            {
                isAudioRemoteShareOpen = value;
                DoNotify(nameof(IsAudioRemoteShareOpen));
            }
        }
        /// <summary>
        /// 麦克风音量自适应开关
        /// </summary>
        public bool IsMicAutoVolumnOpen
        {
            // The spelling Volumn is part of both the property name and the DoNotify argument, so
            // bindings must use it as written.
            get => isMicAutoVolumnOpen;
            set
            {
                isMicAutoVolumnOpen = value;
                DoNotify(nameof(IsMicAutoVolumnOpen));
            }
        }

        private string settingTitleStr;                     // 设置标题
        public string SettingTitleStr
        {
            get => settingTitleStr;
            set
            {
                settingTitleStr = value;
                DoNotify(nameof(SettingTitleStr));
            }
        }
    }
}
