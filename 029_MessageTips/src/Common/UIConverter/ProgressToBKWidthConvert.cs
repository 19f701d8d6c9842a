/*
 * Maps a progress percentage to a background width out of a 336-unit track, and back. For example,
 * 50 gives 336 * 50 / 100 = 168. Integer division truncates the result.
 */
using System;
using System.Linq;
using System.Windows.Data;

namespace MessageTips.Common.UIConverter
{
    // Convert from download progress for width of background
    [ValueConversion(typeof(UInt32), typeof(Int32))]
    class ProgressToBKWidthConvert : IValueConverter
    {
        private const int BK_WIDTH = 336;
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The boxed value must be a UInt32, or the unboxing cast throws.
            UInt32 progress = (UInt32)value;
            return (UInt32)BK_WIDTH * progress / 100;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Int32 width = (Int32)value;
            return width * 100 / BK_WIDTH;
        }
    }
}
