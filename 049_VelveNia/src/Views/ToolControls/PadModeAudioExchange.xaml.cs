/*
 * A panel where the user picks a screen mode (Mirror, Expand or Share) and an audio output (pc or
 * oppositeDevice) for the connected device, drawn as radio-style MultiScExchangeButton controls.
 * SetOppossiteDeviceName fills it in: it names the opposite device, reads mode, mute and audio
 * values from the registry, and marks the matching radio images. Clicks are sent as
 * OnCastModeChangeClick options to SuperDevSetVM's current connected device and are reported
 * through DataReporter. Hover and press looks are made by swapping the words enabled, Hover and
 * Pressed inside each button's SelectPic file name.
 */
using VelveNia.ViewModels;
using Microsoft.Win32;
using System.Windows.Controls;
using VelveNia.Ctrl;
using System.Windows.Input;
using static BelvaRel.Util.CommonTools;
using DataReporter = VelveNia.Common.DataReporter;

namespace VelveNia.Views.ToolControls
{
    /// <summary>
    /// PadModeAudioExchange.xaml 的交互逻辑
    /// </summary>
    public partial class PadModeAudioExchange : UserControl
    {
        public PadModeAudioExchange()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Order matters: GetModeStateFromReg can re-enable the audio buttons through
        /// ResetSelection. GetAudioMuteFromReg must run after it so that a mute value of 1 leaves
        /// them disabled. Visibility is set last and does not depend on the enabled state.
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
            int num = basic.IndexOf(repalce);
            if (num <= basic.Length && num > 0)
            {
                basic = basic.Replace(repalce, "");
                basic = basic.Insert(num, add);
            }

            return basic;
        }

        /// <summary>
        /// Reads one value from the setting subkey of the application's key under
        /// HKEY_CURRENT_USER, with both keys opened writable. If the application key is missing,
        /// CreateRoot runs and the key is opened again. A missing setting subkey or a missing value
        /// both yield "0", so callers get a string either way.
        /// </summary>
        private void ReadPadReg(string regName, out string value)
        {
            RegistryKey rootReg = Registry.CurrentUser;
            RegistryKey subreg = rootReg.OpenSubKey("SOFTWARE\\Galvorio\\PCManager", true);
            if (subreg == null)
            {
                CreateRoot();
                subreg = rootReg.OpenSubKey("SOFTWARE\\Galvorio\\PCManager", true);
            }

            RegistryKey key = subreg.OpenSubKey("setting", true);
            if (key != null)
            {
                value = key.GetValue(regName) == null ? "0" : key.GetValue(regName).ToString();
                key.Close();
            }
            else
            {
                value = "0"; //如果找不到對應的key,選擇pc模式
            }

            subreg.Close();
            rootReg.Close();
        }

        /// <summary>
        /// Clears all three mode images first so that at most one ends up selected. Values "0", "1"
        /// and "2" select Mirror, Expand and Share and set ModeTypeDeviceCur; any other value
        /// leaves every mode unselected and ModeTypeDeviceCur unchanged. Share also dims and
        /// disables both audio buttons, while the other two modes re-enable them.
        /// </summary>
        private void GetModeStateFromReg()
        {
            ResetBackPic("ic_Radio_Unselected_enabled@2x.png");
            string regValue = "0"; //默认是复制

            ReadPadReg("mode", out regValue);
            switch (regValue)
            {
                case "0":
                    Mirror.SelectPic = "ic_Radio_Selected_enabled@2x.png";
                    ModeTypeDeviceCur = MODE_TYPE.DUPLICATE_MOD;
                    ResetSelection();
                    break;
                case "1":
                    Expand.SelectPic = "ic_Radio_Selected_enabled@2x.png";
                    ModeTypeDeviceCur = MODE_TYPE.EXTEND_MOD;
                    ResetSelection();
                    break;
                case "2":
                    Share.SelectPic = "ic_Radio_Selected_enabled@2x.png";
                    ModeTypeDeviceCur = MODE_TYPE.BASE_MOD;
                    pc.IsEnabled = false;
                    pc.Opacity = 0.4;
                    oppositeDevice.IsEnabled = false;
                    oppositeDevice.Opacity = 0.4;
                    break;
            }
        }

        /// <summary>
        /// Restores the audio buttons to enabled and full opacity, undoing the dimming applied for
        /// Share mode.
        /// </summary>
        public void ResetSelection()
        {
            pc.IsEnabled = true;
            pc.Opacity = 1;
            oppositeDevice.IsEnabled = true;
            oppositeDevice.Opacity = 1;
        }

        /// <summary>
        /// Shows or collapses the audio caption and both audio buttons together, depending on
        /// IsSupportAudioSwitch.
        /// </summary>
        private void SetAutoAudioPlayVisible()
        {
            if (!IsSupportAudioSwitch())
            {
                audioText.Visibility = System.Windows.Visibility.Collapsed;
                pc.Visibility = System.Windows.Visibility.Collapsed;
                oppositeDevice.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                audioText.Visibility = System.Windows.Visibility.Visible;
                pc.Visibility = System.Windows.Visibility.Visible;
                oppositeDevice.Visibility = System.Windows.Visibility.Visible;
            }
        }

        /// <summary>
        /// This method only ever disables. A pcmute value of 1 dims the audio buttons to 0.4
        /// opacity; any other value leaves them as GetModeStateFromReg set them.
        /// </summary>
        private void GetAudioMuteFromReg()
        {
            int pcmute = 0;
            GetCurrentpcmuteRegValue(ref pcmute);
            if ((pcmute == 1))
            {
                pc.IsEnabled = false;
                pc.Opacity = 0.4;
                oppositeDevice.IsEnabled = false;
                oppositeDevice.Opacity = 0.4;
            }
        }

        /// <summary>
        /// Follows the same pattern as the mode read. Both audio images are cleared, then "0"
        /// selects pc and "1" selects oppositeDevice, setting AudioPlayDeviceCur; any other value
        /// leaves both unselected.
        /// </summary>
        private void GetAudioStateFromReg()
        {
            pc.SelectPic = "ic_Radio_Unselected_enabled@2x.png";
            oppositeDevice.SelectPic = "ic_Radio_Unselected_enabled@2x.png";
            string regValue = "0"; //默认是pc端

            ReadPadReg("audio", out regValue);
            switch (regValue)
            {
                case "0":
                    pc.SelectPic = "ic_Radio_Selected_enabled@2x.png";
                    AudioPlayDeviceCur = AUDIO_PLAY_DEVICE.PC_PLAY;
                    break;
                case "1":
                    oppositeDevice.SelectPic = "ic_Radio_Selected_enabled@2x.png";
                    AudioPlayDeviceCur = AUDIO_PLAY_DEVICE.PAD_PLAY;
                    break;
            }
        }

        /// <summary>
        /// Runs on release over a mode button. If GetModeContentByName reports the clicked mode as
        /// already current, its image is re-selected and nothing is sent or reported. Otherwise the
        /// chosen option goes to the current connected device, and the old and new modes are
        /// reported as integers. SetModeContentByName is called only after the report, so the
        /// report reads ModeTypeDeviceCur before that call.
        /// </summary>
        private void ModeMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Writing the plain unselected file name also drops any Hover or Pressed word left by
            // the other mouse handlers.
            ResetBackPic("ic_Radio_Unselected_enabled@2x.png");
            string name = (sender as MultiScExchangeButton).Name;

            MODE_TYPE qrCodeValue = GetModeContentByName(name);
            if ((qrCodeValue == ModeTypeDeviceCur))
            {
                (sender as MultiScExchangeButton).SelectPic = "ic_Radio_Selected_enabled@2x.png";
                return;
            }

            SuperDevVM cureDev = SuperDevSetVM.GetInstance().CurrentConnDev;
            switch (name)
            {
                case "Mirror":
                    Mirror.SelectPic = "ic_Radio_Selected_enabled@2x.png";
                    cureDev.OnCastModeChangeClick("optModeDup");
                    break;
                case "Expand":
                    Expand.SelectPic = "ic_Radio_Selected_enabled@2x.png";
                    cureDev.OnCastModeChangeClick("optModeExtend");
                    break;
                case "Share":
                    Share.SelectPic = "ic_Radio_Selected_enabled@2x.png";
                    cureDev.OnCastModeChangeClick("optModeBase");
                    break;
                default:
                    return;
            }
            DataReporter.ReportScreenPadModeSwitch(((int)ModeTypeDeviceCur).ToString(), ((int)qrCodeValue).ToString());
            SetModeContentByName(name);
        }

        private void ResetBackPic(string path)
        {
            Mirror.SelectPic = path;
            Expand.SelectPic = path;
            Share.SelectPic = path;
        }

        private void ModeMouseEnter(object sender, MouseEventArgs e)
        {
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

        /// <summary>
        /// Leaving turns every mode image back to its enabled form, whichever button was left.
        /// </summary>
        private void ModeMouseLeave(object sender, MouseEventArgs e)
        {
            Mirror.SelectPic = ReplacePicPath(Mirror.SelectPic, "Hover", "enabled");
            Mirror.SelectPic = ReplacePicPath(Mirror.SelectPic, "Pressed", "enabled");
            Expand.SelectPic = ReplacePicPath(Expand.SelectPic, "Hover", "enabled");
            Expand.SelectPic = ReplacePicPath(Expand.SelectPic, "Pressed", "enabled");
            Share.SelectPic = ReplacePicPath(Share.SelectPic, "Hover", "enabled");
            Share.SelectPic = ReplacePicPath(Share.SelectPic, "Pressed", "enabled");
        }

        /// <summary>
        /// Pressing turns the Hover form of the pressed button into Pressed. If its name holds no
        /// Hover, ReplacePicPath leaves it as it is.
        /// </summary>
        private void ModeMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            string name = (sender as MultiScExchangeButton).Name;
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
            }
        }

        /// <summary>
        /// Audio counterpart of ModeMouseLeftButtonUp, with the same reset and the same early
        /// return when the choice matches AudioPlayDeviceCur. Otherwise the option goes to the
        /// current connected device, and the report reads the old value before
        /// SetAudioPlayRadioByName runs.
        /// </summary>
        private void AudioMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            pc.SelectPic = "ic_Radio_Unselected_enabled@2x.png";
            oppositeDevice.SelectPic = "ic_Radio_Unselected_enabled@2x.png";
            string name = (sender as MultiScExchangeButton).Name;

            AUDIO_PLAY_DEVICE qrCodevalue = GetAudioPlayDeviceByName(name);
            if ((qrCodevalue == AudioPlayDeviceCur))
            {
                (sender as MultiScExchangeButton).SelectPic = "ic_Radio_Selected_enabled@2x.png";
                return;
            }

            SuperDevVM cureDev = SuperDevSetVM.GetInstance().CurrentConnDev;
            switch (name)
            {
                case "pc":
                    pc.SelectPic = "ic_Radio_Selected_enabled@2x.png";
                    cureDev.OnCastModeChangeClick("optAudioPC");
                    break;
                case "oppositeDevice":
                    oppositeDevice.SelectPic = "ic_Radio_Selected_enabled@2x.png";
                    cureDev.OnCastModeChangeClick("optAudioPad");
                    break;
                default:
                    return;
            }
            DataReporter.ReportScreenPadAudioSwitch(((int)AudioPlayDeviceCur).ToString(), ((int)qrCodevalue).ToString());
            SetAudioPlayRadioByName(name);
        }

        /// <summary>
        /// Same hover handling as ModeMouseEnter, applied to the two audio buttons.
        /// </summary>
        private void AudioMouseEnter(object sender, MouseEventArgs e)
        {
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
            }
        }

        /// <summary>
        /// Returns both audio images to their enabled form.
        /// </summary>
        private void AudioMouseLeave(object sender, MouseEventArgs e)
        {
            pc.SelectPic = ReplacePicPath(pc.SelectPic, "Hover", "enabled");
            pc.SelectPic = ReplacePicPath(pc.SelectPic, "Pressed", "enabled");
            oppositeDevice.SelectPic = ReplacePicPath(oppositeDevice.SelectPic, "Hover", "enabled");
            oppositeDevice.SelectPic = ReplacePicPath(oppositeDevice.SelectPic, "Pressed", "enabled");
        }

        /// <summary>
        /// Same press handling as ModeMouseLeftButtonDown, applied to the audio buttons.
        /// </summary>
        private void AudioMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            string name = (sender as MultiScExchangeButton).Name;
            switch (name)
            {
                case "pc":
                    pc.SelectPic = ReplacePicPath(pc.SelectPic, "Hover", "Pressed");
                    break;
                case "oppositeDevice":
                    oppositeDevice.SelectPic = ReplacePicPath(oppositeDevice.SelectPic, "Hover", "Pressed");
                    break;
            }
        }
    }
}
