using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DalleDex.Common
{
    class UITools
    {
        [StructLayout(LayoutKind.Sequential)]
        public struct POINT
        {
            public int x;
            public int y;
        }

        [DllImport("user32.dll")]
        public static extern bool GetCursorPos(ref POINT point);

        [DllImport("user32.dll")]
        public static extern IntPtr GetForegroundWindow();

        /// <summary>
        /// The text of the loaded language dictionary; an unknown key gives an empty string.
        /// </summary>
        public static object GetResourceValue(string key)
        {
            return Application.Current.TryFindResource(key) ?? string.Empty;
        }

        /// <summary>
        /// Fills the numbered placeholders %1$d, %2$d, ... with the values in order.
        /// </summary>
        public static string GetMultiVarString(string format, int[] values)
        {
            for (int i = 0; i < values.Length; i++)
            {
                format = format.Replace("%" + (i + 1) + "$d", values[i].ToString(CultureInfo.CurrentCulture));
            }
            return format;
        }

        public static string GetDoubleVarString(double value)
        {
            return value.ToString(CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// The larger size when the text fits the block's width at it, else the smaller one.
        /// </summary>
        public static double GetTextSize(double maxSize, double minSize, TextBlock textBlock)
        {
            return FitsWidth(textBlock, maxSize) ? maxSize : minSize;
        }

        public static bool FitsWidth(TextBlock textBlock, double fontSize)
        {
            double width = double.IsNaN(textBlock.Width) ? textBlock.ActualWidth : textBlock.Width;
            if (width <= 0 || string.IsNullOrEmpty(textBlock.Text))
            {
                return true;
            }
            FormattedText text = new FormattedText(textBlock.Text, CultureInfo.CurrentCulture, textBlock.FlowDirection,
                new Typeface(textBlock.FontFamily, textBlock.FontStyle, textBlock.FontWeight, textBlock.FontStretch),
                fontSize, Brushes.Black, VisualTreeHelper.GetDpi(textBlock).PixelsPerDip);
            return text.Width <= width;
        }
    }
}
