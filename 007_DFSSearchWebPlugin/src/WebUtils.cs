/*
 * Turns a web result into a browser tab and reports the click. NewTabInBrowser opens a result's
 * forward link directly when IsValideUrl accepts it. Otherwise it asks the dispatch service
 * through PostWebUrl for a URL and passes the outcome to OpenUrlInBrowser, which falls back to a
 * configured default search page. PostWebUrl posts the query as JSON, picks the channel the
 * service selected, and returns that channel's URL and id or null. ReportShowAllWebClickTimes
 * sends the click reports, and the view also calls it for copy and drag actions.
 */
using FenlaNor.Infrastructure;
using FenlaNor.Infrastructure.Grs;
using FenlaNor.Infrastructure.Helper;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

namespace DFSSearchWebPlugin
{
    public class WebUtils
    {
        /// <summary>
        /// Engine name reported for a forward-link click whose result has no engine.
        /// </summary>
        public const string SUG_FORWARDLINK_ENGINE = "Official Web";

        public static async Task<DispetchResult> PostWebUrl(string queryStr, string fromType, CancellationToken token)
        {
            DispetchResult result = null;
            try
            {
                // The request body carries the query, the lowercased region and locale, the caller
                // tag and Helper's default xid.
                var dispatchInfo = new Dispatchinfo()
                {
                    query = queryStr,
                    sregion = Helper.SysRegion.ToLower(),
                    locale = Helper.Language.ToLower(),
                    from = fromType,
                    xid = Helper.GetDefaultXid()
                };
                string baseUrl = GrsQueryUrl.GetGrsSearch2Url();
                // Requests go through the system proxy using the current user's default
                // credentials.
                IWebProxy defaultProxy = WebRequest.GetSystemWebProxy();
                defaultProxy.Credentials = CredentialCache.DefaultCredentials;
                HttpClientHandler httpClientHandler = new HttpClientHandler()
                {
                    Proxy = defaultProxy
                };
                DataContractJsonSerializer dispatchInfoToResultJsonSer = new DataContractJsonSerializer(typeof(Dispatchinfo));
                MemoryStream dispatchMS = new MemoryStream();
                // The request is serialized to JSON in a memory stream and read back as a UTF-8
                // string for the request body.
                dispatchInfoToResultJsonSer.WriteObject(dispatchMS, dispatchInfo);
                byte[] buf = new byte[dispatchMS.Length];
                dispatchMS.Position = 0;
                dispatchMS.Read(buf, 0, (int)dispatchMS.Length);
                string dispatchStr = Encoding.UTF8.GetString(buf);
                StringContent content = new StringContent(dispatchStr);
                content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                // The call ends after 5 seconds or when the token is cancelled. A timeout surfaces
                // as an OperationCanceledException and is logged as a cancellation. A non-success
                // status makes EnsureSuccessStatusCode throw HttpRequestException.
                var response = await new HttpClient(httpClientHandler) { Timeout = TimeSpan.FromSeconds(5) }
                               .PostAsync(baseUrl, new StringContent(dispatchStr), token);
                response.EnsureSuccessStatusCode();
                try
                {
                    DispatchData dispatchData = (DispatchData)new DataContractJsonSerializer(typeof(DispatchData)).ReadObject(new MemoryStream(Encoding.Unicode.GetBytes(response.Content.ReadAsStringAsync().Result)));
                    // A reply with no channel, an empty channel_select or an empty channel_list
                    // leaves result null.
                    if (dispatchData != null && dispatchData.channel != null)
                    {
                        string selectedChannel = dispatchData.channel.channel_select;
                        if (!string.IsNullOrEmpty(selectedChannel) && dispatchData.channel.channel_list != null
                            && dispatchData.channel.channel_list.Length > 0)
                        {
                            // The selected channel is looked up by name; with no match,
                            // channelData is null and the method returns null.
                            ChannelListData channelData = dispatchData.channel.channel_list.FirstOrDefault(x => x.channel_name.ToString().Equals(selectedChannel));
                            // Only the built-in search branch below uses fromType, so a PCbrowser
                            // caller appears there as from=PCweb.
                            if (fromType.Equals("PCbrowser", StringComparison.CurrentCultureIgnoreCase))
                            {
                                fromType = "PCweb";
                            }
                            string hwhome = "galvorio";
                            result = new DispetchResult();
                            if (channelData == null || string.IsNullOrEmpty(channelData.id))
                            {
                                return null;
                            }

                            // For the channel whose id equals hwhome, ignoring case, the URL is
                            // built on GetGrsHWSearchUrl(). The query is form-encoded, so "a b"
                            // becomes query=a+b, and locale, region and caller tag follow.
                            if (channelData.id.Equals(hwhome, StringComparison.CurrentCultureIgnoreCase))
                            {
                                string grsHWSearchUrl = GrsQueryUrl.GetGrsHWSearchUrl();
                                var searchUrl = grsHWSearchUrl + $"?query={HttpUtility.UrlEncode(queryStr)}&locale={Helper.Language.ToLower()}&sregion={Helper.SysRegion.ToLower()}&from={fromType}";
                                result.Url = searchUrl;
                                result.Id = hwhome;
                            }
                            else
                            {
                                // Any other channel must supply its own URL, which is returned
                                // unchanged along with the channel id.
                                if (string.IsNullOrEmpty(channelData.url))
                                {
                                    return null;
                                }
                                result.Url = channelData.url;
                                result.Id = channelData.id;
                            }
                        }
                    }
                }
                catch (Exception e2)
                {
                    // A parse failure is logged and rethrown; the outer general catch then logs it
                    // again before rethrowing to the caller.
                    Logger.Error("Parsing the response is failure.");
                    throw e2;
                }                
            }
            catch (OperationCanceledException e)
            {
                Logger.Error("Post web url is operation cancel failure.");
                throw e;
            }
            catch (HttpRequestException e1)
            {
                Logger.Error("Post web url is request failure.");
                throw e1;
            }
            catch (Exception e2)
            {
                Logger.Error("Post web url is failure.");
                throw e2;
            }
            // Even a resolved URL is dropped unless IsValideUrl accepts it, so callers get either
            // null or a URL that passes that check.
            if (result != null && !IsValideUrl(result.Url))
            {
                result = null;
                Logger.Error("Post web url is incorrect.");
            }
            return result;
        }

        public static async void NewTabInBrowser(WebFileInfo fileResult, string actionType)
        {
            // An empty snCode or an snPos of 0 turns off reporting on both paths.
            string snCode = fileResult.SnCode;
            int snPos = fileResult.SnPos;
            // A valid forward link opens without any service call; if starting it fails, the
            // method logs and returns without reporting.
            if (IsValideUrl(fileResult.ForwardLink))
            {
                try
                {
                    Process.Start(fileResult.ForwardLink);
                }
                catch (Win32Exception)
                {
                    Logger.Error("Open forward link is failure.");
                    return;
                }
                if (!string.IsNullOrEmpty(snCode) && snPos != 0)
                {
                    // An empty Engine is reported as Official Web through GetOfficialEngine.
                    var engine = GetOfficialEngine(fileResult.Engine);
                    ReportShowAllWebClickTimes(snCode, snPos, engine, "suggest", actionType);
                }
            }
            else
            {
                DispetchResult result = null;
                try
                {
                    // A dispatch failure is logged and result stays null, which makes
                    // OpenUrlInBrowser open the default search page.
                    result = await PostWebUrl(fileResult.FileName, "PCbrowser", CancellationToken.None);
                }
                catch (Exception)
                {
                    Logger.Error("Post web url failing.");
                }
                try
                {
                    OpenUrlInBrowser(fileResult.FileName, snCode, snPos, result, actionType);
                }
                catch (Win32Exception)
                {
                    // If opening failed, the raw resolved URL is tried directly, but only when it
                    // passes IsValideUrl.
                    if (result == null || !IsValideUrl(result.Url))
                    {
                        Logger.Error("The url address obtained from GRS is in the wrong format!");
                    }
                    else
                    {
                        try
                        {
                            Process.Start(result.Url);
                        }
                        catch (Win32Exception)
                        {
                            Logger.Error("Open url obtained from GRS is failure.");
                        }
                    }
                }
            }
        }

        private static void OpenUrlInBrowser(string fileName, string snCode, int snPos, DispetchResult result, string actionType)
        {
            // The default URL is the WebDefaultUri app setting plus /search?q= and the
            // form-encoded file name. It is used when there is no result or the result's URL is
            // empty.
            string defaultUrl = System.Configuration.ConfigurationManager.AppSettings.Get("WebDefaultUri");
            defaultUrl = defaultUrl + "/search?q=" + HttpUtility.UrlEncode(fileName);
            if (result != null)
            {
                if (string.IsNullOrEmpty(result.Url))
                {
                    Process.Start(defaultUrl);
                }
                else if (result.Url.ToLower().StartsWith(Constant.HttpStr))
                {
                    Uri uri = new Uri(result.Url);
                    NameValueCollection queryCollection = HttpUtility.ParseQueryString(uri.Query ?? string.Empty);
                    // The URL is rebuilt from its scheme, host and path, with every query
                    // parameter except tn re-encoded. A query "tn=1&q=cat" gives "?q=cat", and
                    // "tn=1" alone leaves a bare "?".
                    string urlParsed = uri.GetLeftPart(UriPartial.Path) + "?";
                    queryCollection.Remove("tn");
                    foreach (string key in queryCollection)
                    {
                        urlParsed = urlParsed + HttpUtility.UrlEncode(key) + "=" + HttpUtility.UrlEncode(queryCollection[key]) + "&";
                    }
                    urlParsed = urlParsed.TrimEnd('&');
                    Logger.Debug("Url opened is " + urlParsed);
                    Process.Start(urlParsed);
                    if (!string.IsNullOrEmpty(snCode) && snPos != 0)
                    {
                        // On this path the reported engine is the channel id from the dispatch
                        // result.
                        ReportShowAllWebClickTimes(snCode, snPos, result.Id, "suggest", actionType);
                    }
                }
                else
                {
                    // A URL that fails the prefix check is only logged; nothing is opened and
                    // nothing is reported.
                    Logger.Error("The url address obtained from GRS is in the wrong format!");
                }
            }
            else
            {
                Process.Start(defaultUrl);
            }
        }

        public static bool IsValideUrl(string url)
        {
            if (!string.IsNullOrEmpty(url) && url.StartsWith(Constant.HttpStr, StringComparison.CurrentCultureIgnoreCase))
            {
                return true;
            }
            return false;
        }

        public static void ReportShowAllWebClickTimes(string snCode, int snPos, string engine, string actionId, string actionType)
        {
            // A null snCode skips the report entirely.
            if (snCode == null)
            {
                return;
            }
            string region = Helper.SysRegion;
            // Region cn, in any case, is reported as an empty string; other regions are sent as
            // Helper returns them, without lowercasing.
            if (Helper.SysRegion.Equals("cn", StringComparison.CurrentCultureIgnoreCase))
            {
                region = string.Empty;
            }
            try
            {
                // Every report is tagged with page_search and the web tab; sid carries the session
                // code and pos carries the position as text.
                var action = new HWDataReportAction
                {
                    actionId = actionId,
                    actionPage = "page_search",
                    actionType = actionType,
                    engineName = engine,
                    language = Helper.Language,
                    pos = snPos.ToString(),
                    region = region,
                    sid = snCode,
                    tabName = "web"
                };
                HWDataReporter.ActionDataReport(action);
            }
            catch (Exception)
            {
                // Reporting errors are logged and not rethrown to the opening or copying code.
                Logger.Error("Report WebClickTimes data is failure.");
            }
        }

        public static string GetOfficialEngine(string engine)
        {
            if (string.IsNullOrEmpty(engine))
            {
                return SUG_FORWARDLINK_ENGINE;
            }
            return engine;
        }
    }
}
