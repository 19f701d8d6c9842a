namespace NS_CardHotTopics
{
    /**
     * @class ResRT
     * @brief 【Hiboard接口】RT热门服务返回的数据
     */
    public class ResRT
    {
        /** 返回Code */
        public string code { get; set; }
        /** 返回描述 */
        public string desc { get; set; }
        /** 返回扩展 */
        public string ext { get; set; }
        /** 返回数据。使用时先判断是否为null */
        public ResRTData data { get; set; }
    }

    /**
     * @class ResRTData
     * @brief RT热门服务返回的数据中的数据结构
     */
    public class ResRTData
    {
        /**RT卡片列表 */
        public RTCard[] cards { get; set; }
    }

    /**
     * @class RTCard
     * @brief RT回复数据中的数据
     */
    public class RTCard
    {
        /**卡片Id */
        public string cardId { get; set; }
        /** RT话题标题*/
        public string title { get; set; }
        /** web跳转链接 */
        public string detailUrl { get; set; }
    }


}
