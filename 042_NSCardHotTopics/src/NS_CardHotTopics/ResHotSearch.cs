/*
 * Plain property classes nest three levels deep to hold a hot search reply. ResHotSearch wraps a
 * ResHotSearchData, whose hotSearchRes array holds one ResData per cpFlag source. Each ResData
 * carries its own return code and an array of HotSearchWord entries. HotSearchWord also offers
 * copy, which makes an independent duplicate of one entry.
 */
namespace NS_CardHotTopics
{
    /// <summary>
    /// 此文件用来实现Hiboard的热搜待办
    /// 包括方法如下：
    /// 1.这个文件就是用来存储热搜返回的内容，对数据高度类型化、封装化管理，防止因为Json更改的内容而引起的程序崩溃
    /// </summary>
    /// <summary>
    /// Hiboard热搜服务返回的数据
    /// </summary>
    public class ResHotSearch
    {
        /// <summary>
        /// The top-level code is a string, while each ResData reports rtnCode as an int, so the two
        /// are compared differently.
        /// </summary>
        public string code { get; set; }
        public string desc { get; set; }
        /// <summary>
        /// Reference and array properties here have no initializer, so they stay null unless set.
        /// Check each level before reaching hotSearchRes or hotSearchWords.
        /// </summary>
        public ResHotSearchData data { get; set; }
    }

    /// <summary>
    /// Hiboard热搜服务返回的数据中——数据
    /// </summary>
    public class ResHotSearchData
    {
        /** 热搜列表 */
        public ResData[] hotSearchRes { get; set; }
    }

    /// <summary>
    /// Hiboard热搜服务返回的数据中——数据中——数据
    /// 最内层数据
    /// </summary>
    public class ResData
    {
        /** 标识是抖音还是头条 */
        public string cpFlag { get; set; }
        /** 返回code */
        public int rtnCode { get; set; }
        /** 返回描述 */
        public string rtnDesc { get; set; }
        /** 热词列表 */
        public HotSearchWord[] hotSearchWords { get; set; }
        /** 更多跳转URL */
        public string webMoreLinkUrl { get; set; }
    }

    /// <summary>
    /// 热搜词信息
    /// </summary>
    public class HotSearchWord
    {
        /** 热搜词ID*/
        public int id { get; set; }
        /** 热搜词描述 */
        public string name { get; set; }
        /**热度 **/
        public string hotNum { get; set; }
        /** 热度标签*/
        public string iconName { get; set; }
        /** 标签图标*/
        public string iconUrl { get; set; }
       /** 点击跳转链接*/
        public string webUrl { get; set; }
        /**热词刷新时间戳 */
        public long refreshTime { get; set; }

        /// <summary>
        /// 深拷贝一个热搜词类
        /// </summary>
        /// <returns></returns>
        public HotSearchWord copy()
        {
            // All seven properties are copied. They are ints, a long and immutable strings, so
            // changing the copy never affects the original.
            return new HotSearchWord()
            {
                id = this.id,
                name = this.name,
                hotNum = this.hotNum,
                iconName = this.iconName,
                iconUrl = this.iconUrl,
                webUrl = this.webUrl,
                refreshTime = this.refreshTime
            };
        }
    }
}
