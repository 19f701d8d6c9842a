/*
 * Plain data classes that JsonSerialization.JsonToObject fills from two kinds of response.
 * ResHotSearch holds an array of ResData entries, each with a cpFlag and a collection of
 * HotSearchWord items. ResRT holds an array of RTCard items. HotTopicViewModel walks these nested
 * graphs, so any missing level shows up there as a null.
 */
using System;
using System.Collections.ObjectModel;

namespace DllCardHotTopic.Model
{
    public class ResHotSearch
    {
        public String code { get; set; }
        public String desc { get; set; }
        public ResHotSearchData data { get; set; }
    }

    public class ResHotSearchData
    {
        public ResData[] hotSearchRes { get; set; }
    }

    /// <summary>
    /// One provider's block of results. parseWeiboResponse keeps only the first entry whose cpFlag
    /// equals "weibo".
    /// </summary>
    public class ResData
    {
        public String cpFlag { get; set; }
        public int rtnCode { get; set; }
        public String rtnDesc { get; set; }
        public ObservableCollection<HotSearchWord> hotSearchWords { get; set; }
        public String webMoreLinkUrl { get; set; }

    }

    public class HotSearchWord
    {
        public int id { get; set; }
        public String name { get; set; }
        public String hotNum { get; set; }
        public String iconName { get; set; }
        public String iconUrl { get; set; }
        public String webUrl { get; set; }
        public long refreshTime { get; set; }

        /// <summary>
        /// Builds a new HotSearchWord with each of the seven properties copied by assignment. The
        /// strings are shared, but since they are immutable, changing one copy never affects the
        /// other.
        /// </summary>
        public HotSearchWord copy()
        {

            HotSearchWord WS = new HotSearchWord()

            {
                id = id,
                name = name,
                hotNum = hotNum,
                iconName = iconName,
                iconUrl = iconUrl,
                webUrl = webUrl,
                refreshTime = refreshTime
            };
            return WS;
        }
    }


    public class ResRT
    {
        public String code { get; set; }
        public String desc { get; set; }
        public String ext { get; set; }
        public ResRTData data { get; set; }
    }

    public class ResRTData
    {
        public RTCard[] cards { get; set; }
    }

    public class RTCard
    {
        public String cardId { get; set; }
        public String title { get; set; }
        public String detailUrl { get; set; }
    }
}
