/*
 * WPF value converter that turns a bound bool into an opacity: true or null gives 1, and false
 * gives 0.2, so the bound element fades when its flag is off. ConvertBack always returns null.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace EltaVel.Common.FirstClassConfig
{
    class BoolToOpacityConvert: IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if(value == null)
            {
                return 1;
            }

            if ((bool)value)
            {
                return 1;
            }
            else
            {
                return 0.2;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
