/*
 * Binds the main window to its view model, initialises it during construction and uninitialises it
 * once the window has closed. The top bar drags the window, and the settings button opens a modal
 * settings page.
 */
using System;
using System.Windows;
using System.Windows.Input;
using PriteRa.ViewModels;

namespace PriteRa.Views
{
    public partial class MainWindow : Window
    {
        private MainWindowViewModel viewModel;

        public MainWindow()
        {
            InitializeComponent();
            viewModel = new MainWindowViewModel();
            this.DataContext = viewModel;
            viewModel.Init();
            this.Closed += OnClosed;
        }

        private void OnClosed(object sender, EventArgs e)
        {
            viewModel.Uninit();
        }

        private void TopBarMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void SettingsButtonClick(object sender, RoutedEventArgs e)
        {
            // ShowDialog blocks until the settings page closes; setting Owner keeps the page above
            // this window.
            new SettingsPage { Owner = this }.ShowDialog();
        }

        private void CloseButtonClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
