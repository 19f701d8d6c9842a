/*
 * Sends usage statistics events to MDCUtilsW. Each event is a numeric event id string plus one,
 * two or three key/value pairs. Every public method pairs a fixed event id with fixed key names,
 * takes the lock and passes the caller's values to one of three private helpers. Each helper logs
 * the full message and then calls the matching MDCUtilsW report method. All methods share one
 * static lock, so reports from different threads reach MDCUtilsW one at a time. The four display
 * switch methods fill their third pair with a constant source value instead of a caller value.
 */
using System.Windows;
using HwMdcClientW;
using VelveNia.Utils;

namespace VelveNia.Common
{
    class DataReporter
    {
        /// <summary>
        /// This single lock is shared by every public reporting method. It covers the helper's
        /// debug log and the MDCUtilsW call, but not the extra log line some methods write before
        /// locking.
        /// </summary>
        static readonly object locker = new object();
        /*挪车优化 数据统计上报*/
        private const string MDC_UI_SUPER_DEVICE_VISIBILITY = "648000003";     // 是否有超级设备展示+
        private const string MDC_UI_SUPER_DEVICE_VISIBILITY_KEY = "Visibility";

        private const string MDC_UI_DEVICE_CARD_CLICK = "648000004";           // 设备卡片的点击事件+
        private const string MDC_UI_DEVICE_CARD_CLICK_KEY = "modelID";

        private const string MDC_UI_FUNCTION = "648000005";                    // 功能统计的点击事件+
        private const string MDC_UI_FUNCTION_KEY = "function";

        private const string MDC_UI_FIRSTPAGE_OPEN = "648000007";              // 页面进入统计的ID+
        private const string MDC_UI_FIRSTPAGE_OPEN_KEY = "page";

        private const string MDC_CONNECT_DEVICE = "648000008";                 // 设备发起连接
        /// <summary>
        /// The connect, connected and failed events use the same feature and state key strings. The
        /// failed event adds an errorcode key, so its report is the only one of the three with
        /// three pairs.
        /// </summary>
        private const string MDC_CONNECT_DEVICE_FEATURE = "DeFeatureType";
        private const string MDC_CONNECT_DEVICE_FEATURE_STATE = "DeFeatureState";

        private const string MDC_CONNECTED_FAILED = "648000009";               // 连接失败
        private const string MDC_CONNECTED_FAILED_FEATURE = "DeFeatureType";
        private const string MDC_CONNECTED_FAILED_FEATURE_STATE = "DeFeatureState";
        private const string MDC_CONNECTED_FAILED_ERRORCODE = "errorcode";

        private const string MDC_CONNECTED_DEVICE = "648000010";               // 设备已连接
        private const string MDC_CONNECTED_DEVICE_FEATURE = "DeFeatureType";
        private const string MDC_CONNECTED_DEVICE_FEATURE_STATE = "DeFeatureState";

        private const string MDC_SCAN_DEVICE = "648000011";                    // 发现设备数变化
        /// <summary>
        /// The three scan events and the 648000016 event send identical key names, so only the
        /// event id tells them apart.
        /// </summary>
        private const string MDC_SCAN_DEVICE_TYPE = "DeviceType";
        private const string MDC_SCAN_DEVICE_TRUST_STATE = "DevTrustState";
        private const string MDC_SCAN_DEVICE_VERSION_CAPABILITY = "IsSupport";

        private const string MDC_SCAN_UNSUPER_DEVICE = "648000012";               //可连接的不支持的设备数量
        private const string MDC_SCAN_UNSUPER_DEVICE_TYPE = "DeviceType";
        private const string MDC_SCAN_UNSUPER_DEVICE_TRUST_STATE = "DevTrustState";
        private const string MDC_SCAN_UNSUPER_DEVICE_VERSION_CAPABILITY = "IsSupport";

        private const string MDC_SCAN_SUPER_DEVICE = "648000013";                 //可连接的支持的设备树梁
        private const string MDC_SCAN_SUPER_DEVICE_TYPE = "DeviceType";
        private const string MDC_SCAN_SUPER_DEVICE_TRUST_STATE = "DevTrustState";
        private const string MDC_SCAN_SUPER_DEVICE_VERSION_CAPABILITY = "IsSupport";

        private const string MDC_UI_OPEN_WIFIANDBLT = "648000014";              //WIFI和蓝牙连接状态
        /// <summary>
        /// This key contains spaces and is passed to MDCUtilsW exactly as written.
        /// </summary>
        private const string MDC_UI_OPEN_WIFIANDBLT_KEY = "Wifi and Bluetooth";

        private const string MDC_UI_PLANETPAGE_OPEN = "648000015";                 // 天际线弹窗页面打开统计
        private const string MDC_UI_PLANETPAGE_OPEN_KEY = "page";

        private const string MDC_PLANET_SCAN_SUPER_DEVICE = "648000016";                 //可连接的支持的设备树梁
        private const string MDC_PLANET_SCAN_SUPER_DEVICE_TYPE = "DeviceType";
        private const string MDC_PLANET_SCAN_SUPER_DEVICE_TRUST_STATE = "DevTrustState";
        private const string MDC_PLANET_SCAN_SUPER_DEVICE_VERSION_CAPABILITY = "IsSupport";

        /*920 数据统计上报*/
        /* 安全中心「隐私」 硬件共享「使用状态」使能变更时 0-关闭 1-打开*/
        private const string MDC_HW_SHARE_SWITCH = "606011504";
        /// <summary>
        /// DradaTiaSwitch sends its value under this key, passing the value string through
        /// unchanged.
        /// </summary>
        private const string MDC_HW_SHARE_SWITCH_KEY = "switchState";

        //截图数量
        private const string MDC_DATA_REPORT_SNIPPER = "619006002";
        private const string MDC_DATA_REPORT_SNIPPER_KEY = "Snipper type";
        //录屏数量
        private const string MDC_DATA_REPORT_RECORD = "619006007";
        private const string MDC_DATA_REPORT_RECORD_KEY = "Record";
        //扩展屏开启次数(声音模式切换次数)
        private const string MDC_DATA_REPORT_AUDIO_SWITCH_SCREEN_PAD = "606011416";
        //扩展屏开启次数(影音模式切换次数)
        private const string MDC_DATA_REPORT_MODE_SWITCH_SCREEN_PAD = "606011402";
        //外接屏开启次数(声音模式切换次数)
        private const string MDC_DATA_REPORT_AUDIO_SWITCH_DISPLAY_DEVICE = "606011434";
        // 外接屏开启次数(影音模式切换次数)
        private const string MDC_DATA_REPORT_MODE_SWITCH_DISPLAY_DEVICE = "606011431";

        /// <summary>
        /// The old and new keys carry the before and after values of a switch. In all four
        /// Report...Switch methods, the type key carries MDC_CONTROLCENTER_CLICK_SOURCE.
        /// </summary>
        private const string MDC_DATA_REPORT_SWITCH_OLD_VALUE_KEY = "old";
        private const string MDC_DATA_REPORT_SWITCH_NEW_VALUE_KEY = "new";
        private const string MDC_DATA_REPORT_CLICK_SOURCE_TYPE_KEY = "type";
        private const string MDC_CONTROLCENTER_CLICK_SOURCE = "6";


        /// <summary>
        /// 挪车优化 数据统计上报的接口
        /// </summary>
        /// <param name="value"></param>
        public static void ScanDevice(string value, string value2, string value3)
        {
            // This is logged before the lock is taken, so the inputs reach the log even while
            // another report holds the lock. ReportMsgThreeValues then logs the same values again
            // with their keys.
            Logger.Debug("[DataReporter.ScanDevice] value:" + value + " value2:" + value2 + " value3:" + value3, "ScanDevice");
            lock (locker)
            {
                // value goes to DeviceType, value2 to DevTrustState and value3 to IsSupport. The
                // pairing is purely positional, so swapped arguments are sent under the wrong keys
                // without any error.
                ReportMsgThreeValues(MDC_SCAN_DEVICE, MDC_SCAN_DEVICE_TYPE, value, MDC_SCAN_DEVICE_TRUST_STATE, value2, MDC_SCAN_DEVICE_VERSION_CAPABILITY, value3);
            }
        }

        public static void ScanUnSpuerDevice(string value, string value2, string value3)
        {
            Logger.Debug("[DataReporter.ScanUnSpuerDevice] value:" + value + " value2:" + value2 + " value3:" + value3, "ScanUnSpuerDevice");
            // Logged before locking, the same way as ScanDevice.
            lock (locker)
            {
                // Same key layout as ScanDevice, sent under event 648000012.
                ReportMsgThreeValues(MDC_SCAN_UNSUPER_DEVICE, MDC_SCAN_UNSUPER_DEVICE_TYPE, value, MDC_SCAN_UNSUPER_DEVICE_TRUST_STATE, value2, MDC_SCAN_UNSUPER_DEVICE_VERSION_CAPABILITY, value3);
            }
        }

        public static void ScanSuperDevice(string value, string value2, string value3)
        {
            Logger.Debug("[DataReporter.ScanSuperDevice] value:" + value + " value2:" + value2 + " value3:" + value3, "ScanSuperDevice");
            lock (locker)
            {
                // Same key layout as ScanDevice, sent under event 648000013.
                ReportMsgThreeValues(MDC_SCAN_SUPER_DEVICE, MDC_SCAN_SUPER_DEVICE_TYPE, value, MDC_SCAN_SUPER_DEVICE_TRUST_STATE, value2, MDC_SCAN_SUPER_DEVICE_VERSION_CAPABILITY, value3);
            }
        }

        public static void PlanetConnectDevice(string value, string value2, string value3)
        {
            Logger.Debug("[DataReporter.PlanetConnectDevice] value:" + value + " value2:" + value2 + " value3:" + value3, "PlanetConnectDevice");
            lock (locker)
            {
                // Sends the 648000016 event with the scan key layout (type, trust state, support),
                // not one of the connect events.
                ReportMsgThreeValues(MDC_PLANET_SCAN_SUPER_DEVICE, MDC_PLANET_SCAN_SUPER_DEVICE_TYPE, value, MDC_PLANET_SCAN_SUPER_DEVICE_TRUST_STATE, value2, MDC_PLANET_SCAN_SUPER_DEVICE_VERSION_CAPABILITY, value3);
            }
        }

        public static void ConnectDevice(string value, string value2)
        {
            Logger.Debug("[DataReporter.ConnectDevice] value:" + value + " value2:" + value2, "ConnectDevice");
            lock (locker)
            {
                // Only two pairs: value as the feature type and value2 as the feature state.
                ReportMsgTwoValues(MDC_CONNECT_DEVICE, MDC_CONNECT_DEVICE_FEATURE, value, MDC_CONNECT_DEVICE_FEATURE_STATE, value2);
            }
        }

        public static void ConnectedDevice(string value, string value2)
        {
            Logger.Debug("[DataReporter.ConnectedDevice] value:" + value + " value2:" + value2, "ConnectedDevice");
            lock (locker)
            {
                // Same pairs as ConnectDevice, under the connected event id 648000010.
                ReportMsgTwoValues(MDC_CONNECTED_DEVICE, MDC_CONNECTED_DEVICE_FEATURE, value, MDC_CONNECTED_DEVICE_FEATURE_STATE, value2);
            }
        }

        public static void ConnectFailed(string value, string value2, string value3)
        {
            Logger.Debug("[DataReporter.ConnectFailed] value:" + value + " value2:" + value2 + " value3:" + value3, "ConnectFailed");
            lock (locker)
            {
                // value3 is reported under the errorcode key, so the caller must turn an error
                // code into a string first.
                ReportMsgThreeValues(MDC_CONNECTED_FAILED, MDC_CONNECTED_FAILED_FEATURE, value, MDC_CONNECTED_FAILED_FEATURE_STATE, value2, MDC_CONNECTED_FAILED_ERRORCODE, value3);
            }
        }

        /// <summary>
        /// 920 数据统计上报的接口
        /// </summary>
        /// <param name="value"></param>
        public static void WifiAndBltOpen(string value)
        {
            // This method, like the other single-value reporters except DeviceCardClick, writes no
            // log line of its own. The log line from ReportMsg is the only trace.
            lock (locker)
            {
                ReportMsg(MDC_UI_OPEN_WIFIANDBLT, MDC_UI_OPEN_WIFIANDBLT_KEY, value);
            }
        }

        public static void PlanetPageOpen(string value)
        {
            lock (locker)
            {
                ReportMsg(MDC_UI_PLANETPAGE_OPEN, MDC_UI_PLANETPAGE_OPEN_KEY, value);
            }
        }

        public static void FirstPageOpen(string value)
        {
            lock (locker)
            {
                // The page name goes under the key "page", the same key PlanetPageOpen uses with a
                // different event id.
                ReportMsg(MDC_UI_FIRSTPAGE_OPEN, MDC_UI_FIRSTPAGE_OPEN_KEY, value);
            }
        }

        public static void SuperDevVisibility(string value)
        {
            lock (locker)
            {
                // The value goes under the Visibility key as given; how it is encoded is left to
                // the caller.
                ReportMsg(MDC_UI_SUPER_DEVICE_VISIBILITY, MDC_UI_SUPER_DEVICE_VISIBILITY_KEY, value);
            }
        }

        public static void StartFunc(string value)
        {
            lock (locker)
            {
                ReportMsg(MDC_UI_FUNCTION, MDC_UI_FUNCTION_KEY, value);
            }
        }

        public static void DeviceCardClick(string value)
        {
            // DeviceCardClick is the only single-value reporter that logs its input before
            // locking.
            Logger.Debug("[DataReporter.DeviceCardClick] value:" + value, "DeviceCardClick");
            lock (locker)
            {
                ReportMsg(MDC_UI_DEVICE_CARD_CLICK, MDC_UI_DEVICE_CARD_CLICK_KEY, value);
            }
        }
        /// <summary>
        /// 硬件共享开关数据上报
        /// </summary>
        /// <param name="value"></param>
        public static void DradaTiaSwitch(string value)
        {
            lock (locker)
            {
                ReportMsg(MDC_HW_SHARE_SWITCH, MDC_HW_SHARE_SWITCH_KEY, value);
            }
        }
        /// <summary>
        /// 截图数数据上报
        /// </summary>
        /// <param name="value">数据，默认为1</param>
        public static void ReportSnipper(string value)
        {
            lock (locker)
            {
                // The key string contains a space and is forwarded exactly as written.
                ReportMsg(MDC_DATA_REPORT_SNIPPER, MDC_DATA_REPORT_SNIPPER_KEY, value);
            }
        }
        /// <summary>
        /// 屏幕录制数数据上报
        /// </summary>
        /// <param name="value">数据，默认为1</param>
        public static void ReportRecord(string value)
        {
            lock (locker)
            {
                // Same single-pair pattern as ReportSnipper, under the Record key.
                ReportMsg(MDC_DATA_REPORT_RECORD, MDC_DATA_REPORT_RECORD_KEY, value);
            }
        }
        /// <summary>
        /// 切换扩展屏声道模式埋点上报
        /// </summary>
        /// <param name="value">旧值</param>
        /// <param name="value2">新值</param>
        public static void ReportScreenPadAudioSwitch(string value, string value2)
        {
            lock (locker)
            {
                // Example: ReportScreenPadAudioSwitch("0", "1") sends id 606011416 with old=0,
                // new=1 and type=6.
                ReportMsgThreeValues(MDC_DATA_REPORT_AUDIO_SWITCH_SCREEN_PAD,
                               MDC_DATA_REPORT_SWITCH_OLD_VALUE_KEY,
                               value,
                               MDC_DATA_REPORT_SWITCH_NEW_VALUE_KEY,
                               value2,
                               MDC_DATA_REPORT_CLICK_SOURCE_TYPE_KEY,
                               MDC_CONTROLCENTER_CLICK_SOURCE);
            }
        }


        /// <summary>
        /// 切换扩展屏模式埋点上报
        /// </summary>
        /// <param name="value"></param>
        /// <param name="value2"></param>
        public static void ReportScreenPadModeSwitch(string value, string value2)
        {
            lock (locker)
            {
                // Same three pairs as the audio switch method, under id 606011402.
                ReportMsgThreeValues(MDC_DATA_REPORT_MODE_SWITCH_SCREEN_PAD,
                               MDC_DATA_REPORT_SWITCH_OLD_VALUE_KEY,
                               value,
                               MDC_DATA_REPORT_SWITCH_NEW_VALUE_KEY,
                               value2,
                               MDC_DATA_REPORT_CLICK_SOURCE_TYPE_KEY,
                               MDC_CONTROLCENTER_CLICK_SOURCE);
            }
        }

        /// <summary>
        /// 切换外接屏声音模式埋点上报
        /// </summary>
        /// <param name="value"></param>
        /// <param name="value2"></param>
        public static void ReportDisplayDeivceAudioSwitch(string value, string value2)
        {
            lock (locker)
            {
                // Same three pairs, under id 606011434.
                ReportMsgThreeValues(MDC_DATA_REPORT_AUDIO_SWITCH_DISPLAY_DEVICE,
                               MDC_DATA_REPORT_SWITCH_OLD_VALUE_KEY,
                               value,
                               MDC_DATA_REPORT_SWITCH_NEW_VALUE_KEY,
                               value2,
                               MDC_DATA_REPORT_CLICK_SOURCE_TYPE_KEY,
                               MDC_CONTROLCENTER_CLICK_SOURCE);
            }
        }

        /// <summary>
        /// 切换外接屏模式埋点上报
        /// </summary>
        /// <param name="value"></param>
        /// <param name="value2"></param>
        public static void ReportDisplayDeivceModeSwitch(string value, string value2)
        {
            lock (locker)
            {
                // Same three pairs, under id 606011431.
                ReportMsgThreeValues(MDC_DATA_REPORT_MODE_SWITCH_DISPLAY_DEVICE,
                               MDC_DATA_REPORT_SWITCH_OLD_VALUE_KEY,
                               value,
                               MDC_DATA_REPORT_SWITCH_NEW_VALUE_KEY,
                               value2,
                               MDC_DATA_REPORT_CLICK_SOURCE_TYPE_KEY,
                               MDC_CONTROLCENTER_CLICK_SOURCE);
            }
        }

        private static void ReportMsg(string id, string key, string value)
        {
            // This helper handles every single-pair report. The debug line is written inside the
            // caller's lock, just before MDCUtilsW is called.
            Logger.Debug("[DataReporter] id:" + id + " key:" + key + " value:" + value, "ReportMsg");
            MDCUtilsW.DataReport(id, key, value);
        }

        private static void ReportMsgTwoValues(string id, string key, string value, string key2, string value2)
        {
            Logger.Debug("[DataReporter] id:" + id + " key:" + key + " value:" + value + " key2:" + key2 + " value2:" + value2, "ReportMsgTwoValues");
            // Forwards both pairs in the order they were given.
            MDCUtilsW.DataReportTwoValues(id, key, value, key2, value2);
        }

        private static void ReportMsgThreeValues(string id, string key, string value, string key2, string value2, string key3, string value3)
        {
            Logger.Debug("[DataReporter] id:" + id + " key:" + key + " value:" + value + " key2:" + key2 + " value2:" + value2 + " key3:" + key3 + " value3:" + value3, "ReportMsgThreeValues");
            // Keys and values are forwarded by position, so key2 always travels with value2 and
            // key3 with value3.
            MDCUtilsW.DataReportThreeValues(id, key, value, key2, value2, key3, value3);
        }
    }
}
