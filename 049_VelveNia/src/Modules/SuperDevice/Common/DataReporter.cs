/*
 * Forwards device scan and connection events to DataReport, each public method pairing one fixed
 * numeric code and fixed key names with the caller's string values. The three-value methods call
 * ReportMsgThreeValues, the two-value ones call ReportMsgTwoValues, and WifiAndBltOpen calls the
 * single-pair ReportMsg. Every method takes the same static lock around its DataReport call, so
 * reports from different threads are sent one at a time. Apart from that lock the class holds no
 * state, so its methods need no call order.
 */
using BelvaRel.Util;

namespace VelveNia.Modules.SuperDevice.Common
{
    internal class DataReporter
    {
        private const string MDC_UI_SUPER_DEVICE_VISIBILITY = "648000003";
        private const string MDC_UI_SUPER_DEVICE_VISIBILITY_KEY = "Visibility";

        private const string MDC_UI_DEVICE_CARD_CLICK = "648000004";
        private const string MDC_UI_DEVICE_CARD_CLICK_KEY = "modelID";

        private const string MDC_UI_FIRSTPAGE_OPEN = "648000007";
        private const string MDC_UI_FIRSTPAGE_OPEN_KEY = "page";

        /// <summary>
        /// Used by PlanetConnectDevice: value, value2 and value3 fill DeviceType, DevTrustState and
        /// IsSupport, in that order.
        /// </summary>
        private const string MDC_PLANET_SCAN_SUPER_DEVICE = "648000016";
        private const string MDC_PLANET_SCAN_SUPER_DEVICE_TYPE = "DeviceType";
        private const string MDC_PLANET_SCAN_SUPER_DEVICE_TRUST_STATE = "DevTrustState";
        private const string MDC_PLANET_SCAN_SUPER_DEVICE_VERSION_CAPABILITY = "IsSupport";

        /// <summary>
        /// Used by ConnectDevice, where value fills DeFeatureType and value2 fills DeFeatureState.
        /// </summary>
        private const string MDC_CONNECT_DEVICE = "648000008";
        private const string MDC_CONNECT_DEVICE_FEATURE = "DeFeatureType";
        private const string MDC_CONNECT_DEVICE_FEATURE_STATE = "DeFeatureState";

        /// <summary>
        /// The three scan groups that follow share the same three key names; only their codes
        /// differ, which is what tells the reports apart.
        /// </summary>
        private const string MDC_SCAN_DEVICE = "648000011";
        private const string MDC_SCAN_DEVICE_TYPE = "DeviceType";
        private const string MDC_SCAN_DEVICE_TRUST_STATE = "DevTrustState";
        private const string MDC_SCAN_DEVICE_VERSION_CAPABILITY = "IsSupport";

        private const string MDC_SCAN_UNSUPER_DEVICE = "648000012";
        private const string MDC_SCAN_UNSUPER_DEVICE_TYPE = "DeviceType";
        private const string MDC_SCAN_UNSUPER_DEVICE_TRUST_STATE = "DevTrustState";
        private const string MDC_SCAN_UNSUPER_DEVICE_VERSION_CAPABILITY = "IsSupport";

        private const string MDC_SCAN_SUPER_DEVICE = "648000013";
        private const string MDC_SCAN_SUPER_DEVICE_TYPE = "DeviceType";
        private const string MDC_SCAN_SUPER_DEVICE_TRUST_STATE = "DevTrustState";
        private const string MDC_SCAN_SUPER_DEVICE_VERSION_CAPABILITY = "IsSupport";

        private const string MDC_CONNECTED_DEVICE = "648000010";
        private const string MDC_CONNECTED_DEVICE_FEATURE = "DeFeatureType";
        private const string MDC_CONNECTED_DEVICE_FEATURE_STATE = "DeFeatureState";

        /// <summary>
        /// Used by ConnectFailed, which sends the same two feature keys as the connect reports plus
        /// a third errorcode key filled from value3.
        /// </summary>
        private const string MDC_CONNECTED_FAILED = "648000009";
        private const string MDC_CONNECTED_FAILED_FEATURE = "DeFeatureType";
        private const string MDC_CONNECTED_FAILED_FEATURE_STATE = "DeFeatureState";
        private const string MDC_CONNECTED_FAILED_ERRORCODE = "errorcode";

        private const string MDC_UI_OPEN_WIFIANDBLT = "648000014";
        private const string MDC_UI_OPEN_WIFIANDBLT_KEY = "Wifi and Bluetooth";

        private const string MDC_UI_PLANETPAGE_OPEN = "648000015";
        private const string MDC_UI_PLANETPAGE_OPEN_KEY = "page";

        /// <summary>
        /// One static lock for all methods, so no two DataReport calls from this class overlap,
        /// even for different kinds of report.
        /// </summary>
        private static readonly object locker = new object();

        /// <summary>
        /// 扫描设备 用于planet主页
        /// </summary>
        public static void ScanDevice(string value, string value2, string value3)
        {
            // The log line is written before the lock is taken, so under concurrent callers the
            // log order can differ from the order in which reports are sent.
            Logger.Debug("[DataReporter.ScanDevice] value:" + value + " value2:" + value2 + " value3:" + value3, "ScanDevice");

            lock (locker)
            {
                // After the code, arguments alternate key and value; for example,
                // ScanDevice("a","b","c") sends DeviceType=a, DevTrustState=b and IsSupport=c
                // under code 648000011.
                DataReport.ReportMsgThreeValues(
                   MDC_SCAN_DEVICE, MDC_SCAN_DEVICE_TYPE, value, MDC_SCAN_DEVICE_TRUST_STATE, value2, MDC_SCAN_DEVICE_VERSION_CAPABILITY, value3);
            }
        }
        /// <summary>
        /// 扫描出的不支持超级设备
        /// </summary>
        public static void ScanUnSpuerDevice(string value, string value2, string value3)
        {
            Logger.Debug("[DataReporter.ScanUnSpuerDevice] value:" + value + " value2:" + value2 + " value3:" + value3, "ScanUnSpuerDevice");

            lock (locker)
            {
                // Same key layout as ScanDevice, but under the code for devices found without
                // super-device support.
                DataReport.ReportMsgThreeValues(
                    MDC_SCAN_UNSUPER_DEVICE, MDC_SCAN_UNSUPER_DEVICE_TYPE, value, MDC_SCAN_UNSUPER_DEVICE_TRUST_STATE, value2, MDC_SCAN_UNSUPER_DEVICE_VERSION_CAPABILITY, value3);
            }
        }

        /// <summary>
        /// 支持超级设备
        /// </summary>
        public static void ScanSuperDevice(string value, string value2, string value3)
        {
            Logger.Debug("[DataReporter.ScanSuperDevice] value:" + value + " value2:" + value2 + " value3:" + value3, "ScanSuperDevice");

            lock (locker)
            {
                // Same key layout again, under the code for devices found with super-device
                // support.
                DataReport.ReportMsgThreeValues(
                    MDC_SCAN_SUPER_DEVICE, MDC_SCAN_SUPER_DEVICE_TYPE, value, MDC_SCAN_SUPER_DEVICE_TRUST_STATE, value2, MDC_SCAN_SUPER_DEVICE_VERSION_CAPABILITY, value3);
            }
        }

        /// <summary>
        /// 首页星球连接设
        /// </summary>
        public static void PlanetConnectDevice(string value, string value2, string value3)
        {
            Logger.Debug("[DataReporter.PlanetConnectDevice] value:" + value + " value2:" + value2 + " value3:" + value3, "PlanetConnectDevice");

            lock (locker)
            {
                // Sends the planet scan code and keys, not the connect code used by ConnectDevice.
                DataReport.ReportMsgThreeValues(
                    MDC_PLANET_SCAN_SUPER_DEVICE, MDC_PLANET_SCAN_SUPER_DEVICE_TYPE, value, MDC_PLANET_SCAN_SUPER_DEVICE_TRUST_STATE, value2, MDC_PLANET_SCAN_SUPER_DEVICE_VERSION_CAPABILITY, value3);
            }
        }

        /// <summary>
        /// 连接设备
        /// </summary>
        public static void ConnectDevice(string value, string value2)
        {
            Logger.Debug("[DataReporter.ConnectDevice] value:" + value + " value2:" + value2, "ConnectDevice");

            lock (locker)
            {
                // Two key-value pairs: the feature type, then its state.
                DataReport.ReportMsgTwoValues(MDC_CONNECT_DEVICE, MDC_CONNECT_DEVICE_FEATURE, value, MDC_CONNECT_DEVICE_FEATURE_STATE, value2);
            }
        }

        /// <summary>
        /// 已连接设备
        /// </summary>
        public static void ConnectedDevice(string value, string value2)
        {
            Logger.Debug("[DataReporter.ConnectedDevice] value:" + value + " value2:" + value2, "ConnectedDevice");

            lock (locker)
            {
                // Same two keys as ConnectDevice, but under the code for an already connected
                // device.
                DataReport.ReportMsgTwoValues(MDC_CONNECTED_DEVICE, MDC_CONNECTED_DEVICE_FEATURE, value, MDC_CONNECTED_DEVICE_FEATURE_STATE, value2);
            }
        }

        /// <summary>
        /// 连接失败
        /// </summary>
        public static void ConnectFailed(string value, string value2, string value3)
        {
            Logger.Debug("[DataReporter.ConnectFailed] value:" + value + " value2:" + value2 + " value3:" + value3, "ConnectFailed");

            lock (locker)
            {
                // The third pair carries the error code string as given, with no parsing.
                DataReport.ReportMsgThreeValues(
                    MDC_CONNECTED_FAILED, MDC_CONNECTED_FAILED_FEATURE, value, MDC_CONNECTED_FAILED_FEATURE_STATE, value2, MDC_CONNECTED_FAILED_ERRORCODE, value3);
            }
        }

        /// <summary>
        /// 打开蓝牙wifi
        /// </summary>
        public static void WifiAndBltOpen(string value)
        {
            // Unlike the other methods, this one writes no debug log before locking.
            lock (locker)
            {
                DataReport.ReportMsg(MDC_UI_OPEN_WIFIANDBLT, MDC_UI_OPEN_WIFIANDBLT_KEY, value);
            }
        }
    }
}
