/*
 * Sends news analytics events through IPC_Base.report, reportDuration and topic_report. Item-level
 * methods build a position label from the module id and the item's zero-based index, prefix the
 * flow id with "Tab-" and the CP name with "CP-", and send a fixed event id. The no-interest and
 * complaint reports also send a feedback action through the NewsItemslist singleton.
 * NewsItemDataReportInfo only carries the page, module, flow and index values callers supply.
 */
using System;

namespace NS_CardNews
{
    public class NewsItemDataReportInfo
    {
        public string pageId;
        public string moduleId;
        public string flowId;
        public int index;
    }

    class DataReportModule
    {
        /// <summary>
        /// NewsCardModuleId and NewsSharedModuleId share the value "03".
        /// </summary>
        public const string NewsCardModuleId = "03";
        public const string NewsWindowModuleId = "01";
        public const string NewsWindowHeadModuleId = "02";
        public const string NewsWindowMini = "02_03";
        public const string NewsWindowNormal = "02_02";
        public const string NewsWindowClose = "02_01";
        public const string NewsSharedModuleId = "03";
        #region -- IPC send to HighUsage
        public static void ReportNewsFlash(string pageId, string moduleId, string cardId, string flowId, string cpName, int index)
        {
            // The position label is moduleId, an underscore and the 1-based index padded to at
            // least two digits: moduleId "03" with index 0 gives "03_01", index 9 gives "03_10"
            // and index 99 gives "03_100".
            NS_CardTools.IPC_Base.report("E003", pageId, moduleId, moduleId + "_" + (index + 1).ToString("D2"), cardId, "Tab-" + flowId, "CP-" + cpName, "", "news Flash", "");
        }
        public static void ReportNewsClick(string pageId, string moduleId, string cardId, string flowId, string cpName, int index)
        {
            NS_CardTools.IPC_Base.report("A006", pageId, moduleId, moduleId + "_" + (index + 1).ToString("D2"), cardId, "Tab-" + flowId, "CP-" + cpName, "", "news NewsClick", "");
        }
        public static void ReportNewsNoInterest(string pageId, string moduleId, string cardId, string flowId, string cpName, int index,string cpId)
        {
            NS_CardTools.IPC_Base.report("A007", pageId, moduleId, moduleId + "_" + (index + 1).ToString("D2"), cardId, "Tab-" + flowId, "CP-" + cpName, "", "news unInterest", "");
            // Besides the analytics event, sends a feedback action with action "4" for the item;
            // the complaint report below differs only in passing the complaint text as info.
            NewsItemslist.GetInstance().FeedBackReport(new FeedBackAction() { cardId = cardId, action = "4", info = "不感兴趣", cpId = cpId });
        }
        public static void ReportNewsSue(string pageId, string moduleId, string cardId, string flowId, string cpName, int index, string complaintcontent, string cpId)
        {
            NS_CardTools.IPC_Base.report("A008", pageId, moduleId, moduleId + "_" + (index + 1).ToString("D2"), cardId, "Tab-" + flowId, "CP-" + cpName, "", "news sue", "");
            NewsItemslist.GetInstance().FeedBackReport(new FeedBackAction() { cardId = cardId, action = "4", info = complaintcontent, cpId = cpId });
        }
        public static void ReportShare()
        {
            NS_CardTools.IPC_Base.report("A001", "14", "03", "", "", "", "", "", "news share", "");
        }
        public static void ReportScrollToTop(string pageId, string moduleId)
        {
            NS_CardTools.IPC_Base.report("A031", pageId, moduleId, "", "", "", "", "", "ScrollToTop", "");
        }
        public static void ReportReFresh(string pageId, string moduleId)
        {
            NS_CardTools.IPC_Base.report("A030", pageId, moduleId, "", "", "", "", "", "news refresh", "");
        }

        public static void ReportWindowDuration(TimeSpan time)
        {
             // The duration goes out as total milliseconds in string form, so any fractional part
             // keeps its decimals.
             NS_CardTools.IPC_Base.reportDuration("E100", "14", time.TotalMilliseconds.ToString(), "", "", "newswindow using duration");
        }

        public static void ReportTopic(string eventId, string eventMsg)
        {
             NS_CardTools.IPC_Base.topic_report(eventId, eventMsg, "ReportTopic", "");
        }


        #endregion
    }

}
