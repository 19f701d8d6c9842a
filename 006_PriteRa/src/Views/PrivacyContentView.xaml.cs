/*
 * Shows the privacy text in a window: the constructor creates the view model, makes it the binding
 * context and fills it, the top bar drags the window, and the close button shuts it.
 */
using System.Windows;

using PriteRa.Common;
using PriteRa.ViewModels;

namespace PriteRa.Views
{
    /// <summary>
    /// Interaction logic for PrivacyContentView.xaml
    /// </summary>
    public partial class PrivacyContentView : Window
    {
        private PrivacyContentViewModel viewModel;
        public PrivacyContentView()
        {
            InitializeComponent();
            viewModel = new PrivacyContentViewModel();
            this.DataContext = viewModel;
            viewModel.Init();
        }

        private void TopBarMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // WPF allows DragMove only while the left button is pressed, which the triggering
            // event ensures.
            DragMove();
        }

        private void CloseButtonClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
