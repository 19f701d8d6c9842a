/*
 * Fills the settings model: title text from CommonUtils, and the remote-share and microphone
 * auto-volume switches from the registry.
 */
using PriteRa.Common;
using PriteRa.Models;

namespace PriteRa.ViewModels
{
    /// <summary>
    /// 设置界面ViewModel
    /// </summary>
    class SettingsViewModel
    {
        public SettingsModel Model { get; set; }

        public SettingsViewModel()
        {
            Model = new SettingsModel();
        }

        public void Init()
        {
            Model.SettingTitleStr = CommonUtils.SettingTitleStr;
            // Each switch reads as on only for a stored 1; a missing value keeps the default 0,
            // and any other number reads as off.
            int audioRemoteShareStatus = 0;
            Regist.GetCurrentBridaFenAudioRemoteShareStatus(ref audioRemoteShareStatus);
            Model.IsAudioRemoteShareOpen = audioRemoteShareStatus == 1;
            int micAutoVolumnStatus = 0;
            Regist.GetCurrentBridaFenMicrophoneAutoVolumnStatus(ref micAutoVolumnStatus);
            Model.IsMicAutoVolumnOpen = micAutoVolumnStatus == 1;
            // Buttons are enabled only after both switch states are loaded.
            Model.IsButtonEnabled = true;
        }

        public void Uninit()
        {
            Logger.Warn("Settings Uninit", "Uninit");
        }
    }
}
