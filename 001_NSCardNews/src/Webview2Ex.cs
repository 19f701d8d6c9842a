/*
 * A WebView2 control that passes window position changes and window messages to the base class
 * only once CoreWebView2 exists, and logs the stack trace of any exception instead of letting it
 * propagate.
 */
using Microsoft.Web.WebView2.Wpf;using System;
using System.Windows;

namespace NS_CardNews
{
    public  class Webview2Ex:Microsoft.Web.WebView2.Wpf.WebView2
    {
        protected override void OnWindowPositionChanged(Rect rcBoundingBox)
        {
            try
            {
                if(CoreWebView2 != null) 
                    base.OnWindowPositionChanged(rcBoundingBox);
            }
            catch (Exception ex)
            {
                CardData.sm_log.Error("webview failed " + ex.StackTrace);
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
            catch (Exception ex)
            {
                CardData.sm_log.Error("webview failed " + ex.StackTrace);
            }
            // Messages that arrive before CoreWebView2 exists, or whose handling threw, return
            // zero without setting handled.
            return IntPtr.Zero;
        }
    }
}
