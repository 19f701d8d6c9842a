/*
 * Drives the microphone page. It reads saved modes through Regist, reflects them into
 * MicrophoneModel for binding, and pushes the chosen mode to the audio service through RpcClient.
 * Init restores the saved mode and applies the headset state. It then watches the headset key and,
 * only when power saving is supported, the power-manager key; Uninit detaches and disposes both
 * watchers. User choices arrive through two commands, and every applied mode passes through
 * SetCurrentMicrophoneMode. Registry writes come before service calls, so a failed call still
 * leaves the new value saved.
 */
using BelvaRel.Util;
using SmartSound.Common;
using SmartSound.Models;
using SmartSound.Views;
using System;
using System.Windows;

namespace SmartSound.ViewModels
{
    class MicrophoneViewModel : NotifyBase
    {
        /// <summary>
        /// Its RegChanged handler runs on the watcher's background thread, not the UI thread.
        /// </summary>
        private RegistryWatcher monitor = null;
        private RegistryWatcher powerSaveModeWatcher = null;
        public MicrophoneModel Model { get; set; }
        public MicroPhonePage View { get; set; }
        /// <summary>
        /// Bound to the intelligent-mode choices; the parameter's ToString is compared with
        /// PURE_VOCAL, SILENT_SPACE and PEER_NR.
        /// </summary>
        public CommandBase MicrophoneModeSwitchCommand { get; set; }
        /// <summary>
        /// Bound to the main-mode choice; the parameter text is INTELLIGENT_NOISE_REDUCTION or
        /// HD_FIDELITY, and any other text only re-lays out the window.
        /// </summary>
        public CommandBase MainModeSwitchOver { get; set; }

        public MicrophoneViewModel(MicroPhonePage microPhonePage)
        {
            View = microPhonePage;
            MicrophoneModeSwitchCommand = new CommandBase(MicrophoneModeSwitch);
            MainModeSwitchOver = new CommandBase(MainModeSwitch);
            Model = new MicrophoneModel();
        }

        /// <summary>
        /// Initialize the micro mode, query the registry to restore the last used mode.
        /// </summary>
        public void Init()
        {
            // The saved mode is restored before the headset state is applied, so a missing headset
            // can then replace silent space with pure vocal.
            InitMicrophoneMode();
            SetHeadphoneEnableStatus();
            monitor = new RegistryWatcher(@"HKEY_LOCAL_MACHINE", @"SOFTWARE\HWAudio\Headset");
            monitor.RegChanged += OnRegChanged;
            monitor.Start();

            int supportFlag = 0;
            Regist.GetPowerSaveModeSupportStatus(ref supportFlag);
            // Without power-save support, the second watcher is never created, and Uninit skips
            // its null field.
            if (supportFlag == 0)
            {
                return;
            }
            // Applies the current power-save state once before watching for changes.
            SetPowerSaveMode();
            powerSaveModeWatcher = new RegistryWatcher(@"HKEY_LOCAL_MACHINE", @"SOFTWARE\PCManager\MBAPowerManager");
            powerSaveModeWatcher.RegChanged += OnPowerRegChanged;
            powerSaveModeWatcher.Start();
        }

        public void Uninit()
        {
            if (monitor != null)
            {
                // Handlers are removed before Dispose, so a change reported during teardown no
                // longer reaches this view model.
                monitor.RegChanged -= OnRegChanged;
                Logger.Debug("microphone monitor release.");
                monitor.Dispose();
                monitor = null;
            }

            if (powerSaveModeWatcher != null)
            {
                powerSaveModeWatcher.RegChanged -= OnPowerRegChanged;
                Logger.Warn("Microphone audioMonitor Release");
                powerSaveModeWatcher.Dispose();
                powerSaveModeWatcher = null;
            }
        }

        public void InitMicrophoneMode()
        {
            // Migrates a legacy single-mode value first, so the main and intelligent values read
            // below exist.
            CopyOldModeToNewMode();
            int mainModeStatus = 0;
            Regist.GetCurrentBridaFenMicrophoneMainMode(ref mainModeStatus);
            // Values outside the main-mode range fall back to 0, the intelligent branch; for
            // example, a stored 7 becomes 0.
            mainModeStatus = (mainModeStatus < (int)MicrophoneMainMode.INTELLIGENT_NOISE_REDUCTION ||
                mainModeStatus > (int)MicrophoneMainMode.HD_FIDELITY) ? 0 : mainModeStatus;
            if (mainModeStatus == 0)
            {
                int intelligentModeStatus = 0;
                Regist.GetCurrentBridaFenIntelligentNoiseReductionMode(ref intelligentModeStatus);
                // Out-of-range intelligent values default to silent space; for example, a stored 0
                // becomes SILENT_SPACE.
                intelligentModeStatus = (intelligentModeStatus < (int)MicrophoneMode.SILENT_SPACE
                    || intelligentModeStatus > (int)MicrophoneMode.PURE_VOCAL) ? (int)MicrophoneMode.SILENT_SPACE : intelligentModeStatus;
                // Without a headset, pure vocal is applied whatever was saved, and the saved
                // intelligent value is not rewritten.
                intelligentModeStatus = Model.IsCaptureHeadphone ? intelligentModeStatus : (int)MicrophoneMode.PURE_VOCAL;
                SetCurrentMicrophoneMode((MicrophoneMode)intelligentModeStatus);
            }
            else
            {
                SetCurrentMicrophoneMode(MicrophoneMode.HD_FIDELITY);
            }
            // Peer NR is evaluated for both main modes; for HD it is then switched off at the
            // service, while the model and registry keep the value SetPeerNRStatus chose.
            SetPeerNRStatus();
            if (mainModeStatus != 0 && !RpcClient.SetPeerNrStatus(false))
            {
                Logger.Error("SetPeerNrStatus failed!");
            }
        }

        /// <summary>
        /// Runs only when no intelligent-mode value exists. It splits the old single microphone
        /// mode into a main mode and an intelligent mode: an old HD_FIDELITY gives main HD plus
        /// intelligent silent space; an old PURE_VOCAL gives main intelligent plus pure vocal; an
        /// out-of-range value counts as silent space.
        /// </summary>
        private void CopyOldModeToNewMode()
        {
            // Starts true, so if the existence check writes nothing, no migration happens.
            bool isBridaFenIntelligentNRExists = true;
            Regist.GetIsBridaFenIntelligentNRExists(ref isBridaFenIntelligentNRExists);
            if (!isBridaFenIntelligentNRExists)
            {
                int silentSpaceStatus = 0;
                Regist.GetCurrentBridaFenMicrophoneMode(ref silentSpaceStatus);
                silentSpaceStatus =
                    (silentSpaceStatus < (int)MicrophoneMode.SILENT_SPACE || silentSpaceStatus > (int)MicrophoneMode.HD_FIDELITY)
                    ? (int)MicrophoneMode.SILENT_SPACE : silentSpaceStatus;

                if (silentSpaceStatus == (int)MicrophoneMode.HD_FIDELITY)
                {
                    Regist.SetCurrentBridaFenMicrophoneMainMode((int)MicrophoneMainMode.HD_FIDELITY);
                    //If the old mode is high definition, intelligent mode will restore as new version for default. 
                    Regist.SetCurrentBridaFenIntelligentNoiseReductionMode((int)MicrophoneMode.SILENT_SPACE);
                }
                else
                {
                    Regist.SetCurrentBridaFenMicrophoneMainMode((int)MicrophoneMainMode.INTELLIGENT_NOISE_REDUCTION);
                    Regist.SetCurrentBridaFenIntelligentNoiseReductionMode(silentSpaceStatus);
                }
            }
        }

        /// <summary>
        /// Decides whether peer NR is on, tells the service, and writes the result back as 1 or 0
        /// even when the option is hidden.
        /// </summary>
        private void SetPeerNRStatus()
        {
            int peerNREnableStatus = 0;
            Regist.GetCurrentPeerNREnableStatus(ref peerNREnableStatus);
            // An enable status of 0 hides the peer-NR option; the else branch below then forces it
            // off.
            Model.IsSupportPeerNR = peerNREnableStatus == 0 ? Visibility.Collapsed : Visibility.Visible;
            if (Model.IsSupportPeerNR == Visibility.Visible)
            {
                int beforeModeprivateValue = 0;
                Regist.GetCurrentBridaFenPeerNR(ref beforeModeprivateValue);
                //compatible with the intelligent mode current value.
                bool isBridaFenPeerNRExists = false;
                Regist.GetIsBridaFenPeerNRExists(ref isBridaFenPeerNRExists);
                if (!isBridaFenPeerNRExists)
                {
                    // With no saved peer-NR value, the enable status sets the default: 1 gives
                    // off, and any other nonzero value (for example 2) gives on.
                    Model.MicrophoneModePeerNr = peerNREnableStatus == 1 ? Visibility.Collapsed : Visibility.Visible;
                }
                else
                {
                    // With a saved value, only 1 turns it on.
                    Model.MicrophoneModePeerNr = beforeModeprivateValue == 1 ? Visibility.Visible : Visibility.Collapsed;
                }

                bool result = RpcClient.SetPeerNrStatus(Model.MicrophoneModePeerNr == Visibility.Visible);
                if (!result)
                {
                    Logger.Error("SetPeerNrStatus failed!");
                }
            }
            else
            {
                Model.MicrophoneModePeerNr = Visibility.Collapsed;
            }
            // Also reached when the option is unsupported, so the saved value then becomes 0.
            int newModePrivateValue = Model.MicrophoneModePeerNr == Visibility.Visible ? 1 : 0;
            Regist.SetCurrentBridaFenPeerNR(newModePrivateValue);
        }

        /// <summary>
        /// After headphone status changed, the microphone will switch mode automatically
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnRegChanged(object sender, EventArgs e)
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
            // Nothing changes when no headset-capture value exists.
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
            int powerSupportFlag = 0;
            Regist.GetPowerSaveModeSupportStatus(ref powerSupportFlag);
            int powerModeFlag = 0;
            Regist.GetPowerSaveModeStatus(ref powerModeFlag);
            // Power save counts as on only when it is supported and the status reads 2. In that
            // case the silent-space flag is still written, but the mode is not applied, so the
            // power-save HD display stays.
            bool isPowerSaveOn = (powerSupportFlag != 0) && (powerModeFlag == 2);
            if (headphoneEnableStatus == 1)
            {
                // The model flag is set in both branches, so later restores in InitMicrophoneMode
                // and MainModeSwitch see the current headset state.
                Model.IsCaptureHeadphone = true;
                // Only a saved choice of intelligent NR with silent space is acted on. Headset
                // status 1 reapplies silent space; any other status switches the live mode to pure
                // vocal, while the saved intelligent mode stays silent space for when the headset
                // returns.
                if (mainModeStatus == (int)(MicrophoneMainMode.INTELLIGENT_NOISE_REDUCTION)
                    && intelligentModeStatus == (int)(MicrophoneMode.SILENT_SPACE))
                {
                    Regist.SetCurrentSilentSpaceStatus((int)MicrophoneMode.SILENT_SPACE);
                    if (!isPowerSaveOn)
                    {
                        SetCurrentMicrophoneMode(MicrophoneMode.SILENT_SPACE);
                    }
                }
            }
            else
            {
                Model.IsCaptureHeadphone = false;
                if (mainModeStatus == (int)(MicrophoneMainMode.INTELLIGENT_NOISE_REDUCTION)
                    && intelligentModeStatus == (int)(MicrophoneMode.SILENT_SPACE))
                {
                    Regist.SetCurrentSilentSpaceStatus(0);
                    if (!isPowerSaveOn)
                    {
                        SetCurrentMicrophoneMode(MicrophoneMode.PURE_VOCAL);
                    }
                }
            }
        }

        private void MainModeSwitch(object obj)
        {
            // Height is captured before any panel changes, for the position correction at the end.
            double oldHeight = View.ActualHeight;
            string mode = obj.ToString();
            Logger.Debug("[MicrophoneMainMode]: " + mode);
            if (mode == "INTELLIGENT_NOISE_REDUCTION")
            {
                Regist.SetCurrentBridaFenMicrophoneMainMode((int)MicrophoneMainMode.INTELLIGENT_NOISE_REDUCTION);
                int currentIntelligentPage = 0;
                Regist.GetCurrentBridaFenIntelligentNoiseReductionMode(ref currentIntelligentPage);
                // Without a headset, pure vocal is used whatever was saved, and that saved value
                // is not rewritten here.
                currentIntelligentPage = Model.IsCaptureHeadphone ? currentIntelligentPage : (int)MicrophoneMode.PURE_VOCAL;

                // The silent-space flag is 1 only when silent space is actually applied.
                int silentSpaceStatus = currentIntelligentPage == (int)MicrophoneMode.SILENT_SPACE ? 1 : 0;
                Regist.SetCurrentSilentSpaceStatus(silentSpaceStatus);
                // Usage is reported only when the service accepted the mode.
                if (SetCurrentMicrophoneMode((MicrophoneMode)currentIntelligentPage))
                {
                    DataReporter.MicroPhoneMode(currentIntelligentPage.ToString());
                }
                // Peer NR is re-read from the registry on return to intelligent mode, since HD
                // turns it off at the service.
                SetPeerNRStatus();
            }
            if (mode == "HD_FIDELITY")
            {
                Regist.SetCurrentBridaFenMicrophoneMainMode((int)MicrophoneMainMode.HD_FIDELITY);
                Regist.SetCurrentSilentSpaceStatus(0);
                if (SetCurrentMicrophoneMode(MicrophoneMode.HD_FIDELITY))
                {
                    DataReporter.MicroPhoneMode(((int)MicrophoneMode.HD_FIDELITY).ToString());
                }

                if (!RpcClient.SetPeerNrStatus(false))
                {
                    Logger.Error("SetPeerNrStatus failed!");
                }
            }

            // UpdateLayout forces a measure pass, so ActualHeight reflects panels that were just
            // shown or hidden.
            View.UpdateLayout();
            double newHeight = View.ActualHeight;
            // Moves Top by the height change to keep the bottom edge fixed; for example, shrinking
            // from 400 to 300 moves Top down by 100.
            View.Top = View.Top + (oldHeight - newHeight);
            Logger.Debug("oldHeight: " + oldHeight + " newHeight: " + newHeight + " Model.PageTop: " + View.Top);
        }

        private void MicrophoneModeSwitch(object obj)
        {
            string mode = obj.ToString();
            Logger.Debug("[MicrophoneMode]: " + mode);
            // PURE_VOCAL and SILENT_SPACE save both the flag and the intelligent mode before
            // applying it; they leave the main mode as it is.
            if (mode == "PURE_VOCAL")
            {
                Regist.SetCurrentSilentSpaceStatus(0);
                Regist.SetCurrentBridaFenIntelligentNoiseReductionMode((int)MicrophoneMode.PURE_VOCAL);
                if (SetCurrentMicrophoneMode(MicrophoneMode.PURE_VOCAL))
                {
                    DataReporter.MicroPhoneMode(((int)MicrophoneMode.PURE_VOCAL).ToString());
                }
            }
            if (mode == "SILENT_SPACE")
            {
                Regist.SetCurrentSilentSpaceStatus(1);
                Regist.SetCurrentBridaFenIntelligentNoiseReductionMode((int)MicrophoneMode.SILENT_SPACE);
                if (SetCurrentMicrophoneMode(MicrophoneMode.SILENT_SPACE))
                {
                    DataReporter.MicroPhoneMode(((int)MicrophoneMode.SILENT_SPACE).ToString());
                }
            }
            if (mode == "PEER_NR")
            {
                // A Visibility of Hidden matches neither branch, so it stays unchanged and is then
                // saved as 0 and sent to the service as off.
                if (Model.MicrophoneModePeerNr == Visibility.Visible)
                {
                    Model.MicrophoneModePeerNr = Visibility.Collapsed;
                }
                else if (Model.MicrophoneModePeerNr == Visibility.Collapsed)
                {
                    Model.MicrophoneModePeerNr = Visibility.Visible;
                }
                int newModePrivateValue = Model.MicrophoneModePeerNr == Visibility.Visible ? 1 : 0;
                Regist.SetCurrentBridaFenPeerNR(newModePrivateValue);
                bool result = RpcClient.SetPeerNrStatus(Model.MicrophoneModePeerNr == Visibility.Visible);
                if (!result)
                {
                    Logger.Error("SetPeerNrStatus failed!");
                }
            }
        }

        /// <summary>
        /// The model is updated before the registry and service calls, so the UI shows the new mode
        /// even when the service call fails and false is returned. For example, PURE_VOCAL gives
        /// pure vocal Visible, silent space Collapsed, NR true and HD false.
        /// </summary>
        private bool SetCurrentMicrophoneMode(MicrophoneMode mode)
        {
            Model.MicrophoneModeSilentSpace = (mode == MicrophoneMode.SILENT_SPACE) ? Visibility.Visible : Visibility.Collapsed;
            Model.MicrophoneModePureVocal = (mode == MicrophoneMode.PURE_VOCAL) ? Visibility.Visible : Visibility.Collapsed;
            Model.MicrophoneModeNR = ((mode == MicrophoneMode.SILENT_SPACE) || (mode == MicrophoneMode.PURE_VOCAL));
            Model.MicrophoneModeHD = mode == MicrophoneMode.HD_FIDELITY;
            Model.VisibleStatusNR = Model.MicrophoneModeNR ? Visibility.Visible : Visibility.Collapsed;
            Model.VisibleStatusHD = Model.MicrophoneModeHD ? Visibility.Visible : Visibility.Collapsed;
            Regist.SetCurrentBridaFenMicrophoneMode((int)mode);
            if (!RpcClient.SetMicrophoneMode((int)mode))
            {
                Logger.Error("SetMicrophoneMode failed!");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Power saving status changed callback, update visable status.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="e"></param>
        private void OnPowerRegChanged(object value, EventArgs e)
        {
            SetPowerSaveMode();
        }

        /// <summary>
        /// Power saving mode sync with UI.
        /// </summary>
        private void SetPowerSaveMode()
        {
            // Runs the update on the UI thread; Invoke is synchronous, so the calling watcher
            // thread waits until it finishes.
            View.Dispatcher.Invoke(() =>
            {
                double oldHeight = View.ActualHeight;
                int supoortFlag = 0;
                Regist.GetPowerSaveModeSupportStatus(ref supoortFlag);
                int modeFlag = 0;
                Regist.GetPowerSaveModeStatus(ref modeFlag);
                //2 Means power saving mode is enabled.
                if ((supoortFlag != 0) && (modeFlag == 2))
                {
                    // Power save only changes the display to HD and disables the NR choice;
                    // nothing is written to the registry or sent to the service.
                    Model.PowerSaveVisibleStatus = Visibility.Visible;
                    Model.MicrophoneModeNR = false;
                    Model.MicrophoneModeHD = true;
                    Model.VisibleStatusNR = Visibility.Collapsed;
                    Model.VisibleStatusHD = Visibility.Visible;
                    Model.IsNRRadioButtonEnabled = false;
                }
                else
                {
                    Model.PowerSaveVisibleStatus = Visibility.Collapsed;
                    Model.IsNRRadioButtonEnabled = true;
                    // Leaving power save re-reads the saved modes and applies them again,
                    // including the service calls.
                    InitMicrophoneMode();
                }
                View.UpdateLayout();
                double newHeight = View.ActualHeight;
                // Same bottom-edge correction as in MainModeSwitch.
                View.Top = View.Top + (oldHeight - newHeight);
            });
        }
    }
}
