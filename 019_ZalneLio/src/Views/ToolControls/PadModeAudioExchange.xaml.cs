/*
 * Drives a pad control panel with two radio groups: a display mode (Mirror, Expand or Share) and
 * an audio output (pc or the opposite device). SetOppossiteDeviceName is the refresh entry point.
 * It reads the saved mode and audio choice from the current user's registry, greys out the audio
 * buttons in Share mode or when the PC is muted, and shows the audio group only where audio
 * switching is supported. A click that picks a new option publishes a pad-mode feature command
 * through the Prism event aggregator to the first connected pad, reports the switch, and passes
 * the button name to CommonTools. Hover and press feedback swaps the words Hover, Pressed and
 * enabled inside each button's SelectPic image name.
 */
using HwMdcClientW;
using ZalneLio.Common;
using VelveNia.Core;
using BelvaRel.Util;
using Microsoft.Win32;
using Prism.Events;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WeltaVio.Common;
using VelveNia.Ctrl;
namespace ZalneLio.Views.ToolControls
{
    /// <summary>
    /// Interaction logic for PadModeAudioExchange.xaml
    /// </summary>
    public partial class PadModeAudioExchange : UserControl
    {
        public PadModeAudioExchange()
        {
            InitializeComponent();

        }

        /// <summary>
        /// 刷新当前授权设备
        /// </summary>
        public void SetOppossiteDeviceName(string optionContent)
        {
            oppositeDevice.OptionContent = optionContent;
            GetModeStateFromReg();
            // The mute check must run after the mode read. For Mirror and Expand, the mode read
            // calls ResetSelection, which re-enables the audio buttons, so running the mute check
            // first would have its dimming undone.
            GetAudioMuteFromReg();
            GetAudioStateFromReg();
            SetAutoAudioPlayVisible();
        }

        /// <summary>
        /// replace img string in path
        /// </summary>
        /// <param name="basic">origin path</param>
        /// <param name="repalce">to be replaced str</param>
        /// <param name="add">new add str</param>
        /// <returns></returns>
        private string ReplacePicPath(string basic, string repalce, string add)
        {
            int n = basic.IndexOf(repalce);
            if (n <= basic.Length && n > 0)
            {
                // Replace drops every occurrence of repalce, but add is inserted only once, at the
                // position of the first match.
                basic = basic.Replace(repalce, "");
                basic = basic.Insert(n, add);
            }
            return basic;
        }

        /// <summary>
        /// Reads one value from HKCU SOFTWARE\Galvorio\PCManager\setting. Yields "0" when the
        /// "setting" subkey or the value is absent, so callers fall back to their first case.
        /// </summary>
        private void ReadPadReg(string regName, out string value)
        {
            RegistryKey localMachine = Registry.CurrentUser;
            // Both opens ask for write access. If the PCManager key is missing,
            // CommonTools.CreateRoot is called and the key is opened again.
            RegistryKey root = localMachine.OpenSubKey(@"SOFTWARE\Galvorio\PCManager", true);
            if (root == null)
            {
                CommonTools.CreateRoot();
                root = localMachine.OpenSubKey(@"SOFTWARE\Galvorio\PCManager", true);
            }
            RegistryKey main = root.OpenSubKey("setting", true);
            if (main != null)
            {
                if (main.GetValue(regName) == null)
                {
                    value = "0";
                }
                else
                {
                    value = main.GetValue(regName).ToString();
                }
                main.Close();
            }
            else
            {
                value = "0";
            }
            root.Close();
            localMachine.Close();
        }

        private void GetModeStateFromReg()
        {
            // All three mode buttons start unselected so that only the case matched below shows as
            // selected. A value other than "0", "1" or "2" leaves none selected and leaves
            // ModeTypeDeviceCur unchanged.
            ResetBackPic("ic_Radio_Unselected_enabled@2x.png");

            string value = "0";
            ReadPadReg("mode", out value);
            Logger.Debug("[PadModeAudioExchange] ReadPadReg mode：" + value, "GetModeStateFromReg");
            switch (value)
            {
                // "0" is also what ReadPadReg yields when nothing is stored, so an empty registry
                // shows Mirror.
                case "0":
                    this.Mirror.SelectPic = "ic_Radio_Selected_enabled@2x.png";
                    CommonTools.ModeTypeDeviceCur = CommonTools.MODE_TYPE.MIRROR;
                    ResetSelection();
                    break;
                case "1":
                    this.Expand.SelectPic = "ic_Radio_Selected_enabled@2x.png";
                    CommonTools.ModeTypeDeviceCur = CommonTools.MODE_TYPE.EXPAND;
                    ResetSelection();
                    break;
                // Share disables both audio buttons and dims them to 40% opacity, while Mirror and
                // Expand restore them through ResetSelection.
                case "2":
                    this.Share.SelectPic = "ic_Radio_Selected_enabled@2x.png";
                    CommonTools.ModeTypeDeviceCur = CommonTools.MODE_TYPE.SHARE;
                    pc.IsEnabled = false;
                    pc.Opacity = 0.4;
                    oppositeDevice.IsEnabled = false;
                    oppositeDevice.Opacity = 0.4;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// reset selection of audio exchage
        /// </summary>
		public void ResetSelection()
        {
            // Touches only enabled state and opacity; the selected or unselected images of the
            // audio buttons stay as they are.
            pc.IsEnabled = true;
            pc.Opacity = 1;
            oppositeDevice.IsEnabled = true;
            oppositeDevice.Opacity = 1;
        }

        private void SetAutoAudioPlayVisible()
        {
            // When audio switching is unsupported, the label and both audio buttons are collapsed,
            // so they take no layout space.
            if (!CommonTools.IsSupportAudioSwitch())
            {
                this.audioText.Visibility = Visibility.Collapsed;
                this.pc.Visibility = Visibility.Collapsed;
                this.oppositeDevice.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.audioText.Visibility = Visibility.Visible;
                this.pc.Visibility = Visibility.Visible;
                this.oppositeDevice.Visibility = Visibility.Visible;
            }
        }

        private void GetAudioMuteFromReg()
        {
            // mute starts at 0, so unless the call sets it to 1 the buttons keep the enabled state
            // left by the mode read. This method only disables and never re-enables.
            int mute = 0;
            CommonTools.GetCurrentpcmuteRegValue(ref mute);
            Logger.Debug(string.Format("[PadModeAudioExchange] GetCurrentpcmuteRegValue：{0}", mute), "GetAudioMuteFromReg");
            if (mute == 1)
            {
                pc.IsEnabled = false;
                pc.Opacity = 0.4;
                oppositeDevice.IsEnabled = false;
                oppositeDevice.Opacity = 0.4;
            }
        }

        private void GetAudioStateFromReg()
        {
            // Both audio buttons are cleared first. "0", which is also the missing-value default,
            // selects pc and "1" selects the opposite device. Any other value leaves neither
            // selected and AudioPlayDeviceCur unchanged.
            this.pc.SelectPic = "ic_Radio_Unselected_enabled@2x.png";
            this.oppositeDevice.SelectPic = "ic_Radio_Unselected_enabled@2x.png";

            string value = "0";
            ReadPadReg("audio", out value);
            Logger.Debug("[PadModeAudioExchange] ReadPadReg audio:" + value, "GetAudioStateFromReg");
            switch (value)
            {
                case "0":
                    this.pc.SelectPic = "ic_Radio_Selected_enabled@2x.png";
                    CommonTools.AudioPlayDeviceCur = CommonTools.AUDIO_PLAY_DEVICE.PC;
                    break;
                case "1":
                    this.oppositeDevice.SelectPic = "ic_Radio_Selected_enabled@2x.png";
                    CommonTools.AudioPlayDeviceCur = CommonTools.AUDIO_PLAY_DEVICE.OPPOSITEDEVICE;
                    break;
                default:
                    break;
            }
        }

        private void ModeMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // All mode images are cleared first, so the early return below must reselect the
            // sender, or no mode would show as chosen.
            this.ResetBackPic("ic_Radio_Unselected_enabled@2x.png");

            string name = (sender as MultiScExchangeButton).Name;
            CommonTools.MODE_TYPE MODEVALUE = CommonTools.GetModeContentByName(name);
            // Clicking the mode already held in ModeTypeDeviceCur only restores its selected
            // image. No command is published and nothing is reported.
            if (MODEVALUE == CommonTools.ModeTypeDeviceCur)
            {
                (sender as MultiScExchangeButton).SelectPic = "ic_Radio_Selected_enabled@2x.png";
                return;
            }

            // Each known button publishes its own command string: Mirror sends optModeDup, Expand
            // sends optModeExtend and Share sends optModeBase. An unknown name returns with every
            // mode image left unselected.
            switch (name)
            {
                case "Mirror":
                    this.Mirror.SelectPic = "ic_Radio_Selected_enabled@2x.png";
                    OnPushPadDevFeatureStateChangedEvent("optModeDup");
                    break;
                case "Expand":
                    this.Expand.SelectPic = "ic_Radio_Selected_enabled@2x.png";
                    OnPushPadDevFeatureStateChangedEvent("optModeExtend");
                    break;
                case "Share":
                    this.Share.SelectPic = "ic_Radio_Selected_enabled@2x.png";
                    OnPushPadDevFeatureStateChangedEvent("optModeBase");
                    break;
                default:
                    return;
            }
            // The report reads ModeTypeDeviceCur before SetModeContentByName is called, passing
            // the current mode first and the clicked mode second, both as integer strings. These
            // steps run even when no connected pad was found and nothing was published.
            DataReporter.ReportScreenPadModeSwitch(((int)CommonTools.ModeTypeDeviceCur).ToString(),
                ((int)MODEVALUE).ToString());
            CommonTools.SetModeContentByName(name);
        }

        /// <summary>
        /// reset all backpic
        /// </summary>
        private void ResetBackPic(string path)
        {
            Mirror.SelectPic = path;
            Expand.SelectPic = path;
            Share.SelectPic = path;
        }

        private void ModeMouseEnter(object sender, MouseEventArgs e)
        {
            // Every mode button first has its Hover or Pressed image returned to enabled, so at
            // most one button shows hover when the pointer moves straight from one to another.
            // Only then does the sender's enabled image become Hover.
            Mirror.SelectPic = ReplacePicPath(Mirror.SelectPic, "Hover", "enabled");
            Mirror.SelectPic = ReplacePicPath(Mirror.SelectPic, "Pressed", "enabled");

            Expand.SelectPic = ReplacePicPath(Expand.SelectPic, "Hover", "enabled");
            Expand.SelectPic = ReplacePicPath(Expand.SelectPic, "Pressed", "enabled");

            Share.SelectPic = ReplacePicPath(Share.SelectPic, "Hover", "enabled");
            Share.SelectPic = ReplacePicPath(Share.SelectPic, "Pressed", "enabled");

            string name = (sender as MultiScExchangeButton).Name;
            switch (name)
            {
                case "Mirror":
                    Mirror.SelectPic = ReplacePicPath(Mirror.SelectPic, "enabled", "Hover");
                    break;
                case "Expand":
                    Expand.SelectPic = ReplacePicPath(Expand.SelectPic, "enabled", "Hover");
                    break;
                case "Share":
                    Share.SelectPic = ReplacePicPath(Share.SelectPic, "enabled", "Hover");
                    break;

            }
        }

        private void ModeMouseLeave(object sender, MouseEventArgs e)
        {
            // Returns all three buttons to their enabled images, dropping Hover or Pressed while
            // keeping the Selected or Unselected part of each name.
            Mirror.SelectPic = ReplacePicPath(Mirror.SelectPic, "Hover", "enabled");
            Mirror.SelectPic = ReplacePicPath(Mirror.SelectPic, "Pressed", "enabled");

            Expand.SelectPic = ReplacePicPath(Expand.SelectPic, "Hover", "enabled");
            Expand.SelectPic = ReplacePicPath(Expand.SelectPic, "Pressed", "enabled");

            Share.SelectPic = ReplacePicPath(Share.SelectPic, "Hover", "enabled");
            Share.SelectPic = ReplacePicPath(Share.SelectPic, "Pressed", "enabled");
        }

        private void ModeMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

            string name = (sender as MultiScExchangeButton).Name;


            // A press turns the sender's Hover image into Pressed. If the image is not in its
            // Hover form, ReplacePicPath leaves it unchanged.
            switch (name)
            {
                case "Mirror":
                    Mirror.SelectPic = ReplacePicPath(Mirror.SelectPic, "Hover", "Pressed");
                    break;
                case "Expand":
                    Expand.SelectPic = ReplacePicPath(Expand.SelectPic, "Hover", "Pressed");
                    break;
                case "Share":
                    Share.SelectPic = ReplacePicPath(Share.SelectPic, "Hover", "Pressed");
                    break;
                default:
                    break;
            }
        }

        private void AudioMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Same pattern as the mode handler: both images are cleared, and clicking the device
            // already held in AudioPlayDeviceCur only reselects the sender, without publishing or
            // reporting.
            this.pc.SelectPic = "ic_Radio_Unselected_enabled@2x.png";
            this.oppositeDevice.SelectPic = "ic_Radio_Unselected_enabled@2x.png";

            string name = (sender as MultiScExchangeButton).Name;
            CommonTools.AUDIO_PLAY_DEVICE AUDIOVALUE = CommonTools.GetAudioPlayDeviceByName(name);

            if (AUDIOVALUE == CommonTools.AudioPlayDeviceCur)
            {
                (sender as MultiScExchangeButton).SelectPic = "ic_Radio_Selected_enabled@2x.png";
                return;
            }

            // pc sends optAudioPC and oppositeDevice sends optAudioPad, both through the same
            // pad-mode feature command used for display modes.
            switch (name)
            {
                case "pc":
                    this.pc.SelectPic = "ic_Radio_Selected_enabled@2x.png";
                    OnPushPadDevFeatureStateChangedEvent("optAudioPC");
                    break;
                case "oppositeDevice":
                    this.oppositeDevice.SelectPic = "ic_Radio_Selected_enabled@2x.png";
                    OnPushPadDevFeatureStateChangedEvent("optAudioPad");
                    break;
                default:
                    return;
            }

            // The previous AudioPlayDeviceCur and the clicked value are reported as integer
            // strings before SetAudioPlayRadioByName receives the name.
            DataReporter.ReportScreenPadAudioSwitch(((int)CommonTools.AudioPlayDeviceCur).ToString(),
                ((int)AUDIOVALUE).ToString());

            CommonTools.SetAudioPlayRadioByName(name);
        }

        private void AudioMouseEnter(object sender, MouseEventArgs e)
        {
            // Audio hover follows the mode scheme: clear Hover and Pressed on both buttons, then
            // mark only the sender as Hover.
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
            // Returns both audio images to enabled, keeping their Selected or Unselected part.
            pc.SelectPic = ReplacePicPath(pc.SelectPic, "Hover", "enabled");
            pc.SelectPic = ReplacePicPath(pc.SelectPic, "Pressed", "enabled");

            oppositeDevice.SelectPic = ReplacePicPath(oppositeDevice.SelectPic, "Hover", "enabled");
            oppositeDevice.SelectPic = ReplacePicPath(oppositeDevice.SelectPic, "Pressed", "enabled");

        }

        private void AudioMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            string name = (sender as MultiScExchangeButton).Name;

            // A press turns the sender's Hover image into Pressed; any other form is left as it
            // is.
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
        /// 发布设备功能状态变更命令
        /// </summary>
        /// <param name="switchType">命令</param>
        private void OnPushPadDevFeatureStateChangedEvent(string switchType)
        {
            Logger.Debug($"In OnPushPadDevFeatureStateChangedEvent:{switchType}", "OnPushPadDevFeatureStateChangedEvent");
            // Picks the first toolDevList entry whose DeviceTypeW is DEVICE_TYPE_CODE_CASTPLUS_PAD
            // and whose ConnectStatus is not disconnected. Other device types and disconnected
            // pads are ignored.
            var curDev = Singleton<CastViewDataExchange>.GetInstance.toolDevList.Where(
                s => s.DeviceTypeW == DeviceTypeW.DEVICE_TYPE_CODE_CASTPLUS_PAD
                && s.ConnectStatus != DeviceStateW.DEVICE_STATE_DISCONNECTED).FirstOrDefault();
            // With no such device, a warning is logged and nothing is published. The calling click
            // handlers still update their images and report the switch.
            if (curDev == null)
            {
                Logger.Warn("[PadModeAudioExchange] curDev is null", "OnPushPadDevFeatureStateChangedEvent");
                return;
            }

            Logger.Debug($"[PadModeAudioExchange] Current DeviceName:{curDev.DeviceName},DeviceType:{curDev.DeviceTypeW}," +
                $"ConnectStatus:{curDev.ConnectStatus}", "OnPushPadDevFeatureStateChangedEvent");

            DevFeatureStateInfoW info = null;
            FeatureStateW featureStateW = FeatureStateW.FEATURE_STATE_VALUE_CHANGE;
            // Every command, mode or audio, is sent with DEV_FEATURE_ID_PADMODE and
            // FEATURE_STATE_VALUE_CHANGE, and switchType is carried as the third constructor
            // argument.
            info = new DevFeatureStateInfoW(DevFeatureW.DEV_FEATURE_ID_PADMODE, featureStateW, switchType);
            Logger.Debug("Push CurPadDev DevFeatureId:" + info.GetDevFeature() + " FeatureStateW:" + featureStateW + " switchType:" + info.GetExtInfo(),
                "OnPushPadDevFeatureStateChangedEvent");
            // The command goes to DevControlEvent on the singleton event aggregator, addressed to
            // the chosen pad by its DevId.
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<DevControlEvent>()
                .Publish(new DevControlCmd(DevControlCmdW.DEV_CONTROL_CMD_DEV_FEATURE_STATE_CHANGED, curDev.DevId, info));
            Logger.Debug($"[{switchType}] Publish ToolDevFeatureStateChangedEvent", "OnPushPadDevFeatureStateChangedEvent");
        }
    }
}
