/*
 * Holds plain property classes for the news card's replies: a style reply with news, tab and UI
 * style lists, a lock reply with a real URL and an expire value, a recommended-news reply with
 * cards, and a feedback reply. The classes contain no logic of their own.
 */
namespace NS_CardNews
{
    /// <summary>
    /// Besides code and desc, ext is an untyped string and data carries the three style lists.
    /// </summary>
    public class ResNewsStyle
    {
        public string code { get; set; }

        public string desc { get; set; }

        public string ext { get; set; }

        public ResNewsStyleData data { get; set; }
    }

    public class ResNewsStyleData
    {
        /// <summary>
        /// Each array is null until assigned, so readers must handle null as well as an empty
        /// array.
        /// </summary>
        public NewsStyle[] newsStyle { get; set; }

        public NewsTabStyle[] newsTabStyle { get; set; }

        public NewsUIStyle[] newsUiStyle { get; set; }
    }

    public class NewsStyle
    {
        public int order { get; set; }

        public string adId { get; set; }

        public int type { get; set; }

    }

    public class NewsTabStyle
    {
        public string tabKey { get; set; }
        public string tabType { get; set; }
        /// <summary>
        /// Each TabName pairs a text with a lang, so one tab can carry labels in several languages.
        /// </summary>
        public TabName[] tabNameList { get; set; }
        /// <summary>
        /// isDefault and isActivity are int fields, not bool; nothing here limits them to zero or
        /// one.
        /// </summary>
        public int isDefault { get; set; }
        public string flowId { get; set; }
        public string adId { get; set; }
        public int days { get; set; }
        public int times { get; set; }
        public int seconds { get; set; }
        public int isActivity { get; set; }

        public string url { get; set; }
    }

    /// <summary>
    /// A UI style entry of the feed-style reply; nothing reads its fields.
    /// </summary>
    public class NewsUIStyle
    {
    }

    public class TabName
    {
        public string text { get; set; }

        public string lang { get; set; }

    }

    public class ResNewsLock
    {
        public string code { get; set; }
        public string desc { get; set; }
        public ResNewsLockData data { get; set; }
    }

    public class ResNewsLockData 
    {
        public string realUrl { get; set; }
        /// <summary>
        /// A plain int; no unit or range is given in this class.
        /// </summary>
        public int expire { get; set; }
    }

    public class ResRecNews
    {
        public string code { get; set; }
        public string desc { get; set; }
        public string ext { get; set; }
        public RecNewsData data { get; set; }
    }

    public class RecNewsData
    {
        /// <summary>
        /// Null until assigned, which differs from an empty array of cards.
        /// </summary>
        public RecNewsCard[] cards { get; set; }
    }
    /// <summary>
    /// 视频信息
    /// </summary>
    public class videoInfo
    {
        public string videoUrl { get; set; }
        public int videoDuration { get; set; }
        /// <summary>
        /// Held as int, so at most 2147483647; only functionId uses long.
        /// </summary>
        public int videoFileSize { get; set; }
        public long functionId { get; set; }
    }

    public class RecNewsCard
    {
        public string cardId { get; set; } 
        public string cpId { get; set; } 
        public string pubTime { get; set; }
        public string template { get; set; } 
        public string title { get; set; } 
        public string category { get; set; } 
        public string cpName { get; set; } 
        public string type { get; set; }
        public videoInfo videoInfo { get; set; } //视频信息
        public string subtitle { get; set; }
        public string digest { get; set; }         // 摘要
        public string source { get; set; }         // 来源
        public string imgUrl { get; set; }         // 预览图URL
        public string horImgUrl { get; set; }      // 横屏预览图
        public string detailUrl { get; set; }      // 详情URL
        public string tag { get; set; }            // 卡片标签
        public string recReason { get; set; }      // 推荐理由
        public string unlikeReason { get; set; }   // 不喜欢理由
        /// <summary>
        /// These counters are strings, so numeric use needs parsing and must allow for non-digit
        /// text.
        /// </summary>
        public string clkNum { get; set; }         // 点击次数
        public string upTimes { get; set; }        // 点赞数
        public string downTimes { get; set; }      // 踩数量
        public string replyCount { get; set; }     // 评论数量
        /// <summary>
        /// height and width are the only numeric fields on a card.
        /// </summary>
        public int height { get; set; }           // 高
        public int width { get; set; }            // 宽
        public string extInfo { get; set; }
        public string multiUrlDistribution { get; set; }
        public string hasText { get; set; }        // 是否有主副标题
        public string cpCooperationMode { get; set; }
        public string clickCount { get; set; }     // 阅读数
        public string rcmForUserFlag { get; set; }
        /// <summary>
        /// Null unless assigned; its tag text and colour are both plain strings.
        /// </summary>
        public UiStyleData uiStyleData { get; set; }
    }

    public class UiStyleData
    {
        public string tagDesc { get; set; }  // 标签内容 
        public string tagColor { get; set; }  // 标签颜色 
    }

    /// <summary>
    /// Unlike the other replies, feedback carries no data or ext, only code and desc.
    /// </summary>
    public class RecFeedBack
    {
        public string code { get; set; }
        public string desc { get; set; }
    }
}
