/*
 * Decides whether a TextBlock's tooltip should show. It measures the text wrapped at the block's
 * rendered width and compares that height with the space the block actually has. The conversion is
 * one-way; ConvertBack returns null.
 */
using BelvaRel;
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Threading;
using System.Globalization;

namespace WeltaVio.Common
{
    public class ToolTipsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // With no bound element, the tooltip stays hidden.
            if (value == null)
            {
                return Visibility.Collapsed;
            }

            TextBlock textBlock = value as TextBlock;
            Typeface typeface = new Typeface(textBlock.FontFamily, textBlock.FontStyle, textBlock.FontWeight, textBlock.FontStretch);

            //this is use to compute the max height of Text using "MaxTextWidth" txtBlock.ActualWidth

            FormattedText formattedText = new FormattedText(
                textBlock.Text,
                Thread.CurrentThread.CurrentCulture,
                textBlock.FlowDirection,
                typeface,
                textBlock.FontSize,
                textBlock.Foreground,
                PrimaryScreen.DpiX);

            formattedText.MaxTextWidth = textBlock.ActualWidth;
            // No trimming, so the measured height covers every wrapped line of the full text.
            formattedText.Trimming = TextTrimming.None;

            // Half the font size is added as slack; e.g. FontSize 14 and ActualHeight 20 give a
            // limit of 27, so a measured height of 38 shows the tooltip and 19 hides it.
            if (formattedText.Height > textBlock.ActualHeight + textBlock.FontSize / 2)
            {
                return Visibility.Visible;
            }
            else
            {
                return Visibility.Collapsed;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
