/*
 * Gathers the handles of the windows whose title equals the text given at construction, asking
 * Win32.FindWindowEx for one match at a time.
 */
using System;
using System.Collections.Generic;

namespace ScreenSnipper.Common
{
    /// <summary>
    /// The top-level windows whose title is the given text.
    /// </summary>
    public class GetWndHwnd
    {
        private string windowText;

        public GetWndHwnd(string windowText)
        {
            this.windowText = windowText;
        }

        public List<IntPtr> GetHwnd()
        {
            List<IntPtr> hwnds = new List<IntPtr>();
            IntPtr hwnd = IntPtr.Zero;
            // Each call passes the previous handle so that the search goes on after it; a zero
            // handle ends the loop, and an empty list means no match.
            while ((hwnd = Win32.FindWindowEx(IntPtr.Zero, hwnd, null, windowText)) != IntPtr.Zero)
            {
                hwnds.Add(hwnd);
            }
            return hwnds;
        }
    }
}
