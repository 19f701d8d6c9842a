/*
 * Data types that DataContractJsonSerializer fills from the suggestion reply. SuggestionData holds
 * a status, a session code and a SuggestionResultData, whose sug_list holds SuggestionInfo items
 * with an optional SuggestionExtraInfo. The lowercase property names match the JSON keys. Petal
 * sets the Sug* properties and OfficialEngine after parsing.
 */
using System.Net.Http;
using System.Runtime.Serialization;

namespace DFSSearchWebPlugin.SuggestionSources
{
    public class SuggestionInfo
    {
        public SuggestionInfo()
        {

        }

        public string desc { get; set; }

        [DataMember(Order = 0)]
        public string forward_link { get; set; }

        [DataMember(Order = 1)]
        public string img { get; set; }

        [DataMember(Order = 2)]
        public string name { get; set; }

        [DataMember(Order = 3)]
        public SuggestionExtraInfo extra_info { get; set; }

        /// <summary>
        /// Petal sets this only on the first or second item, whichever it picks for the image.
        /// </summary>
        public string SugImage { get; set; }

        public string SugDesc { get; set; }

        public string SugSnCode { get; set; }
        /// <summary>
        /// 1-based position that Petal assigns in list order.
        /// </summary>
        public int SugPos { get; set; }
        public string SugLink { get; set; }

        /// <summary>
        /// Petal copies extra_info.channel_outside here, but only for items that have a forward
        /// link.
        /// </summary>
        public string OfficialEngine { get; set; }
    }

    public class SuggestionData
    {
        [DataMember(Order = 0)]
        public int ret { get; set; }

        [DataMember(Order = 1)]
        public string sn { get; set; }

        [DataMember(Order = 2)]
        public SuggestionResultData sugg_result { get; set; }
    }

    public class SuggestionResultData
    {
        [DataMember(Order = 0)]
        public int ret { get; set; }

        [DataMember(Order = 1)]
        public SuggestionInfo[] sug_list { get; set; }
    }

    public class SuggestionExtraInfo
    {
        [DataMember(Order = 0)]
        public string channel_outside { get; set; }
        [DataMember(Order = 1)]
        public string url { get; set; }
    }
}
