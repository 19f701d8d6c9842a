/*
 * Replaces mouse-wheel scrolling with a slower direct offset change, and swallows touch boundary
 * feedback so that the window does not shift when a touch scroll hits its end.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace UIControl.Controls.ScrollViewerExtend
{
    public class ScrollViewerEx : ScrollViewer
    {
        const int LIMITED_VER_CHANGE = 10;
        /// <summary>
        /// Scales the wheel delta; one notch of 120 moves the content 60 units.
        /// </summary>
        private double Slowpar = 0.5;

        public ScrollViewerEx()
        {
            ManipulationBoundaryFeedback += new System.EventHandler<ManipulationBoundaryFeedbackEventArgs>(ManipulationBoundaryFeedbackEx);
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            // base.OnMouseWheel is never called, so when the conditions fail or the vertical bar
            // is hidden, the event stays unhandled and bubbles up to the parent.
            if (e.Handled == false && ScrollInfo is ScrollContentPresenter scp)
            {
                if (ComputedVerticalScrollBarVisibility == Visibility.Visible)
                {
                    scp.SetVerticalOffset(this.VerticalOffset - e.Delta * Slowpar);
                    e.Handled = true;
                }
            }
        }
        private void ManipulationBoundaryFeedbackEx(object sender, ManipulationBoundaryFeedbackEventArgs e)
        {
            // Marking the feedback handled keeps WPF from moving the whole window when a touch
            // scroll reaches the edge.
            e.Handled = true;
        }
    }
}
