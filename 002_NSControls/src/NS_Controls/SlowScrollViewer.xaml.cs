/*
 * A scroll viewer that lets the base class process the wheel first and then moves the content
 * presenter by the wheel delta again. It always marks the event handled, so parent containers
 * never receive it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using NS_CardTools;


namespace NS_Controls
{
    public class SlowScrollViewer : ScrollViewer
    {
        public SlowScrollViewer()
        {
            IsManipulationEnabled = false;
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            // The offset is applied to the presenter directly, which requires ScrollInfo to be a
            // ScrollContentPresenter.
            ScrollContentPresenter offsetTarget = ScrollInfo as ScrollContentPresenter;
            base.OnMouseWheel(e);
            if (e.Delta > 0)
            {
                if (this.VerticalOffset > 0)
                {
                    Log.sm_log.Debug("[DLLControl]Set VerticalOff");
                    // Scrolling up from an offset of 300 with a delta of 120 sets the offset to
                    // 180.
                    offsetTarget.SetVerticalOffset(VerticalOffset - e.Delta);
                }
            }
            else
            {
                Log.sm_log.Debug("[DLLControl]Delta Not Greater Than 0");
                // Scrolling down is applied only while the offset is still smaller than the
                // presenter's viewport height.
                if (this.VerticalOffset < offsetTarget.ViewportHeight)
                {
                    Log.sm_log.Debug("[DLLControl]Set VerticalOff 2");
                    offsetTarget.SetVerticalOffset(VerticalOffset - e.Delta);
                }
            }
            e.Handled = true;
        }
    }
}
