/*
 * Turns a non-empty string that parses as a relative or absolute URI into an Image showing that
 * bitmap. Any other input passes through unchanged, and converting back is not supported.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace NS_Converters
{
    public class String2IconConverter:IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The exact type test returns null and non-string values as they are.
            if (value == null || value.GetType() != typeof(string)) return value;
            var str = value as string;
            if (!string.IsNullOrEmpty(str) && Uri.TryCreate(str, UriKind.RelativeOrAbsolute, out Uri position))
            {
                // A new Image is built on every conversion, so each bound target gets its own
                // element.
                Image img = new Image
                {
                     Source = new BitmapImage(position),
                };
                // High-quality scaling smooths the bitmap when it is resized.
                RenderOptions.SetBitmapScalingMode(img, BitmapScalingMode.HighQuality);
                return img;
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }
    }
}
