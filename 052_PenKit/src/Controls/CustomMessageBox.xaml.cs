/*
 * Shows a modal text prompt and reports the user's choice as a nullable bool, logging and
 * returning false if showing it throws. The static Show path builds the box with the parameterless
 * constructor, so it skips the named-semaphore check that only the string constructor performs.
 */
using System;
using System.Threading;
using System.Windows;

namespace PenKit.Controls
{
    public partial class CustomMessageBox : Window
    {
        static Semaphore singleInstanceWatcher;
        bool createdNew;
        public static bool? Show(string messageString)
        {
            try
            {
                CustomMessageBox messageBox = new CustomMessageBox();
                messageBox.WindowText.Text = messageString;
                // The active window of the current application becomes the owner, so the dialog
                // stays tied to that window while it is open.
                messageBox.Owner = PenUtils.FrameworkElementHelper.GetActiveWindow(Application.Current);
                messageBox.ShowDialog();
                return messageBox.DialogResult;
             }
            catch (Exception ex)
            {
                PenUtils.Logger.LoggerError("CustomMessageBox.Show Exception" + ex.Message);
            }
            // Reached only after an exception, so callers cannot tell a failure from a Cancel
            // click.
            return false;
        }

        public CustomMessageBox()
        {
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            InitializeComponent();
        }
        public CustomMessageBox(string WindowString)
        {
            // Initial count 0 and maximum 1 under one system-wide name; createdNew is false when
            // another instance already holds that name.
            Semaphore watcher = new Semaphore(0, 1, "MessageBoxSemaphonre", out createdNew);
            if (!createdNew)
            {//被占用就关闭。
                watcher.Dispose();
                PenUtils.Logger.LoggerDebug("Current MessageBox is opened");
                this.Close();
            }
            else
            {
                singleInstanceWatcher = watcher;
                // The semaphore is disposed when the window closes, which frees the name for the
                // next box built this way.
                this.Closed += (s, e) => watcher.Dispose();
            }
            InitializeComponent();
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            this.WindowText.Text = WindowString;
        }
        private void ConfirmWindowClick(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a window opened with ShowDialog ends the dialog, and Show
            // returns this value.
            DialogResult = true;
            PenUtils.Logger.LoggerDebug("ConfirmWindowClick");
        }

        private void CancelWindowClick(object sender, RoutedEventArgs e)
        {
            PenUtils.Logger.LoggerDebug("CancelWindowClick");
            DialogResult = false;
        }
    }
}
