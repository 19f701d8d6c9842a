namespace MessageTips.Common
{
    // Style kinds recognised in message markup
    enum FONT_STYLE : int
    {
        /// <summary>
        /// Numbering is fixed from zero; the parser switches on these names.
        /// </summary>
        FONT_STYLE_SIZE = 0,
        FONT_STYLE_COLOR = 1,
        FONT_STYLE_BOLD = 2,
        FONT_STYLE_ITALIC = 3,
        FONT_STYLE_UNDERLINE = 4,
        FONT_STYLE_HYPELINK = 5,
    }
}
