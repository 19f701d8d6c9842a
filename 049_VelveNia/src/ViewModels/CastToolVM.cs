/*
 * Drives a cast toolbar button from whichever device SuperDevSetVM reports as currently connected.
 * RefreshState runs first, through Init. It maps the device's type to DevType, checks cast
 * support, and turns that device's cast feature state into IsCasting and CanDropDown. With no
 * device or an unknown type, it uses ForbiddenState instead. OnToolClick starts the feature
 * through TriggerFeature when the tool is enabled; otherwise it opens a tip whose text comes from
 * the "Lan" XML resource. Every property setter raises a change notification so bound views
 * update.
 */
using HwMdcClientW;
using VelveNia.Common;
using VelveNia.Utils;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Xml;
namespace VelveNia.ViewModels
{
    class CastToolVM : SuperDevToolVMBase
    {
        /// <summary>
        /// Set only through SetWraper. TriggerFeature uses it when no device is connected, so
        /// SetWraper must run before a click can reach that path.
        /// </summary>
        protected HwMdcClientWraper client;
        private bool isCasting = false;
        /// <summary>
        /// True while the connected device's cast feature is starting, started or casting, as
        /// decided by isCastStatusChange.
        /// </summary>
        public bool IsCasting
        {
            get
            {
                return this.isCasting;
            }
            set
            {
                this.isCasting = value;
                this.OnPropertyChanged("IsCasting");
            }
        }

        private bool canDropDown = false;
        /// <summary>
        /// True only while a TV is casting, or while a pad is casting and CommonTools.GetPadType()
        /// is not HMW_PAD. Phones never allow it.
        /// </summary>
        public bool CanDropDown
        {
            get
            {
                return this.canDropDown;
            }
            set
            {
                this.canDropDown = value;
                this.OnPropertyChanged("CanDropDown");
            }
        }

        /// <summary>
        /// Normal, Press, Hover and Open hold image paths. Inside this class only ForbiddenState
        /// assigns them, and it sets all four to the same off icon.
        /// </summary>
        private string normal;
        public string Normal
        {
            get
            {
                return this.normal;
            }
            set
            {
                this.normal = value;
                this.OnPropertyChanged("Normal");
            }
        }

        private string press;
        public string Press
        {
            get
            {
                return this.press;
            }
            set
            {
                this.press = value;
                this.OnPropertyChanged("Press");
            }
        }

        private string hover;
        public string Hover
        {
            get
            {
                return this.hover;
            }
            set
            {
                this.hover = value;
                this.OnPropertyChanged("Hover");
            }
        }

        private string open;
        public string Open
        {
            get
            {
                return this.open;
            }
            set
            {
                this.open = value;
                this.OnPropertyChanged("Open");
            }
        }

        private string devType;
        public string DevType
        {
            get
            {
                return this.devType;
            }
            set
            {
                this.devType = value;
                this.OnPropertyChanged("DevType");
            }
        }

        private string devName;
        public string DevName
        {
            get
            {
                return this.devName;
            }
            set
            {
                this.devName = value;
                this.OnPropertyChanged("DevName");
            }
        }

        /// <summary>
        /// Reads the connected device again from the SuperDevSetVM singleton on each call. With no
        /// device it logs a warning and returns false.
        /// </summary>
        public override bool IsSupport()
        {
            SuperDevVM curDev = SuperDevSetVM.GetInstance().CurrentConnDev;
            if (curDev == null)
            {
                Logger.Warn("No connected dev.", "IsSupport");
                return false;
            }

            return curDev.IsSupportCast;
        }

        public override void OnToolClick()
        {
            // The usage report is sent before the enabled check, so a click is counted whether or
            // not the feature runs.
            DataReporter.StartFunc("Multi-Screen Collaboration");
            if (IsEnabled)
            {
                this.TriggerFeature();
            }
            else
            {
                // Disabled path: opens the tip and fills TipsText from a string looked up by its
                // name attribute in the "Lan" XmlDataProvider document.
                this.IsOpen = true;
                XmlDataProvider provider = System.Windows.Application.Current.TryFindResource("Lan") as System.Windows.Data.XmlDataProvider;
                XmlNode netNode = provider.Document.SelectSingleNode("resources/string[@name='IDS_MCU_MDC_TIPS_CAST']");
                this.TipsText = netNode.InnerText;
            }
        }

        public override void TriggerFeature()
        {
            SuperDevVM curDev = SuperDevSetVM.GetInstance().CurrentConnDev; ;
            if (curDev == null)
            {
                Logger.Warn("No connected dev.", "TriggerFeature");
                //如果没有设备链接，则直接拉起多屏协同页面
                client.LaunchHwPcMgrPage("para /feature MyDevicePageTipsCast");
                return;
            }
            // Reached only with a connected device: the registry setting is read first, then the
            // device's own default-feature handler runs.
            GetSettingFromReg();
            curDev.OnDefaultFeatureClick();
        }

        public override bool Init()
        {
            // RefreshState runs before base.Init, and Init returns whatever base.Init returns.
            this.RefreshState();
            return base.Init();
        }

        public void SetWraper(HwMdcClientWraper clientWraper)
        {
            this.client = clientWraper;
        }

        public override void RefreshState()
        {
            // No connected device gives DevType "none" and the forbidden look, with no feature
            // state read.
            if (SuperDevSetVM.GetInstance().CurrentConnDev == null)
            {
                this.DevType = "none";
                this.ForbiddenState();
                return;
            }
            SuperDevVM curDev = SuperDevSetVM.GetInstance().CurrentConnDev;
            Logger.Debug("curDev ID:" + curDev.DevId + ", Name:" + curDev.DevName, "RefreshState");
            // DevName is set before the type check, so it changes even when the device type is
            // unknown.
            this.DevName = curDev.DevName;

            // The phone, pad and TV branches share the same steps. Each sets DevType and marks the
            // tool enabled. If IsSupport fails, it disables the tool and returns early, leaving
            // IsCasting and CanDropDown at their previous values.
            if (curDev.DeviceType == DeviceTypeW.HMW_PHONE)
            {

                this.DevType = "phone";
                this.IsEnabled = true;
                if (!this.IsSupport())
                {
                    this.IsEnabled = false;
                    return;
                }
                // Each device type reads its own cast feature. For example, a phone in STARTING
                // state ends with IsCasting true and CanDropDown false.
                var state = curDev.GetFeatureInfo(DevFeatureW.HMW_FEATURE_CAST_PHONE).GetFeatureState();
                Logger.Debug("PHONE state is :" + state, "RefreshState");
                //投射中
                if (isCastStatusChange(state))
                {
                    this.IsCasting = true;
                    this.CanDropDown = false;
                    return;
                }
                //非投射中
                else
                {
                    this.IsCasting = false;
                    this.CanDropDown = false;
                    return;
                }

            }
            else if (curDev.DeviceType == DeviceTypeW.HMW_PAD)
            {
                this.DevType = "pad";
                this.IsEnabled = true;
                if (!this.IsSupport())
                {
                    this.IsEnabled = false;
                    return;
                }
                var state = curDev.GetFeatureInfo(DevFeatureW.HMW_FEATURE_CAST_PAD).GetFeatureState();
                Logger.Debug("Pad state is :" + state, "RefreshState");
                if (isCastStatusChange(state))
                {
                    this.IsCasting = true;
                    // A casting pad allows the drop-down only when GetPadType returns something
                    // other than HMW_PAD.
                    var padType = CommonTools.GetPadType();
                    if (padType == CommonTools.PadType.HMW_PAD)
                    {
                        this.CanDropDown = false;
                    }
                    else
                    {
                        this.CanDropDown = true;
                    }

                    return;
                }
                else
                {
                    this.IsCasting = false;
                    this.CanDropDown = false;
                    return;
                }
            }
            else if(curDev.DeviceType == DeviceTypeW.HMW_TV)
            {
                this.DevType = "tv";
                this.IsEnabled = true;
                if (!this.IsSupport())
                {
                    this.IsEnabled = false;
                    return;
                }
                var state = curDev.GetFeatureInfo(DevFeatureW.HMW_FEATURE_CAST_TV).GetFeatureState();
                Logger.Debug("TV state is :" + state, "RefreshState");
                // A casting TV always allows the drop-down; an idle one never does.
                if (isCastStatusChange(state))
                {
                    this.IsCasting = true;
                    this.CanDropDown = true;
                    return;
                }
                else
                {
                    this.IsCasting = false;
                    this.CanDropDown = false;
                    return;
                }
            }
            else
            {
                this.DevType = "none";
                this.ForbiddenState();
            }

        }

        /// <summary>
        /// Returns true for exactly three states (CASTING, STARTED and STARTING) and false for any
        /// other, so a cast that is still starting already counts as casting.
        /// </summary>
        private bool isCastStatusChange(FeatureStateW currentFeatureState)
        {
            if(currentFeatureState == FeatureStateW.HMW_FEATURE_STATE_CASTING || 
                currentFeatureState == FeatureStateW.HMW_FEATURE_STATE_STARTED || 
                currentFeatureState == FeatureStateW.HMW_FEATURE_STATE_STARTING)
            { return true; }
            return false;
        }

        private void GetSettingFromReg()
        {
            string regMode = "Mirror";
            CommonTools.ReadReg("VelveNia", "padMode", "mode", out regMode);
            if (regMode == "Mirror")
            {
                //0cast.pad.mirror
                return ;
            }
            else if (regMode == "Expand")
            {
                //1cast.pad.extended
                return ;
            }
            else if (regMode == "Share")
            {
                //2cast.pad.drag&share
                return ;
            }

        }

        /// <summary>
        /// Used for no device and for unknown device types. It shows the off icon in every button
        /// state and clears casting and drop-down, but leaves IsEnabled true. A click then still
        /// goes to TriggerFeature, which opens the device page when nothing is connected.
        /// </summary>
        private void ForbiddenState()
        {
            this.Normal = "/res/drawable/hwmdc/ic_synergy_off@2x.png";
            this.Press = "/res/drawable/hwmdc/ic_synergy_off@2x.png";
            this.Hover = "/res/drawable/hwmdc/ic_synergy_off@2x.png";
            this.Open = "/res/drawable/hwmdc/ic_synergy_off@2x.png";
            this.IsCasting = false;
            this.IsEnabled = true;
            this.CanDropDown = false;
        }


    }

}
