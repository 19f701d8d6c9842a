/*
 * Gives a list entry a hover highlight: when the mouse enters, its border is painted a faint
 * translucent black, and when it leaves, the border goes back to plain white.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace MessageTips.Views
{
    /// <summary>
    /// DroplistItem.xaml 的交互逻辑
    /// </summary>
    public partial class DroplistItem : UserControl
    {
        public DroplistItem()
        {
            InitializeComponent();
        }

        private void DropMouseEnter(object sender, MouseEventArgs e)
        {
            // An alpha of 0x0d (13 of 255, about 5%) over black only slightly darkens whatever is
            // behind the border.
            border.Background = new SolidColorBrush(Color.FromArgb(0x0d, 0x00, 0x00, 0x00));
        }

        private void DropMouseLeave(object sender, MouseEventArgs e)
        {
            border.Background = new SolidColorBrush(Colors.White);
        }
    }
}
