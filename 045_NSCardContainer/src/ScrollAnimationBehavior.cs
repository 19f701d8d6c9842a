/*
 * Defines an attached double property so a storyboard can animate a ScrollViewer's scroll
 * position, since ScrollViewer.VerticalOffset is read-only; each new value is passed to
 * ScrollToVerticalOffset.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;

/// <summary>
/// 滚动动画
/// </summary>
namespace NS_CardContainer
{
    public static class ScrollAnimationBehavior
    {
        public static void SetVerticalOffset(FrameworkElement target, double value)
        {
            target.SetValue(VerticalOffsetProperty, value);
        }

        public static double GetVerticalOffset(FrameworkElement target)
        {
            return (double)target.GetValue(VerticalOffsetProperty);
        }

        /// <summary>
        /// Registered with a default of 0.0, and its change callback runs on every new value,
        /// including each animation frame.
        /// </summary>
        public static DependencyProperty VerticalOffsetProperty =
            DependencyProperty.RegisterAttached(
            "VerticalOffset",
            typeof(double),
            typeof(ScrollAnimationBehavior),
            new UIPropertyMetadata(0.0, OnVerticalOffsetChanged));

        private static void OnVerticalOffsetChanged(
            DependencyObject target,
            DependencyPropertyChangedEventArgs e)
        {
            // On targets that are not a ScrollViewer the value is still stored but has no visible
            // effect.
            ScrollViewer scrollViewer = target as ScrollViewer;
            if (scrollViewer != null)
                scrollViewer.ScrollToVerticalOffset((double)e.NewValue);
        }
    }
}
