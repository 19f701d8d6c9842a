/*
 * Audio output picker for a phone connection, with two radio buttons: pc and the opposite device.
 * The choice is kept as the string "pc" or "oppositeDevice" through CommonTools.ReadReg and
 * WriteReg, under VelveNia, phoneAudio and audio. SetOppossiteDeviceName sets the second button's
 * label and reloads the saved choice. Unlike the pad panel, a click only writes the registry; it
 * publishes no device command and reports nothing. Hover and press feedback swaps the words Hover,
 * Pressed and enabled inside each image name.
 */
using BelvaRel.Util;
using VelveNia.Ctrl;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ZalneLio.Views.ToolControls
{
    /// <summary>
    /// Interaction logic for PhoneModeAudioExchange.xaml
    /// </summary>
    public partial class PhoneModeAudioExchange : UserControl
    {
        public PhoneModeAudioExchange()
        {
            InitializeComponent();

        }

        /// <summary>
        /// 刷新当前授权设备的设备名称
        /// </summary>
        public void SetOppossiteDeviceName(string optionContent)
        {
            oppositeDevice.OptionContent = optionContent;
            GetAudioStateFromReg();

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
            // The first match position is kept, every match is removed and add is inserted once
            // there. No match, or a match at index 0, returns basic unchanged.
            int n = basic.IndexOf(repalce);
            if (n <= basic.Length && n > 0)
            {
                basic = basic.Replace(repalce, "");
                basic = basic.Insert(n, add);
            }
            return basic;
        }
        private void GetAudioStateFromReg()
        {
            this.pc.SelectPic = "ic_Radio_Unselected_enabled@2x.png";
            this.oppositeDevice.SelectPic = "ic_Radio_Unselected_enabled@2x.png";

            // This initial "pc" is overwritten through the out parameter. A stored "0" is then
            // mapped to pc, and any value other than "pc" or "oppositeDevice" leaves both buttons
            // unselected.
            string value = "pc";
            CommonTools.ReadReg("VelveNia", "phoneAudio", "audio", out value);

            if (value == "0")
            {
                value = "pc";
            }

            switch (value)
            {
                case "pc":
                    this.pc.SelectPic = "ic_Radio_Selected_enabled@2x.png";
                    break;
                case "oppositeDevice":
                    this.oppositeDevice.SelectPic = "ic_Radio_Selected_enabled@2x.png";
                    break;
                default:
                    break;
            }
        }

        private void AudioMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.pc.SelectPic = "ic_Radio_Unselected_enabled@2x.png";
            this.oppositeDevice.SelectPic = "ic_Radio_Unselected_enabled@2x.png";

            string name = (sender as MultiScExchangeButton).Name;

            // The chosen name is written even when it already matches the stored value. An unknown
            // sender leaves both buttons unselected and writes nothing.
            switch (name)
            {
                case "pc":
                    this.pc.SelectPic = "ic_Radio_Selected_enabled@2x.png";
                    CommonTools.WriteReg("VelveNia", "phoneAudio", "audio", "pc");
                    break;
                case "oppositeDevice":
                    this.oppositeDevice.SelectPic = "ic_Radio_Selected_enabled@2x.png";
                    CommonTools.WriteReg("VelveNia", "phoneAudio", "audio", "oppositeDevice");
                    break;
                default:
                    break;
            }
        }

        private void AudioMouseEnter(object sender, MouseEventArgs e)
        {
            // Both images go back to enabled first, so only the sender shows as Hover afterwards.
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
            // Drops Hover or Pressed from both images while keeping their Selected or Unselected
            // part.
            pc.SelectPic = ReplacePicPath(pc.SelectPic, "Hover", "enabled");
            pc.SelectPic = ReplacePicPath(pc.SelectPic, "Pressed", "enabled");

            oppositeDevice.SelectPic = ReplacePicPath(oppositeDevice.SelectPic, "Hover", "enabled");
            oppositeDevice.SelectPic = ReplacePicPath(oppositeDevice.SelectPic, "Pressed", "enabled");

        }

        private void AudioMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            string name = (sender as MultiScExchangeButton).Name;

            // A press turns the sender's Hover image into Pressed; any other form is left
            // unchanged.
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
    }
}
