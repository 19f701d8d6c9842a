/*
 * A scroll viewer that leaves the mouse wheel event unhandled once it cannot scroll further in the
 * wheel's direction, so an outer container can scroll instead.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using NS_CardTools;

namespace NS_Controls
{
    public class ExtendedScrollViewer : ScrollViewer
    {
        public ExtendedScrollViewer()
        {
            IsManipulationEnabled = false;
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            // 如果已经无法继续滚动，则不处理该事件，交由父级容器处理
            if (ViewportHeight + VerticalOffset >= ExtentHeight && e.Delta <= 0) { return; }
            // At the top, an upward or zero delta returns early in the same way.
            if (VerticalOffset == 0 && e.Delta >= 0) { return; }
            base.OnMouseWheel(e);
        }
    }
}
