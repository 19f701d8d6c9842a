/*
 * Windows helpers for a WPF window: a version check for Windows 11, an acrylic blur-behind accent
 * applied through SetWindowCompositionAttribute, and a rounded-corner preference set through
 * DwmSetWindowAttribute. Composite copies an AccentPolicy into unmanaged memory, points a
 * WINCOMPATTRDATA at it and frees that memory after the call.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Media;
using BelvaRel.Util;

namespace SmartCamera.Common
{
    internal class WindowAccentCompositor
    {
        [DllImport("user32.dll")]
        private static extern int SetWindowCompositionAttribute(IntPtr hwnd, ref WINCOMPATTRDATA data);

        public static bool IsWindows11()
        {
            var osVersion = Environment.OSVersion.Version;
            Logger.Debug("Planets Windows osVersion:" + osVersion, "IsWindows11");
            // Build 22000 is the first Windows 11 build, so earlier 10.0 builds count as not
            // Windows 11.
            var win11MinVersion = new Version(10, 0, 22000);
            if (osVersion < win11MinVersion)
            {
                return false;
            }

            return true;
        }

        public void Composite(IntPtr handle)
        {
            var accent = new AccentPolicy { AccentState = AccentState.ACCENT_ENABLE_ACRYLICBLURBEHIND };
            var color = Color.FromArgb(191, 250, 250, 250);
            // Packs the color with red in the low byte and alpha in the high byte: red, green and
            // blue of 250 with alpha 191 give 0xBFFAFAFA, which is negative as an Int32.
            var gradientColor = color.R | (color.G << 8) | (color.B << 16) | (color.A << 24);
            accent.GradientColor = gradientColor;
            var accentStructSize = Marshal.SizeOf(accent);
            var accentPtr = Marshal.AllocHGlobal(accentStructSize);
            Marshal.StructureToPtr(accent, accentPtr, false);

            var data = new WINCOMPATTRDATA
            {
                Attr = WinComAttr.WCA_ACCENT_POLICY,
                SizeOfData = accentStructSize,
                Data = accentPtr
            };

            SetWindowCompositionAttribute(handle, ref data);

            Marshal.FreeHGlobal(accentPtr);
        }

        private enum WinComAttr
        {
            WCA_ACCENT_POLICY = 19
        }

        /// <summary>
        /// Field order and types must match the native layout that SetWindowCompositionAttribute
        /// reads.
        /// </summary>
        private struct WINCOMPATTRDATA
        {
            public WinComAttr Attr;
            public IntPtr Data;
            public Int32 SizeOfData;
        }

        private enum AccentState
        {
            ACCENT_ENABLE_ACRYLICBLURBEHIND = 4,
        }

        private struct AccentPolicy
        {
            public AccentState AccentState;
            public Int32 AccentFlags;
            public Int32 GradientColor;
            public Int32 AnimationId;
        }

        [DllImport("dwmapi.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern long DwmSetWindowAttribute(IntPtr hwnd, DWMWINDOWATTRIBUTE attribute,
            ref DWM_WINDOW_CORNER_PREFERENCE pvAttribute, uint cbAttribute);

        public static long SetWindowAttribute(IntPtr hwnd, DWMWINDOWATTRIBUTE attribute, ref DWM_WINDOW_CORNER_PREFERENCE pvAttribute)
        {
            // cbAttribute is 4 bytes, the size of the enum value passed by reference.
            return DwmSetWindowAttribute(hwnd, attribute, ref pvAttribute, sizeof(uint));
        }
    }

    public enum DWMWINDOWATTRIBUTE
    {
        DWMWA_WINDOW_CORNER_PREFERENCE = 33
    }

    public enum DWM_WINDOW_CORNER_PREFERENCE
    {
        DWMWCP_ROUND = 2
    }
}
