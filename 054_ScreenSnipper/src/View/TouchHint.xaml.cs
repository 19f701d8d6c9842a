using ScreenSnipper.Common;
using System.Windows;
using System.Windows.Controls;
namespace ScreenSnipper.View
{
    /// <summary>
    /// TouchHint.xaml 的交互逻辑
    /// </summary>
    public partial class TouchHint : BaseHint

    {
        public TouchHint()
        {
            InitializeComponent();
            // Width is a fixed share of the screen width in DIPs, e.g. 1920 / 1.5 = 1280, times
            // 500/1500, gives about 427.
            Width = screenWidth / dpi_x_scale * 500f / 1500f;
            Height = screenHeight / dpi_y_scale * 0.653;
            bkimg = img;
        }

        /// <summary>
        /// Hides the hint first, then records the flag through Util.SetNotFirstTrifnger.
        /// </summary>
        public override void IKnow_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            base.IKnow_Click(sender, e);
            Util.SetNotFirstTrifnger();
        }
    }
}
