/*
 * Template codes that are matched against RecNewsCard.template. CheckCardTemplate accepts only the
 * four codes the converter can build controls for.
 */
namespace NS_CardNews
{
    public class NewsItemTemplate
    {
        // msg_type
        public const string Template_Txt = "16";         // 文字模版
        public const string Template_BigImage = "15";    // 首页大图
        public const string Template_TxtImage = "4";     // 图集模板
        public const string Template_3Images = "3";      // 首页三图
        public const string Template_WholeImage = "1";   // 首页单图模板

        internal static bool CheckCardTemplate(RecNewsCard card)
        {
            if (card == null)
            {
                return false;
            }
            string template = card.template;
            // These literals repeat the constant values, so changing a constant also means
            // changing this line. Code "1" (Template_WholeImage) is rejected, the same way the
            // converter has no control for it.
            if ("3".Equals(template) || "15".Equals(template) || "4".Equals(template) || "16".Equals(template))
            {
                return true;
            }
            return false;
        }
    }
}
