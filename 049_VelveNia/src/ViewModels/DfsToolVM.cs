/*
 * Backs the multi-device files tool for whichever device SuperDevSetVM currently reports as
 * connected, and reads that device afresh on every call. RefreshState, which Init calls, sets
 * IsEnabled and chooses the tip resource key held in tipStr. OnToolClick then either shows that
 * tip text, taken from the "Lan" XML language resource, or calls TriggerFeature. TriggerFeature
 * passes the click to the phone's or pad's OnDfsClick, or asks the client wrapper to open a page.
 * SetWraper has to run before any path that uses client.
 */
using HwMdcClientW;
using VelveNia.Common;
using VelveNia.Utils;
using System.Windows;
using System.Windows.Data;

namespace VelveNia.ViewModels
{
    class DfsToolVM : SuperDevToolVMBase
    {
        protected HwMdcClientWraper client;
        /// <summary>
        /// Resource key of the tip shown on a click while the tool is disabled. SetUnsupportDfsTips
        /// switches it to the unsupported-device key. The reset at the end of RefreshState runs
        /// only on its no-device and other-type paths.
        /// </summary>
        string tipStr = "IDS_MCU_MDC_FOLDER_MANAGER_TIPS";

        //是否支持当前功能
        override public bool IsSupport()
        {
            SuperDevVM device = SuperDevSetVM.GetInstance().CurrentConnDev;
            if (device == null)
            {
                Logger.Warn("No connected dev.", "IsSupport");
                return false;
            }
            // Only phones and pads qualify. For them, support comes from the device's own
            // IsSupportDfs flag.
            if (device.DeviceType != DeviceTypeW.DEV_TYPE_PHONE && device.DeviceType != DeviceTypeW.DEV_TYPE_PAD)
            {
                Logger.Warn("Dev type not match.", "IsSupport");
                return false;
            }
            return device.IsSupportDfs;
        }

        //工具点击事件
        override public void OnToolClick()
        {
            DataReporter.StartFunc("Multi-Device Files");
            // A disabled tool still reacts to a click: it opens the tip popup instead of starting
            // the feature.
            if (!IsEnabled)
            {
                IsOpen = true;
                var xmldata = Application.Current.TryFindResource("Lan") as XmlDataProvider;
                // The XPath is built from tipStr, for example
                // resources/string[@name='IDS_MCU_MDC_FOLDER_MANAGER_TIPS'], and its InnerText
                // becomes TipsText.
                TipsText = xmldata.Document.SelectSingleNode("resources/string[@name='" + tipStr + "']").InnerText;
            }
            else
            {
                TriggerFeature();
            }
        }

        //触发功能 
        public override void TriggerFeature()
        {
            SuperDevVM device = SuperDevSetVM.GetInstance().CurrentConnDev;
            if (device == null)
            {
                Logger.Warn("No connected dev.", "TriggerFeature");
                client.LaunchHwPcMgrPage("para /feature MyDevicePageTipsDfs");
                return;
            }
            if (device.DeviceType == DeviceTypeW.DEV_TYPE_PHONE)
            {
                // The type flag and the cast must agree. A device that reports the phone type but
                // is not a PhoneDevVM is logged and ignored.
                if (!(device is PhoneDevVM phoneDev))
                {
                    Logger.Warn("Dev type not match.", "TriggerFeature");
                    return;
                }
                phoneDev.OnDfsClick();
            }
            else if (device.DeviceType == DeviceTypeW.DEV_TYPE_PAD)
            {
                if (!(device is PadDevVM padDev))
                {
                    Logger.Warn("Dev type not match.", "TriggerFeature");
                    return;
                }
                padDev.OnDfsClick();
            }
            else
            {
                client.LaunchHwPcMgrPage("para /feature MyDevicePageTipsDfs");
            }
        }


        public void SetWraper(HwMdcClientWraper clientWraper)
        {
            client = clientWraper;
        }

        public override bool Init()
        {
            RefreshState();
            return base.Init();
        }

        public override void RefreshState()
        {
            SuperDevVM device = SuperDevSetVM.GetInstance().CurrentConnDev;
            if (device == null)
            {
                Logger.Warn("CurrentConnDev is nullptr", "RefreshState");
                // With no device connected the tool stays enabled, so a click reaches
                // TriggerFeature and its page launch.
                IsEnabled = true;
            }
            else
            {
                if (device.DeviceType == DeviceTypeW.DEV_TYPE_PHONE)
                {
                    // The phone and pad branches return early, so tipStr keeps whatever
                    // SetUnsupportDfsTips left rather than taking the reset below.
                    SetUnsupportDfsTips(ref device, DevFeatureW.DEV_FEATURE_DFS);
                    return;
                }
                else if (device.DeviceType == DeviceTypeW.DEV_TYPE_PAD)
                {
                    SetUnsupportDfsTips(ref device, DevFeatureW.DEV_FEATURE_PAD_DFS);
                    return;
                }
                else
                {
                    Logger.Warn("IsEnabled is false", "RefreshState");
                    IsEnabled = false;
                }
            }

            tipStr = "IDS_MCU_MDC_FOLDER_MANAGER_TIPS";
        }

        /// <summary>
        /// The decision comes from IsSupport, which reads the current device again; featureId only
        /// labels the log line.
        /// </summary>
        void SetUnsupportDfsTips(ref SuperDevVM curDev, DevFeatureW featureId)
        {
            if (!IsSupport())
            {
                IsEnabled = false;
                tipStr = "IDS_MCU_MDC_TIPS_REMOTE_DEV_UNSUPPORT";
                Logger.Warn("pair device not support featureId : " + featureId, "SetUnsupportDfsTips");
            }
            else
            {
                IsEnabled = true;
                Logger.Warn("pair device support featureId : " + featureId, "SetUnsupportDfsTips");
            }
        }
    }
}
