/*
 * Splits a localized sentence around its first {0} marker so the text before and after it can be
 * bound separately. The middle piece comes from CommonUtils.StatementStr rather than from the
 * value. Polish text is normalized first by turning a fixed phrase into the marker.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace PriteRa.Common
{
    class SplitConverter : IValueConverter
    {
        /// <summary>
        /// 转换为可编辑的内容（区分中英文）
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || parameter == null)
            {
                return "";
            }
            string str = value.ToString();

            string mark = "{0}";

            if(CommonUtils.UriLanguage == "pl-PL")
            {
                string s1 = "próbki głosu";
                // In Polish, every occurrence of this phrase becomes {0} so that Head and Tail
                // split around it; parameter replace returns the phrase itself.
                string after = str.Replace(s1, mark);

                if (parameter.Equals("replace"))
                {
                    return s1;
                }
                else
                {
                    str = after;
                }
            }

            if (parameter.Equals("Head"))
            {
                int index = str.IndexOf(mark);
                // Head is the text before the first {0}, so "Read {0} now" gives "Read ".
                str = str.Substring(0, index);
            }
            else if (parameter.Equals("Mid"))
            {
                // Mid ignores the bound value and returns the shared statement text.
                str = CommonUtils.StatementStr;
            }
            else if (parameter.Equals("Tail"))
            {
                int index = str.IndexOf(mark);
                // Tail is the rest after the first {0}. In "Read {0} now", index is 5, so start 8
                // and length 12-5-3=4 give " now". Head and Tail both need the marker to be
                // present.
                str = str.Substring(index + mark.Length, str.Length - index - mark.Length);
            }

            // Any other parameter returns the string, with the Polish replacement already applied.
            return str;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
