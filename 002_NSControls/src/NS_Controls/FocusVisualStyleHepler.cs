/*
 * Tracks whether focus was last moved by the keyboard, so a Style can show its focus visuals only
 * then. Setting FocusVisualStyleHook on an element attaches handlers that set
 * IsFocusVisualStyleShow to true when Tab is released and back to false on any mouse button press.
 */
using System.Windows;
using System.Windows.Input;
namespace NS_Controls
{
    /// <summary>
    /// 使控件获得焦点时的显示。此属性需要配合Style使用。
    /// </summary>
    public class FocusVisualStyleHepler
    {
        public static readonly DependencyProperty IsFocusVisualStyleShowProperty =
           DependencyProperty.RegisterAttached("IsFocusVisualStyleShow", typeof(bool), typeof(FocusVisualStyleHepler));

        public static readonly DependencyProperty FocusVisualStyleHookProperty =
            DependencyProperty.RegisterAttached("FocusVisualStyleHook", typeof(bool), typeof(FocusVisualStyleHepler), new PropertyMetadata(false, new PropertyChangedCallback(OnIsFocusVisualStyleShowChange)));

        public static bool GetIsFocusVisualStyleShow(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsFocusVisualStyleShowProperty);
        }

        public static void SetIsFocusVisualStyleShow(DependencyObject obj, bool value)
        {
            obj.SetValue(IsFocusVisualStyleShowProperty, value);
        }

        public static bool GetFocusVisualStyleHook(DependencyObject obj)
        {
            return (bool)obj.GetValue(FocusVisualStyleHookProperty);
        }

        public static void SetFocusVisualStyleHook(DependencyObject obj, bool value)
        {
            obj.SetValue(FocusVisualStyleHookProperty, value);
        }

        /// <summary>
        /// Runs on any change of the hook value, including a change to false, and adds the handlers
        /// each time without removing earlier ones; the handlers only set a flag, so repeated
        /// handlers change nothing but the call count.
        /// </summary>
        private static void OnIsFocusVisualStyleShowChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Keyboard.AddKeyUpHandler(d, new KeyEventHandler(KeyUp));
            // PreviewMouseDown tunnels, so the flag is cleared before any child under the pointer
            // handles the press.
            Mouse.AddPreviewMouseDownHandler(d, new MouseButtonEventHandler(MouseUp));
        }

        private static void KeyUp(object sender, KeyEventArgs e)
        {
            // Shift+Tab also reports Key.Tab, and KeyUp bubbles, so Tab released on any child of
            // the hooked element sets the flag too.
            if (e.Key == Key.Tab && !GetIsFocusVisualStyleShow(sender as DependencyObject))
            {
                SetIsFocusVisualStyleShow(sender as DependencyObject, true);
            }
        }

        private static void MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (GetIsFocusVisualStyleShow(sender as DependencyObject))
            {
                SetIsFocusVisualStyleShow(sender as DependencyObject, false);
            }
        }
    }
}
