/*
 * Helpers that close WPF windows and wind the application down. SoftShutdown picks a closing
 * strategy from the application's ShutdownMode and uses CloseAllWindows for two of them.
 * CloseAllWindows closes each window through CloseWindow, so a window that throws is logged and
 * the others still close. SoftShutdown does its window work on the dispatcher thread and
 * re-invokes itself there when called from another thread.
 */
using PenUtils;
using System;
using System.Windows;

namespace PenKit.Utils
{
    static class ApplicationEx
    {
        private static void CloseWindow(Window window)
        {
            // Null windows and windows that are not loaded are skipped, so closing a window that
            // has already closed does nothing.
            if (window == null || !window.IsLoaded)
            {
                return;
            }
            try
            {
                window.Close();
            }
            catch (Exception ex)
            {
                Logger.LoggerError($"{ex.GetType().Name} thrown while closing {window}," +
                    $" exception message:\n{ex.Message}");
            }
        }

        /// <summary>
        /// Closes every window of the current application whose Owner is the given window; the
        /// given window itself stays open.
        /// </summary>
        public static void CloseAllChildWindows(this Application app, Window window)
        {
            foreach (var item in Application.Current.Windows)
            {
                if (((Window)item).Owner == window)
                {
                    ((Window)item).Close();
                }
            }
        }

        public static void CloseAllWindows(this Application app)
        {
            if (app.Windows == null || app.Windows.Count == 0)
            {
                return;
            }
            foreach (var item in app.Windows)
            {
                // Owned windows are closed in a first pass, then every window still listed is
                // closed in a second pass.
                if (((Window)item).Owner != null)
                {
                    CloseWindow((Window)item);
                }
            }
            foreach (var item in app.Windows)
            {
                CloseWindow((Window)item);
            }

        }

        public static void SoftShutdown(this Application app)
        {
            // Nothing happens when there is no application or when App reports isPenConnected as
            // true.
            if (app == null || (app as App)?.isPenConnected == true)
                return;
            Logger.LoggerInfo("App shutdown");

            // Off the UI thread, the call is sent to the dispatcher synchronously and run again
            // there.
            if ((app.Dispatcher?.CheckAccess()) == true)
            {
                switch (app.ShutdownMode)
                {
                    // Closing the main window is enough here because WPF then ends the
                    // application; under OnExplicitShutdown the windows are closed and Shutdown
                    // must be called explicitly.
                    case ShutdownMode.OnMainWindowClose:
                        app.MainWindow?.Close();
                        break;
                    case ShutdownMode.OnLastWindowClose:
                        CloseAllWindows(app);
                        break;
                    case ShutdownMode.OnExplicitShutdown:
                        CloseAllWindows(app);
                        app.Shutdown();
                        break;
                    default:
                        break;
                }
            }
            else
            {
                app.Dispatcher?.Invoke(() =>
                {
                    SoftShutdown(app);
                });
            }
        }
    }
}
