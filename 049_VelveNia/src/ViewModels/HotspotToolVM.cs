/*
 * Drives the instant hotspot button for a connected phone. When SetWraper finds smart audio
 * supported but the PC hotspot status false, the same button opens notepad instead. The mode flag
 * supportSmartAudioAndUnSupHotSpot picks the button text, the icons and the click path.
 * RefreshState, called by Init, reads the device's DEV_FEATURE_YOYO state and extension info and
 * uses them to set IsEnabled, IsRecording and the formatted UsedValue text. TriggerFeature toggles
 * the hotspot through PhoneDevVM.OnHopsotClick. While that runs, HotspotState marks the animation
 * and blocks repeat clicks.
 */
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using HwMdcClientW;
using VelveNia.Common;
using VelveNia.Utils;

namespace VelveNia.ViewModels
{
    class HotspotToolVM : SuperDevToolVMBase
    {
        protected HwMdcClientWraper client;
        /// <summary>
        /// Starts true. Only SetWraper turns it false, when smart audio is supported and the PC
        /// hotspot status is false.
        /// </summary>
        private bool supportSmartAudioAndUnSupHotSpot = true;
        private bool isRecording = false;
        private string buttonName = "";
        /// <summary>
        /// Formatted traffic text. The UsedValue getter hides it unless the button is in hotspot
        /// mode and a phone is connected.
        /// </summary>
        private string usedValue = "";
        private HotspotAnimationState hotspotState = HotspotAnimationState.Null;

        public HotspotToolVM() : base()
        {

        }

        //是否支持当前功能 
        override public bool IsSupport()
        {
            SuperDevVM device = SuperDevSetVM.GetInstance().CurrentConnDev;
            if (device == null)
            {
                Logger.Warn("No connected dev.", "IsSupport");
                return false;
            }
            if (device.DeviceType != DeviceTypeW.DEV_TYPE_PHONE)
            {
                Logger.Warn("Dev type not match.", "IsSupport");
                return false;
            }

            if (!(device is PhoneDevVM phoneDev))
            {
                Logger.Warn("Dev type not match.", "IsSupport");
                return false;
            }
            return phoneDev.IsSupportHotSpot;
        }

        override public void OnToolClick()
        {
            DataReporter.StartFunc("Instant Hotspot");
            // In notepad mode the click launches notepad and skips both the tip and the feature.
            if (SupportSmartAudioAndUnSupHotSpot == true)
            {
                if (!IsEnabled)
                {
                    IsOpen = true;
                    var xmldata = Application.Current.TryFindResource("Lan") as XmlDataProvider;
                    TipsText = xmldata.Document.SelectSingleNode("resources/string[@name='IDS_MCU_MDC_ONEKEY_HOTSPOT_TIPS']").InnerText;
                }
                else
                {
                    TriggerFeature();
                }
            }
            else
            {
                System.Diagnostics.Process.Start("notepad");
            }
        }

        //触发功能 
        override public async void TriggerFeature()
        {
            SuperDevVM device = SuperDevSetVM.GetInstance().CurrentConnDev;
            if (device == null)
            {
                Logger.Warn("No connected dev.", "TriggerFeature");
                client.LaunchHwPcMgrPage("para /feature MyDevicePageTipsHotSpot");
                return;
            }

            if (device.DeviceType != DeviceTypeW.DEV_TYPE_PHONE)
            {
                Logger.Warn("Dev type not match.", "TriggerFeature");
                return;
            }

            if (!(device is PhoneDevVM phoneDev))
            {
                Logger.Warn("Dev type not match.", "TriggerFeature");
                return;
            }

            // Re-entry guard: while Enabling or Disabling is set, further clicks are dropped.
            if (HotspotState != HotspotAnimationState.Null)
                return;
            // IsRecording, set by RefreshState when the hotspot feature has started, chooses the
            // direction. If it has started, this click disables it.
            HotspotState = IsRecording ? HotspotAnimationState.Disabling : HotspotAnimationState.Enabling;
            Logger.Debug("Start change hotspot state", "TriggerFeature");
            // Waits 350 ms after publishing the animation state before the device call begins.
            await Task.Delay(350);
            // OnHopsotClick runs the feature call on a thread-pool task. HotspotState returns to
            // Null after it completes, whatever ret is.
            var ret = await phoneDev.OnHopsotClick();
            Logger.Debug($"Change hotspot state ret:{ret}", "TriggerFeature");
            HotspotState = HotspotAnimationState.Null;
        }

        public void SetWraper(HwMdcClientWraper clientWraper, bool isSupportSmartAudio)
        {
            client = clientWraper;
            var isShowHotSpot = client.GetPcHotSpotStatus();
            // Without smart audio, the hotspot status shows or hides the button. With smart audio,
            // the button stays as it is and switches to notepad mode when the status is false.
            if (isSupportSmartAudio == false)
            {
                Visibility = (bool)isShowHotSpot ? Visibility.Visible : Visibility.Hidden;
            }
            else
            {
                if (isShowHotSpot == false)
                {
                    supportSmartAudioAndUnSupHotSpot = false;
                }
            }
        }

        public override bool Init()
        {
            RefreshState();
            return base.Init();
        }

        /// <summary>
        /// RefreshState passes the mode flag here: false picks the notebook label and true picks
        /// the hotspot label, both read from the Lan resource.
        /// </summary>
        private void SetHotSpotButtonText(bool supportHotSpot)
        {
            var xmldata = Application.Current.TryFindResource("Lan") as XmlDataProvider;
            if (supportHotSpot == false)
            {
                ButtonName = xmldata.Document.SelectSingleNode("resources/string[@name='IDS_MCU_OPEN_NOTEBOOK']").InnerText;
            }
            else
            {
                ButtonName = xmldata.Document.SelectSingleNode("resources/string[@name='IDS_MCU_ONEKEY_HOTSPOT']").InnerText;
            }
        }

        public bool IsRecording
        {
            get { return isRecording; }
            // Notifies only on a real change, so repeated refreshes with the same state stay
            // silent.
            set { if (isRecording != value) { isRecording = value; OnPropertyChanged("IsRecording"); } }
        }
        public string ButtonName
        {
            get { return buttonName; }
            set { buttonName = value; OnPropertyChanged("ButtonName"); }
        }
        /// <summary>
        /// Both icon paths depend only on the mode flag. The flag's setter raises no
        /// PropertyChanged, so bindings on these paths are not told when it changes.
        /// </summary>
        public string PicPath
        {
            get
            {
                if (SupportSmartAudioAndUnSupHotSpot == true)
                {
                    return "/res/drawable/hwmdc/ic_hotspot_off@2x.png";
                }
                else
                {
                    return "/res/drawable/hwmdc/ic_notebook_Click.png";
                }
            }
        }
        public string PicDisablePath
        {
            get
            {
                if (SupportSmartAudioAndUnSupHotSpot == true)
                {
                    return "/res/drawable/hwmdc/ic_hotspot_on@2x.png";
                }
                else
                {
                    return "/res/drawable/hwmdc/ic_notebook_Click.png";
                }
            }
        }

        public bool SupportSmartAudioAndUnSupHotSpot
        {
            get
            {
                return supportSmartAudioAndUnSupHotSpot;
            }
            set
            {
                // Only logs and stores the value; nothing is notified for ButtonName, PicPath,
                // PicDisablePath or UsedValue.
                Logger.Debug("set issupport smartaudio And UnSupHotSpot", "SupportSmartAudioAndUnSupHotSpot");
                supportSmartAudioAndUnSupHotSpot = value;
            }
        }

        public string UsedValue
        {
            get
            {
                // Filtered on read: returns an empty string in notepad mode, with no device, or
                // with a non-phone device, even when the field holds text.
                SuperDevVM device = SuperDevSetVM.GetInstance().CurrentConnDev;
                if (SupportSmartAudioAndUnSupHotSpot == true && device != null &&
                    device.DeviceType == DeviceTypeW.DEV_TYPE_PHONE)
                {
                    return usedValue;
                }
                else
                {
                    return "";
                }
            }
            set
            {
                usedValue = value;
                OnPropertyChanged("UsedValue");
            }
        }

        public HotspotAnimationState HotspotState
        {
            get => hotspotState;
            set
            {
                // Notifies only on change, so setting Null when it is already Null is silent.
                if (hotspotState != value)
                {
                    hotspotState = value;
                    OnPropertyChanged("HotspotState");
                }
            }
        }

        /// <summary>
        /// Null means idle. Disabling and Enabling mark the direction of a toggle in progress and
        /// are set only by TriggerFeature.
        /// </summary>
        public enum HotspotAnimationState
        {
            Null,
            Disabling,
            Enabling
        }

        public override void RefreshState()
        {
            // Any exception is logged and swallowed, leaving whatever properties this pass had
            // already set.
            try
            {
                SetHotSpotButtonText(SupportSmartAudioAndUnSupHotSpot);
                SuperDevVM device = SuperDevSetVM.GetInstance().CurrentConnDev;
                if (device == null)
                {
                    // No device: the button stays enabled so a click can launch the hotspot page
                    // through TriggerFeature, and no traffic text is shown.
                    IsEnabled = true;
                    UsedValue = "";
                    return;
                }
                if (device.DeviceType != DeviceTypeW.DEV_TYPE_PHONE)
                {
                    IsEnabled = false;
                    UsedValue = "";
                    return;
                }
                IsEnabled = true;

                var curState = device.GetFeatureInfo(DevFeatureW.DEV_FEATURE_YOYO);
                // Hotspot not started: clear the recording flag and the traffic text.
                if (curState.GetFeatureState() != FeatureStateW.FEATURE_STATE_STARTED)
                {
                    IsRecording = false;
                    UsedValue = "";
                    return;
                }
                IsRecording = true;
                string usedValue = device.GetFeatureInfo(DevFeatureW.DEV_FEATURE_YOYO).GetExtInfo();
                // Extension info that is empty or contains "wifi" is not shown as traffic. Any
                // other value is passed on to be formatted.
                if (usedValue.Length == 0 ||
                    usedValue.Contains("wifi"))
                {
                    UsedValue = "";
                    return;
                }
                OnHotSpotUsedValueFormat(device.GetFeatureInfo(DevFeatureW.DEV_FEATURE_YOYO).GetExtInfo());
            }
            catch (System.Exception e)
            {
                Logger.Error("hotspot error" + e.Message, "RefreshState");
            }
        }

        /// <summary>
        /// Uses the 'other' quantity item of the IDS_MCU_ONEKEY_HOTSPOT_TRAFFIC plurals entry as a
        /// composite format, with usedValue filling {0}. For example, a format "{0} used" with
        /// "12MB" gives "12MB used". A format that references {1} or higher would make
        /// string.Format throw, and RefreshState catches that.
        /// </summary>
        public void OnHotSpotUsedValueFormat(string usedValue)
        {
            Logger.Debug("HotSpot OnHotSpotUsedValueFormat", "OnHotSpotUsedValueFormat");
            var xmldata = Application.Current.TryFindResource("Lan") as XmlDataProvider;
            var formatText = xmldata.Document.SelectSingleNode("resources/plurals[@name='IDS_MCU_ONEKEY_HOTSPOT_TRAFFIC']/item[@quantity='other']").InnerText;

            Logger.Debug("OnHotSpotUsedValueEvent format" + formatText, "OnHotSpotUsedValueFormat");
            UsedValue = string.Format(formatText, usedValue);
        }
    }
}
