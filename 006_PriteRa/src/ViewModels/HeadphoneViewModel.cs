/*
 * Keeps the headphone sound mode and a sound-preview (audition) player in step with the registry
 * and an RPC service. Init reads the headset enable flag and the stored mode, and pushes the mode
 * through RpcClient. It also creates the MediaPlayer and subscribes to registry-change and power
 * notifications, and Uninit removes those subscriptions and ends any preview. Init must therefore
 * run before either command is used. The mode-switch command stops any preview, then stores and
 * pushes the new mode. The audition command starts a preview, switches its mode, toggles its
 * effect, or pauses and resumes it, and AuditionOver closes the player and resets preview state.
 */
using PriteRa.Common;
using CommandBase = SmartSound.Common.CommandBase;
using PriteRa.Models;
using System;
using System.Windows.Media;

namespace PriteRa.ViewModels
{
    internal class HeadphoneViewModel
    {
        /// <summary>
        /// Parameterless delegate so AuditionOver can be queued on the media player's dispatcher
        /// from the registry and power handlers.
        /// </summary>
        private delegate void MediaStop();
        public HeadphoneModel Model { get; set; }
        public CommandBase HeadphoneModeSwitchCommand { get; set; }
        public CommandBase AuditionCommand { get; set; }
        private RegistryWatcher monitor;
        private PowerRegisterNotification powerRegister;

        public HeadphoneViewModel()
        {
            HeadphoneModeSwitchCommand = new CommandBase((o) => HeadphoneModeSwitch(o));
            AuditionCommand = new CommandBase((o) => OnAudition(o));
            Model = new HeadphoneModel();
        }

        public void Init()
        {
            // Runs before Model.Media exists, so the null check in SetHeadphoneEnableStatus skips
            // stopping a preview on this first call.
            SetHeadphoneEnableStatus();
            monitor = new RegistryWatcher("HKEY_LOCAL_MACHINE", "SOFTWARE\\HWAudio\\Headset");
            monitor.RegChanged += OnRegChanged;
            monitor.Start();

            // The value defaults to 1, and anything outside 1..3 is clamped back to 1 before the
            // cast; for example, a stored 0 or 5 becomes 1.
            int mode = 1;
            Regist.GetCurrentBridaFenHeadphoneMode(ref mode);
            mode = (mode <= 0 || mode > 3) ? 1 : mode;
            Model.CurHeadphoneMode = (HeadphoneModel.HeadphoneMode)mode;
            // The clamped mode is pushed even when it equals the stored value; a failed call is
            // only logged and Init carries on.
            if (!RpcClient.SetHeadphoneMode(mode))
            {
                Logger.Error("SetHeadphoneMode Failed!", "Init");
            }

            Model.Media = new MediaPlayer();
            Model.Media.MediaOpened += OnMediaOpen;
            Model.IsAuditionPlaying = false;
            Model.AuditionMode = HeadphoneModel.HeadphoneMode.DEFAULT;
            Model.IsAuditionEffectOpen = false;
            Model.IsAuditionPaused = false;

            // Subscribed after Media is created, because OnPowerRegister dereferences Model.Media
            // whenever a preview is playing.
            powerRegister = new PowerRegisterNotification();
            powerRegister.PowerRegister += OnPowerRegister;
            powerRegister.Start();
        }

        /// <summary>
        /// Handlers are detached before each watcher is disposed, and the fields are nulled so a
        /// second Uninit skips them.
        /// </summary>
        public void Uninit()
        {
            if (monitor != null)
            {
                monitor.RegChanged -= OnRegChanged;
                Logger.Warn("Headphone Monitor Release", "Uninit");
                monitor.Dispose();
                monitor = null;
            }
            if (powerRegister != null)
            {
                powerRegister.PowerRegister -= OnPowerRegister;
                Logger.Warn("Headphone PowerRegister Release", "Uninit");
                powerRegister.Dispose();
                powerRegister = null;
            }
            Logger.Warn("Headphone Uninit", "Uninit");
            // Must run before Media is nulled, since AuditionOver closes Model.Media while a
            // preview is active.
            AuditionOver();
            Model.Media = null;
            GC.Collect();
        }

        /// <summary>
        /// obj is the mode name as a string. Any preview is stopped first, and an unknown name or
        /// the mode already in use changes nothing else.
        /// </summary>
        private void HeadphoneModeSwitch(object obj)
        {
            string modeStr = obj.ToString();
            Logger.Warn("Change HeadphoneMode To: " + modeStr, "HeadphoneModeSwitch");
            AuditionOver();
            if (modeStr == "HD_FIDELITY" && Model.CurHeadphoneMode != HeadphoneModel.HeadphoneMode.HD_FIDELITY)
            {
                SetCurrentHeadphoneMode(HeadphoneModel.HeadphoneMode.HD_FIDELITY);
            }
            if (modeStr == "STRONG_BASS" && Model.CurHeadphoneMode != HeadphoneModel.HeadphoneMode.STRONG_BASS)
            {
                SetCurrentHeadphoneMode(HeadphoneModel.HeadphoneMode.STRONG_BASS);
            }
            if (modeStr == "SOUND_FIELD" && Model.CurHeadphoneMode != HeadphoneModel.HeadphoneMode.SOUND_FIELD)
            {
                SetCurrentHeadphoneMode(HeadphoneModel.HeadphoneMode.SOUND_FIELD);
            }
        }
        /// <summary>
        /// The order is model, then registry, then RPC. Model and registry keep the new mode even
        /// if the RPC call fails, and only a successful call is reported, with kind 0.
        /// </summary>
        private void SetCurrentHeadphoneMode(HeadphoneModel.HeadphoneMode mode)
        {
            Model.CurHeadphoneMode = mode;
            Regist.SetCurrentBridaFenHeadphoneMode((int)mode);
            if (!RpcClient.SetHeadphoneMode((int)mode))
            {
                Logger.Error("SetHeadphoneMode Failed!", "SetCurrentHeadphoneMode");
                return;
            }
            DataReporter.ReportModeSwitchOrAudition("Headphone", (int)mode, 0);
        }

        /// <summary>
        /// Expects object[] {mode, effect flag, check number}, where the first two are unboxed as
        /// int and so must be boxed ints or HeadphoneMode values.
        /// </summary>
        private void OnAudition(object obj)
        {
            Logger.Warn("[HeadphoneAudition]OnAudition", "OnAudition");
            object[] parm = (object[])obj;
            if (parm.Length < 3)
            {
                Logger.Error("[MicrophoneAudition]OnAudition parameter nums error!", "OnAudition");
                return;
            }
            HeadphoneModel.HeadphoneMode mode = (HeadphoneModel.HeadphoneMode)parm[0];
            // The code sent to the service is mode times flag, so a flag of 0 gives 0 for every
            // mode, while mode 2 with flag 1 gives 2.
            int auditionMode = (int)parm[0] * (int)parm[1];
            // Any parm[1] other than a boxed int 0 counts as effect on.
            bool b = parm[1].Equals(0) ? false : true;
            Model.AuditionCheckNumber = (int)parm[2];
            Logger.Warn("[HeadphoneAudition]Mode: " + mode.ToString() + " State: " + b.ToString(), "OnAudition");
            if (!Model.IsAuditionPlaying)
            {
                //开始试听
                Logger.Warn("[HeadphoneAudition]Audition To Play!", "OnAudition");
                
                ChangeModelState(mode, b);
                ChangeAuditionSoundEffect(auditionMode);
                AuditionPlay(mode);
            }
            else
            {
                //切换模式
                if (Model.AuditionMode != mode)
                {
                    Logger.Warn("[HeadphoneAudition]Change Mode!", "OnAudition");
                    // The previous mode's file is closed before the new one is opened.
                    Model.Media.Close();
                    ChangeModelState(mode, b);
                    ChangeAuditionSoundEffect(auditionMode);
                    AuditionPlay(mode);
                }
                else
                {
                    // Same mode with a different effect flag only re-sends the effect, and a
                    // paused preview resumes rather than staying paused.
                    if (Model.IsAuditionEffectOpen != b)
                    {
                        //状态切换
                        Logger.Warn("[HeadphoneAudition]Change Effect!", "OnAudition");
                        ChangeModelState(mode, b);
                        ChangeAuditionSoundEffect(auditionMode);
                        if (Model.IsAuditionPaused)
                        {
                            Model.IsAuditionPaused = false;
                            Model.Media.Play();
                        }
                        return;
                    }
                    //暂停/继续
                    AuditionPauseOrContinue(auditionMode);
                }
            }
        }

        /// <summary>
        /// Resume re-sends the effect because pausing told the service the audition was over and
        /// zeroed the check number.
        /// </summary>
        private void AuditionPauseOrContinue(int auditionMode)
        {
            if (Model.IsAuditionPaused)
            {
                Logger.Warn("[HeadphoneAudition]Continue!", "AuditionPauseOrContinue");
                //继续播放
                ChangeAuditionSoundEffect(auditionMode);
                Model.Media.Play();
            }
            else
            {
                Logger.Warn("[HeadphoneAudition]Pause!", "AuditionPauseOrContinue");
                //暂停播放
                Model.Media.Pause();
                Model.AuditionCheckNumber = 0;
                if (!RpcClient.NotifyAuditionOver())
                {
                    Logger.Error("[HeadphoneAudition]NotifyAuditionOver Failed!", "AuditionPauseOrContinue");
                }
            }
            // Flipped after either branch, so the next call with unchanged mode and flag does the
            // opposite action.
            Model.IsAuditionPaused = !Model.IsAuditionPaused;
        }

        /// <summary>
        /// A failure is logged and not reported; success is reported with kind 1, while mode
        /// switches use kind 0.
        /// </summary>
        private void ChangeAuditionSoundEffect(int auditionMode)
        {
            if (!RpcClient.SetHeadphoneAuditionMode(auditionMode))
            {
                Logger.Error("[HeadphoneAudition]SetHeadphoneAuditionMode Failed!", "ChangeAuditionSoundEffect");
                return;
            }
            DataReporter.ReportModeSwitchOrAudition("Headphone", auditionMode, 1);
        }

        private void ChangeModelState(HeadphoneModel.HeadphoneMode mode, bool state)
        {
            // Set before the file is opened, so a later AuditionOver sees an active preview and
            // closes it.
            Model.IsAuditionPlaying = true;
            Model.AuditionMode = mode;
            Model.IsAuditionEffectOpen = state;
        }

        private void AuditionPlay(HeadphoneModel.HeadphoneMode mode)
        {
            // The file path is looked up in PlayList by mode and played from its start.
            Model.Media.Open(new Uri(Model.PlayList[mode]));
            Model.Media.Play();
            Model.Media.MediaEnded += OnMediaEnded;
            Logger.Warn("[HeadphoneAudition]Audition Played", "AuditionPlay");
        }

        /// <summary>
        /// Each time a preview file opens, the player is set to full volume and unmuted.
        /// </summary>
        private void OnMediaOpen(object sender, EventArgs e)
        {
            MediaPlayer media = sender as MediaPlayer;
            media.Volume = 1 ;
            Model.Media.IsMuted = false;
        }

        private void OnMediaEnded(object sender, EventArgs e)
        {
            Logger.Warn("[HeadphoneAudition]Media End", "OnMediaEnded");
            AuditionOver();
        }

        /// <summary>
        /// Does nothing unless a preview is active, which lets mode switches and Uninit call it
        /// unconditionally. A failed notification is logged, and the player is still closed and its
        /// state reset.
        /// </summary>
        private void AuditionOver()
        {
            if (Model.IsAuditionPlaying)
            {
                Logger.Warn("[HeadphoneAudition]Audition Over!", "AuditionOver");
                if (!RpcClient.NotifyAuditionOver())
                {
                    Logger.Error("[HeadphoneAudition]NotifyAuditionOver failed!", "AuditionOver");
                }
                Model.Media.Close();
                Model.IsAuditionPlaying = false;
                Model.AuditionCheckNumber = 0;
            }
        }

        private void OnRegChanged(object sender, EventArgs e)
        {
            Logger.Warn("[RenderDeviceChanged]Headset Enable Status Registry Changed", "OnRegChanged");
            SetHeadphoneEnableStatus();
        }

        /// <summary>
        /// Status 1 means a headset is present, which sets IsHeadphone and collapses VisibleStatus.
        /// Any other value, including the initial 0 if the read leaves it unchanged, stops a
        /// preview and makes VisibleStatus visible.
        /// </summary>
        private void SetHeadphoneEnableStatus()
        {
            int status = 0;
      
            Regist.GetCurrentHeadsetEnableStatus(ref status);
            Logger.Warn("[RenderDeviceChanged]HeadsetStatus = " + status, "SetHeadphoneEnableStatus");
            if (status == 1)
            {
                Model.IsHeadphone = true;
                Model.VisibleStatus = System.Windows.Visibility.Collapsed;
            }
            else
            {
                if (Model.Media != null)
                {
                    Logger.Warn("[RenderDeviceChanged]Headphone AuditionOver", "SetHeadphoneEnableStatus");
                    MediaStop stop = AuditionOver;
                    // Queued on the player's dispatcher instead of being called directly, so the
                    // MediaPlayer is only touched on the thread that owns it.
                    Model.Media.Dispatcher.BeginInvoke(stop);
                }
                Model.IsHeadphone = false;
                Model.VisibleStatus = System.Windows.Visibility.Visible;
            }
        }

        private void OnPowerRegister(object sender, EventArgs e)
        {
            // The check reads IsAuditionPlaying on the notifying thread, and the queued
            // AuditionOver checks it again on the dispatcher.
            if (Model.IsAuditionPlaying)
            {
                Logger.Warn("[PowerRegister]Headphone AuditionOver", "OnPowerRegister");
                MediaStop stop = AuditionOver;
                Model.Media.Dispatcher.BeginInvoke(stop);
            }
        }
    }
}
