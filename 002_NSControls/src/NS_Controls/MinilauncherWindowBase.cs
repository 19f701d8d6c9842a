/*
 * Tracks every window of this type in a static list of weak references, so the list does not keep
 * the windows alive. Each window removes its own entry when it closes. IsAllWindowClosed checks
 * whether any tracked window is still visible.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using NS_CardTools;

namespace NS_Controls
{
    public class MinilauncherWindowBase : Window
    {
        public MinilauncherWindowBase()
        {
            WeakReference wr = new WeakReference(this);
            allWindows.Add(wr);
            this.Closed += MinilauncherWindowBase_Closed;
        }

        private void MinilauncherWindowBase_Closed(object sender, EventArgs e)
        {
            this.Closed -= MinilauncherWindowBase_Closed;
            // Entries whose window has already been collected do not match, so they stay in the
            // list.
            allWindows.RemoveAll(Predicate);
        }

        public bool Predicate(WeakReference obj)
        {
            Window win = obj.Target as MinilauncherWindowBase;
            if (win == null)
            {
                return false;
            }

            return win.Equals(this);
        }

        static List<WeakReference> allWindows = new List<WeakReference>();
        public static bool IsAllWindowClosed()
        {
            // An empty list means no tracked window exists, so the answer is true.
            if (allWindows.Count == 0)//没有窗口了
            {
                return true;
            }

            foreach (var window in allWindows)
            {
                Window win = window.Target as Window;
                // Entries whose window was collected or is hidden are skipped. The first visible
                // window is logged and makes the result false.
                if (win != null && win.IsVisible)
                {
                    Log.sm_log.Info($"{win.GetType().FullName} windows not close");
                    return false;
                }
            }
            return true;
        }
    }
}
