/*
 * Static helpers that each send one usage report through DataReport, pairing a fixed event code
 * with a fixed key and the caller's value. All calls share one lock, so reports from different
 * threads are sent one at a time. The two switch reports send three key-value pairs: the old
 * value, the new value, and a fixed click-source type.
 */
using BelvaRel;
using BelvaRel.Util;

namespace WeltaVio.Common
{
    class DataReporter
    {
        //打开MDC
        private const string MDC_UI_FUNCTION = "648000005";
        private const string MDC_UI_FUNCTION_KEY = "function";

        //上报碰碰开关
        private const string MDC_HW_SHARE_SWITCH = "606011504";
        private const string MDC_HW_SHARE_SWITCH_KEY = "switchState";

        //上报截图
        private const string MDC_DATA_REPORT_SNIPPER = "619006002";
        private const string MDC_DATA_REPORT_SNIPPER_KEY = "Snipper type";

        //上报录屏
        private const string MDC_DATA_REPORT_RECORD = "619006007";
        private const string MDC_DATA_REPORT_RECORD_KEY = "Record";

        //上报音频切换
        private const string MDC_DATA_REPORT_AUDIO_SWITCH_DISPLAY_DEVICE = "606011434";
        //上报显示模式切换
        private const string MDC_DATA_REPORT_MODE_SWITCH_DISPLAY_DEVICE = "606011431";

        private const string MDC_DATA_REPORT_SWITCH_OLD_VALUE_KEY = "old";//切换之前
        private const string MDC_DATA_REPORT_SWITCH_NEW_VALUE_KEY = "new";//切换之后


        /// <summary>
        /// Key and fixed value naming where a switch was triggered; both switch reports always send
        /// this same value.
        /// </summary>
        private const string MDC_DATA_REPORT_CLICK_SOURCE_TYPE_KEY = "type";
        private const string MDC_CONTROLCENTER_CLICK_SOURCE = "6";//控制中心

        /// <summary>
        /// A single lock shared by every method, so at most one report call runs at a time.
        /// </summary>
        private static readonly object locker = new object();

        public static void StartFunc(string value)
        {
            lock(locker)
            {
                DataReport.ReportMsg(MDC_UI_FUNCTION, MDC_UI_FUNCTION_KEY, value);
            }
        }

        /// <summary>
        /// Sends value under the share-switch event code with its switchState key.
        /// </summary>
        public static void DradaTiaSwitch(string value)
        {
            lock (locker)
            {
                DataReport.ReportMsg(MDC_HW_SHARE_SWITCH, MDC_HW_SHARE_SWITCH_KEY, value);
            }
        }
        //上报截图
        public static void ReportSnipper(string value)
        {
            lock (locker)
            {
                DataReport.ReportMsg(MDC_DATA_REPORT_SNIPPER, MDC_DATA_REPORT_SNIPPER_KEY, value);
            }
        }

        //上报录屏
        public static void ReportRecord(string value)
        {
            lock (locker)
            {
                DataReport.ReportMsg(MDC_DATA_REPORT_RECORD, MDC_DATA_REPORT_RECORD_KEY, value);
            }
        }
        /// <summary>
        /// value is the setting before the switch and value2 the one after; they go under the "old"
        /// and "new" keys.
        /// </summary>
        public static void ReportDisplayDeivceAudioSwitch(string value, string value2)
        {
            lock (locker)
            {
                DataReport.ReportMsgThreeValues(MDC_DATA_REPORT_AUDIO_SWITCH_DISPLAY_DEVICE, MDC_DATA_REPORT_SWITCH_OLD_VALUE_KEY, value, 
                    MDC_DATA_REPORT_SWITCH_NEW_VALUE_KEY, value2, MDC_DATA_REPORT_CLICK_SOURCE_TYPE_KEY, MDC_CONTROLCENTER_CLICK_SOURCE);
            }

        }

        /// <summary>
        /// Sends the same three pairs as the audio report, under the mode-switch event code.
        /// </summary>
        public static void ReportDisplayDeivceModeSwitch(string value, string value2)
        {
            lock (locker)
            {
                DataReport.ReportMsgThreeValues(MDC_DATA_REPORT_MODE_SWITCH_DISPLAY_DEVICE, MDC_DATA_REPORT_SWITCH_OLD_VALUE_KEY, value,
                    MDC_DATA_REPORT_SWITCH_NEW_VALUE_KEY, value2, MDC_DATA_REPORT_CLICK_SOURCE_TYPE_KEY, MDC_CONTROLCENTER_CLICK_SOURCE);
            }
        }
    }
}
