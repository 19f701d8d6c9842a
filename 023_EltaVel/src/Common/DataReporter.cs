/*
 * Forwards UI and device events to the DataReport reporting calls, one static method per event
 * kind. Each method pairs a fixed code constant with one to three fixed key constants and the
 * caller's string values. It then calls DataReport.ReportMsg, ReportMsgTwoValues or
 * ReportMsgThreeValues in that key, value order. ClickFaq instead sends a ulong code with a small
 * dictionary through ReportMsgMultipleValuesByHiview. Every call runs inside a lock on one shared
 * static object, so reports from different threads go out one at a time, and no method depends on
 * another having been called first.
 */
namespace EltaVel.Common
{
    using System.Collections.Generic;
    using BelvaRel.Util;

    /// <summary>
    /// Holds no instance state; every member is static and callers use the methods directly.
    /// </summary>
    internal class DataReporter
    {
        /// <summary>
        /// The string constants come in groups: a code passed first to a DataReport call, followed
        /// by the key names sent with it. Several groups reuse the same key text, such as
        /// DeviceType, DevTrustState and IsSupport, so the code is what tells those reports apart.
        /// </summary>
        private const string MDC_UI_SUPER_DEVICE_VISIBILITY = "648000003";

        private const string MDC_UI_SUPER_DEVICE_VISIBILITY_KEY = "Visibility";

        private const string MDC_UI_DEVICE_CARD_CLICK = "648000004";

        private const string MDC_UI_DEVICE_CARD_CLICK_KEY = "modelID";

        private const string MDC_UI_FIRSTPAGE_OPEN = "648000007";

        private const string MDC_UI_FIRSTPAGE_OPEN_KEY = "page";

        private const string MDC_PLANET_SCAN_SUPER_DEVICE = "648000016";

        private const string MDC_PLANET_SCAN_SUPER_DEVICE_TYPE = "DeviceType";

        private const string MDC_PLANET_SCAN_SUPER_DEVICE_TRUST_STATE = "DevTrustState";

        private const string MDC_PLANET_SCAN_SUPER_DEVICE_VERSION_CAPABILITY = "IsSupport";

        private const string MDC_CONNECT_DEVICE = "648000008";

        private const string MDC_CONNECT_DEVICE_FEATURE = "DeFeatureType";

        private const string MDC_CONNECT_DEVICE_OPERATION_METHOD = "OperationMethod";

        private const string MDC_CONNECT_DEVICE_TRIGGER_POSITION = "TriggerPosition";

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

        private const string MDC_CONNECTED_FAILED = "648000009";

        private const string MDC_CONNECTED_FAILED_FEATURE = "DeFeatureType";

        private const string MDC_CONNECTED_FAILED_FEATURE_STATE = "DeFeatureState";

        private const string MDC_CONNECTED_FAILED_ERRORCODE = "errorcode";

        private const string MDC_UI_OPEN_WIFIANDBLT = "648000014";

        private const string MDC_UI_OPEN_WIFIANDBLT_KEY = "Wifi and Bluetooth";

        private const string MDC_UI_PLANETPAGE_OPEN = "648000015";

        private const string MDC_UI_PLANETPAGE_OPEN_KEY = "page";

        private const string MDC_UI_FUNCTION = "648000005";

        private const string MDC_UI_FUNCTION_KEY = "function";

        /// <summary>
        /// Unlike the other codes this one is a ulong, matching the argument ClickFaq passes to
        /// ReportMsgMultipleValuesByHiview.
        /// </summary>
        private const ulong MDC_UI_SUPER_DEVICE_FAQ_CLICK = 992616005;

        /// <summary>
        /// Single lock shared by every reporting method. Because it is static and readonly, all
        /// callers in the process contend on the same object and it cannot be swapped while held.
        /// </summary>
        private static readonly object locker = new object();

        public static void ScanDevice(string value, string value2, string value3)
        {
            // Logged before the lock is taken, so this debug line may appear before a concurrent
            // report that finishes first. A null argument is concatenated as empty text rather
            // than throwing.
            Logger.Debug("[DataReporter.ScanDevice] value:" + value
                + " value2:" + value2 + " value3:" + value3, "ScanDevice");
            lock (locker)
            {
                // Values are matched to keys by position: value goes with DeviceType, value2 with
                // DevTrustState and value3 with IsSupport. Swapped arguments are reported under
                // the wrong key without any error.
                DataReport.ReportMsgThreeValues(
                    MDC_SCAN_DEVICE,
                    MDC_SCAN_DEVICE_TYPE, value,
                    MDC_SCAN_DEVICE_TRUST_STATE, value2,
                    MDC_SCAN_DEVICE_VERSION_CAPABILITY, value3);
            }
        }

        public static void ScanUnSpuerDevice(string value, string value2, string value3)
        {
            Logger.Debug("[DataReporter.ScanUnSpuerDevice] value:" + value
                + " value2:" + value2 + " value3:" + value3, "ScanUnSpuerDevice");
            lock (locker)
            {
                // Uses the same three keys as ScanDevice; only the code constant differs, so the
                // two reports can be told apart only by that code.
                DataReport.ReportMsgThreeValues(
                    MDC_SCAN_UNSUPER_DEVICE,
                    MDC_SCAN_UNSUPER_DEVICE_TYPE, value,
                    MDC_SCAN_UNSUPER_DEVICE_TRUST_STATE, value2,
                    MDC_SCAN_UNSUPER_DEVICE_VERSION_CAPABILITY, value3);
            }
        }

        public static void ScanSuperDevice(string value, string value2, string value3)
        {
            Logger.Debug("[DataReporter.ScanSuperDevice] value:" + value
                + " value2:" + value2 + " value3:" + value3, "ScanSuperDevice");
            lock (locker)
            {
                // Third scan variant with the same key layout, sent under its own code constant.
                DataReport.ReportMsgThreeValues(
                    MDC_SCAN_SUPER_DEVICE,
                    MDC_SCAN_SUPER_DEVICE_TYPE, value,
                    MDC_SCAN_SUPER_DEVICE_TRUST_STATE, value2,
                    MDC_SCAN_SUPER_DEVICE_VERSION_CAPABILITY, value3);
            }
        }

        public static void PlanetConnectDevice(string value, string value2, string value3)
        {
            Logger.Debug("[DataReporter.PlanetConnectDevice] value:" + value
                + " value2:" + value2 + " value3:" + value3, "PlanetConnectDevice");
            lock (locker)
            {
                // Sends the planet scan code with the DeviceType, DevTrustState and IsSupport
                // keys; the connect code is used by ConnectDevice.
                DataReport.ReportMsgThreeValues(
                    MDC_PLANET_SCAN_SUPER_DEVICE,
                    MDC_PLANET_SCAN_SUPER_DEVICE_TYPE, value,
                    MDC_PLANET_SCAN_SUPER_DEVICE_TRUST_STATE, value2,
                    MDC_PLANET_SCAN_SUPER_DEVICE_VERSION_CAPABILITY, value3);
            }
        }

        /// <summary>
        /// DataReporter
        /// </summary>
        /// <param name="value">value</param>
        /// <param name="value2">value2</param>
        /// <param name="value3">value3</param>
        public static void ConnectDevice(string value, string value2, string value3)
        {
            Logger.Debug("[DataReporter.ConnectDevice] value:" + value
                + " value2:" + value2 + " value3:" + value3, "ConnectDevice");
            lock (locker)
            {
                // value is sent as the feature type, value2 as the operation method and value3 as
                // the trigger position, in that positional order.
                DataReport.ReportMsgThreeValues(
                    MDC_CONNECT_DEVICE,
                    MDC_CONNECT_DEVICE_FEATURE, value,
                    MDC_CONNECT_DEVICE_OPERATION_METHOD, value2,
                    MDC_CONNECT_DEVICE_TRIGGER_POSITION, value3);
            }
        }

        public static void ConnectedDevice(string value, string value2)
        {
            Logger.Debug("[DataReporter.ConnectedDevice] value:" + value + " value2:" + value2, "ConnectedDevice");
            lock (locker)
            {
                // Two-value variant: only the feature type and feature state are sent, with no
                // third key.
                DataReport.ReportMsgTwoValues(
                    MDC_CONNECTED_DEVICE,
                    MDC_CONNECTED_DEVICE_FEATURE, value,
                    MDC_CONNECTED_DEVICE_FEATURE_STATE, value2);
            }
        }

        public static void ConnectFailed(string value, string value2, string value3)
        {
            Logger.Debug("[DataReporter.ConnectFailed] value:" + value
                + " value2:" + value2 + " value3:" + value3, "ConnectFailed");
            lock (locker)
            {
                // Uses the same feature keys as ConnectedDevice plus an errorcode key, under a
                // separate code, so a failure carries whatever code the caller passes in value3.
                DataReport.ReportMsgThreeValues(
                    MDC_CONNECTED_FAILED,
                    MDC_CONNECTED_FAILED_FEATURE,
                    value,
                    MDC_CONNECTED_FAILED_FEATURE_STATE,
                    value2,
                    MDC_CONNECTED_FAILED_ERRORCODE,
                    value3);
            }
        }

        public static void WifiAndBltOpen(string value)
        {
            // Unlike the device methods, the single-value UI reports write no debug log before
            // reporting.
            lock (locker)
            {
                DataReport.ReportMsg(
                    MDC_UI_OPEN_WIFIANDBLT,
                    MDC_UI_OPEN_WIFIANDBLT_KEY,
                    value);
            }
        }

        public static void StartFunc(string value)
        {
            lock (locker)
            {
                // The caller's value is the only variable part; the key and the code are fixed.
                DataReport.ReportMsg(
                    MDC_UI_FUNCTION,
                    MDC_UI_FUNCTION_KEY,
                    value);
            }
        }

        public static void PlanetPageOpen(string value)
        {
            lock (locker)
            {
                // PlanetPageOpen and FirstPageOpen send the same key text, page, and differ only
                // by their code constant.
                DataReport.ReportMsg(MDC_UI_PLANETPAGE_OPEN, MDC_UI_PLANETPAGE_OPEN_KEY, value);
            }
        }

        public static void FirstPageOpen(string value)
        {
            lock (locker)
            {
                DataReport.ReportMsg(MDC_UI_FIRSTPAGE_OPEN, MDC_UI_FIRSTPAGE_OPEN_KEY, value);
            }
        }

        public static void SuperDevVisibility(string value)
        {
            lock (locker)
            {
                DataReport.ReportMsg(
                    MDC_UI_SUPER_DEVICE_VISIBILITY,
                    MDC_UI_SUPER_DEVICE_VISIBILITY_KEY,
                    value);
            }
        }

        public static void ClickFaq()
        {
            lock (locker)
            {
                // A new one-entry dictionary is built on each call, so no payload object is shared
                // between calls. The Type value is fixed and the method takes no input.
                var data = new Dictionary<string, string>
                {
                    {"Type", "Planet"}
                };
                DataReport.ReportMsgMultipleValuesByHiview(MDC_UI_SUPER_DEVICE_FAQ_CLICK, data);
            }
        }
    }
}
