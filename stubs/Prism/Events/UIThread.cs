// Stand-in for Prism (Prism.Events), which the package registry here does not serve; written from its callers in this tree.
using System;
using System.Windows;

namespace Prism.Events
{
    /// <summary>
    /// Delivery for ThreadOption.UIThread: through the WPF application's dispatcher, or at once
    /// when no application runs.
    /// </summary>
    internal static class UIThread
    {
        public static void Invoke(Action action)
        {
            var dispatcher = Application.Current?.Dispatcher;
            if (dispatcher == null || dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                dispatcher.BeginInvoke(action);
            }
        }
    }
}
