/*
 * Two WPF value converters map a bool to a Visibility value and back, one directly and one
 * inverted, for use in XAML bindings. Only Visible and Collapsed are produced, so a bound element
 * that is off never takes up layout space.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace WeLook.Common
{
    [ValueConversion(typeof(bool), typeof(Visibility))]
    public class BoolToVisibleConvert : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            // Null or any non-bool value is treated as off and collapses the element.
            if (value is bool)
            {
                return ((bool)value) ? Visibility.Visible : Visibility.Collapsed;
            }
            else
            {
                return Visibility.Collapsed;
            }
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            // Hidden is not Visible, so it converts back to false just like Collapsed.
            if (value is Visibility)
            {
                return ((Visibility)value == Visibility.Visible) ? true : false;
            }
            else
            {
                return false;
            }
        }
    }

    /// <summary>
    /// The inverse of BoolToVisibleConvert: true collapses the element and false shows it.
    /// </summary>
    public class BoolToVisibleReverseConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is bool)
            {
                return ((bool)value) ? Visibility.Collapsed : Visibility.Visible;
            }
            else
            {
                // Unlike the direct converter, a non-bool value here leaves the element visible.
                return Visibility.Visible;
            }
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is Visibility)
            {
                // Only Collapsed maps back to true; Visible and Hidden both give false.
                return ((Visibility)value == Visibility.Collapsed) ? true : false;
            }
            else
            {
                return false;
            }
        }
    }
}
