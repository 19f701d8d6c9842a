/*
 * Forwards usage events to the BelvaRel DataReport utility. Every report call is made inside the
 * one static locker, so reports sent through this class never overlap. Fixed-event methods pair a
 * constant id and key with the caller's value. Plugin methods take a caller-chosen id with
 * optional pairs. Switch methods send old, new and a fixed source value as three pairs.
 */
using System.Collections.Generic;
using DataReport = BelvaRel.Util.DataReport;
using Logger = BelvaRel.Util.Logger;

namespace ZalneLio.Common
{
    /// <summary>
    /// All members are static, so callers use the type directly and share one lock.
    /// </summary>
    class DataReporter
    {
        #region 数据上报
        #region 功能数据上报
        private const string MDC_UI_FUNCTION = "648000005";
        private const string MDC_UI_FUNCTION_KEY = "function";

        /// <summary>
        /// Held around every DataReport call in this class, including the whole pair loop in
        /// PluginDataReportByBi.
        /// </summary>
        private static readonly object locker = new object();

        /// <summary>
        /// Reports the caller's value under the fixed function id and key.
        /// </summary>
        public static void StartFunc(string value)
        {
            lock (locker)
            {
                DataReport.ReportMsg(MDC_UI_FUNCTION, MDC_UI_FUNCTION_KEY, value);
            }
        }
        #endregion
        #region 设备端共享总开关数据上报
        private const string MDC_HW_SHARE_SWITCH = "606011504";
        private const string MDC_HW_SHARE_SWITCH_KEY = "switchState";

        /// <summary>
        /// Reports a switch state under its own fixed id and key.
        /// </summary>
        public static void DradaTiaSwitch(string value)
        {
            lock (locker)
            {
                DataReport.ReportMsg(MDC_HW_SHARE_SWITCH, MDC_HW_SHARE_SWITCH_KEY, value);
            }
        }
        #endregion

        #region 截屏数据上报
        private const string MDC_DATA_REPORT_SNIPPER = "619006002";
        private const string MDC_DATA_REPORT_SNIPPER_KEY = "Snipper type";

        //截屏 全屏 or 区域
        public static void ReportSnipper(string value)
        {
            lock (locker)
            {
                DataReport.ReportMsg(MDC_DATA_REPORT_SNIPPER, MDC_DATA_REPORT_SNIPPER_KEY, value);
            }
        }
        #endregion

        #region Plugin数据上报
        //插件数据上报
        public static void PluginDataReportByBi(string id, Dictionary<string, string> reportPairs)
        {
            // Logged before validation, so rejected requests still leave the received id in the
            // log.
            Logger.Warn("recv bi data report, id: " + id, "PluginDataReportByBi");
            // A null or empty id ends the call without any report.
            if(string.IsNullOrEmpty(id))
            {
                Logger.Error("report id is empty", "PluginDataReportByBi");
                return;
            }

            lock (locker)
            {
                // With no pairs, one report is still sent with an empty key and value, so the
                // event itself is recorded.
                if (reportPairs == null || reportPairs.Count == 0)
                {
                    DataReport.ReportMsg(id, "", "");
                }
                else
                {
                    // Each pair becomes a separate report under the same id: two pairs give two
                    // ReportMsg calls. Holding the lock across the loop keeps them from
                    // interleaving with other reports from this class.
                    foreach (KeyValuePair<string, string> p in reportPairs)
                    {
                        DataReport.ReportMsg(id, p.Key, p.Value);
                    }
                }
            }
        }
        /// <summary>
        /// Sends all pairs in a single call, with the id converted to a number.
        /// </summary>
        public static void PluginDataReportByHiview(string id, Dictionary<string, string> keyValues)
        {
            Logger.Warn("recv hiview data report, id: " + id, "PluginDataReportByHiview");
            if (string.IsNullOrEmpty(id))
            {
                Logger.Error("report id is empty", "PluginDataReportByHiview");
                return;
            }

            lock (locker)
            {
                // A null dictionary is replaced by a new empty one, so the callee never receives
                // null.
                if (keyValues == null || keyValues.Count == 0)
                {
                    // The id must be decimal digits within ulong range, for example "606011504".
                    // Otherwise ulong.Parse throws out of this method, and the lock statement
                    // releases the lock.
                    DataReport.ReportMsgMultipleValuesByHiview(ulong.Parse(id), new Dictionary<string, string>());
                }
                else
                {
                    DataReport.ReportMsgMultipleValuesByHiview(ulong.Parse(id), keyValues);
                }
            }
        }
        #endregion
        #region 录屏数据上报
        private const string MDC_DATA_REPORT_RECORD = "619006007";
        private const string MDC_DATA_REPORT_RECORD_KEY = "Record";
        public static void ReportRecord(string value)
        {
            lock (locker)
            {
                DataReport.ReportMsg(MDC_DATA_REPORT_RECORD, MDC_DATA_REPORT_RECORD_KEY, value);
            }
        }
        #endregion

        #region 屏幕更多页声音开关
        private const string MDC_DATA_REPORT_AUDIO_SWITCH_DISPLAY_DEVICE = "606011434";
        private const string MDC_DATA_REPORT_MODE_SWITCH_DISPLAY_DEVICE = "606011431";
        /// <summary>
        /// These keys are shared by the four switch reports below.
        /// </summary>
        private const string MDC_DATA_REPORT_SWITCH_OLD_VALUE_KEY = "old";
        private const string MDC_DATA_REPORT_SWITCH_NEW_VALUE_KEY = "new";
        private const string MDC_DATA_REPORT_CLICK_SOURCE_TYPE_KEY = "type";
        /// <summary>
        /// Sent as the type value on every switch report in this region.
        /// </summary>
        private const string MDC_CONTROLCENTER_CLICK_SOURCE = "6";
        private const string MDC_DATA_REPORT_AUDIO_SWITCH_SCREEN_PAD = "606011416";
        private const string MDC_DATA_REPORT_MODE_SWITCH_SCREEN_PAD = "606011402";

        /// <summary>
        /// value is sent as the old state and value2 as the new state, followed by the fixed type
        /// pair.
        /// </summary>
        public static void ReportScreenPadAudioSwitch(string value, string value2)
        {
            lock (locker)
            {
                DataReport.ReportMsgThreeValues(MDC_DATA_REPORT_AUDIO_SWITCH_SCREEN_PAD, MDC_DATA_REPORT_SWITCH_OLD_VALUE_KEY, value, MDC_DATA_REPORT_SWITCH_NEW_VALUE_KEY, value2,
                    MDC_DATA_REPORT_CLICK_SOURCE_TYPE_KEY, MDC_CONTROLCENTER_CLICK_SOURCE);
            }
        }

        /// <summary>
        /// Same three pairs as the audio switch, under the mode-switch id.
        /// </summary>
        public static void ReportScreenPadModeSwitch(string value, string value2)
        {
            lock (locker)
            {
                DataReport.ReportMsgThreeValues(MDC_DATA_REPORT_MODE_SWITCH_SCREEN_PAD, MDC_DATA_REPORT_SWITCH_OLD_VALUE_KEY, value, MDC_DATA_REPORT_SWITCH_NEW_VALUE_KEY, value2,
                    MDC_DATA_REPORT_CLICK_SOURCE_TYPE_KEY, MDC_CONTROLCENTER_CLICK_SOURCE);
            }
        }

        /// <summary>
        /// Same layout as the first two methods, using the display-device ids.
        /// </summary>
        public static void ReportDisplayDeivceAudioSwitch(string value, string value2)
        {
            lock (locker)
            {
                DataReport.ReportMsgThreeValues(MDC_DATA_REPORT_AUDIO_SWITCH_DISPLAY_DEVICE, MDC_DATA_REPORT_SWITCH_OLD_VALUE_KEY, value, MDC_DATA_REPORT_SWITCH_NEW_VALUE_KEY, value2,
                    MDC_DATA_REPORT_CLICK_SOURCE_TYPE_KEY, MDC_CONTROLCENTER_CLICK_SOURCE);
            }
        }

        public static void ReportDisplayDeivceModeSwitch(string value, string value2)
        {
            lock (locker)
            {
                DataReport.ReportMsgThreeValues(MDC_DATA_REPORT_MODE_SWITCH_DISPLAY_DEVICE, MDC_DATA_REPORT_SWITCH_OLD_VALUE_KEY, value, MDC_DATA_REPORT_SWITCH_NEW_VALUE_KEY, value2,
                    MDC_DATA_REPORT_CLICK_SOURCE_TYPE_KEY, MDC_CONTROLCENTER_CLICK_SOURCE);
            }
        }

        #endregion

        #endregion
    }
}
