/*
 * A WPF user control that lets the user pick a screen mode (Mirror or Expand) and where cast audio
 * plays (pc or oppositeDevice), drawn as radio-style buttons whose state lives in each button's
 * SelectPic image name. SetOppossiteDeviceName labels the second audio option and then loads mode,
 * mute flag and audio target from the registry through CommonTools, storing the current mode and
 * audio device in CommonTools static fields. Clicks compare the chosen option with those stored
 * values; a new choice publishes a DevControlCmd through the event aggregator, reports the switch
 * and saves the choice by name. Hover, press and leave handlers only swap "enabled", "Hover" and
 * "Pressed" inside the current image names.
 */
using BelvaRel.Util;
using ZalneLio.Common;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using VelveNia.Core;
using VelveNia.Ctrl;
using WeltaVio.Common;

namespace ZalneLio.Views.ToolControls
{
    /// <summary>
    /// TVModeAudioExchange.xaml 的交互逻辑
    /// </summary>
    public partial class TvModeAudioExchange : UserControl
    {

        public TvModeAudioExchange()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Refreshes the whole control for a device. The order matters: GetModeStateFromReg calls
        /// ResetSelection, which re-enables both audio options, and only then does
        /// GetAudioMuteFromReg disable them when muted; reversing the two calls would leave the
        /// options enabled while muted.
        /// </summary>
        public void SetOppossiteDeviceName(string optionContent)
        {
            oppositeDevice.OptionContent = optionContent;
            GetModeStateFromReg();
            GetAudioMuteFromReg();
            GetAudioStateFromReg();
            SetAutoAudioPlayVisible();
        }


        private string ReplacePicPath(string basic, string repalce, string add)
        {
            var index = basic.IndexOf(repalce);
            if (index <= basic.Length && index > 0)
            {
                // Replace removes every occurrence, but only one copy of the new text is inserted,
                // so this works as a swap only when the searched text appears once.
                basic = basic.Replace(repalce, "");
                basic = basic.Insert(index, add);
            }

            return basic;
        }

        
        /// <summary>
        /// 重置选择状态
        /// </summary>
        public void ResetSelection()
        {
            // Restores both audio options to enabled and full opacity, undoing the dimmed state
            // GetAudioMuteFromReg sets when muted.
            pc.IsEnabled = true;
            pc.Opacity = 1;

            oppositeDevice.IsEnabled = true;
            oppositeDevice.Opacity = 1;
        }

        /// <summary>
        /// 设备音频是否可见
        /// </summary>
        private void SetAutoAudioPlayVisible()
        {
            // Collapsed rather than Hidden, so the label and both audio options also give up their
            // layout space when audio switching is unsupported.
            if (!CommonTools.IsSupportAudioSwitch())
            {
                audioText.Visibility = Visibility.Collapsed;
                pc.Visibility = Visibility.Collapsed;
                oppositeDevice.Visibility = Visibility.Collapsed;
            }
            else
            {
                audioText.Visibility = Visibility.Visible;
                pc.Visibility = Visibility.Visible;
                oppositeDevice.Visibility = Visibility.Visible;
            }
        }
        /// <summary>
        /// 显示模式
        /// </summary>
        private void GetModeStateFromReg()
        {
            // Both mode radios are cleared first so at most one ends up selected; a registry value
            // other than "0" or "1" leaves both unselected and ModeTypeDeviceCur unchanged.
            ResetBackPic("ic_Radio_Unselected_enabled@2x.png");
            string type = "0";
            CommonTools.ReadReg("Screen", "setting", "mode", out type);
            Logger.Debug("[TvModeAudioExchange] ReadReg Screen mode：" + type, "GetModeStateFromReg");
            // Called here so the audio options start enabled before the mute check in
            // GetAudioMuteFromReg runs.
            ResetSelection();
            switch (type)
            {
                // Registry value "0" maps to Mirror and MODE_COPY, "1" to Expand and MODE_EXTEN.
                case "0":
                    Mirror.SelectPic = "ic_Radio_Selected_enabled@2x.png";
                    CommonTools.ModeTypeDeviceCur = CommonTools.MODE_TYPE.MODE_COPY;
                    break;
                case "1":
                    Expand.SelectPic = "ic_Radio_Selected_enabled@2x.png";
                    CommonTools.ModeTypeDeviceCur = CommonTools.MODE_TYPE.MODE_EXTEN;
                    break;
                default:
                    break;
            }
        }


        /// <summary>
        /// 投屏设备音频的静音情况
        /// </summary>
        private void GetAudioMuteFromReg()
        {
            int mute = 0;
            CommonTools.GetCurrentpcmuteRegValue(ref mute);
            Logger.Debug($"[TvModeAudioExchange] GetCurrentpcmuteRegValue：{mute}", "GetAudioMuteFromReg");

            // Only a value of exactly 1 dims both audio options to 0.4 and disables them; any
            // other value leaves the state ResetSelection set.
            if (mute == 1)
            {
                pc.IsEnabled = false;
                pc.Opacity = 0.4;

                oppositeDevice.IsEnabled = false;
                oppositeDevice.Opacity = 0.4;
            }
        }


        /// <summary>
        /// 音频状态
        /// </summary>
        private void GetAudioStateFromReg()
        {
            // Same pattern as the mode: both cleared, then "0" selects pc with AUDIO_PLAY_PC and
            // "1" selects oppositeDevice with AUDIO_PLAY_PAD; any other value leaves both
            // unselected.
            pc.SelectPic = "ic_Radio_Unselected_enabled@2x.png";
            oppositeDevice.SelectPic = "ic_Radio_Unselected_enabled@2x.png";

            string type = "0";
            CommonTools.ReadReg("Screen", "setting", "audio", out type);
            Logger.Debug("[TvModeAudioExchange] ReadReg Screen audio：" + type, "GetAudioStateFromReg");

            switch (type)
            {
                case "0":
                    pc.SelectPic = "ic_Radio_Selected_enabled@2x.png";
                    CommonTools.AudioPlayDeviceCur = CommonTools.AUDIO_PLAY_DEVICE.AUDIO_PLAY_PC;
                    break;
                case "1":
                    oppositeDevice.SelectPic = "ic_Radio_Selected_enabled@2x.png";
                    CommonTools.AudioPlayDeviceCur = CommonTools.AUDIO_PLAY_DEVICE.AUDIO_PLAY_PAD;
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// 显示模式切换
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ModeMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Both mode radios are cleared first; clicking the mode that is already current just
            // reselects the sender and returns, so no command, report or save happens.
            ResetBackPic("ic_Radio_Unselected_enabled@2x.png");
            string name = (sender as MultiScExchangeButton).Name;
            var clickMode = CommonTools.GetModeContentByName(name);
            if (clickMode == CommonTools.ModeTypeDeviceCur)
            {
                (sender as MultiScExchangeButton).SelectPic = "ic_Radio_Selected_enabled@2x.png";
                return;
            }

            // Mirror sends "optModeDup" and Expand sends "optModeExtend"; any other sender name
            // returns early, leaving both radios unselected.
            switch (name)
            {
                // 镜像
                case "Mirror":
                    Mirror.SelectPic = "ic_Radio_Selected_enabled@2x.png";
                    OnPushTVDevFeatureStateChangedEvent("optModeDup");
                    break;
                // 拓展
                case "Expand":
                    Expand.SelectPic = "ic_Radio_Selected_enabled@2x.png";
                    OnPushTVDevFeatureStateChangedEvent("optModeExtend");
                    break;
                default:
                    return;
            }

            // ModeTypeDeviceCur is read before SetModeContentByName is called, so the report gets
            // the value held at click time first and the clicked mode second. These steps run even
            // when OnPushTVDevFeatureStateChangedEvent found no device and published nothing.
            DataReporter.ReportDisplayDeivceModeSwitch(((int)CommonTools.ModeTypeDeviceCur).ToString(),
                ((int)clickMode).ToString());
            CommonTools.SetModeContentByName(name);
        }
        /// <summary>
        /// 重置模式背景图片
        /// </summary>
        /// <param name="path"></param>
        private void ResetBackPic(string path)
        {
            // Sets both mode images to the same name; used to clear the selection before one mode
            // is marked.
            Mirror.SelectPic = path;
            Expand.SelectPic = path;
        }
        /// <summary>
        /// 显示模式Mouse Enter
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ModeMouseEnter(object sender, MouseEventArgs e)
        {
            //防止不停Enter
            Mirror.SelectPic = ReplacePicPath(Mirror.SelectPic, "Hover", "enabled");
            // Strips any Hover or Pressed state from both mode images so that only the button just
            // entered shows hover afterwards.
            Mirror.SelectPic = ReplacePicPath(Mirror.SelectPic, "Pressed", "enabled");
            Expand.SelectPic = ReplacePicPath(Expand.SelectPic, "Hover", "enabled");
            Expand.SelectPic = ReplacePicPath(Expand.SelectPic, "Pressed", "enabled");
            string name = (sender as MultiScExchangeButton).Name;
            switch (name)
            {
                // 镜像
                case "Mirror":
                    Mirror.SelectPic = ReplacePicPath(Mirror.SelectPic, "enabled", "Hover");
                    break;
                // 拓展
                case "Expand":
                    Expand.SelectPic = ReplacePicPath(Expand.SelectPic, "enabled", "Hover");
                    break;
                default:
                    break;
            }
        }

        private void ModeMouseLeave(object sender, MouseEventArgs e)
        {
            // Returns both mode images from Hover or Pressed to "enabled"; images already at
            // "enabled" pass through unchanged.
            Mirror.SelectPic = ReplacePicPath(Mirror.SelectPic, "Hover", "enabled");
            Mirror.SelectPic = ReplacePicPath(Mirror.SelectPic, "Pressed", "enabled");
            Expand.SelectPic = ReplacePicPath(Expand.SelectPic, "Hover", "enabled");
            Expand.SelectPic = ReplacePicPath(Expand.SelectPic, "Pressed", "enabled");
        }

        private void ModeMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Turns Hover into Pressed for the pressed button; an image not in its Hover state is
            // left as it is.
            string name = (sender as MultiScExchangeButton).Name;
            switch (name)
            {
                case "Mirror":
                    Mirror.SelectPic = ReplacePicPath(Mirror.SelectPic, "Hover", "Pressed");
                    break;
                case "Expand":
                    Expand.SelectPic = ReplacePicPath(Expand.SelectPic, "Hover", "Pressed");
                    break;
                default:
                    break;
            }
        }

        private void AudioMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Same flow as ModeMouseLeftButtonUp: clear both, and a click on the current audio
            // device only reselects it and returns.
            pc.SelectPic = "ic_Radio_Unselected_enabled@2x.png";
            oppositeDevice.SelectPic = "ic_Radio_Unselected_enabled@2x.png";

            string name = (sender as MultiScExchangeButton).Name;
            var clickAudio = CommonTools.GetAudioPlayDeviceByName(name);
            if (clickAudio == CommonTools.AudioPlayDeviceCur)
            {
                (sender as MultiScExchangeButton).SelectPic = "ic_Radio_Selected_enabled@2x.png";
                return;
            }

            // pc sends "optAudioPC" and oppositeDevice sends "optAudioPad"; other names return
            // with both radios cleared.
            switch (name)
            {
                case "pc":
                    pc.SelectPic = "ic_Radio_Selected_enabled@2x.png";
                    OnPushTVDevFeatureStateChangedEvent("optAudioPC");
                    break;
                case "oppositeDevice":
                    oppositeDevice.SelectPic = "ic_Radio_Selected_enabled@2x.png";
                    OnPushTVDevFeatureStateChangedEvent("optAudioPad");
                    break;
                default:
                    return;
            }

            // AudioPlayDeviceCur is read before SetAudioPlayRadioByName runs, so the report
            // receives the value at click time and the clicked device.
            DataReporter.ReportDisplayDeivceAudioSwitch(((int)CommonTools.AudioPlayDeviceCur).ToString(),
                ((int)clickAudio).ToString());
            CommonTools.SetAudioPlayRadioByName(name);
        }

        private void AudioMouseEnter(object sender, MouseEventArgs e)
        {
            // Clears hover and pressed from both audio images before marking the entered one,
            // mirroring ModeMouseEnter.
            pc.SelectPic = ReplacePicPath(pc.SelectPic, "Hover", "enabled");
            pc.SelectPic = ReplacePicPath(pc.SelectPic, "Pressed", "enabled");
            oppositeDevice.SelectPic = ReplacePicPath(oppositeDevice.SelectPic, "Hover", "enabled");
            oppositeDevice.SelectPic = ReplacePicPath(oppositeDevice.SelectPic, "Pressed", "enabled");

            string name = (sender as MultiScExchangeButton).Name;
            switch (name)
            {
                case "pc":
                    pc.SelectPic = ReplacePicPath(pc.SelectPic, "enabled", "Hover");
                    break;
                case "oppositeDevice":
                    oppositeDevice.SelectPic = ReplacePicPath(oppositeDevice.SelectPic, "enabled", "Hover");
                    break;
                default:
                    break;
            }
        }

        private void AudioMouseLeave(object sender, MouseEventArgs e)
        {
            // Restores both audio images to their "enabled" names when the pointer leaves.
            pc.SelectPic = ReplacePicPath(pc.SelectPic, "Hover", "enabled");
            pc.SelectPic = ReplacePicPath(pc.SelectPic, "Pressed", "enabled");
            oppositeDevice.SelectPic = ReplacePicPath(oppositeDevice.SelectPic, "Hover", "enabled");
            oppositeDevice.SelectPic = ReplacePicPath(oppositeDevice.SelectPic, "Pressed", "enabled");
        }

        private void AudioMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Pressed state is derived from Hover, so a press without a prior enter leaves the
            // image unchanged.
            string name = (sender as MultiScExchangeButton).Name;
            switch (name)
            {
                case "pc":
                    pc.SelectPic = ReplacePicPath(pc.SelectPic, "Hover", "Pressed");
                    break;
                case "oppositeDevice":
                    oppositeDevice.SelectPic = ReplacePicPath(oppositeDevice.SelectPic, "Hover", "Pressed");
                    break;
                default:
                    break;
            }
        }
        
        /// <summary>
        /// 切换投屏设备拓展功能
        /// </summary>
        /// <param name="switchType"></param>
        private void OnPushTVDevFeatureStateChangedEvent(string switchType)
        {
            Logger.Debug("In:" + switchType, "OnPushTVDevFeatureStateChangedEvent");
            // Picks the first tool device of type TC7_PC_DUP whose status is not ONLINE_WAKEUP;
            // the choice string is sent only to that one device.
            ToolDevVM curDev = Singleton<CastViewDataExchange>.GetInstance.toolDevList
                .Where(s => s.DeviceTypeW == HwMdcClientW.DeviceTypeW.TC7_PC_DUP && 
                s.ConnectStatus != HwMdcClientW.DeviceStateW.ONLINE_WAKEUP).FirstOrDefault();
            // With no matching device the method only logs and returns, while the calling click
            // handler has already changed the radio images and still reports and saves the choice.
            if (curDev == null)
            {
                Logger.Warn("[TvModeAudioExchange] curDev is null", "OnPushTVDevFeatureStateChangedEvent");
                return;
            }

            Logger.Debug($"[TvModeAudioExchange] Current DeviceName:{curDev.DeviceName},DeviceType:{curDev.DeviceTypeW}," 
                + $"ConnectStatus:{curDev.ConnectStatus}", "OnPushTVDevFeatureStateChangedEvent");
            HwMdcClientW.DevFeatureStateInfoW devFeatureStateInfo = null;
            // The feature state is always STATE_ON; the actual choice travels in the ext info
            // string passed as switchType, such as "optModeExtend" or "optAudioPad".
            HwMdcClientW.FeatureStateW state = HwMdcClientW.FeatureStateW.STATE_ON;
            devFeatureStateInfo = new HwMdcClientW.DevFeatureStateInfoW(HwMdcClientW.DevFeatureW.FEATURE_PC_SCREEN, state, switchType);
            Logger.Debug("Push CurTVDev DevFeatureId:" + devFeatureStateInfo.GetDevFeature() + " FeatureStateW:" + state + " switchType:" + 
                devFeatureStateInfo.GetExtInfo(),
                "OnPushTVDevFeatureStateChangedEvent");
            // The change is published as a DEV_CONTROL_CMD_CHG_STATE command addressed by the
            // device's DevId, through the shared event aggregator.
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<DevControlEvent>().Publish(
                new DevControlCmd(HwMdcClientW.DevControlCmdW.DEV_CONTROL_CMD_CHG_STATE, curDev.DevId, devFeatureStateInfo));
            Logger.Debug($"[{switchType}] Publish ToolDevFeatureStateChangedEvent", "OnPushTVDevFeatureStateChangedEvent");
        }
    }
}
