/*
 * Decides whether a tool name's tooltip should appear by measuring whether the bound TextBlock's
 * text overflows its laid-out box.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using BelvaRel;
using BelvaRel.Util;

namespace ZalneLio.Common
{
    internal class ToolTipsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null binding value hides the tooltip.
            if (value == null)
            {
                return Visibility.Collapsed;
            }

            TextBlock textBlock = value as TextBlock;
            Typeface typeface = new Typeface(textBlock.FontFamily, textBlock.FontStyle, textBlock.FontWeight,
                textBlock.FontStretch);

            FormattedText fTxt = new FormattedText(textBlock.Text,
                Thread.CurrentThread.CurrentCulture,
                textBlock.FlowDirection,
                typeface, textBlock.FontSize,
                textBlock.Foreground,
                PrimaryScreen.DpiX);
            // Wraps the text at the block's rendered width without trimming, so Height is the full
            // multi-line height. The tooltip shows only when that height exceeds the visible
            // height by more than half the font size; e.g. ActualHeight 16 and FontSize 12 give a
            // threshold of 22, so text wrapping to two lines of about 16 each shows it.
            fTxt.MaxTextWidth = textBlock.ActualWidth;
            fTxt.Trimming = TextTrimming.None;
            if (fTxt.Height > textBlock.ActualHeight + textBlock.FontSize / 2)
            {
                return Visibility.Visible;
            }
            else
            {
                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Returns null, so nothing is written back to the binding source.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
