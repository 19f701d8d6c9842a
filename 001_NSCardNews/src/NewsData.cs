/*
 * Declares the request structures for a news-card query, laid out for passing to unmanaged code
 * with fixed-size inline strings and arrays, plus the enums, interfaces and delegate that card
 * items and their host windows share. ST_QueryCardList nests ST_Location (made of ST_LonLat and
 * ST_HeadAddress) and ST_QueryCardListData (made of ST_Style and ST_RelateCards), so one value
 * carries the whole query.
 */
namespace NS_CardNews
{
    //新闻数据相应结构
    public struct ST_QueryCardList
    {
        /// <summary>
        /// C# structs default to sequential layout, so the field order here and in every nested
        /// struct is the native layout; reordering or inserting fields shifts the offsets the
        /// unmanaged side reads. ByValTStr with SizeConst 8 embeds an 8-character buffer whose last
        /// slot holds the terminator, so at most 7 characters get through and longer strings are
        /// cut.
        /// </summary>
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 8)]
        public string szUserGrant;
        public int iRefreshTimes;
        public ST_Location stLoacation;
        public ST_QueryCardListData stQueryCardListData;
    }
    public struct ST_Location
    {
        public ST_LonLat stLonlat;  //经纬度
        /// <summary>
        /// Same fixed-buffer rule: 32 slots leave room for 31 characters of the address text.
        /// </summary>
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 32)]
        public string szIp;  // ip地址
        public ST_HeadAddress stAddress;  //地址
    }


    public struct ST_LonLat
    {

        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 32)]
        public string szlocationSystem;		//目前支持设置为3，百度坐标系； 
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 32)]
        public string szLat;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 32)]
        public string szLon;
    }
    public struct ST_HeadAddress
    {
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 32)]
        public string szCountry; //生活地址：国家 
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 32)]
        public string szProvince;  //生活地址：省份
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 32)]
        public string szCity;  // 生活地址：城市
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 32)]
        public string szDistrict;  //生活地址：县城
        /// <summary>
        /// The detail address gets a 512-slot buffer, so up to 511 characters survive marshaling,
        /// far more than the 31 of the other address parts.
        /// </summary>
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 512)]
        public string szDetailAddress;  //详细地址

    }
    public struct ST_QueryCardListData
    {
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 32)]
        public string szCpType;  //CP类型，如：“I” 
        public ST_Style stStyle;  //样式，包括卡片模板支持，每页新闻数，页数等
        /// <summary>
        /// These flags are ints rather than bools, so each takes four bytes in the layout and is
        /// read as 0 or non-zero.
        /// </summary>
        public int iNeedHwVideo;  //是否需要返回AMU模板的新闻 
        public int iDisableTopNews;  //对返回卡片中的置顶卡片屏蔽（0不屏蔽，1屏蔽）
        public ST_RelateCards stRelateCards;  //新闻关联方信息
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 32)]
        public string szRecommendType;  // 卡片主题类型，文档下面有列表
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 128)]
        public string szFlowID;  // 流量卡槽位  
        public int iRecommendFlag;  // 下拉、上拉推荐请求     非0:下拉：上拉：
    }
    public struct ST_Style
    {
        /// <summary>
        /// ByValArray embeds 32 ints (128 bytes) directly in the struct instead of a pointer, so
        /// the template list has a fixed capacity of 32 entries despite the string-style prefix.
        /// </summary>
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 32)]
        public int[] szTemplate;  // 卡片模板支持，例如： （201，221） 
        public int iPageSize; //  每次请求卡片个数
        public int iPages;  // 请求页数
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 8)]
        public string szRefresh;  // 刷新类型， 上拉FF
        public int iCachedCount;  // 本地已经缓存的卡片数
    }
    public struct ST_RelateCards
    {
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 128)]
        public string szCardId;
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 128)]
        public string szCpID;
    }

    /// <summary>
    /// 新闻卡片的数据接口
    /// </summary>
    public interface INewsData
    {

        System.Windows.UIElement getItem();
        string getID();
        string getUrl();
        RecNewsCard GetNewsData();
    }
    public struct FeedBackReportData
    {
        public string spId;
        public FeedBackAction[] actionList;
    }
    /// <summary>
    /// 新闻列表加载列表结果
    /// </summary>
    public enum qureNewsResult
    {
        /// <summary>
        /// unKnow is pinned to 0, so an unset or default result reads as unKnow; the other values
        /// follow as 1 to 4.
        /// </summary>
        unKnow=0,
        Success,
        NoNews,
        AllRepeat,
        NoResponse
    }

    //新闻卡片的新闻内容数据
    public enum ImageStatus
    {
        /// <summary>
        /// unload is 0, so an image status that was never assigned reads as not yet loaded.
        /// </summary>
        unload = 0,
        failed,
        success,
        loading
    }

    public enum QureCardListMode
    {
        Append,
        Refresh
    }
    public enum ItemsStatus
    {
        Normal,
        Readed,
        CurSelected
    }


    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);
    /// <summary>
    /// 回调子窗体
    /// </summary>
    public interface ChildWindowControl
    {
        /// <summary>
        /// Both handlers have the RoutedEventArgs signature, so a child window can wire them
        /// straight to WPF click events on its buttons.
        /// </summary>
        void onSueClicked(object sender, System.Windows.RoutedEventArgs e);
        void onNotInterestedClicked(object sender, System.Windows.RoutedEventArgs e);
    }
}
