/*
 * Turns a bound number into a bool that is true only when it equals the integer given as
 * ConverterParameter. Every failure path yields false instead of throwing.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace PriteRa.Common
{
    /// <summary>
    /// 数字转状态, 在 XAML 中使用, 转换器
    /// </summary>
    public class NumToStatusConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (value == null)
                {
                    Logger.Debug("value = null");
                    return false;
                }
                if (parameter == null)
                {
                    Logger.Debug("value = null");
                    // A missing parameter is compared as 0.
                    parameter = 0;
                }

                // Both sides go through ToString and int.TryParse, so 2 and "2" match, while "2.0"
                // or "abc" give false.
                if (int.TryParse(value.ToString(), out int iValue) &&
                    int.TryParse(parameter.ToString(), out int iParameter))
                {
                    if (iValue == iParameter)
                    {
                        return true;
                    }
                    return false;
                }
                return false;
            }
            catch
            {
                // Any exception thrown during the comparison is logged and mapped to false.
                Logger.Warn("num convert to status failed!");
                return false;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
