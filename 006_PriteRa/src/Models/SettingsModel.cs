/*
 * Holds the settings page's bindable state: three on/off flags and a title string, each stored in
 * a field and passed by name to DoNotify whenever its setter runs.
 */
using PriteRa.Common;

namespace PriteRa.Models
{
    class SettingsModel: NotifyBase
    {
        //设置状态
        private bool isButtonEnabled;
        private bool isAudioRemoteShareOpen;
        private bool isMicAutoVolumnOpen;
        //标题内容
        private string settingTitleStr;

        #region 界面UI变量
        /// <summary>
        /// All three flags start false, because none of their fields has an initializer.
        /// </summary>
        public bool IsButtonEnabled
        {
            get => isButtonEnabled;
            set
            {
                isButtonEnabled = value;
                DoNotify("IsButtonEnabled");
            }
        }
        public bool IsAudioRemoteShareOpen
        {
            get => isAudioRemoteShareOpen;
            set
            {
                isAudioRemoteShareOpen = value;
                DoNotify("IsAudioRemoteShareOpen");
            }
        }
        /// <summary>
        /// The Volumn spelling must stay identical in the property name and its DoNotify literal.
        /// </summary>
        public bool IsMicAutoVolumnOpen
        {
            get => isMicAutoVolumnOpen;
            set
            {
                isMicAutoVolumnOpen = value;
                DoNotify("IsMicAutoVolumnOpen");
            }
        }
        public string SettingTitleStr
        {
            get => settingTitleStr;
            set
            {
                settingTitleStr = value;
                DoNotify("SettingTitleStr");
            }
        }
        #endregion
    }
}
