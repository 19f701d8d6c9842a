/*
 * Turns on acrylic blur behind a window through SetWindowCompositionAttribute, passing an
 * AccentPolicy that sits in unmanaged memory for the length of the call.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace PenUtils
{
    public static class WindowBlur
    {
        private const int WCA_ACCENT_POLICY = 19;
        private const int ACCENT_ENABLE_ACRYLICBLURBEHIND = 4;

        /// <summary>
        /// Blurs what lies behind the window, tinted with the colour given as 0xAARRGGBB.
        /// </summary>
        public static void SetBlur(Window window, uint color)
        {
            // EnsureHandle creates the native window when needed, so this also works before the
            // window is shown.
            var handle = new WindowInteropHelper(window).EnsureHandle();
            // The accent colour is read as 0xAABBGGRR.
            uint abgr = (color & 0xFF00FF00) | ((color & 0xFF) << 16) | ((color >> 16) & 0xFF);
            // Red and blue trade places: 0x80112233 becomes 0x80332211, with alpha and green
            // unchanged.
            var accent = new NativeMethods.AccentPolicy { AccentState = ACCENT_ENABLE_ACRYLICBLURBEHIND, GradientColor = abgr };
            int size = Marshal.SizeOf(accent);
            IntPtr accentPtr = Marshal.AllocHGlobal(size);
            try
            {
                Marshal.StructureToPtr(accent, accentPtr, false);
                var data = new NativeMethods.WindowCompositionAttributeData { Attribute = WCA_ACCENT_POLICY, Data = accentPtr, SizeOfData = size };
                NativeMethods.SetWindowCompositionAttribute(handle, ref data);
            }
            finally
            {
                // Freed in the finally block, so the buffer is released even if marshalling or the
                // call throws.
                Marshal.FreeHGlobal(accentPtr);
            }
        }
    }
}
