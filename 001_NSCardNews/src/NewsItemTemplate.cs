namespace NS_CardNews
{
    /// <summary>
    /// msg_type values, compared as exact strings when choosing an item layout.
    /// </summary>
    public class NewsItemTemplate
    {
        // msg_type
        public const string Template_Txt = "16";         // 文字模版
        public const string Template_BigImage = "15";    // 首页大图
        public const string Template_TxtImage = "4";     // 图集模板
        public const string Template_3Images = "3";      // 首页三图
        public const string Template_WholeImage = "1";   // 首页单图模板

    }
}
