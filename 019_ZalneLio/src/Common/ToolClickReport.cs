/*
 * Sends a usage report when a tool is clicked, choosing what to report from the tool id. Report is
 * the only entry point. Most ids map to one DataReporter.StartFunc call with a fixed feature
 * label. The share, screen-record and screenshot tools go to helpers that also read local settings
 * and send a second, more detailed report. The transition id and any id not listed report nothing.
 */
using System.Collections.Generic;
using HwMdcClientW;
using BelvaRel;
using BelvaRel.Util;

namespace ZalneLio.Common
{
    public class ToolClickReport
    {
        private const string HW_SHARE_TOOL_ID = "HW_SHARE_TOOL";
        private const string HW_DFS_TOOL_ID = "HW_DFS_TOOL";
        private const string SCREEN_RECORD_TOOL_ID = "SCREEN_RECORD_TOOL";
        private const string HOT_SPOT_TOOL_ID = "HOT_SPOT_TOOL";
        private const string TRANSITATION_TOOL_ID = "TRANSITATION_TOOL_ID";
        private const string SNIPASTE_TOOL_ID = "SNIPASTE_TOOL_ID";
        private const string SMARTAUDIO_TOOL_ID = "SMARTAUDIO_TOOL_ID";
        private const string NOTE_BOOK_TOOL_ID = "NOOT_BOOK_TOOL";
        private const string DFS_SEARCH_TOOL_ID = "DFS_SEARCH_TOOL_ID";
        private const string HW_DMCS_TOOL_ID = "HW_DMCS_TOOL";

        /// <summary>
        /// Maps the stored screenshot selection, "0" to "3", to its report value; any other stored
        /// value falls back to the rectangle type.
        /// </summary>
        private static readonly Dictionary<string, string> SNIPASTE_REPORT_VALUE_MAP =
            new Dictionary<string, string>
            {
                {"0", "SNIPPER_TYPE_RECT"}, 
                {"1", "SNIPPER_TYPE_WND"}, 
                {"2", "SNIPPER_TYPE_SCREEN"}, 
                {"3", "SNIPPER_TYPE_ARBITARY"}
            };
        private const string DEFAULT_SNIPASTE_REPORT_VALUE = "SNIPPER_TYPE_RECT";

        /// <summary>
        /// Matching is exact and case-sensitive on the constant id strings, and a null id matches
        /// no case, so nothing is sent for it.
        /// </summary>
        public static void Report(string toolId)
        {
            switch (toolId)
            {
                case HW_SHARE_TOOL_ID:
                    ReportDradaTia();
                    break;
                case HW_DFS_TOOL_ID:
                    // click hwdfs
                    DataReporter.StartFunc("Multi-Device Files");
                    break;
                case SCREEN_RECORD_TOOL_ID:
                    ReportSmartRecord();
                    break;
                case HOT_SPOT_TOOL_ID:
                    //click hotSpot
                    DataReporter.StartFunc("Instant Hotspot");
                    break;
                case TRANSITATION_TOOL_ID:
                    // transition not report
                    break;
                case SNIPASTE_TOOL_ID:
                    ReportSnipaste();
                    break;
                case SMARTAUDIO_TOOL_ID:
                    // click aod
                    DataReporter.StartFunc("GALVORIO FreeVoice");
                    break;
                case NOTE_BOOK_TOOL_ID:
                    DataReporter.StartFunc("notepad");
                    break;
                case DFS_SEARCH_TOOL_ID:
                    DataReporter.StartFunc("AI Search");
                    break;
                case HW_DMCS_TOOL_ID:
                    DataReporter.StartFunc("Instant DMCS");
                    break;
            }
        }

        /// <summary>
        /// Reports the screenshot feature start, then the selection mode read from the
        /// SnipperSelection setting; e.g. "2" reports SNIPPER_TYPE_SCREEN, while "7", an empty
        /// value or a failed read reports SNIPPER_TYPE_RECT.
        /// </summary>
        private static void ReportSnipaste()
        {
            DataReporter.StartFunc("Screenshot");
            string shotType;
            // shotType can stay null if the read fails. It is then replaced by an empty string,
            // because Dictionary rejects null keys.
            CommonTools.ReadReg("SOFTWARE\\Galvorio\\PCManager\\MDC", "SnipperSelection", out shotType);
            shotType = shotType ?? string.Empty;
            string reportType = DEFAULT_SNIPASTE_REPORT_VALUE;
            Logger.Debug(string.Format("snipper type : {0}， is Map Contains : {1}", shotType, SNIPASTE_REPORT_VALUE_MAP.ContainsKey(shotType)));

            if (SNIPASTE_REPORT_VALUE_MAP.ContainsKey(shotType))
            {
                reportType = SNIPASTE_REPORT_VALUE_MAP[shotType];
            }
            Logger.Debug("snipper report value : " + reportType);
            DataReporter.ReportSnipper(reportType);
        }

        private static void ReportSmartRecord()
        {
            Logger.Warn("[Tool] RecordViewModel ctor");
            // The same label goes to both StartFunc and ReportRecord, so the two reports agree on
            // "Smart record" or "Screen record" depending on whether smart recording is supported.
            bool supportRecord = MDCUtilsW.IsSupportRecord();
            Logger.Warn("IsSupportSmartRecord: " + supportRecord);
            string func = "";
            if (supportRecord)
            {
                DataReporter.StartFunc("Smart record");
                func = "Smart record";
            }
            else
            {
                DataReporter.StartFunc("Screen record");
                func = "Screen record";
            }
            DataReporter.ReportRecord(func);
        }

        private static void ReportDradaTia()
        {
            Logger.Debug("DradaTia OnToolClick");
            //click dradatia
            DataReporter.StartFunc("Galvorio Share");
            // Both switch values start at 0, so if a helper leaves one unchanged it counts as a 0
            // switch.
            int currentSw = 0;
            int destSw = 0;
            CommonTools.GetCurrentDradatiaRegValue(ref currentSw);
            CommonTools.GetUserDradatiaRegValue(ref destSw);
            Logger.Debug("click DradaTia userSw_currentSw: " + destSw + "_" + currentSw);
            // Reports "true" when either the current or the user switch value is 0, and "false"
            // only when both are nonzero; e.g. current 1 and user 0 gives "true", while 1 and 1
            // gives "false".
            if (currentSw == 0 || destSw == 0)
            {
                DataReporter.DradaTiaSwitch("true");
            }
            else
            {
                DataReporter.DradaTiaSwitch("false");
            }
        }
    }
}
