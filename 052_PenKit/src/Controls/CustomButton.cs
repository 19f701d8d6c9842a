using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PenKit.Controls
{
    /// <summary>
    /// A button of the navigation bar.
    /// </summary>
    public class CustomButton : Button
    {
        /// <summary>
        /// The font size at which the text content fits the button's inner width; the current
        /// FontSize when it already fits or the content is not text.
        /// </summary>
        public double MinTextFonstSize
        {
            get
            {
                double width = ActualWidth - Padding.Left - Padding.Right;
                if (!(Content is string text) || width <= 0)
                {
                    return FontSize;
                }
                var formattedText = new FormattedText(text, CultureInfo.CurrentUICulture, FlowDirection,
                    new Typeface(FontFamily, FontStyle, FontWeight, FontStretch), FontSize, Foreground,
                    VisualTreeHelper.GetDpi(this).PixelsPerDip);
                return formattedText.Width > width ? FontSize * width / formattedText.Width : FontSize;
            }
        }
    }
}
