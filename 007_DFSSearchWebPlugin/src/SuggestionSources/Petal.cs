/*
 * Fetches search suggestions for a query from a remote service and turns the JSON reply into
 * SuggestionInfo objects. The request URL is built from the region, language and caller tag, and
 * DataContractJsonSerializer parses the reply. Petal then copies the image, description and link
 * fields into the Sug* properties, numbers the items and may report one exposure. Any failure,
 * from the HTTP call through the mapping, returns an empty list instead of throwing.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace DFSSearchWebPlugin.SuggestionSources
{
    using System;
    using FenlaNor.Infrastructure;
    using FenlaNor.Infrastructure.Helper;
    using FenlaNor.Infrastructure.Http;
    using FenlaNor.Infrastructure.Grs;

    public class Petal : SuggestionSource
    {
        private readonly Regex _reg = new Regex("suggestion\\((.*)\\)");
        public override async Task<List<SuggestionInfo>> Suggestions(string query, string from)
        {
            try
            {
                // Region and locale are lowercased and from is appended as given; only the query
                // text is escaped, so the query "a b" makes the URL end in "&query=a%20b".
                string searchApiUrl = GrsQueryUrl.GetGrsSugUrl();
                searchApiUrl = searchApiUrl + "?sregion=" + Helper.SysRegion.ToLower() + "&locale=" + Helper.Language.ToLower()
                    + "&from=" + from + "&query=";
                var recvData = await Http.Get(searchApiUrl + Uri.EscapeDataString(query));
                try
                {
                    // The reply string is re-encoded as UTF-16 bytes for the serializer; a
                    // malformed reply throws here and the inner catch returns an empty list.
                    SuggestionData sugData = (SuggestionData)new DataContractJsonSerializer(typeof(SuggestionData)).ReadObject(new MemoryStream(Encoding.Unicode.GetBytes(recvData), false));
                    List<SuggestionInfo> list = new List<SuggestionInfo>();
                    if (sugData == null || sugData.sugg_result == null
                        || sugData.sugg_result.sug_list == null || sugData.sugg_result.sug_list.Length == 0)
                        return list;
                    // At most one item gets an image and description: the first if it has an
                    // image, otherwise the second. With three items where only [1].img is set,
                    // only [1].SugImage is filled.
                    if (!string.IsNullOrEmpty(sugData.sugg_result.sug_list[0].img))
                    {
                        sugData.sugg_result.sug_list[0].SugImage = sugData.sugg_result.sug_list[0].img;
                        if (!string.IsNullOrEmpty(sugData.sugg_result.sug_list[0].desc))
                        {
                            sugData.sugg_result.sug_list[0].SugDesc = sugData.sugg_result.sug_list[0].desc.ToString();
                        }
                    }
                    else if (sugData.sugg_result.sug_list.Length > 1 && !string.IsNullOrEmpty(sugData.sugg_result.sug_list[1].img))
                    {
                        sugData.sugg_result.sug_list[1].SugImage = sugData.sugg_result.sug_list[1].img;
                        if (sugData.sugg_result.sug_list.Length > 1 && !string.IsNullOrEmpty(sugData.sugg_result.sug_list[1].desc))
                        {
                            sugData.sugg_result.sug_list[1].SugDesc = sugData.sugg_result.sug_list[1].desc.ToString();
                        }
                    }
                    for (int i = 0; i < sugData.sugg_result.sug_list.Length; i++)
                    {
                        // SugPos is 1-based, so index 0 becomes position 1, and every item takes
                        // the response's sn as its session code.
                        sugData.sugg_result.sug_list[i].SugPos = i + 1;
                        sugData.sugg_result.sug_list[i].SugSnCode = sugData.sn;
                        // The item is added before its link fields are set; because SuggestionInfo
                        // is a class, those later assignments still appear in the returned list.
                        list.Add(sugData.sugg_result.sug_list[i]);
                        if (!string.IsNullOrEmpty(sugData.sugg_result.sug_list[i].forward_link))
                        {
                            sugData.sugg_result.sug_list[i].SugLink = sugData.sugg_result.sug_list[i].forward_link;
                            // An item with a forward link but no extra_info throws here, and the
                            // inner catch then discards the whole list.
                            if (!string.IsNullOrEmpty(sugData.sugg_result.sug_list[i].extra_info.channel_outside))
                            {
                                sugData.sugg_result.sug_list[i].OfficialEngine = sugData.sugg_result.sug_list[i].extra_info.channel_outside;
                            }
                        }
                    }
                    if (list.Count > 1)
                    {
                        // Every SugSnCode holds the same sn, so one exposure is reported per call
                        // when there are at least two suggestions and the reply carried an sn.
                        if (!string.IsNullOrEmpty(list[1].SugSnCode))
                        {
                            HWDataReporter.ReportTypeDisplayExposureTimes("web");
                        }
                    }
                    return list;
                }
                catch
                {
                    return new List<SuggestionInfo>();
                }
            }
            catch (Exception)
            {
                return new List<SuggestionInfo>();
            }
        }

        public override string ToString()
        {
            return "Petal";
        }
    }
}
