/*
 * Handles application start-up by creating and showing a MainWindowWin11.
 */
using System.Windows;

namespace OOBE
{
    public partial class App : Application
    {
        private void ApplicationStartup(object sender, StartupEventArgs e)
        {
            new MainWindowWin11().Show();
        }
    }
}
