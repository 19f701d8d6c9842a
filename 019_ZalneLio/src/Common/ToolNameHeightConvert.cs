/*
 * Binding converter that gives the tool name area 34 units (two lines) when the bound value is
 * null, empty or fails to convert, and 16 units (one line) when it has text. If it is bound to the
 * same value as ExtInfoHeightConvert, the two heights add up to 34 + 0 = 34 without extra info and
 * 16 + 16 = 32 with it.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;
using BelvaRel.Util;

namespace ZalneLio.Common
{
    internal class ToolNameHeightConvert : IValueConverter
    {
        public const double doubleLineHeight = 34;
        public const double sigleLineHeight = 16;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                Logger.Debug($"extInfo : {value}");
                if (value == null)
                {
                    return doubleLineHeight;
                }

                if (value.ToString().Length == 0)
                {
                    return doubleLineHeight;
                }

                return sigleLineHeight;
            }
            catch (Exception)
            {
                return doubleLineHeight;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
