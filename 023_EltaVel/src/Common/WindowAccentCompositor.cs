/*
 * Turns a blur effect behind a WPF window on or off through the user32
 * SetWindowCompositionAttribute call. Setting IsEnabled gets the window's native handle and passes
 * it to Composite. Composite builds an accent policy, copies it into unmanaged memory and sends a
 * pointer to that copy inside the attribute data. The accent state depends on the running OS
 * version, and the tint color is packed into an integer on every call.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using BelvaRel.Util;

namespace EltaVel.Common
{
    public class WindowAccentCompositor
    {
        private readonly Window _window;
        private bool _isEnabled;
        /// <summary>
        /// Holds the tint that Composite packed most recently; each call overwrites it.
        /// </summary>
        private int _blurColor;

        enum AccentState
        {
            ACCENT_DISABLED = 0,
            ACCENT_ENABLE_GRADIENT = 1,
            ACCENT_ENABLE_TRANSPARENTGRADIENT = 2,
            ACCENT_ENABLE_BLURBEHIND = 3,
            ACCENT_ENABLE_ACRYLICBLURBEHIND = 4,
            ACCENT_INVALID_STATE = 5
        }

        enum WindowCompositionAttribute
        {
            WCA_ACCENT_POLICY = 19
        }

        struct WindowCompositionAttributeData
        {
            public WindowCompositionAttribute Attribute;
            public IntPtr Data;
            public int SizeOfData;
        }

        /// <summary>
        /// Field order and widths match the native accent policy. With the default sequential
        /// struct layout and an int-backed enum, Marshal.SizeOf gives 16 bytes.
        /// </summary>
        struct AccentPolicy
        {
            public AccentState AccentState;
            public int AccentFlags;
            public int GradientColor;
            public int AnimationId;
        }


        [DllImport("user32.dll")]
        private static extern int SetWindowCompositionAttribute(IntPtr hwnd, ref WindowCompositionAttributeData data);

        //DwmSetWindowAttribute能够设置窗口属性,设置圆角，阴影等效果
        [DllImport("dwmapi.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern long DwmSetWindowAttribute(IntPtr hwnd, DWMWINDOWATTRIBUTE attribute, ref DWM_WINDOW_CORNER_PREFERENCE pvAttribute, uint cbAttribute);

        /// <summary>
        /// Rejects a null window here, so later handle lookups always have a window to work with.
        /// </summary>
        public WindowAccentCompositor(Window window)
        {
            _window = window ?? throw new ArgumentNullException(nameof(window));
        }

        [DefaultValue(false)]
        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                // Every assignment applies the effect again, even when the new value equals the
                // old one.
                _isEnabled = value;
                OnIsEnabledChanged(value);
            }
        }

        //window渲染效果
        private void OnIsEnabledChanged(bool isEnabled)
        {
            // EnsureHandle creates the native handle if it does not exist yet, so the effect can
            // be set before the window is shown.
            var hwnd = new WindowInteropHelper(_window).EnsureHandle();
            Composite(hwnd, isEnabled);
        }

        public void Composite(IntPtr handle, bool isEnabled)
        {
            Version osVersion = System.Environment.OSVersion.Version;
            Logger.Debug("Planets Windows osVersion:" + osVersion, "Composite");

            //根据系统版本判断使用毛玻璃效果，win10及以下版本使用普通毛玻璃效果，win11使用亚克力毛玻璃效果
            Version win11 = new Version(10,0,22000);
            // A new policy starts zeroed, so when isEnabled is false the state stays
            // ACCENT_DISABLED and the call turns the effect off.
            var accent = new AccentPolicy();
            if (isEnabled)
            {
                accent.AccentState = AccentState.ACCENT_ENABLE_BLURBEHIND;
                // The comparison is greater or equal, so build 10.0.22000 itself gets acrylic
                // blur.
                if (osVersion >= win11)
                {
                    accent.AccentState = AccentState.ACCENT_ENABLE_ACRYLICBLURBEHIND;
                }
            }
            Color gradientColorValue = Color.FromArgb(0xBF, 250, 250, 250);
            // Puts red in the low byte and alpha in the high byte. With R=G=B=250 (0xFA) and
            // A=0xBF the result is 0xBFFAFAFA, a negative int because the top bit is set.
            _blurColor = gradientColorValue.R | (gradientColorValue.G << 8) | (gradientColorValue.B << 16) | (gradientColorValue.A << 24);
            accent.GradientColor = _blurColor;
            var accentStructSize = Marshal.SizeOf(accent);
            var accentPtr = Marshal.AllocHGlobal(accentStructSize);
            Marshal.StructureToPtr(accent, accentPtr, false);
            var data = new WindowCompositionAttributeData
            {
                Attribute = WindowCompositionAttribute.WCA_ACCENT_POLICY,
                SizeOfData = accentStructSize,
                Data = accentPtr,
            };
            SetWindowCompositionAttribute(handle, ref data);
            // The unmanaged copy only has to exist while the call runs, so it is released right
            // after.
            Marshal.FreeHGlobal(accentPtr);

        }
    }
}
