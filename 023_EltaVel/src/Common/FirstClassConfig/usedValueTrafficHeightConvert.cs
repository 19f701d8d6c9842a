/*
 * WPF value converter that gives a traffic text row a height of 16 when its bound value prints as
 * non-empty text. Null or empty text gives 0, hiding the row.
 */
using BelvaRel.Util;
using System;
using System.Globalization;
using System.Windows.Data;

namespace EltaVel.Common.FirstClassConfig
{
    class usedValueTrafficHeightConvert : IValueConverter
    {
        public const double usedValueTextHeight = 16.0;
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (value == null)
                {
                    return 0.0;
                }

                // The check runs on ToString, so any value that prints as non-empty gets the full
                // height.
                if (value.ToString().Length == 0)
                {
                    return 0.0;
                }

                return usedValueTextHeight;
            }
            catch (Exception)
            {
                return 0.0;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // ConvertBack throws NotSupportedException.
            throw new NotSupportedException();
        }
    }
}
