/*
 * View model for the smart sound feature card. It shows a localized card title and publishes
 * enable and visibility events through the shared Prism event aggregator. When the feature is
 * supported, it also keeps the microphone mode in step with headset changes, much like the
 * microphone page but without the model and without power-save checks. Init returns early when the
 * support status is 0, so no watcher exists and Uninit does nothing.
 */
using VelveNia.Core;
using BelvaRel.Util;
using BelvaRel;
using Prism.Commands;
using Prism.Mvvm;
using SmartSound.Common;
using SmartSound.Models;
using Prism.Events;

namespace SmartSound.ViewModels
{
    class SmartSoundViewModel : BindableBase
    {
        /// <summary>
        /// Node name looked up in the SmartSound language data when the card is clicked.
        /// </summary>
        private static readonly string UNCONNECTNODE = "IDS_MCU_TITLE";
        private static string dllName = "SmartSound";
        private RegistryWatcher monitor = null;
        public DelegateCommand ClickCmd { set; get; }
        public string CardName
        {
            get
            {
                return cardName;
            }
            set
            {
                SetProperty(ref cardName, value);
            }
        }
        /// <summary>
        /// Initial title, shown until OnClicked replaces it with the localized text.
        /// </summary>
        private string cardName = "智慧语音";
        public void Uninit()
        {
            if (monitor != null)
            {
                monitor.RegChanged -= OnRegChanged;
                Logger.Debug("microphone monitor release.");
                monitor.Dispose();
                monitor = null;
            }
        }
        public SmartSoundViewModel()
        {
            ClickCmd = new DelegateCommand(OnClicked);
        }

        public void Init()
        {
            if (PriteRaTrans.GetInstance().GetSupportStatus() == 0)
            {
                Logger.Warn("[SmartSound]Not Support");
                return;
            }
            // Applies the current headset state once before watching for later changes.
            SetHeadphoneEnableStatus();
            monitor = new RegistryWatcher(@"HKEY_LOCAL_MACHINE", @"SOFTWARE\HWAudio\Headset");
            monitor.RegChanged += OnRegChanged;
            // RegChanged fires on the watcher thread, so SetHeadphoneEnableStatus runs there.
            monitor.Start();
        }
        /// <summary>
        /// After headphone status changed, the microphone will switch mode automatically
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnRegChanged(object sender, System.EventArgs e)
        {
            Logger.Debug("Headset Enable Status Registry Changed");
            SetHeadphoneEnableStatus();
        }

        /// <summary>
        /// Only headphone status get from register
        /// </summary>
        private void SetHeadphoneEnableStatus()
        {
            bool isHeadsetCaptureExists = false;
            Regist.GetIsHeadsetCaptureExists(ref isHeadsetCaptureExists);
            if (!isHeadsetCaptureExists)
            {
                return;
            }
            int headphoneEnableStatus = 0;
            Regist.GetCurrentHeadsetCaptureEnableStatus(ref headphoneEnableStatus);
            int mainModeStatus = 0;
            Regist.GetCurrentBridaFenMicrophoneMainMode(ref mainModeStatus);
            int intelligentModeStatus = 0;
            Regist.GetCurrentBridaFenIntelligentNoiseReductionMode(ref intelligentModeStatus);
            // Only a saved choice of intelligent NR with silent space is touched. Headset status 1
            // reapplies silent space; any other status switches the live mode to pure vocal, while
            // the saved intelligent mode stays silent space.
            if (headphoneEnableStatus == 1)
            {
                if (mainModeStatus == (int)(MicrophoneMainMode.INTELLIGENT_NOISE_REDUCTION)
                    && intelligentModeStatus == (int)(MicrophoneMode.SILENT_SPACE))
                {
                    Regist.SetCurrentSilentSpaceStatus((int)MicrophoneMode.SILENT_SPACE);
                    SetCurrentMicrophoneMode(MicrophoneMode.SILENT_SPACE);
                }
            }
            else
            {
                if (mainModeStatus == (int)(MicrophoneMainMode.INTELLIGENT_NOISE_REDUCTION)
                    && intelligentModeStatus == (int)(MicrophoneMode.SILENT_SPACE))
                {
                    Regist.SetCurrentSilentSpaceStatus(0);
                    SetCurrentMicrophoneMode(MicrophoneMode.PURE_VOCAL);
                }
            }
        }

        /// <summary>
        /// Saves first, then calls the service. A failure is only logged, and no UI state is
        /// touched here. Without the microphone page (which keeps the client open while it is
        /// shown) the client is opened for this call and closed again.
        /// </summary>
        private void SetCurrentMicrophoneMode(MicrophoneMode mode)
        {
            Regist.SetCurrentBridaFenMicrophoneMode((int)mode);
            // Initialize runs only when the client is not yet initialized; if it fails, opened
            // stays false, so the mode call is still made but Close is skipped.
            bool opened = !RpcClient.IsInitialized && RpcClient.Initialize();
            bool result = RpcClient.SetMicrophoneMode((int)mode);
            if (!result)
            {
                Logger.Error("SetMicrophoneMode failed!");
            }
            if (opened && !RpcClient.Close())
            {
                Logger.Error("RpcClient Close Failed!");
            }
        }

        public void OnClicked()
        {
            // SetProperty from Prism raises change notification only when the text differs from
            // the current title.
            string value = LanguageHelper.GetNodeName(dllName, UNCONNECTNODE);
            CardName = value;
        }

        public void EnableSoundAbility()
        {
            Logger.Debug("[SmartSoundViewModel]Enable sound ability");
            PublishSoundEvent(true);
        }

        public void DisableSoundAbility()
        {
            Logger.Debug("[SmartSoundViewModel]Disable sound ability");
            PublishSoundEvent(false);
        }

        public void PublishSoundEvent(bool isEnable)
        {
            Logger.Debug($"[SmartSoundViewModel]Publish sound event, isEnable:{isEnable}");
            // Enable and disable send the same featureId; only isEnable differs.
            FeatureCardEventStruct featureItem = new FeatureCardEventStruct() { featureId = 1, isEnable = isEnable };
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<FeatureCardEvent>().Publish(featureItem);
        }

        public void OperateSecondWindow(bool operateType)
        {
            Logger.Debug($"SmartSound OperateSecondWindow, operateType:{operateType}");
            // operateType is published unchanged as isVisible for the card with the id SmartSound.
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<FeatureCardVisibleEvent>().Publish(new FeatureCardVisibleEventStruct() { featureId = "SmartSound", isVisible = operateType });
        }
    }
}
