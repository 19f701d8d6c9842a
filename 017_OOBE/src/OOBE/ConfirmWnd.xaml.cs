/*
 * A confirmation dialog stores the user's choice in Agree and then closes itself. In the
 * constructor, Arabic ("ar-SA") gets a right-to-left layout and a mirrored close button, and Greek
 * ("EL-GR") gets smaller button fonts. Alt+Space and Alt+F4 are swallowed, so the dialog is closed
 * only by its own buttons.
 */
namespace OOBE
{
    using OobeMain.Common;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;

    /// <summary>
    /// Interaction logic for ConfirmWnd.xaml
    /// </summary>
    public partial class ConfirmWnd : Window
    {
        public enum Choose
        {
            None,
            Agree,
            Disagree,
        }

        /// <summary>
        /// This stays None when the dialog is closed through the close button rather than Agree or
        /// Disagree.
        /// </summary>
        public Choose Agree { get; set; } = Choose.None;

        public ConfirmWnd()
        {
            ChangeDirection changeDirection = new ChangeDirection();
            string currentLanguage = OobeMain.Common.Util.GetCurrentLanguage();
            InitializeComponent();
            if (currentLanguage == "ar-SA")
            {
                this.DataContext = changeDirection;
                changeDirection.isRightToLeft = FlowDirection.RightToLeft;
                // ScaleX of -1, centred on the button's midpoint, flips it horizontally in place;
                // for example, a width of 30 puts the centre at x = 15.
                ScaleTransform st = new ScaleTransform(-1, 1, this.closeBtn.Width / 2, this.closeBtn.Height / 2);
                TransformGroup tg = new TransformGroup();
                tg.Children.Add(st);
                this.closeBtn.RenderTransform = tg;
            }
            else if (currentLanguage.ToUpper() == "EL-GR")
            {
                this.disagreeBtn.FontSize = 12;
                this.agreeBtn.FontSize = 12;
            }
        }

        private void btnOOBEDisagreeMouseLeftButtonUp(object sender, RoutedEventArgs e)
        {
            this.Agree = Choose.Disagree;
            this.Close();
        }

        private void btconfirmOOBEClose(object sender, RoutedEventArgs e)
        {
            // This expects the owner's content to be a Grid whose first visual child is the
            // content to restore.
            Grid parentGrid = this.Owner.Content as Grid;

            UIElement firstElement = VisualTreeHelper.GetChild(parentGrid, 0) as UIElement;
            // The child must leave the Grid before it is assigned as Content, because a WPF
            // element can have only one logical parent.
            parentGrid.Children.Remove(firstElement);

            this.Owner.Content = firstElement;
            this.Close();
        }

        private void btnOOBEAgreeMouseLeftButtonUp(object sender, RoutedEventArgs e)
        {
            this.Agree = Choose.Agree;
            this.Close();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (Keyboard.Modifiers == ModifierKeys.Alt && e.SystemKey == Key.Space)
            {
                e.Handled = true;
            }
            else if (Keyboard.Modifiers == ModifierKeys.Alt && e.SystemKey == Key.F4)
            {
                e.Handled = true;
            }
            else
            {
                base.OnKeyDown(e);
            }
        }
    }
}
