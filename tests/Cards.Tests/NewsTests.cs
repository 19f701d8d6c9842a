/*
 * Covers the news card's two IPC paths. First, a feed query whose JSON reply is filtered by
 * NewsItemTemplate.CheckCardTemplate. Second, a news-flash report, whose written line is read back
 * from the report log file that StandIns names.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;
using NS_CardNews;
using NS_CardTools;
using Xunit;

namespace Cards.Tests
{
    /// <summary>
    /// 001 news card: the feed query over the Hiboard service stand-in, and its reports.
    /// </summary>
    public class NewsTests
    {
        static NewsTests()
        {
            StandIns.Use();
        }

        [Fact]
        public void FeedQuery_KeepsTheCardsOfTheTemplatesTheCardDraws()
        {
            // Buffer sized BufSize_1M, into which the query writes its JSON reply.
            StringBuilder result = new StringBuilder(NS_Controls.BufSize.BufSize_1M);

            bool ok = IPC_CardNews.NewsQueryCardListV3(new NewsQueryInfo("1"), result, out string requestId);
            ResRecNews news = JsonSerialization.JsonToObject<ResRecNews>(result.ToString());

            Assert.True(ok);
            Assert.Equal("0", news.code);
            Assert.Equal(new[] { "n-101", "n-102", "n-104", "n-106" },
                news.data.cards.Where(NewsItemTemplate.CheckCardTemplate).Select(c => c.cardId));
            // cards[3] indexes the unfiltered list, not the filtered ids above.
            Assert.Equal("http://127.0.0.1:8080/video/104.mp4", news.data.cards[3].videoInfo.videoUrl);
            Assert.Equal(95, news.data.cards[3].videoInfo.videoDuration);
        }

        [Fact]
        public void ReportNewsFlash_SendsEachShownItem()
        {
            List<IPC_CardNews.NewsFlash> list = new List<IPC_CardNews.NewsFlash>
            {
                new IPC_CardNews.NewsFlash { cpID = "cp1", ID = "n-101", type = "1", pos = "0" },
                new IPC_CardNews.NewsFlash { cpID = "cp2", ID = "n-104", type = "3", pos = "1" },
            };

            IPC_CardNews.ReportNewsFlash("main", ref list);

            // Log lines are tab-separated; Last picks the newest PC045 line, so earlier reports in
            // the same log do not interfere.
            string line = File.ReadAllLines(StandIns.ReportLog).Last(l => l.Contains("\tPC045\t"));
            // The fourth field holds a JSON object whose "event" property is itself a JSON string,
            // parsed a second time on the next line.
            JObject content = JObject.Parse(line.Split('\t')[3]);
            JObject flash = JObject.Parse((string)content["event"]);
            Assert.Equal("main", (string)flash["page"]);
            Assert.Equal(new[] { "n-101", "n-104" }, flash["news"].Select(n => (string)n["id"]));
            Assert.Equal("3", (string)flash["news"][1]["type"]);
        }
    }
}
