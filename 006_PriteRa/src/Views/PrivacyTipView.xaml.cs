/*
 * Shows a draggable privacy consent window backed by a PrivacyViewModel that is initialised at
 * construction. Agreeing reports the click, stores consent and default feature modes through
 * Regist, tells the service over RpcClient, and opens MainWindow when CommonUtils.privacyCommand
 * is START before closing itself. Cancelling reports the click and closes without storing
 * anything. The privacy link opens through Process.Start.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using PriteRa.Common;
using PriteRa.ViewModels;
using PrivacyCommand = PriteRa.Common.CommonUtils.Command;

namespace PriteRa.Views
{
    public partial class PrivacyTipView : Window
    {
        private PrivacyViewModel viewModel;
        public PrivacyTipView()
        {
            InitializeComponent();
            this.viewModel = new PrivacyViewModel();
            this.DataContext = this.viewModel;
            this.viewModel.Init();
            // The Agree button's colours are replaced with these fixed values only when
            // PriteRaTrans reports China support; otherwise the XAML styling stays.
            if (PriteRaTrans.IsSupportChina())
            {
                this.AgreeButton.Background = (SolidColorBrush)new BrushConverter().ConvertFromString("#0A59F7");
                this.AgreeButton.Foreground = (SolidColorBrush)new BrushConverter().ConvertFromString("#FFFFFF");
            }
        }

        private void AgreeButtonClicked(object sender, RoutedEventArgs e)
        {
            Logger.Warn("AgreeButtonClicked!", "AgreeButtonClicked");
            DataReporter.ReportUserClickOperation("Agree");
            // Consent and mode values are written locally first; the RPC result below is only
            // logged, so a failed call still leaves the local state recorded as agreed.
            Regist.SetCurrentBridaFenPrivacyStatus(1);
            Regist.SetCurrentBridaFenSpeakerMode(1);
            Regist.SetCurrentBridaFenHeadphoneMode(1);
            Regist.SetCurrentBridaFenMicrophoneMode(1);
            // Microphone main mode is the one value set to 0 in this block; every other setting
            // here is set to 1.
            Regist.SetCurrentBridaFenMicrophoneMainMode(0);
            Regist.SetCurrentBridaFenIntelligentNoiseReductionMode(1);
            Regist.SetCurrentSilentSpaceStatus(1);
            if (!RpcClient.SetPrivacyStatus(1))
            {
                Logger.Error("SetPrivacyStatus failed!", "AgreeButtonClicked");
            }
            Hide();
            // Only the START command opens the main window; for other commands, agreeing just
            // closes this window.
            if (CommonUtils.privacyCommand == PrivacyCommand.START)
            {
                MainWindow win = new MainWindow();
                // Drops this window from the taskbar while MainWindow appears, just before Close.
                ShowInTaskbar = false;
                win.Show();
            }
            Close();
        }

        private void CancelButtonClicked(object sender, RoutedEventArgs e)
        {
            Logger.Warn("CancelButtonClicked!", "CancelButtonClicked");
            DataReporter.ReportUserClickOperation("Cancel");
            Close();
        }

        private void PrivacyContentPopUp(object sender, MouseButtonEventArgs e)
        {
            // The link is wrapped in double quotes before it is passed to Process.Start; the
            // report runs after the launch, so a launch that throws skips it.
            string url = "\"" + PriteRaTrans.GetInstance().GetPrivacyLink() + "\"";
            System.Diagnostics.Process.Start(url);
            DataReporter.ReportUserClickOperation("Link");
        }

        private void TopBarMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove needs the left button held, which this MouseLeftButtonDown handler ensures;
            // it lets the custom top bar move the window.
            DragMove();
        }
    }
}
