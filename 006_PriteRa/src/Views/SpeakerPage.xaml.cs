/*
 * Hosts the speaker page over a SpeakerViewModel, initialising it on every load and, on unload,
 * uninitialising it and clearing the data context.
 */
using System.Windows;
using System.Windows.Controls;
using PriteRa.ViewModels;

namespace PriteRa.Views
{
    public partial class SpeakerPage : UserControl
    {
        private SpeakerViewModel speakerViewModel;

        public SpeakerPage()
        {
            InitializeComponent();
            speakerViewModel = new SpeakerViewModel();
            this.DataContext = speakerViewModel;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Restored because OnUnLoaded sets DataContext to null, so a reloaded page binds again
            // before Init runs.
            DataContext = speakerViewModel;
            speakerViewModel.Init();
        }

        private void OnUnLoaded(object sender, RoutedEventArgs e)
        {
            speakerViewModel.Uninit();
            DataContext = null;
        }
    }
}
