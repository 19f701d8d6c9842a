using NS_Controls;
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;

namespace NS_CardContainer
{
    /// <summary>
    /// Starts the card container in its own window, as the launcher host does: load the content, then show it (ClickMProc).
    /// </summary>
    public class App : Application
    {
        [DllImport("MessageCenterUITrans.dll")]
        private static extern bool IsSupportPhone();

        [STAThread]
        public static void Main()
        {
            App app = new App() { ShutdownMode = ShutdownMode.OnMainWindowClose };
            app.Resources.MergedDictionaries.Add((ResourceDictionary)LoadComponent(new Uri("Xaml/en_US.xaml", UriKind.Relative)));
            // The documents and clipboard cards (014, 048) come only when the host reports a phone link.
            app.Properties["is_support_phone"] = IsSupportPhone() ? "on" : "off";
            CardContainer container = new CardContainer();
            app.MainWindow = new MinilauncherWindowBase()
            {
                Title = "AlteVik",
                Width = 420,
                Height = 800,
                Content = new ScrollViewer() { Content = container, VerticalScrollBarVisibility = ScrollBarVisibility.Auto }
            };
            app.MainWindow.Show();
            container.loadContent();
            container.ClickMProc(true);
            app.Run();
        }
    }
}
