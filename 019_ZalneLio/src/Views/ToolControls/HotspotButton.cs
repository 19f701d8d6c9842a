/*
 * A Button with an added IsChecked flag, false by default; with no change callback, the flag only
 * holds state for bindings or styles to read.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZalneLio.Views.ToolControls
{
    // 热点辅助选择按钮
    public class HotspotButton : Button
    {
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register(
            "IsChecked", typeof(bool), typeof(HotspotButton), new PropertyMetadata(false));

        public bool IsChecked
        {
            get => (bool)GetValue(IsCheckedProperty);
            set => SetValue(IsCheckedProperty, value);
        }
    }
}
