using NS_Controls;
using System;
using System.Windows;
using System.Windows.Controls;

namespace NS_CardContainer
{
    /// <summary>
    /// Starts the card container in its own window, as the launcher host does: load the content, then show it (ClickMProc).
    /// </summary>
    public class App : Application
    {
        [STAThread]
        public static void Main()
        {
            App app = new App() { ShutdownMode = ShutdownMode.OnMainWindowClose };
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
