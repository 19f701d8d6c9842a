/*
 * Binding converter that reserves 16 units of height for a tool's extra info line when the bound
 * value has text. It returns 0 when the value is null, converts to an empty string, or throws
 * while converting.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;
using BelvaRel.Util;

namespace ZalneLio.Common
{
    internal class ExtInfoHeightConvert : IValueConverter
    {
        public const double extInfoHeight = 16.0;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                Logger.Debug($"extInfo : {value}");
                if (value == null)
                {
                    return 0.0;
                }

                if (value.ToString().Length == 0)
                {
                    return 0.0;
                }

                return extInfoHeight;
            }
            catch (Exception)
            {
                return 0.0;
            }
        }

        /// <summary>
        /// Only source-to-target conversion is supported; a two-way binding would throw here.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
