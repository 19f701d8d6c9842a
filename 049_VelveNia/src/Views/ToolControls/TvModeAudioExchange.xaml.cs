/*
 * Drives a panel with two radio pairs: a display mode pair (Mirror, Expand) and an audio output
 * pair (pc, oppositeDevice). SetOppossiteDeviceName loads the state from registry values read
 * through CommonTools, marks the matching radios and copies that state into
 * CommonTools.ModeTypeDeviceCur and AudioPlayDeviceCur. Mouse handlers switch the image name in
 * each button's SelectPic between its enabled, Hover and Pressed variants. Releasing the left
 * button on a radio that differs from the current state sends a command through the connected
 * device's view model, reports the switch and records the new choice in CommonTools.
 */
using VelveNia.Common;
using VelveNia.Utils;
using VelveNia.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using VelveNia.Ctrl;
using System.Windows.Input;


namespace VelveNia.Views.ToolControls
{
    /// <summary>
    /// TvModeAudioExchange.xaml 的交互逻辑
    /// </summary>
    public partial class TvModeAudioExchange : UserControl
    {
        public TvModeAudioExchange()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The call order matters here. GetModeStateFromReg calls ResetSelection, which re-enables
        /// the audio radios, so GetAudioMuteFromReg must run after it for a muted value of 1 to
        /// disable them again.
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
            int StringStart = basic.IndexOf(repalce);
            if (StringStart <= basic.Length && StringStart > 0)
            {
                basic = basic.Replace(repalce, "");
                basic = basic.Insert(StringStart, add);
            }
            return basic;
        }

        /// <summary>
        /// Restores both audio radios to enabled and full opacity, which undoes the 0.4 greyed look
        /// set for the muted state.
        /// </summary>
        public void ResetSelection()
        {
            pc.IsEnabled = true;
            pc.Opacity = 1.0;
            oppositeDevice.IsEnabled = true;
            oppositeDevice.Opacity = 1.0;

        }

        private void SetAutoAudioPlayVisible()
        {
            // When audio switching is not supported, the label and both audio radios are
            // collapsed, so they take no layout space.
            if (!CommonTools.IsSupportAudioSwitch())
            {
                audioText.Visibility = Visibility.Collapsed;
                pc.Visibility = Visibility.Collapsed;
                oppositeDevice.Visibility = Visibility.Collapsed;
                return;
            }

            audioText.Visibility = Visibility.Visible;
            pc.Visibility = Visibility.Visible;
            oppositeDevice.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// 获取当前显示模式写入reg数值
        /// </summary>
        private void GetModeStateFromReg()
        {
            // Both mode radios are cleared first. A registry value other than "0" or "1" therefore
            // leaves neither selected and leaves ModeTypeDeviceCur as it was.
            ResetBackPic("ic_Radio_Unselected_enabled@2x.png");

            string type = "0";
            CommonTools.ReadReg("Screen", "setting", "mode", out type);
            ResetSelection();
            // "0" maps to DUPLICATE_MOD and marks Mirror; "1" maps to EXTEND_MOD and marks Expand.
            switch (type)
            {
                case "0":
                    Mirror.SelectPic = "ic_Radio_Selected_enabled@2x.png";
                    CommonTools.ModeTypeDeviceCur = CommonTools.MODE_TYPE.DUPLICATE_MOD;
                    break;
                case "1":
                    Expand.SelectPic = "ic_Radio_Selected_enabled@2x.png";
                    CommonTools.ModeTypeDeviceCur = CommonTools.MODE_TYPE.EXTEND_MOD;
                    break;
                default:
                    break;
            }
        }

        private void GetAudioMuteFromReg()
        {
            int getReg = 0;

            // A value of 1 disables both audio radios and greys them out; any other value leaves
            // them as ResetSelection set them.
            CommonTools.GetCurrentpcmuteRegValue(ref getReg);
            if (getReg == 1)
            {
                pc.IsEnabled = false;
                pc.Opacity = 0.4;
                oppositeDevice.IsEnabled = false;
                oppositeDevice.Opacity = 0.4;
            }
        }



        /// <summary>
        /// 获取当前音频播放设备写入reg数值
        /// </summary>
        private void GetAudioStateFromReg()
        {
            // Both audio radios are cleared first, so an unexpected registry value leaves neither
            // selected and AudioPlayDeviceCur unchanged.
            pc.SelectPic = "ic_Radio_Unselected_enabled@2x.png";
            oppositeDevice.SelectPic = "ic_Radio_Unselected_enabled@2x.png";

            string type = "0";
            CommonTools.ReadReg("Screen", "setting", "audio", out type);

            //获取的是字符串0或1以区分pc或pad
            switch (type)
            {
                case "0":
                    pc.SelectPic = "ic_Radio_Selected_enabled@2x.png";
                    CommonTools.AudioPlayDeviceCur = CommonTools.AUDIO_PLAY_DEVICE.PC_PLAY;
                    break;
                case "1":
                    oppositeDevice.SelectPic = "ic_Radio_Selected_enabled@2x.png";
                    CommonTools.AudioPlayDeviceCur = CommonTools.AUDIO_PLAY_DEVICE.PAD_PLAY;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 显示模式左击松开，只有切换时才会发送环回
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ModeMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Clearing runs before the same-mode check, so a click on the already active mode
            // selects its radio again there.
            ResetBackPic("ic_Radio_Unselected_enabled@2x.png");

            // The sender must be a MultiScExchangeButton, and its Name (Mirror or Expand) decides
            // the mode.
            string senderName = (sender as MultiScExchangeButton).Name;
            CommonTools.MODE_TYPE modeType = CommonTools.GetModeContentByName(senderName);
            // Clicking the current mode sends no command and only restores that radio's selected
            // image.
            if (modeType == CommonTools.ModeTypeDeviceCur)
            {
                (sender as MultiScExchangeButton).SelectPic = "ic_Radio_Selected_enabled@2x.png";
                return;
            }

            // The command goes to the currently connected device taken from the SuperDevSetVM
            // singleton. Names other than Mirror and Expand return here without reporting or
            // recording anything.
            SuperDevVM dev = SuperDevSetVM.GetInstance().CurrentConnDev;
            switch (senderName)
            {
                case "Mirror":
                    Mirror.SelectPic = "ic_Radio_Selected_enabled@2x.png";
                    dev.OnCastModeChangeClick("optModeDup");
                    break;
                case "Expand":
                    Expand.SelectPic = "ic_Radio_Selected_enabled@2x.png";
                    dev.OnCastModeChangeClick("optModeExtend");
                    break;
                default:
                    return;
            }
            // This runs before SetModeContentByName. The first argument is ModeTypeDeviceCur as it
            // stood before this click, and the second is the clicked mode, both as integer
            // strings.
            DataReporter.ReportDisplayDeivceModeSwitch(((int)CommonTools.ModeTypeDeviceCur).ToString(), ((int)modeType).ToString());

            // Records the newly chosen mode in CommonTools by button name.
            CommonTools.SetModeContentByName(senderName);
        }
        /// <summary>
        /// Gives both mode radios the same image name, used to clear the selection before one radio
        /// is marked.
        /// </summary>
        private void ResetBackPic(string path)
        {
            Mirror.SelectPic = path;
            Expand.SelectPic = path;

        }

        private void ModeMouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Mirror.SelectPic = ReplacePicPath(Mirror.SelectPic, "Hover", "enabled");
            Mirror.SelectPic = ReplacePicPath(Mirror.SelectPic, "Pressed", "enabled");
            Expand.SelectPic = ReplacePicPath(Expand.SelectPic, "Hover", "enabled");
            Expand.SelectPic = ReplacePicPath(Expand.SelectPic, "Pressed", "enabled");

            switch ((sender as MultiScExchangeButton).Name)
            {
                case "Mirror":
                    {
                        Mirror.SelectPic = ReplacePicPath(Mirror.SelectPic, "enabled", "Hover");
                        break;
                    }
                case "Expand":
                    {
                        Expand.SelectPic = ReplacePicPath(Expand.SelectPic, "enabled", "Hover");
                        break;
                    }
                default:
                    break;
            }


        }

        /// <summary>
        /// Removes Hover and Pressed from both mode radios, so the pointer leaving restores the
        /// plain enabled images.
        /// </summary>
        private void ModeMouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Mirror.SelectPic = ReplacePicPath(Mirror.SelectPic, "Hover", "enabled");
            Mirror.SelectPic = ReplacePicPath(Mirror.SelectPic, "Pressed", "enabled");
            Expand.SelectPic = ReplacePicPath(Expand.SelectPic, "Hover", "enabled");
            Expand.SelectPic = ReplacePicPath(Expand.SelectPic, "Pressed", "enabled");
        }
        /// <summary>
        /// 显示模式左击按下效果，按下时即修改背景图UI
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ModeMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

            // Only Hover is turned into Pressed, so a press shows only on a radio that
            // ModeMouseEnter has already put into hover. The release handler then sets fresh
            // enabled images.
            switch ((sender as MultiScExchangeButton).Name)
            {
                case "Mirror":
                    {
                        Mirror.SelectPic = ReplacePicPath(Mirror.SelectPic, "Hover", "Pressed");

                        break;

                    }
                case "Expand":
                    {
                        Expand.SelectPic = ReplacePicPath(Expand.SelectPic, "Hover", "Pressed");
                        break;

                    }
                default:
                    break;
            }

        }

        /// <summary>
        /// 音频播放设备切换
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AudioMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Follows the same steps as ModeMouseLeftButtonUp for audio. Both radios are cleared,
            // and clicking the current device just reselects it without sending a command.
            pc.SelectPic = "ic_Radio_Unselected_enabled@2x.png";
            oppositeDevice.SelectPic = "ic_Radio_Unselected_enabled@2x.png";

            string senderName = (sender as MultiScExchangeButton).Name;
            CommonTools.AUDIO_PLAY_DEVICE audioType = CommonTools.GetAudioPlayDeviceByName(senderName);
            if (audioType == CommonTools.AudioPlayDeviceCur)
            {
                (sender as MultiScExchangeButton).SelectPic = "ic_Radio_Selected_enabled@2x.png";
                return;
            }

            // pc sends optAudioPC and oppositeDevice sends optAudioPad through the connected
            // device's view model; any other name returns without reporting.
            SuperDevVM dev = SuperDevSetVM.GetInstance().CurrentConnDev;
            switch (senderName)
            {
                case "pc":
                    pc.SelectPic = "ic_Radio_Selected_enabled@2x.png";
                    dev.OnCastModeChangeClick("optAudioPC");
                    break;
                case "oppositeDevice":
                    oppositeDevice.SelectPic = "ic_Radio_Selected_enabled@2x.png";
                    dev.OnCastModeChangeClick("optAudioPad");
                    break;
                default:
                    return;
            }
            // AudioPlayDeviceCur is read before SetAudioPlayRadioByName runs, so the previous
            // device and the clicked device are reported as integer strings.
            DataReporter.ReportDisplayDeivceAudioSwitch(((int)CommonTools.AudioPlayDeviceCur).ToString(), ((int)audioType).ToString());
            CommonTools.SetAudioPlayRadioByName(senderName);
        }

        /// <summary>
        /// Uses the same hover scheme as ModeMouseEnter, applied to the pc and oppositeDevice
        /// radios.
        /// </summary>
        private void AudioMouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            pc.SelectPic = ReplacePicPath(pc.SelectPic, "Hover", "enabled");
            pc.SelectPic = ReplacePicPath(pc.SelectPic, "Pressed", "enabled");
            oppositeDevice.SelectPic = ReplacePicPath(oppositeDevice.SelectPic, "Hover", "enabled");
            oppositeDevice.SelectPic = ReplacePicPath(oppositeDevice.SelectPic, "Pressed", "enabled");

            switch ((sender as MultiScExchangeButton).Name)
            {
                case "pc":
                    {
                        pc.SelectPic = ReplacePicPath(pc.SelectPic, "enabled", "Hover");
                        break;
                    }
                case "oppositeDevice":
                    {
                        oppositeDevice.SelectPic = ReplacePicPath(oppositeDevice.SelectPic, "enabled", "Hover");
                        break;
                    }
                default:
                    break;
            }


        }

        /// <summary>
        /// Returns both audio radios to their enabled images when the pointer leaves.
        /// </summary>
        private void AudioMouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            pc.SelectPic = ReplacePicPath(pc.SelectPic, "Hover", "enabled");
            pc.SelectPic = ReplacePicPath(pc.SelectPic, "Pressed", "enabled");
            oppositeDevice.SelectPic = ReplacePicPath(oppositeDevice.SelectPic, "Hover", "enabled");
            oppositeDevice.SelectPic = ReplacePicPath(oppositeDevice.SelectPic, "Pressed", "enabled");
        }

        private void AudioMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

            // Only an audio radio already in its Hover image changes to Pressed.
            switch ((sender as MultiScExchangeButton).Name)
            {
                case "pc":
                    {
                        pc.SelectPic = ReplacePicPath(pc.SelectPic, "Hover", "Pressed");
                        break;
                    }
                case "oppositeDevice":
                    {
                        oppositeDevice.SelectPic = ReplacePicPath(oppositeDevice.SelectPic, "Hover", "Pressed");
                        break;
                    }
                default:
                    break;
            }

        }
    }
}
