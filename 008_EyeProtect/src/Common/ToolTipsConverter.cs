/*
 * Converts a TextBlock into a Visibility that says whether its text, laid out untrimmed at the
 * block's current width, would be taller than the block, so a tooltip can appear only for cut-off
 * text. The last layout argument comes from DpiX, which reads the desktop device context through
 * GDI each time it is accessed.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace EyeProtect.Common
{
    internal class ToolTipsConverter : IValueConverter
    {
        private const int LOGPIXELSX = 88;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {

            if (value == null)
            {
                return Visibility.Collapsed;
            }
            var text = value as TextBlock;
            var formattedText = new FormattedText(text.Text, Thread.CurrentThread.CurrentCulture,
                text.FlowDirection,
                new Typeface(text.FontFamily, text.FontStyle, text.FontWeight, text.FontStretch),
                text.FontSize, text.Foreground, DpiX)
                {
                    Trimming = TextTrimming.None,
                    MaxTextWidth = text.ActualWidth
                };

            // Half the font size is allowed as slack. For example, with FontSize 12 and
            // ActualHeight 16 the tooltip shows only when the wrapped text is taller than 22.
            if (formattedText.Height > (text.ActualHeight + (text.FontSize / 2)))
            {
                return Visibility.Visible;
            }

            return Visibility.Collapsed;
        }

        /// <summary>
        /// The converter is one-way only, and this always returns null.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }

        [DllImport("gdi32.dll")]
        private static extern int GetDeviceCaps(IntPtr hdc, int nIndex);

        public static int DpiX
        {
            get
            {
                //Get desktop dpi settings
                IntPtr hdc = GetDC(IntPtr.Zero);
                // LOGPIXELSX asks for horizontal logical pixels per inch, and the desktop DC
                // obtained from GetDC(IntPtr.Zero) is released straight after the query.
                int pixelsX = GetDeviceCaps(hdc, LOGPIXELSX);
                ReleaseDC(IntPtr.Zero, hdc);

                return pixelsX;
            }
        }

        [DllImport("user32.dll")]
        private static extern IntPtr GetDC(IntPtr ptr);

        [DllImport("user32.dll")]
        private static extern IntPtr ReleaseDC(IntPtr hWnd, IntPtr hDc);

    }
}
