/*
 * Wraps two WebView2 overrides so they run only once CoreWebView2 exists, and any exception they
 * throw is logged with its stack trace instead of propagating.
 */
using Microsoft.Web.WebView2.Wpf;
using NS_CardTools;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Interop;

namespace NS_Controls
{
    /// <summary>
    /// 解决Webview2异常不捕获问题
    /// </summary>
    public class Webview2Ex : WebView2
    {
        protected override void OnWindowPositionChanged(Rect rcBoundingBox)
        {
            try
            {
                // Position changes arriving before the core is created are dropped, not queued.
                if (CoreWebView2 != null)
                {
                    base.OnWindowPositionChanged(rcBoundingBox);
                }
            }
            catch (Exception e)
            {
                Log.sm_log.Error("webview failed "+e.StackTrace);
            }
        }
        protected override IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            try
            {
                if (CoreWebView2 != null)
                {
                    return base.WndProc(hwnd, msg, wParam, lParam, ref handled);
                }
            }
            catch(Exception e)
            {
                Log.sm_log.Error("webview failed " + e.StackTrace);
            }

            // Reached when CoreWebView2 is null or the base call threw; the result is zero and
            // handled keeps whatever value it had.
            return IntPtr.Zero;
        }
    }
}
