/*
 * ReportTypeShowAllActionTimes fills this contract and ActionDataReport serializes it, and only
 * members marked DataMember are written.
 */
using System.Runtime.Serialization;

namespace FenlaNor.Infrastructure.Helper
{
    /// <summary>
    /// Property names are the JSON keys of one action report.
    /// </summary>
    [DataContract]
    public class HWDataReportAction
    {
        [DataMember]
        public string actionId { get; set; }

        [DataMember]
        public string actionPage { get; set; }

        [DataMember]
        public string actionType { get; set; }

        /// <summary>
        /// HWDataReporter never sets engineName or sid, so these two stay null in its reports.
        /// </summary>
        [DataMember]
        public string engineName { get; set; }

        [DataMember]
        public string language { get; set; }

        [DataMember]
        public string pos { get; set; }

        [DataMember]
        public string region { get; set; }

        [DataMember]
        public string sid { get; set; }

        [DataMember]
        public string tabName { get; set; }
    }
}
