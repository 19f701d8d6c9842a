/*
 * Drives the speaker page: it keeps the selected sound mode in step with the registry and
 * RpcClient, plays preview clips through a MediaPlayer, and shows or hides the page according to
 * the default output device. The constructor only builds the two commands and the model. Init must
 * run before any command fires, since it creates the player, subscribes to device, registry and
 * power events and restores the saved mode; Uninit undoes those steps. OnAudition reads the
 * model's preview flags to decide whether to start, switch, re-apply an effect or toggle pause.
 */
using System;
using System.Windows;
using System.Windows.Media;

using PriteRa.Common;
using CommandBase = SmartSound.Common.CommandBase;
using PriteRa.Models;

namespace PriteRa.ViewModels
{
    class SpeakerViewModel
    {
        private RegistryWatcher monitor;

        private PowerRegisterNotification powerRegister;

        public SpeakerModel Model
        {
            get; set;
        }

        public CommandBase SpeakerModeSwitchCommand
        {
            get; set;
        }

        public CommandBase AuditionCommand
        {
            get; set;
        }

        public SpeakerViewModel()
        {
            // 切换模式
            SpeakerModeSwitchCommand = new CommandBase(SpeakerModeSwitch);

            // 试听
            AuditionCommand = new CommandBase(OnAudition);

            Model = new SpeakerModel();
        }

        /// <summary>
        /// Applies visibility for the current output device before subscribing to its change event,
        /// then watches the Headset registry key so that a change to the headset flag re-evaluates
        /// it too.
        /// </summary>
        public void Init()
        {
            SetSpeakerEnableStatus(Wraper.GetBridaFenWraper().GetInitRenderDeviceType());

            // 添加监听默认设备变化的委托
            Wraper.GetBridaFenWraper().OnDefaultRenderDevChanged += OnRenderDeviceChanged;

            monitor = new RegistryWatcher("HKEY_LOCAL_MACHINE", @"SOFTWARE\HWAudio\Headset");
            monitor.RegChanged += OnRegChanged;
            monitor.Start();

            // The saved mode falls back to 1 when it lies outside 1..3: 0 or 5 become 1, while 2
            // is kept. An RPC failure is only logged, so the model can show a mode the service did
            // not accept.
            int value = 1;
            Regist.GetCurrentBridaFenSpeakerMode(ref value);
            value = (value <= 0 || value > 3) ? 1 : value;
            Model.CurSpeakerMode = (SpeakerModel.SpeakerMode)value;
            if (!RpcClient.SetSpeakerMode(value))
            {
                Logger.Error("SetSpeakerMode Failed!");
            }

            Model.Media = new MediaPlayer();
            Model.Media.MediaOpened += OnMediaOpen;

            Model.IsAuditionPlaying = false;
            Model.AuditionMode = SpeakerModel.SpeakerMode.DEFAULT;
            Model.IsAuditionEffectOpen = false;
            Model.IsAuditionPaused = false;

            powerRegister = new PowerRegisterNotification();
            powerRegister.PowerRegister += OnPowerRegister;
            powerRegister.Start();
        }

        /// <summary>
        /// Each event is detached before its source is disposed and nulled, so a second Uninit
        /// skips those blocks. AuditionOver runs before Media is cleared because it closes the
        /// player through Model.Media.
        /// </summary>
        public void Uninit()
        {
            Wraper.GetBridaFenWraper().OnDefaultRenderDevChanged -= OnRenderDeviceChanged;

            if (monitor != null)
            {
                Logger.Warn("Speaker Monitor Release");
                monitor.RegChanged -= OnRegChanged;
                monitor.Dispose();
                monitor = null;
            }

            if (powerRegister != null)
            {
                Logger.Warn("Speaker PowerRegister Release");
                powerRegister.PowerRegister -= OnPowerRegister;
                powerRegister.Dispose();
                powerRegister = null;
            }

            Logger.Warn("Speaker Uninit");

            // 释放资源
            AuditionOver();
            Model.Media = null;

            GC.Collect();
        }

        /// <summary>
        /// Any preview is stopped first, even for an unknown name. The mode then changes only when
        /// obj's text is SMART_VOICE, STRONG_BASS or SOUND_FIELD and differs from the current mode,
        /// so picking the active mode again writes nothing.
        /// </summary>
        private void SpeakerModeSwitch(object obj)
        {
            string msg = obj.ToString();
            Logger.Warn("Change SpeackerMode To: " + msg);

            AuditionOver();

            if (msg == "SMART_VOICE" &&
                Model.CurSpeakerMode != SpeakerModel.SpeakerMode.SMART_VOICE)
            {
                SetCurrentSpeakerMode(SpeakerModel.SpeakerMode.SMART_VOICE);
            }
            if (msg == "STRONG_BASS" &&
                Model.CurSpeakerMode != SpeakerModel.SpeakerMode.STRONG_BASS)
            {
                SetCurrentSpeakerMode(SpeakerModel.SpeakerMode.STRONG_BASS);
            }
            if (msg == "SOUND_FIELD" &&
                Model.CurSpeakerMode != SpeakerModel.SpeakerMode.SOUND_FIELD)
            {
                SetCurrentSpeakerMode(SpeakerModel.SpeakerMode.SOUND_FIELD);
            }
        }

        /// <summary>
        /// Updates the model, then the registry, then the service. The registry is written even if
        /// the RPC then fails, and in that case the switch is logged but not reported.
        /// </summary>
        private void SetCurrentSpeakerMode(SpeakerModel.SpeakerMode mode)
        {
            Model.CurSpeakerMode = mode;

            // 注册表写入当前状态
            Regist.SetCurrentBridaFenSpeakerMode((int)mode);

            if (!RpcClient.SetSpeakerMode((int)mode))
            {
                Logger.Error("SetSpeakerMode Failed!");
                return;
            }

            // 数据上报
            DataReporter.ReportModeSwitchOrAudition("Speaker", (int)mode, 0);
        }

        private void OnAudition(object obj)
        {
            Logger.Warn("[SpeackerAudition]OnAudition");

            // param holds the mode, the effect state and the check number. The effect code is mode
            // times state: mode value 2 with state 1 gives 2, and any mode with state 0 gives 0.
            // Any nonzero state counts as on.
            object[] param = obj as object[];
            if (param.Length < 3)
            {
                Logger.Error("[SpeackerAudition]OnAudition parameter nums error!");
                return;
            }
            SpeakerModel.SpeakerMode mode = (SpeakerModel.SpeakerMode)param[0];
            int auditionMode = (int)param[0] * (int)param[1];
            bool state = !param[1].Equals(0);

            // 获取试听事件过来的checknumber
            Model.AuditionCheckNumber = (int)param[2];

            Logger.Warn("[SpeackerAudition]Mode: " + mode.ToString() + " State: " + state.ToString());

            // If nothing is playing, the clip starts. If the mode differs, the current clip is
            // closed and the new one starts. If only the effect changed, the effect is re-sent and
            // playback resumes if paused. Otherwise the request toggles pause.
            if (!Model.IsAuditionPlaying)
            {
                Logger.Warn("[SpeackerAudition]Audition To Play!");

                ChangeModelState(mode, state);
                ChangeAuditionSoundEffect(auditionMode);

                AuditionPlay(mode);
            }
            else if (Model.AuditionMode != mode)
            {
                Logger.Warn("[SpeackerAudition]Change Mode!");

                Model.Media.Close();

                ChangeModelState(mode, state);
                ChangeAuditionSoundEffect(auditionMode);

                AuditionPlay(mode);
            }
            else if (Model.IsAuditionEffectOpen != state)
            {
                Logger.Warn("[SpeackerAudition]Change Effect!");

                ChangeModelState(mode, state);
                ChangeAuditionSoundEffect(auditionMode);

                if (Model.IsAuditionPaused)
                {
                    Model.Media.Play();
                    Model.IsAuditionPaused = false;
                }
            }
            else
            {
                AuditionPauseOrContinue(auditionMode);
            }
        }

        /// <summary>
        /// Resuming re-sends the effect before playing; pausing clears the check number and tells
        /// the service the preview is over. The paused flag is flipped last in both cases.
        /// </summary>
        private void AuditionPauseOrContinue(int auditionMode)
        {
            if (Model.IsAuditionPaused)
            {
                Logger.Warn("[SpeackerAudition]Continue!");
                ChangeAuditionSoundEffect(auditionMode);
                Model.Media.Play();
            }
            else
            {
                Model.Media.Pause();
                Model.AuditionCheckNumber = 0;
                Logger.Warn("[SpeackerAudition]Pause!");

                if (!RpcClient.NotifyAuditionOver())
                {
                    Logger.Error("[SpeackerAudition]NotifyAuditionOver Failed!");
                }
            }
            Model.IsAuditionPaused = !Model.IsAuditionPaused;
        }

        /// <summary>
        /// The third report argument is 1 here and 0 in SetCurrentSpeakerMode; a failed RPC returns
        /// before reporting.
        /// </summary>
        private void ChangeAuditionSoundEffect(int auditionMode)
        {
            if (!RpcClient.SetSpeakerAuditionMode(auditionMode))
            {
                Logger.Error("[SpeackerAudition]SetSpeakerAuditionMode Failed!");
                return;
            }

            // 数据上报
            DataReporter.ReportModeSwitchOrAudition("Speaker", auditionMode, 1);
        }

        private void ChangeModelState(SpeakerModel.SpeakerMode mode, bool state)
        {
            Model.IsAuditionPlaying = true;
            Model.AuditionMode = mode;
            Model.IsAuditionEffectOpen = state;
        }

        /// <summary>
        /// Opens the clip for mode from PlayList, which throws if the mode has no entry, then
        /// starts playback and hooks OnMediaEnded so the end of the clip runs AuditionOver.
        /// </summary>
        private void AuditionPlay(SpeakerModel.SpeakerMode mode)
        {
            Model.Media.Open(new Uri(Model.PlayList[mode]));
            Model.Media.Play();
            Model.Media.MediaEnded += OnMediaEnded;

            Logger.Warn("[SpeackerAudition]Audition Play!");
        }

        /// <summary>
        /// Sets full volume and unmutes each time the player finishes opening a clip.
        /// </summary>
        private void OnMediaOpen(object sender, EventArgs e)
        {
            MediaPlayer mediaPlayer = sender as MediaPlayer;
            mediaPlayer.Volume = 1.0;
            Model.Media.IsMuted = false;
        }

        private void OnMediaEnded(object sender, EventArgs e)
        {
            Logger.Warn("[SpeackerAudition]Media End");
            AuditionOver();
        }

        /// <summary>
        /// Does nothing unless a preview is marked playing, so repeated calls have no further
        /// effect. Otherwise it notifies the service, closes the player, and resets the playing
        /// flag and check number, leaving IsAuditionPaused as it was.
        /// </summary>
        private void AuditionOver()
        {
            if (Model.IsAuditionPlaying)
            {
                Logger.Warn("[SpeackerAudition]Audition Over!");

                if (!RpcClient.NotifyAuditionOver())
                {
                    Logger.Error("[SpeackerAudition]NotifyAuditionOver Failed!");
                }

                Model.Media.Close();
                Model.IsAuditionPlaying = false;
                Model.AuditionCheckNumber = 0;
            }
        }

        private void OnRenderDeviceChanged(string devType)
        {
            Logger.Warn("[RenderDeviceChanged]Default Render Device Changed");

            SetSpeakerEnableStatus(devType);
        }

        private void OnRegChanged(object sender, EventArgs e)
        {
            Logger.Warn("[RenderDeviceChanged]Headset Enable Status Registry Changed");

            SetSpeakerEnableStatus(Wraper.GetBridaFenWraper().GetInitRenderDeviceType());
        }

        /// <summary>
        /// The speaker modes apply (IsNativeSpeaker) only when no headset is flagged and the native
        /// device is the default output; VisibleStatus shows the page's "not in use" notice
        /// otherwise, and a running preview is stopped.
        /// </summary>
        private void SetSpeakerEnableStatus(string devType)
        {
            int headsetEnable = 0;
            Regist.GetCurrentHeadsetEnableStatus(ref headsetEnable);

            Logger.Warn($"[RenderDeviceChanged]HeadsetStatus = {headsetEnable}, DevType = {devType}");

            // For example, a headset flag of 0 with devType equal to NATIVE_AUDIO_DEVICE enables
            // the speaker modes, while a flag of 1 with the native device still disables them.
            if (headsetEnable == 0 && devType == Wraper.NATIVE_AUDIO_DEVICE)
            {
                Model.IsNativeSpeaker = true;
                Model.VisibleStatus = Visibility.Collapsed;
            }
            else
            {
                // 试听取消
                if (Model.Media != null)
                {
                    Logger.Warn("[RenderDeviceChanged]Speaker AuditionOver");

                    // AuditionOver is queued with BeginInvoke on the dispatcher that owns the
                    // MediaPlayer, which, being a DispatcherObject, must be used from that thread;
                    // the call returns without waiting.
                    MediaStop mediaStop = new MediaStop(this.AuditionOver);
                    Model.Media.Dispatcher.BeginInvoke(mediaStop);
                }

                Model.IsNativeSpeaker = false;
                Model.VisibleStatus = Visibility.Visible;
            }
        }

        /// <summary>
        /// Stops a preview only if one is playing, using the same queued AuditionOver as a device
        /// change.
        /// </summary>
        private void OnPowerRegister(object sender, EventArgs e)
        {
            if (Model.IsAuditionPlaying)
            {
                Logger.Warn("[PowerRegister]Speaker AuditionOver");

                MediaStop mediaStop = new MediaStop(this.AuditionOver);
                Model.Media.Dispatcher.BeginInvoke(mediaStop);
            }
        }

        /// <summary>
        /// A parameterless delegate type used to pass AuditionOver to Dispatcher.BeginInvoke.
        /// </summary>
        private delegate void MediaStop();
    }
}
