using ScreenSnipper.Common;
using System;
using System.Windows;
using System.Windows.Controls;

namespace ScreenSnipper.View
{
    /// <summary>
    /// TrifingerTip.xaml 的交互逻辑
    /// </summary>
    public partial class TrifingerTip : BaseHint

    {
        public TrifingerTip()
        {
            InitializeComponent();
            Width = screenWidth / dpi_x_scale * 480f / 1500f;
            Height = screenHeight / dpi_y_scale * 0.48;
            bkimg = img;
            string str = Util.GetCurrentLanguage();
            // Normalises the language tag: "zh-cn" becomes "zh_cn", then the last two letters are
            // upper-cased and the rest lower-cased, giving "zh_CN". A string shorter than two
            // characters makes Substring throw.
            str = str.Replace('-', '_');
            string left = str.Substring(0, str.Length - 2).ToLower();
            string right = str.Substring(str.Length - 2, 2).ToUpper();
            str = left + right;
            if (str == "zh_CN")
            {
                tip1.Margin = new Thickness(0, 233, 0, 0);
            }
        }

        public override void closeHint_Click(object sender, RoutedEventArgs e)
        {
            base.closeHint_Click(sender, e);
            if (App.capture_type == CAPTURE_TYPE.WINDOW)
            {
                MainWindow.Global_MainWindow.ShowWindowSnipper();
            }
        }
        public override void IKnow_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            base.IKnow_Click(sender, e);
            Util.SetNotFirstMouseTouch();
            if (App.capture_type == CAPTURE_TYPE.WINDOW)
            {
                MainWindow.Global_MainWindow.ShowWindowSnipper();
            }
        }
    }
}
