/*
 * Measures each child against the full constraint and asks for the largest width and largest
 * height found. It then arranges every child into the same rectangle, sized to the panel.
 */
using System.Windows;
using System.Windows.Controls;

namespace NS_Controls
{
    /// <summary>
    /// Lays every child over the whole panel, later children on top.
    /// </summary>
    public class SimplePanel : Panel
    {
        protected override Size MeasureOverride(Size constraint)
        {
            // Starts at 0 by 0, so a panel with no children asks for no space.
            Size size = new Size();
            foreach (UIElement child in InternalChildren)
            {
                if (child == null)
                {
                    continue;
                }
                child.Measure(constraint);
                size.Width = System.Math.Max(size.Width, child.DesiredSize.Width);
                size.Height = System.Math.Max(size.Height, child.DesiredSize.Height);
            }
            return size;
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            foreach (UIElement child in InternalChildren)
            {
                // Each child gets the panel's final size, not its own desired size.
                child?.Arrange(new Rect(arrangeSize));
            }
            return arrangeSize;
        }
    }
}
