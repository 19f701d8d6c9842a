/*
 * Runs a draggable settings window over a SettingsViewModel that is initialised at construction.
 * Each toggle sends its checked state to the service through RpcClient and then stores it through
 * Regist. The close button uninitialises the view model before closing.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PriteRa.Common;
using PriteRa.ViewModels;

namespace PriteRa.Views
{
    public partial class SettingsPage : Window
    {
        private SettingsViewModel viewModel;
        public SettingsPage()
        {
            InitializeComponent();
            this.viewModel = new SettingsViewModel();
            this.DataContext = this.viewModel;
            this.viewModel.Init();
        }

        private void TopBarMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void CloseButtonClick(object sender, RoutedEventArgs e)
        {
            this.viewModel.Uninit();
            Close();
        }

        private void AudioRemoteShareClicked(object sender, RoutedEventArgs e)
        {
            // IsChecked is nullable: only true maps to 1, while false or an indeterminate null
            // both map to 0.
            var audioRemoteShareStatus = this.buttonAudioRemoteShare.IsChecked == true ? 1 : 0;
            if (!RpcClient.SetAudioRemoteShareStatus(audioRemoteShareStatus))
            {
                Logger.Error("SetAudioRemoteShareStatus Failed!", "AudioRemoteShareClicked");
            }
            // The value is stored even when the RPC call failed, so the saved value can differ
            // from the service's state.
            Regist.SetCurrentBridaFenAudioRemoteShareStatus(audioRemoteShareStatus);
        }

        private void MicAutoVolumnClicked(object sender, RoutedEventArgs e)
        {
            // Follows the same mapping and order as AudioRemoteShareClicked: 1 only when checked,
            // an RPC failure is only logged, and the value is saved regardless.
            var micAutoVolumnStatus = this.buttonMicAutoVolumn.IsChecked == true ? 1 : 0;
            if (!RpcClient.SetMicrophoneAutoVolumnStatus(micAutoVolumnStatus))
            {
                Logger.Error("SetMicrophoneAutoVolumnStatus Failed!", "MicAutoVolumnClicked");
            }
            Regist.SetCurrentBridaFenMicrophoneAutoVolumnStatus(micAutoVolumnStatus);
        }
    }
}
