/*
 * Hosts the headphone view model as the page's data context, running Init on each load and Uninit
 * on each unload.
 */
using System.Windows;
using System.Windows.Controls;
using PriteRa.ViewModels;

namespace PriteRa.Views
{
    public partial class HeadphonePage : UserControl
    {
        private HeadphoneViewModel headphoneViewModel;

        public HeadphonePage()
        {
            InitializeComponent();
            headphoneViewModel = new HeadphoneViewModel();
            this.DataContext = headphoneViewModel;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Restored here because unload sets it to null, so a page loaded again binds to the
            // same view model instead of nothing.
            DataContext = headphoneViewModel;
            headphoneViewModel.Init();
        }

        private void OnUnLoaded(object sender, RoutedEventArgs e)
        {
            headphoneViewModel.Uninit();
            DataContext = null;
        }
    }
}
