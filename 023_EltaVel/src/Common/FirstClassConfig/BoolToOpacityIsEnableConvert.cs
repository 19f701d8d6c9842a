/*
 * WPF value converter that maps a bool to one of two opacities held in fields: true or null gives
 * 1, and false gives 0.4. ConvertBack always returns null.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace EltaVel.Common.FirstClassConfig
{
    class BoolToOpacityIsEnableConvert : IValueConverter
    {
        float recordNormalOpcaity = 1;
        float recordDisableOpcaity = 0.4f;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return recordNormalOpcaity;
            }

            // Only null is handled before the cast, so a non-null value that is not a bool throws
            // InvalidCastException out of Convert.
            if ((bool)value)
            {
                return recordNormalOpcaity;
            }
            else
            {
                return recordDisableOpcaity;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
