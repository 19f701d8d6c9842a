/*
 * Applies visual effects to a WPF window through native calls. Setting IsEnabled builds an accent
 * policy and hands it to the undocumented SetWindowCompositionAttribute, which turns acrylic blur
 * behind the window on or off. A separate static helper sets the DWM corner preference to round
 * the window on Windows 11, and IsWindows11 lets callers check for that first.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using BelvaRel.Util;

namespace SmartSound.Common
{
    /// <summary>
    /// Acrylic blur behind a window (accent policy) and the Windows 11 rounded-corner attribute.
    /// </summary>
    internal class WindowAccentCompositor
    {
        private readonly Window _window;
        private bool _isEnabled;

        public WindowAccentCompositor(Window window)
        {
            // A null window is rejected here, so Composite can always get a handle.
            _window = window ?? throw new ArgumentNullException(nameof(window));
        }

        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                _isEnabled = value;
                // EnsureHandle creates the HWND if the window has not been shown yet, so IsEnabled
                // can be set before Show.
                Composite(new WindowInteropHelper(_window).EnsureHandle(), value);
            }
        }

        public static bool IsWindows11()
        {
            var osVersion = Environment.OSVersion.Version;
            Logger.Debug("SmartSound Windows osVersion:" + osVersion, "IsWindows11");
            // Windows 11 reports version 10.0 with build 22000 or later, so the build number is
            // what tells it apart from Windows 10.
            return osVersion >= new Version(10, 0, 22000);
        }

        private void Composite(IntPtr handle, bool isEnabled)
        {
            // A new policy starts at 0, ACCENT_DISABLED, so passing false switches the blur off
            // instead of leaving it unchanged.
            var accent = new AccentPolicy();
            if (isEnabled)
            {
                accent.AccentState = AccentState.ACCENT_ENABLE_ACRYLICBLURBEHIND;
            }
            var color = Color.FromArgb(191, 250, 250, 250);
            // Packs the color as ABGR. Alpha 191 with 250 for each channel gives 0xBFFAFAFA, a
            // light tint at about 75% opacity. It does not fit a positive Int32, so it wraps to a
            // negative value, which is the same bit pattern.
            accent.GradientColor = color.R | (color.G << 8) | (color.B << 16) | (color.A << 24);
            var accentStructSize = Marshal.SizeOf(accent);
            // The policy is copied into unmanaged memory because the native call takes a pointer.
            // The buffer is freed right after the call returns.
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

        [DllImport("user32.dll")]
        private static extern int SetWindowCompositionAttribute(IntPtr hwnd, ref WINCOMPATTRDATA data);

        [DllImport("dwmapi.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern long DwmSetWindowAttribute(IntPtr hwnd, DWMWINDOWATTRIBUTE attribute,
            ref DWM_WINDOW_CORNER_PREFERENCE pvAttribute, uint cbAttribute);

        public static long SetWindowAttribute(IntPtr hwnd, DWMWINDOWATTRIBUTE attribute, ref DWM_WINDOW_CORNER_PREFERENCE pvAttribute)
        {
            // Passes 4 bytes as the attribute size, the size of the enum value being sent.
            return DwmSetWindowAttribute(hwnd, attribute, ref pvAttribute, sizeof(uint));
        }

        private enum WinComAttr
        {
            WCA_ACCENT_POLICY = 19
        }

        /// <summary>
        /// C# structs default to sequential layout, so the field order here is the native layout
        /// and must not be rearranged.
        /// </summary>
        private struct WINCOMPATTRDATA
        {
            public WinComAttr Attr;
            public IntPtr Data;
            public Int32 SizeOfData;
        }

        private enum AccentState
        {
            ACCENT_DISABLED = 0,
            ACCENT_ENABLE_ACRYLICBLURBEHIND = 4
        }

        /// <summary>
        /// AccentFlags and AnimationId stay 0. Only the state and the tint are set.
        /// </summary>
        private struct AccentPolicy
        {
            public AccentState AccentState;
            public Int32 AccentFlags;
            public Int32 GradientColor;
            public Int32 AnimationId;
        }
    }

    /// <summary>
    /// 33 is the DWM attribute number for the window corner preference.
    /// </summary>
    public enum DWMWINDOWATTRIBUTE
    {
        DWMWA_WINDOW_CORNER_PREFERENCE = 33
    }

    /// <summary>
    /// 2 asks DWM for the standard rounded corners.
    /// </summary>
    public enum DWM_WINDOW_CORNER_PREFERENCE
    {
        DWMWCP_ROUND = 2
    }
}
