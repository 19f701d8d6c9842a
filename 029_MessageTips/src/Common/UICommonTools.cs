/*
 * Provides static helpers for locale names, resource lookup, skin image paths, and measuring and
 * rendering text in WPF. FormatLanguage turns a culture name, such as the one GetLanguage reads
 * from the registry, into the underscore form that IsSupportLanguage checks. That is also the form
 * of the English fallback file Xaml/en_US.xaml that GetResourceValue loads. The measuring methods
 * all build a FormattedText from a TextBlock's font settings and DPI, and use the default font
 * family if the block's typeface cannot be built. SetHTMLLanguage turns marked-up text into styled
 * inlines on a TextBlock and returns a matching FormattedText for sizing; on any error it shows
 * the text as plain text instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using System.Threading;
using System.Windows.Media;
using System.Windows.Documents;
using System.Windows.Controls;
using System.Windows;
using System.Runtime.InteropServices;
using MessageTips.Views;
using MessageTips.Common.UIConverter;
using Microsoft.Win32;

namespace MessageTips.Common
{
    public class UICommonTools
    {
        /// <summary>
        /// Reads LocaleName from HKCU\Control Panel\International. Returns an empty string when
        /// that key cannot be opened, and Convert.ToString also gives an empty string when the
        /// value is absent.
        /// </summary>
        public static string GetLanguage()
        {
            string systemLanguage = string.Empty;
            //get language from check your system language
            Microsoft.Win32.RegistryKey hklm = Registry.CurrentUser;
            Microsoft.Win32.RegistryKey hkSoftware = hklm.OpenSubKey(@"Control Panel\International", true);
            if (null != hkSoftware)
            {
                systemLanguage = System.Convert.ToString(hkSoftware.GetValue("LocaleName"));
                hkSoftware.Close();
            }
            hklm.Close();
            return systemLanguage;
        }


        /// <summary>
        /// Normalizes a culture name to a lowercase language, an underscore and an uppercase
        /// remainder. For example, "zh-CN" becomes "ZH_CN", then "zh" + "_CN" = "zh_CN"; a
        /// multi-part name such as "sr-Latn-RS" gives "sr_LATN_RS". Empty input, or a name with no
        /// separator such as "fr", yields the default "en_US".
        /// </summary>
        public static string FormatLanguage(string language)
        {
            if (language == string.Empty)
            {
                return "en_US";
            }
            string temp = language.Replace('-', '_').ToUpper();
            int index = temp.IndexOf('_');
            if (index == -1)
            {
                return "en_US";
            }
            // Splitting at the first underscore keeps the underscore at the start of s2, so
            // joining the two parts needs no separator.
            string s1 = temp.Substring(0, index).ToLower();
            string s2 = temp.Substring(index);

            temp = s1 + s2;
            // Every Arabic variant collapses to ar_SA and ru_KZ to ru_RU, which are the only
            // entries for those languages in the supported list.
            if (temp.StartsWith("ar_"))
            {
                temp = "ar_SA";
            }
            if (temp == "ru_KZ")
            {
                temp = "ru_RU";
            }
            return temp;
        }

        /// <summary>
        /// judge whether support this language
        /// </summary>
        /// <param name="language"></param>
        /// <returns></returns>
        public static bool IsSupportLanguage(string language)
        {
            // The check is a plain substring search over this one string, so a fragment such as
            // "en" or "_US" also counts as supported; FormatLanguage produces full names in the
            // same form as the entries.
            string s = @"ar_SA|cs_CZ|da_DK|de_DE|el_GR|en_GB|en_US|es_ES|es_MX|fi_FI|fr_CA|fr_FR|
              it_IT|ja_JP|ko_KR|nb_NO|nl_NL|pl_PL|pt_PT|ru_RU|sv_SE|th_TH|tr_TR|zz_ZX|zh_CN";
            return s.Contains(language);
        }


        /// <summary>
        /// Looks the key up in the application's resources first. On a miss it loads the English
        /// dictionary from Xaml/en_US.xaml and reads the key there, and returns an empty string if
        /// that also fails. The fallback dictionary is loaded again on each miss, not kept.
        /// </summary>
        public static object GetResourceValue(object resourceKey)
        {
            if (Application.Current.TryFindResource(resourceKey) == null)
            {
                ResourceDictionary dic = Application.LoadComponent(new Uri(@"Xaml/en_US.xaml", UriKind.Relative)) as ResourceDictionary;
                if (dic != null && dic[resourceKey] != null)
                {
                    return dic[resourceKey];
                }
                else
                {
                    return "";
                }
            }
            else
            {
                return Application.Current.TryFindResource(resourceKey);
            }

        }

        /// <summary>
        /// Turns a skin reference into an absolute path under the application's
        /// skin/MBAMessageCenter folder. When the text contains file=', the part between the first
        /// two apostrophes of the whole string is taken, e.g. "file='icons/a.png'" gives
        /// BaseDirectory + "skin/MBAMessageCenter/icons/a.png". Otherwise, or when no closing
        /// apostrophe follows, the input is appended unchanged.
        /// </summary>
        public static string FilepathToImageFullPath(string filepath)
        {


            string tempoath = filepath;
            int tag_index = filepath.IndexOf("file='");
            if (tag_index != -1)
            {
                // len is counted from just after the first apostrophe, so it is the length of the
                // quoted text, or -1 when there is no second apostrophe.
                int len = filepath.Substring(filepath.IndexOf("'") + 1).IndexOf("'");
                if (len != -1)
                {
                    tempoath = filepath.Substring(filepath.IndexOf("'") + 1, len);
                }
            }
            
            return AppDomain.CurrentDomain.BaseDirectory + "skin/MBAMessageCenter/" + tempoath;
        }



        /// <summary>
        /// Measures content in the TextBlock's typeface, size and DPI, wrapping at limit_width, so
        /// Height reflects the wrapped line count and Width the widest line. The black brush does
        /// not affect size. If the typeface cannot be built from the block's family, the default
        /// FontFamily is used and the error is logged.
        /// </summary>
        public static FormattedText GetNormalStringSize(string content, TextBlock textblock, double limit_width)
        {
            Typeface typeface = null;
            FormattedText formattedText = null;
            try
            {
                typeface = new Typeface(textblock.FontFamily, textblock.FontStyle, textblock.FontWeight, textblock.FontStretch);
            }
            catch (Exception ex)
            {
                typeface = new Typeface(new FontFamily(), textblock.FontStyle, textblock.FontWeight, textblock.FontStretch);
                global::UIControl.Common.LogTools.LOGGER_ERROR("GetNormalStringWidth exception=[" + ex.Message + "]");
            }
            formattedText = new FormattedText(content,
                                                Thread.CurrentThread.CurrentCulture,
                                                FlowDirection.LeftToRight,
                                                 typeface,
                                                textblock.FontSize,
                                                Brushes.Black,
                                                VisualTreeHelper.GetDpi(textblock).PixelsPerDip);
            formattedText.MaxTextWidth = limit_width;
            return formattedText;

        }


        /// <summary>
        /// Same measurement as GetNormalStringSize, but capped by height instead of width. No wrap
        /// width is set, so each line keeps its full width, and lines that do not fit within
        /// limitHeight are dropped.
        /// </summary>
        public static FormattedText GetNormalStringWidth(string content, TextBlock textblock, double limitHeight)
        {
            Typeface typeface = null;
            FormattedText formattedText = null;
            try
            {
                typeface = new Typeface(textblock.FontFamily, textblock.FontStyle, textblock.FontWeight, textblock.FontStretch);
            }
            catch (Exception ex)
            {
                typeface = new Typeface(new FontFamily(), textblock.FontStyle, textblock.FontWeight, textblock.FontStretch);
                global::UIControl.Common.LogTools.LOGGER_ERROR("GetNormalStringWidth exception=[" + ex.Message + "]");
            }
            formattedText = new FormattedText(content,
                                                Thread.CurrentThread.CurrentCulture,
                                                FlowDirection.LeftToRight,
                                                 typeface,
                                                textblock.FontSize,
                                                Brushes.Black,
                                                VisualTreeHelper.GetDpi(textblock).PixelsPerDip);
            formattedText.MaxTextHeight = limitHeight;
            return formattedText;
        }



        /// <summary>
        /// Renders marked-up content into textblock and returns, through formatted_text, a
        /// FormattedText of the same plain text with the same per-segment styles, limited to
        /// limit_width, so callers can size the block. HTMLLanguageConvert.GetHTMLFromString splits
        /// content into HTML_FONT_STYLE segments. Link segments become Hyperlink inlines wired to
        /// click_event, and the others become Run inlines. Any exception, including an empty
        /// segment list, switches to plain rendering of the raw content.
        /// </summary>
        public static void SetHTMLLanguage(TextBlock textblock, string content, RoutedEventHandler click_event, double limit_width, out FormattedText formatted_text)
        {

            try
            {
                Typeface typeface = null;
                try
                {
                    typeface = new Typeface(textblock.FontFamily, textblock.FontStyle, textblock.FontWeight, textblock.FontStretch);
                }
                catch (Exception ex)
                {
                    typeface = new Typeface(new FontFamily(), textblock.FontStyle, textblock.FontWeight, textblock.FontStretch);
                    global::UIControl.Common.LogTools.LOGGER_ERROR("GetNormalStringWidth exception=[" + ex.Message + "]");
                }
                List<HTML_FONT_STYLE> list = HTMLLanguageConvert.GetHTMLFromString(content);
                if (list.Count == 0)
                {
                    // An empty parse result is routed into the catch block so the raw string is
                    // still shown, as plain text.
                    throw new Exception("invalid hyperlink.");
                }
                StringBuilder strCon = new StringBuilder();



                // The FormattedText must hold the full concatenated text before styling, because
                // every setter below addresses a character range within it.
                for (int index = 0; index < list.Count; index++)
                {
                    strCon.Append(list[index].content);
                }
                formatted_text = new FormattedText(strCon.ToString(),
                                                Thread.CurrentThread.CurrentCulture,
                                                FlowDirection.LeftToRight,
                                                 typeface,
                                                textblock.FontSize,
                                                Brushes.Black,
                                                VisualTreeHelper.GetDpi(textblock).PixelsPerDip);
                formatted_text.MaxTextWidth = limit_width;
                // current_pos is the start offset of the current segment in the joined text, and
                // each segment advances it by its length. For example, segments "Hi " and "link"
                // are styled over ranges [0,3) and [3,7).
                int current_pos = 0;
                textblock.Inlines.Clear();
                for (int index = 0; index < list.Count; index++)
                {
                    // A zero size means none was given. 14 is written back into the list item, so
                    // the inline built below uses it too.
                    if (0 == list[index].font)
                    {
                        list[index].font = 14;
                    }

                    formatted_text.SetFontSize(list[index].font, current_pos, list[index].content.Length);
                    // The color int carries RGB in its low 24 bits, and the high byte is ignored.
                    // For example, 0x00FF8000 gives R=255, G=128, B=0, fully opaque.
                    var color = new SolidColorBrush(Color.FromRgb((byte)(((UInt32)list[index].color & 0x00ff0000) >> 16), (byte)(((UInt32)list[index].color & 0x0000ff00) >> 8), (byte)((UInt32)list[index].color & 0x000000ff)));
                    formatted_text.SetForegroundBrush(color, current_pos, list[index].content.Length);
                    if (list[index].bold)
                    {
                        formatted_text.SetFontWeight(FontWeights.Bold, current_pos, list[index].content.Length);
                    }
                    if (list[index].italic)
                    {
                        formatted_text.SetFontStyle(FontStyles.Italic, current_pos, list[index].content.Length);
                    }
                    if (list[index].underline)
                    {
                        formatted_text.SetTextDecorations(System.Windows.TextDecorations.Underline, current_pos, list[index].content.Length);
                    }
                    current_pos += list[index].content.Length;
                    Inline hyperlink;
                    if (list[index].hypelink)
                    {
                        hyperlink = new Hyperlink();
                        (hyperlink as Hyperlink).TextDecorations = null;
                        // Tag carries the segment's hypelink_index so a shared click handler can
                        // tell which link was clicked. The default link underline is removed above
                        // and only returns if the segment itself asks for underline below.
                        hyperlink.Tag = list[index].hypelink_index;
                        if (click_event != null)
                        {
                            (hyperlink as Hyperlink).Click += click_event;
                        }

                    }
                    else
                    {
                        hyperlink = new Run();
                    }
                    hyperlink.Foreground = color;
                    hyperlink.FontSize = list[index].font;
                    if (list[index].bold)
                    {
                        hyperlink.FontWeight = System.Windows.FontWeights.Bold;
                    }
                    if (list[index].italic)
                    {

                        hyperlink.FontStyle = FontStyles.Italic;
                    }
                    if (list[index].underline)
                    {
                        hyperlink.TextDecorations = System.Windows.TextDecorations.Underline;
                    }
                    if (list[index].hypelink)
                    {
                        // Links are drawn in a fixed blue on screen, overriding the segment color.
                        // The FormattedText keeps the segment color, which has no effect on its
                        // size.
                        hyperlink.Foreground = new SolidColorBrush(Color.FromArgb(255, 10, 89, 247));
                        (hyperlink as Hyperlink).Inlines.Add(list[index].content);
                    }
                    else
                    {
                        (hyperlink as Run).Text = list[index].content;

                    }
                    textblock.Inlines.Add(hyperlink);

                }

            }
            catch (Exception ec)
            {
                // Fallback path: measures content as plain text in the block's own font, so the
                // out parameter formatted_text is still assigned.
                Typeface typeface = null;
                try
                {
                    typeface = new Typeface(textblock.FontFamily, textblock.FontStyle, textblock.FontWeight, textblock.FontStretch);
                }
                catch (Exception ex)
                {
                    typeface = new Typeface(new FontFamily(), textblock.FontStyle, textblock.FontWeight, textblock.FontStretch);
                    global::UIControl.Common.LogTools.LOGGER_ERROR("GetNormalStringWidth exception=[" + ex.Message + "]");
                }
                formatted_text = new FormattedText(content.ToString(),
                                                Thread.CurrentThread.CurrentCulture,
                                                FlowDirection.LeftToRight,
                                                 typeface,
                                                textblock.FontSize,
                                                Brushes.Black,
                                                VisualTreeHelper.GetDpi(textblock).PixelsPerDip);
                formatted_text.MaxTextWidth = limit_width;
                // The loop may have added some inlines before failing, so they are cleared again;
                // setting Text then shows the raw content, markup included, as a single run.
                textblock.Inlines.Clear();
                textblock.Text = content;
                global::UIControl.Common.LogTools.LOGGER_WARN("SetHTMLLanguage error, content is " + content);
                global::UIControl.Common.LogTools.LOGGER_WARN("SetHTMLLanguage error ex is " + ec.ToString());
            }

        }
    }
}
