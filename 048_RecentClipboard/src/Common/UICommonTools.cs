/*
 * UI-side helpers that measure text with a TextBlock's font and read settings stored in
 * Application.Current.Properties. The language read here, which defaults to en_US, is the one
 * TipsMessage uses for culture-specific time text. Feature switches count as enabled only when
 * their stored value is exactly "on".
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using UIControl.Common;

namespace RecentClipboard.Common
{
    public class UICommonTools
    {
        /// <summary>
        /// 某字符串显示某宽度下的各种宽度
        /// width = content.Width;
        /// height = content.Height;
        /// </summary>
        public static FormattedText GetNormalStringSize(string content, TextBlock textblock, double limit_width)
        {
            // If building the Typeface from the TextBlock's font throws, it falls back to a
            // default FontFamily with the same style, weight and stretch, and logs the error.
            // Measuring still returns a result.
            Typeface typeface = null;
            try
            {
                typeface = new Typeface(textblock.FontFamily, textblock.FontStyle, textblock.FontWeight, textblock.FontStretch);
            }
            catch (Exception e)
            {
                typeface = new Typeface(new FontFamily(), textblock.FontStyle, textblock.FontWeight, textblock.FontStretch);
                LogTools.LOGGER_ERROR("GetNormalStringWidth exception=[" + e.Message + "]");
            }
            var content_width = new FormattedText(
                content,
                   System.Threading.Thread.CurrentThread.CurrentCulture,
                   System.Windows.FlowDirection.LeftToRight,
                   typeface,
                   textblock.FontSize,
                   System.Windows.Media.Brushes.Black,
                   VisualTreeHelper.GetDpi(textblock).PixelsPerDip
               );
            // Setting MaxTextWidth makes the text wrap at limit_width, so Height reflects all
            // wrapped lines, while Width stays at most the limit.
            content_width.MaxTextWidth = limit_width;
            return content_width;
        }

        /// <summary>
        /// Reads a value from the application-wide Properties bag. A missing key or a null value
        /// becomes an empty string, so callers compare with "" instead of checking for null.
        /// </summary>
        private static string GetValueFromAppKey(string key)
        {
            Object value = Application.Current.Properties[key];
            if (value == null)
            {
                return "";
            }
            else
            {
                return value.ToString();
            }
        }

        /// <summary>
        /// The stored value is expected in underscore form, such as en_US. TipsMessage swaps the
        /// underscore for a hyphen before creating a CultureInfo.
        /// </summary>
        public static string GetCurrentLanguage()
        {
            string lang = GetValueFromAppKey("currentLang");
            if (lang == "")
            {
                lang = "en_US";
            }
            return lang;
        }

        /// <summary>
        /// Any value other than the exact string "on", including a missing key, counts as off.
        /// </summary>
        public static bool IsSupportSpecificFun(string key)
        {
            string value = GetValueFromAppKey(key);
            return value == "on";
        }
    }
}
