/*
 * Converts a FrameworkElement into Visible when it is narrower than its unconstrained desired
 * width, meaning its content is cut off, and into Collapsed otherwise, including for null.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace SmartSound.Common
{
    public class TrimmedTextBlockVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return Visibility.Collapsed;
            }
            FrameworkElement element = (FrameworkElement)value;
            // Measuring against infinite space makes DesiredSize the full, untrimmed width, which
            // is then compared with the width actually laid out.
            element.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            if (element.ActualWidth < element.DesiredSize.Width)
            {
                return Visibility.Visible;
            }
            else
            {
                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// One-way converter; converting back is not supported.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
