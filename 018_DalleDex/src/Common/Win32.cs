/*
 * Declares user32's SetWindowPos for moving, sizing and reordering windows by handle.
 */
using System;
using System.Runtime.InteropServices;

namespace DalleDex.Common
{
    class Win32
    {
        [DllImport("user32.dll")]
        public static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, uint uFlags);
    }
}
