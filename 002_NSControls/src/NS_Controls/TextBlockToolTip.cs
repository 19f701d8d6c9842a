/*
 * An attached property for TextBlocks. When it is true, the block's unwrapped text width is
 * measured with its font on every size change and compared with the rendered width. The full text
 * goes into the tooltip only when it is wider. Setting the property false unhooks the handler and
 * removes the tooltip; on elements that are not TextBlocks it does nothing.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace NS_Controls
{
    /// <summary>
    /// With AutoTooltip set, a TextBlock whose text does not fit shows the whole text as its
    /// tooltip.
    /// </summary>
    public class TextBlockToolTip
    {
        public static readonly DependencyProperty AutoTooltipProperty =
            DependencyProperty.RegisterAttached("AutoTooltip", typeof(bool), typeof(TextBlockToolTip), new PropertyMetadata(false, OnAutoTooltipChanged));

        public static bool GetAutoTooltip(DependencyObject obj)
        {
            return (bool)obj.GetValue(AutoTooltipProperty);
        }

        public static void SetAutoTooltip(DependencyObject obj, bool value)
        {
            obj.SetValue(AutoTooltipProperty, value);
        }

        private static void OnAutoTooltipChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TextBlock textBlock = d as TextBlock;
            if (textBlock == null)
            {
                return;
            }
            // Always unhooked first, so setting true twice never attaches the handler twice.
            textBlock.SizeChanged -= OnSizeChanged;
            if ((bool)e.NewValue)
            {
                textBlock.SizeChanged += OnSizeChanged;
                UpdateTooltip(textBlock);
            }
            else
            {
                ToolTipService.SetToolTip(textBlock, null);
            }
        }

        private static void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateTooltip(sender as TextBlock);
        }

        private static void UpdateTooltip(TextBlock textBlock)
        {
            // The text is measured at the element's own DPI, so its width uses the same units as
            // ActualWidth.
            FormattedText text = new FormattedText(textBlock.Text ?? "", CultureInfo.CurrentCulture, textBlock.FlowDirection,
                new Typeface(textBlock.FontFamily, textBlock.FontStyle, textBlock.FontWeight, textBlock.FontStretch),
                textBlock.FontSize, textBlock.Foreground, VisualTreeHelper.GetDpi(textBlock).PixelsPerDip);
            // The half-pixel margin stops rounding from flagging text that just fits. For example,
            // text 100.3 wide in a block 100 wide gets no tooltip, while text 100.6 wide does.
            bool trimmed = text.Width > textBlock.ActualWidth + 0.5;
            ToolTipService.SetToolTip(textBlock, trimmed ? textBlock.Text : null);
        }
    }
}
