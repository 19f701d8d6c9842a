using DFSSearchWebPlugin;
using FenlaNor;
using FenlaNor.Infrastructure.Helper;
using FenlaNor.Plugin;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace SearchPlugins.Tests
{
    /// <summary>
    /// Answers one request at the address of the Grs*Url settings (App.config) with a fixed body.
    /// </summary>
    public sealed class SuggestionServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        /// <summary>
        /// Completes with the request's RawUrl, and only after the reply has been written and
        /// closed.
        /// </summary>
        private readonly Task<string> request;

        public SuggestionServer(string reply)
        {
            // The trailing slash is required by HttpListener prefixes. Host and port must match
            // the addresses the code under test reads, or no request ever arrives.
            listener.Prefixes.Add("http://127.0.0.1:18731/");
            // Starting here, before the constructor returns, means the port is listening before
            // the test calls the plugin, so the call cannot race ahead of the listener.
            listener.Start();
            request = Task.Run(() =>
            {
                // GetContext blocks until the first request. Only one is ever taken, so a second
                // request from the code under test would get no answer.
                HttpListenerContext context = listener.GetContext();
                byte[] body = Encoding.UTF8.GetBytes(reply);
                context.Response.ContentType = "application/json; charset=utf-8";
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
                // RawUrl holds only the path and query, such as "/dispatch" or "/sug?...", which
                // is why the tests compare against strings without scheme or host.
                return context.Request.RawUrl;
            });
        }

        /// <summary>
        /// Task.Result blocks until a request has been served, so reading this before the code
        /// under test has called the server waits rather than returning null.
        /// </summary>
        public string RequestUrl => request.Result;

        public void Dispose()
        {
            // Closing frees the prefix so the next test's server can bind the same port.
            listener.Close();
        }
    }

    [Collection(nameof(SuggestionServer))]
    public class WebSuggestionTests
    {
        /// <summary>
        /// Each call builds and initializes a fresh Main. The plugin directory "plugins" and icon
        /// "web.png" given here are what the IcoPath assertion expects combined.
        /// </summary>
        private static List<Result> Query(string keywords)
        {
            var main = new Main();
            main.Init(new PluginInitContext { CurrentPluginMetadata = new PluginMetadata { PluginDirectory = "plugins", IcoPath = "web.png" } });
            // QueryAsync returns the list itself rather than a task, so by the time it returns the
            // request has already been made and RequestUrl can be read.
            return main.QueryAsync(keywords);
        }

        [Fact]
        public void Query_TurnsTheSuggestionReplyIntoResults()
        {
            // Two suggestions: the first carries a forward link and the channel "Shop". The second
            // has no forward_link and an empty channel_outside, and both of those must come out as
            // null.
            const string reply = "{\"ret\":0,\"sn\":\"sn42\",\"sugg_result\":{\"ret\":0,\"sug_list\":["
                + "{\"name\":\"cat food\",\"img\":\"\",\"desc\":\"\",\"forward_link\":\"https://shop.example/cat\",\"extra_info\":{\"channel_outside\":\"Shop\",\"url\":\"\"}},"
                + "{\"name\":\"cat facts\",\"extra_info\":{\"channel_outside\":\"\",\"url\":\"\"}}]}}";
            using (var server = new SuggestionServer(reply))
            {
                List<Result> results = Query("cat f");

                // The query text is escaped into the URL: "cat f" is sent as "cat%20f" at the very
                // end, after from=PCclient.
                Assert.StartsWith("/sug?sregion=", server.RequestUrl);
                Assert.EndsWith("&from=PCclient&query=cat%20f", server.RequestUrl);
                Assert.Equal(new[] { "cat food", "cat facts" }, results.Select(r => r.Title));
                Assert.Equal(new[] { "https://shop.example/cat", null }, results.Select(r => r.ForwardLink));
                Assert.Equal(new[] { "Shop", null }, results.Select(r => r.ForwardType));
                Assert.All(results, r => Assert.Equal("sn42", r.SnCode));
                // SubPos counts from 1 in the order of sug_list, not from 0.
                Assert.Equal(new[] { 1, 2 }, results.Select(r => r.SubPos));
                Assert.All(results, r => Assert.Equal(Path.Combine("plugins", "web.png"), r.IcoPath));
            }
        }

        /// <summary>
        /// A reply wrapped so that it is not plain JSON, and a well-formed reply with an empty
        /// sug_list, must both give an empty list rather than an exception.
        /// </summary>
        [Theory]
        [InlineData("suggestion({\"ret\":0})")]
        [InlineData("{\"ret\":0,\"sn\":\"sn42\",\"sugg_result\":{\"ret\":0,\"sug_list\":[]}}")]
        public void Query_GivesNoResultsForAnUnusableReply(string reply)
        {
            using (new SuggestionServer(reply))
            {
                Assert.Empty(Query("cat"));
            }
        }
    }

    [Collection(nameof(SuggestionServer))]
    public class WebDispatchTests
    {
        /// <summary>
        /// When the selected channel is "home" with an empty url, the result URL starts at the
        /// local server's "/search?query=cats&amp;" and takes the id "galvorio". When "web" is
        /// selected, the channel's own url and id are used.
        /// </summary>
        [Theory]
        [InlineData("{\"channel\":{\"channel_select\":\"home\",\"channel_list\":[{\"channel_name\":\"web\",\"id\":\"web\",\"url\":\"https://web.example/?q=cats\"},{\"channel_name\":\"home\",\"id\":\"galvorio\",\"url\":\"\"}]}}",
            "http://127.0.0.1:18731/search?query=cats&", "galvorio")]
        [InlineData("{\"channel\":{\"channel_select\":\"web\",\"channel_list\":[{\"channel_name\":\"web\",\"id\":\"web\",\"url\":\"https://web.example/?q=cats\"}]}}",
            "https://web.example/?q=cats", "web")]
        public void PostWebUrl_TakesTheSelectedChannel(string reply, string urlStart, string id)
        {
            using (var server = new SuggestionServer(reply))
            {
                // The task's Result blocks until the POST to /dispatch has been answered and
                // parsed.
                DispetchResult result = WebUtils.PostWebUrl("cats", "PCbrowser", CancellationToken.None).Result;

                Assert.Equal("/dispatch", server.RequestUrl);
                Assert.StartsWith(urlStart, result.Url);
                Assert.Equal(id, result.Id);
            }
        }
    }

    public class StringMatcherTests
    {
        /// <summary>
        /// Scores drop by match kind: whole name 100, prefix 90, start of a later word 80, plain
        /// substring 70, scattered letters ("ntpd") 34, and none 0. The nickname counts as a prefix
        /// match (90). Pinyin initials score 100 only when hasCN is true, and 0 otherwise.
        /// </summary>
        [Theory]
        [InlineData("notepad", "Notepad", "", "", "", false, 100)]
        [InlineData("note", "Notepad", "", "", "", false, 90)]
        [InlineData("pad", "Note pad", "", "", "", false, 80)]
        [InlineData("pad", "Notepad", "", "", "", false, 70)]
        [InlineData("ntpd", "Notepad", "", "", "", false, 34)]
        [InlineData("sys", "系统", "System", "xitong", "xt", false, 90)]
        [InlineData("xt", "系统", "System", "xitong", "xt", true, 100)]
        [InlineData("xt", "系统", "System", "xitong", "xt", false, 0)]
        [InlineData("word", "Notepad", "", "", "", false, 0)]
        public void FuzzySearch_ScoresTheBestOfTheNames(string query, string name, string nickName, string pyin, string pyinFirst, bool hasCN, int score)
        {
            Assert.Equal(score, StringMatcher.FuzzySearch(query, name, nickName, pyin, pyinFirst, hasCN).Score);
        }
    }

    public class WebDataReporterTests
    {
        /// <summary>
        /// The list and RelayCommand start control-panel results through the System branch (RunPath); the
        /// preview's Open, Run as admin and Open location take that branch for PORTABLE.
        /// </summary>
        [Fact]
        public void ProgramType_PreviewOpensControlPanelResultsAsTheListDoes()
        {
            // Assert.Equal on enum members passes only when they share one underlying value, so
            // code that branches on System or PORTABLE also handles ControlPanel.
            Assert.Equal(FenlaNor.ProgramType.ProgramTypeEnum.System, FenlaNor.ProgramType.ProgramTypeEnum.ControlPanel);
            Assert.Equal(FenlaNor.ProgramType.ProgramTypeEnum.PORTABLE, FenlaNor.ProgramType.ProgramTypeEnum.ControlPanel);
        }

        [Fact]
        public void Serialize_WritesTheExposureModelAsJson()
        {
            var exposure = new WebSugTypeExposureModel { page_name = "page_search", tab_name = "web", UI_language = "en-US", UI_region = "US" };

            // The comparison is exact, so key order (the UI_ keys before the lowercase ones,
            // unlike the initializer order) and the absence of whitespace are both part of what is
            // checked.
            Assert.Equal("{\"UI_language\":\"en-US\",\"UI_region\":\"US\",\"page_name\":\"page_search\",\"tab_name\":\"web\"}", WebDataReporter.Serialize(exposure));
        }
    }
}
