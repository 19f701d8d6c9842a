/*
 * Builds action and exposure records for the search page, stamps each with the UI language and
 * system region from Helper, and sends them under the event ids search_action and search_exposure.
 * Both kinds of record go through Report, which wraps only the send.
 */
using System;

namespace FenlaNor.Infrastructure.Helper
{
    /// <summary>
    /// Sends search usage records as JSON through WebDataReporter.DataReport. A failed report is
    /// logged and never reaches the caller.
    /// </summary>
    public static class HWDataReporter
    {
        private const string ActionEventId = "search_action";
        private const string ExposureEventId = "search_exposure";
        private const string SearchPage = "page_search";

        public static void ActionDataReport(HWDataReportAction action)
        {
            // Serialization runs before Report's try block, so an exception from Serialize reaches
            // the caller.
            Report(ActionEventId, WebDataReporter.Serialize(action));
        }

        public static void ReportTypeShowAllActionTimes(string actionId, string actionType, string tabName, string pos)
        {
            // actionPage is always page_search, and pos and tabName are passed on as strings.
            ActionDataReport(new HWDataReportAction
            {
                actionId = actionId,
                actionPage = SearchPage,
                actionType = actionType,
                language = Helper.Language,
                pos = pos,
                region = Helper.SysRegion,
                tabName = tabName
            });
        }

        public static void ReportTypeDisplayExposureTimes(string tabName)
        {
            // Exposure uses its own model with different key names, such as page_name and
            // UI_language.
            var exposure = new WebSugTypeExposureModel
            {
                page_name = SearchPage,
                tab_name = tabName,
                UI_language = Helper.Language,
                UI_region = Helper.SysRegion
            };
            Report(ExposureEventId, WebDataReporter.Serialize(exposure));
        }

        private static void Report(string id, string msg)
        {
            try
            {
                WebDataReporter.DataReport(id, msg);
            }
            catch (Exception e)
            {
                // Only the exception message is logged, not the stack trace.
                Logger.Error("Data report failed: " + e.Message);
            }
        }
    }
}
