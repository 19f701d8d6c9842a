/*
 * Makes UIElements raise a click by attaching preview left-button handlers. The press handler
 * records where the button went down. On release, the given handler runs only if the pointer moved
 * at most MaxMove along each axis. Each element's handlers and state live in a weak table keyed by
 * the element, so Add replaces an earlier registration, Remove detaches it, and entries go away
 * with the element.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;

namespace NS_CardTools
{
    /// <summary>
    /// Turns a left press and release on the same element, without a drag between them, into a
    /// click for elements that have no Click event of their own.
    /// </summary>
    public class ClickEventAction
    {
        /// <summary>
        /// Largest move along each axis, in device-independent units, still counted as a click:
        /// down at (10,10) and up at (13,14) clicks, up at (10,15) does not.
        /// </summary>
        private const double MaxMove = 4;

        private class ClickState
        {
            public RoutedEventHandler handler;
            public Point downPoint;
            public bool pressed;
            public MouseButtonEventHandler down;
            public MouseButtonEventHandler up;
        }

        private static ConditionalWeakTable<UIElement, ClickState> sm_states = new ConditionalWeakTable<UIElement, ClickState>();

        public static void AddClickEventAction(UIElement element, RoutedEventHandler handler)
        {
            if (element == null || handler == null)
            {
                return;
            }
            RemoveClickEventAction(element);
            ClickState state = new ClickState { handler = handler };
            state.down = (sender, e) =>
            {
                state.pressed = true;
                state.downPoint = e.GetPosition(element);
            };
            state.up = (sender, e) =>
            {
                if (!state.pressed)
                {
                    return;
                }
                state.pressed = false;
                Vector move = e.GetPosition(element) - state.downPoint;
                if (Math.Abs(move.X) <= MaxMove && Math.Abs(move.Y) <= MaxMove)
                {
                    state.handler(element, e);
                }
            };
            // The true argument makes the handlers run even when a child has already marked the
            // event handled, for example a button inside the element.
            element.AddHandler(UIElement.PreviewMouseLeftButtonDownEvent, state.down, true);
            element.AddHandler(UIElement.PreviewMouseLeftButtonUpEvent, state.up, true);
            sm_states.Add(element, state);
        }

        public static void RemoveClickEventAction(UIElement element)
        {
            if (element == null)
            {
                return;
            }
            ClickState state;
            if (sm_states.TryGetValue(element, out state))
            {
                element.RemoveHandler(UIElement.PreviewMouseLeftButtonDownEvent, state.down);
                element.RemoveHandler(UIElement.PreviewMouseLeftButtonUpEvent, state.up);
                sm_states.Remove(element);
            }
        }
    }
}
