/*
 * Picks one segment out of a localized string that uses the markers {0} to {7} as separators. The
 * parameter names the segment. Before splitting, Convert handles two language special cases read
 * from CommonUtils.UriLanguage and ignores its culture argument. ConvertBack always returns null.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace PriteRa.Common
{
    class BoldSplitConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value or a missing ConverterParameter yields an empty string instead of an
            // exception.
            if (value == null || parameter == null)
            {
                return "";
            }
            //source string
            if(CommonUtils.UriLanguage == "nb-NO" && parameter.Equals("toUpper"))
            {
                // For Norwegian with parameter toUpper, the value is returned with only its first
                // character uppercased and no splitting is done. For example, "hello {0}" becomes
                // "Hello {0}".
                string inputStr = value.ToString();
                inputStr = inputStr.Substring(0, 1).ToUpper() + inputStr.Substring(1, inputStr.Length - 1);
                return inputStr;
            }
            else if(CommonUtils.UriLanguage == "pl-PL" && parameter.Equals("replace"))
            {
                // For Polish with parameter replace, the bound value is ignored and the shared
                // CommonUtils.ReplaceStr is returned instead.
                return CommonUtils.ReplaceStr;
            }
            string sourceString = value.ToString();

            // define split mark
            string splitMark0 = "{0}";
            string splitMark1 = "{1}";
            string splitMark2 = "{2}";
            string splitMark3 = "{3}";
            string splitMark4 = "{4}";
            string splitMark5 = "{5}";
            string splitMark6 = "{6}";
            string splitMark7 = "{7}";

            

            // no matter which split segment, find the begin split mark
            if (parameter.Equals("First"))
            {
                // First is everything before {0}, so "A{0}BC{1}D" gives "A".
                int firstIndex = sourceString.IndexOf(splitMark0);
                sourceString = sourceString.Substring(0, firstIndex);
            }
            if (parameter.Equals("Second"))
            {
                int firstIndex = sourceString.IndexOf(splitMark0);
                int secondIndex = sourceString.IndexOf(splitMark1);
                // Second lies between the end of {0} and the start of {1}. In "A{0}BC{1}D",
                // firstIndex is 1 and secondIndex is 6, so the start is 1+3=4 and the length is
                // 6-1-3=2, giving "BC".
                sourceString = sourceString.Substring(firstIndex + splitMark0.Length, secondIndex - firstIndex - splitMark0.Length);
            }
            if (parameter.Equals("Third"))
            {
                int secondIndex = sourceString.IndexOf(splitMark1);
                int thirdIndex = sourceString.IndexOf(splitMark2);
                // Third, Fourth and Eighth may be the last segment, so a missing closing marker
                // makes the segment run to the end of the string. In "A{0}BC{1}D", Third starts at
                // 6+3=9 with length 10-6-3=1, giving "D".
                if(thirdIndex == -1)
                {
                    thirdIndex = sourceString.Length;
                }
                sourceString = sourceString.Substring(secondIndex + splitMark1.Length, thirdIndex - secondIndex - splitMark1.Length);
            }
            if (parameter.Equals("Fourth"))
            {
                int thirdIndex = sourceString.IndexOf(splitMark2);
                int fourthIndex = sourceString.IndexOf(splitMark3);
                if(fourthIndex == -1)
                {
                    fourthIndex = sourceString.Length;
                }
                sourceString = sourceString.Substring(thirdIndex + splitMark2.Length, fourthIndex - thirdIndex - splitMark2.Length);
            }
            if (parameter.Equals("Fifth"))
            {
                int fourthIndex = sourceString.IndexOf(splitMark3);
                int fifthIndex = sourceString.IndexOf(splitMark4);
                // Fifth, Sixth and Seventh have no such fallback and need both their opening and
                // closing markers present in the string.
                sourceString = sourceString.Substring(fourthIndex + splitMark3.Length, fifthIndex - fourthIndex - splitMark3.Length);
            }
            if (parameter.Equals("Sixth"))
            {
                int fifthIndex = sourceString.IndexOf(splitMark4);
                int sixthIndex = sourceString.IndexOf(splitMark5);
                sourceString = sourceString.Substring(fifthIndex + splitMark4.Length, sixthIndex - fifthIndex - splitMark4.Length);
            }
            if (parameter.Equals("Seventh"))
            {
                int sixthIndex = sourceString.IndexOf(splitMark5);
                int seventhIndex = sourceString.IndexOf(splitMark6);
                sourceString = sourceString.Substring(sixthIndex + splitMark5.Length, seventhIndex - sixthIndex - splitMark5.Length);
            }
            if (parameter.Equals("Eighth"))
            {
                int seventhIndex = sourceString.IndexOf(splitMark6);
                int eighthIndex = sourceString.IndexOf(splitMark7);
                if(eighthIndex == -1) { 
                    eighthIndex = sourceString.Length; 
                }
                sourceString = sourceString.Substring(seventhIndex + splitMark6.Length, eighthIndex - seventhIndex - splitMark6.Length);
            }
            // The parameter tests are separate ifs, but one parameter can match at most one name.
            // Any other parameter returns the whole string unchanged, markers included.
            return sourceString;
        }
      
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {

            // Only conversion from source to target is supported.
            return null;
        }
    }
}
