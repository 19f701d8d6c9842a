/*
 * A small hint, about 20.4% of the logical screen width and 9.2% of its height. Its hyperlink
 * hides it, calls Util.SetNotFirstMouseUnTouch and re-enables the main window's closeWindow
 * control.
 */
using ScreenSnipper.Common;
using System.Windows;
using System.Windows.Controls;

namespace ScreenSnipper.View
{
    /// <summary>
    /// UnTouchTip.xaml 的交互逻辑
    /// </summary>
    public partial class UnTouchTip : BaseHint

    {
        public UnTouchTip()
        {
            InitializeComponent();
            Width = screenWidth / dpi_x_scale * 306f / 1500f;
            Height = screenHeight / dpi_y_scale * 0.092;
            bkimg = img;
        }

        private void hyperlink0_Click(object sender, RoutedEventArgs e)
        {
            Visibility = System.Windows.Visibility.Hidden;
            Util.SetNotFirstMouseUnTouch();
            MainWindow.Global_MainWindow.closeWindow.IsEnabled = true;
        }
    }
}
