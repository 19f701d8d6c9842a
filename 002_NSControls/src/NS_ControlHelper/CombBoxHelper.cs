/*
 * Attached property that lets markup place a Style for a ComboBox's toggle button on any element,
 * so on and off looks can differ.
 */
using System.Windows;

namespace NS_ControlHelper
{
    public class CombBoxHelper
    {
        /// <summary>
        /// ComboBox的切换按钮样式，用来设置不同的On和Off样式
        /// </summary>
        public static readonly DependencyProperty ToggleButtonStyleProperty =
          DependencyProperty.RegisterAttached("ToggleButtonStyle", typeof(Style), typeof(CombBoxHelper));

        public static Style GetToggleButtonStyle(DependencyObject obj)
        {
            // With no registered default, this returns null until a style is set.
            return (Style)obj.GetValue(ToggleButtonStyleProperty);
        }
        public static void SetToggleButtonStyle(DependencyObject obj, Style value)
        {
            obj.SetValue(ToggleButtonStyleProperty, value);
        }
    }
}
