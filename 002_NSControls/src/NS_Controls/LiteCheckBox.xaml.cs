/*
 * A toggle switch: a round ball inside a rounded border moves to the right with a blue background
 * when checked, and to the left with a light gray background when unchecked. SetWidth and
 * SetHeight resize it, and SetHeight keeps the ball and the corners in proportion.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace NS_Controls
{
    /// <summary>
    /// LiteCheckBox.xaml 的交互逻辑
    /// </summary>
    public partial class LiteCheckBox : System.Windows.Controls.CheckBox
    {
        public LiteCheckBox()
        {
            InitializeComponent();
        }

        private SolidColorBrush m_checkedColor = new SolidColorBrush(Color.FromRgb(10, 89, 247));
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            ui_ball.HorizontalAlignment = HorizontalAlignment.Right;
            ui_border.Background = m_checkedColor;
        }

        private void Ui_this_Unchecked(object sender, RoutedEventArgs e)
        {
            ui_ball.HorizontalAlignment = HorizontalAlignment.Left;
            ui_border.Background = Brushes.LightGray;
        }

        public void SetWidth(double w)
        {
            // Widths under 6 are ignored, so the control keeps its current width.
            if (w >= 6)
            {
                ui_this.Width = w;
            }
        }

        public void SetHeight(double h)
        {
            if (h < 3)
            {
                // Heights are clamped to at least 3, which leaves the ball at least 1 unit high.
                h = 3;
            }
            ui_this.Height = h;
            ui_ball.Height = h - 2;
            ui_ball.Width = ui_ball.Height;
            // A corner radius of half the height makes the ends fully round. For example, h = 20
            // gives a ball of 18 by 18 and a radius of 10.
            ui_border.CornerRadius = new CornerRadius(h / 2);
            ui_ball.CornerRadius = ui_border.CornerRadius;
        }

        private void onThisMouseEnter(object sender, MouseEventArgs e)
        {
            this.Cursor = System.Windows.Input.Cursors.Hand;
        }
        private void onThisMouseLeave(object sender, MouseEventArgs e)
        {
            this.Cursor = System.Windows.Input.Cursors.Arrow;
        }
    }
}
