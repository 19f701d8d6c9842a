/*
 * Plain data classes with public fields and defaults, holding positions, text and flags for tags,
 * analysed text spans, paragraphs and font style settings; none has methods, so callers set and
 * read the fields directly.
 */
namespace MessageTips.Common
{
    class TAG_ITEM
    {
        public int pos = 0;
        public string content = "";
        /// <summary>
        /// Both flags start false, so a new item counts as neither a start nor matched until set.
        /// </summary>
        public bool is_start = false;
        public bool is_matched = false;
    }
    class ANALYSE_ITEM
    {
        public int begin = 0;   // 标签位置
        public int end = 0;     // 结束位置
        public FONT_STYLE style;    // 字体属性
        public int para = 0;   // 节序号
        public string content = ""; // 文本字符
    }

    class PARAGRAPH_ITEM
    {
        public int begin = 0;   // 节后开始位置
        public int end = 0;     // 节后结束位置
        public string content = ""; // 节内容
    }

    /// <summary>
    /// Public, unlike the three classes above, so it is visible outside the assembly.
    /// </summary>
    public class HTML_FONT_STYLE
    {
        public int font = 0;  // 字体名称编号
        public int font_begin = 0;  // 字体属性开始位置
        public int font_end = 0;    // 字体属性结束位置
        public int color = 0; // 字体颜色编号
        public int color_begin = 0; // 字体颜色开始位置
        public int color_end = 0;   // 字体颜色结束位置
        public bool bold = false;   // 粗体标记
        public bool italic = false; // 斜体标记
        public bool underline = false;  // 下划线标记
        public bool hypelink = false;   // 超级链接
        public int hypelink_index = 0;  // 超级链接编号
        public string content = ""; // 超级链接文本
    }
}
