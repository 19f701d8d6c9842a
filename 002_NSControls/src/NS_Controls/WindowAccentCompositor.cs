/*
 * Gives WPF windows a blurred or acrylic background through the user32
 * SetWindowCompositionAttribute call, and hooks each window's message loop to handle dragging,
 * maximize/restore and monitor changes. EnableBlur is the entry point: SetBlur applies the accent,
 * and WindowBinding attaches WndProc and the system-command bindings and records per-window state
 * in a weak table. WndProc reads that state to swap the blur for a shadow accent while the window
 * is dragged, to put the blur back afterwards, and to track a three-value restore state. On DPI or
 * resolution changes it re-sizes and centres normal windows inside the nearest monitor's work
 * area.
 */
using NS_CardTools;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;

namespace NS_Controls
{
    public class WindowAccentCompositor
    {
        #region 常量和数据结构
        /// <summary>
        /// Window 消息号
        /// </summary>
        private static readonly int WM_SIZE = 0x0005;
        private static readonly int WM_WINDOWPOSCHANGING = 0x0046;
        private static readonly int WM_SYSCOMMAND = 0x0112;
        private static readonly int WM_ENTERSIZEMOVE = 0x0231;
        private static readonly int WM_EXITSIZEMOVE = 0x0232;
        private static readonly int WM_GETMINMAXINFO = 0x0024;
        private static readonly int WM_DPICHANGED = 0x02E0;
        private static readonly int WM_DISPLAYCHANGE = 0x007E;
        /// <summary>
        /// 获取最大化时的起始位置和大小信息
        /// </summary>
        private struct MINMAXINFO
        {
            public POINT ptReserved;
            public POINT ptMaxSize;
            public POINT ptMaxPosition;
            public POINT ptMinTrackSize;
            public POINT ptMaxTrackSize;
        }

        /// <summary>
        /// 获取鼠标坐标
        /// </summary>
        private struct POINT
        {
            public int x;
            public int y;
        }

        /// <summary>
        /// Used by the WM_WINDOWPOSCHANGING branch, which reads only the y coordinate; the result
        /// is in screen coordinates.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetCursorPos", SetLastError = true)]
        private static extern bool GetCursorPos(out POINT lpPoint);

        /// <summary>
        /// 矩形结构体
        /// </summary>
        public struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;
        }
        /// <summary>
        /// 最大或者最小化后的恢复事件
        /// </summary>
        private enum SizeEvents
        {
            /// <summary>
            /// The window has been resized, but neither the SIZE_MINIMIZED nor SIZE_MAXIMIZED value applies.
            /// </summary>
            SIZE_RESTORED = 0,
            SIZE_MAXIMIZED = 2,
        }
        /// <summary>
        /// 窗体最大化和还原命令
        /// </summary>
        private enum SysCommands
        {
            SC_RESTORE = 0xF120,  // 窗口还原
        }
        /// <summary>
        /// Contains information about the placement of a window on the screen.
        /// </summary>
        public struct WINDOWPOS
        {
            /// <summary>
            /// A handle to the window.
            /// </summary>
            public IntPtr hwnd;

            /// <summary>
            /// The position of the window in Z order (front-to-back position).
            /// This member can be a handle to the window behind which this window is placed, or can be one of the special
            /// values listed with the SetWindowPos function.
            /// </summary>
            public IntPtr hwndInsertAfter;

            /// <summary>
            /// The position of the left edge of the window.
            /// </summary>
            public int x;

            /// <summary>
            /// The position of the top edge of the window.
            /// </summary>
            public int y;

            /// <summary>
            /// The window width, in pixels.
            /// </summary>
            public int cx;

            /// <summary>
            /// The window height, in pixels.
            /// </summary>
            public int cy;

            /// <summary>
            /// The window position.
            /// </summary>
            public uint flags;
        }

        /// <summary>
        /// 用于设置合成效果
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct WindowCompositionAttributeData
        {
            public WindowCompositionAttribute Attribute;
            public IntPtr Data;
            public int SizeOfData;
        }

        /// <summary>
        /// 用于设置合成效果
        /// </summary>
        internal enum WindowCompositionAttribute
        {
            WCA_ACCENT_POLICY = 19
        }

        /// <summary>
        /// 设置特效效果
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct AccentPolicy
        {
            /// <summary>
            /// SetBlur and AddShadow copy this struct into unmanaged memory and pass a pointer to
            /// it, so its field order and sequential layout make up the binary format the call
            /// receives.
            /// </summary>
            public AccentState AccentState;
            public int AccentFlags;
            public int GradientColor;
            public int AnimationId;
        }

        /// <summary>
        /// 特效类型
        /// </summary>
        internal enum AccentState
        {
            ACCENT_DISABLED = 0,
            ACCENT_ENABLE_GRADIENT = 1,
            ACCENT_ENABLE_TRANSPARENTGRADIENT = 2,
            ACCENT_ENABLE_BLURBEHIND = 3,
            ACCENT_ENABLE_ACRYLICBLURBEHIND = 4,
            ACCENT_INVALID_STATE = 5
        }

        private static readonly int MONITOR_DEFAULTTOPRIMARY = 0x00000001; // 返回主显示器
        private static readonly int MONITOR_DEFAULTTONEAREST = 0x00000002; // 返回距离目标窗口最近的显示器

        [DllImport("user32.dll")]
        private static extern int SetWindowCompositionAttribute(IntPtr hwnd, ref WindowCompositionAttributeData data);
        [DllImport("user32.dll")]
        private static extern bool InvalidateRect(IntPtr hWnd, IntPtr lpRect, bool bErase);
        [DllImport("user32.dll", SetLastError = true)]
        internal static extern bool MoveWindow(IntPtr hWnd, int X, int Y, int nWidth, int nHeight, bool bRepaint);
        [DllImport("user32.dll", SetLastError = true)]
        public static extern IntPtr MonitorFromWindow(IntPtr hwnd, int dwFlags);
        [DllImport("user32.dll")]
        public static extern bool UpdateWindow(IntPtr hMonitor);
        [DllImport("user32.dll")]
        public static extern bool GetMonitorInfo(IntPtr hMonitor, ref MONITORINFO lpmi);

        /// <summary>
        /// GetMonitorInfo needs cbSize to be set to the size of this struct before the call; each
        /// caller here does that first.
        /// </summary>
        public struct MONITORINFO
        {
            public int cbSize;
            public RECT rcMonitor;
            public RECT rcWork;
            public int dwFlags;
        }

        private struct DPIINFO
        {
            public Rect rect;
        }
        #endregion

        /// <summary>
        /// The blur is applied or removed first, and then the window is bound or unbound. Calling
        /// it twice with true applies the blur again but binds only once, because WindowBinding
        /// skips windows that are already in the state table.
        /// </summary>
        public static void EnableBlur(Window window, bool enable)
        {
            SetBlur(window, enable);
            WindowBinding(window, enable);
        }

        /// <summary>
        /// Hook added by WindowBinding, called for every message of each bound window. It never
        /// sets handled, so WPF still runs its own handling after each branch. Branches that read
        /// restore state do nothing for windows that are not in _internalStates.
        /// </summary>
        protected static IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_ENTERSIZEMOVE)
            {
                // 防止窗体卡顿
                Window window = (Window)HwndSource.FromHwnd(hwnd).RootVisual;
                if (window != null)
                {
                    SetBlur(window, false); // 无边框去掉毛玻璃效果，避免拖动卡顿；
                    AddShadow(window); // 无边框去掉毛玻璃效果保持，加上外阴影。保持界面效果不变；
                    // Repaints the whole client area so the swapped accent shows at once.
                    InvalidateRect(hwnd, IntPtr.Zero, true);
                }
            }
            else if (msg == WM_EXITSIZEMOVE)
            {
                // 防止窗体卡顿
                Window window = (Window)HwndSource.FromHwnd(hwnd).RootVisual;
                if (window != null)
                {
                    // Windows not registered through WindowBinding keep whatever accent they had
                    // when the drag ended.
                    if (_internalStates.TryGetValue(window, out GlassWindowInternalState _internalState))
                    {
                        if (_internalState.IsEnable)
                        {
                            // 保持透明效果
                            SetBlur(window, false);
                            // Switching the accent off and then on replaces the shadow accent that
                            // AddShadow set at WM_ENTERSIZEMOVE. This happens only when the window
                            // was bound with ShowGlass true.
                            SetBlur(window, true);
                            // 刷新窗体
                            InvalidateRect(hwnd, IntPtr.Zero, true);
                        }

                        // The end of any move or size loop puts the restore state machine back to
                        // Default, including after a RestoreMove drag.
                        _internalState.RestoringState = WindowRestoreState.Default;
                    }
                }
            }

            else if (msg == WM_SIZE)
            {
                // 恢复最大化过后的缺陷
                if (wParam == (IntPtr)SizeEvents.SIZE_MAXIMIZED)
                {
                    // Resets the restore state to Default and moves the window so it fills the
                    // nearest monitor's work area.
                    FixMaximizedWindowSize(hwnd);
                    Log.sm_log.Info("WM_SIZE: SIZE_MAXIMIZED");
                }
                else if (wParam == (IntPtr)SizeEvents.SIZE_RESTORED)
                {
                    Window window = (Window)HwndSource.FromHwnd(hwnd).RootVisual;
                    if (window != null)
                    {
                        if (_internalStates.TryGetValue(window, out GlassWindowInternalState _internalState))
                        {
                            // 如果暂无状态，则为 WindowRestoreState.RestoreMove
                            if (window.WindowState == WindowState.Maximized && _internalState.RestoringState == WindowRestoreState.Default)
                            {
                                _internalState.RestoringState = WindowRestoreState.RestoreMove;
                            }

                            // 由于双击最大化过去的，复原有问题，此处复原。（首次点击最大化时为 WindowRestoreState.Restoring）
                            if (_internalState.RestoringState == WindowRestoreState.Restoring)
                            {
                                _internalState.RestoringState = WindowRestoreState.Default;
                            }
                        }
                    }

                    Log.sm_log.Info("WM_SIZE: SIZE_RESTORED");
                }
            }
            else if (msg == WM_SYSCOMMAND)
            {
                // 配合 WM_WINDOWPOSCHANGING 判断窗口是否可以移动
                if (wParam == (IntPtr)SysCommands.SC_RESTORE)
                {
                    Window window = (Window)HwndSource.FromHwnd(hwnd).RootVisual;
                    if (window != null)
                    {
                        if (_internalStates.TryGetValue(window, out GlassWindowInternalState _internalState))
                        {
                            _internalState.RestoringState = WindowRestoreState.Restoring;
                        }
                    }

                    Log.sm_log.Info("WM_SYSCOMMAND: SC_RESTORE");
                }
            }
            else if (msg == WM_WINDOWPOSCHANGING)
            {
                Window window = (Window)HwndSource.FromHwnd(hwnd).RootVisual;
                if (window != null)
                {
                    if (_internalStates.TryGetValue(window, out GlassWindowInternalState _internalState))
                    {
                        WINDOWPOS windowPos = (WINDOWPOS)Marshal.PtrToStructure(lParam, typeof(WINDOWPOS));
                        // 恢复过后，由RestoreMove 状态移动时，手动让鼠标一直在标题栏中，并保持原状态。
                        if (_internalState.RestoringState == WindowRestoreState.RestoreMove
                            && (windowPos.x != 0 || windowPos.y != 0 || windowPos.cx != 0 || windowPos.cy != 0))
                        {
                            POINT point;
                            GetCursorPos(out point);
                            windowPos.y = point.y - 8;
                            // Writes the changed position back into the message's own WINDOWPOS,
                            // so the system uses the new y.
                            Marshal.StructureToPtr(windowPos, lParam, true);
                        }
                    }
                }
            }
            else if (msg == WM_DPICHANGED)
            {
                Window window = (Window)HwndSource.FromHwnd(hwnd).RootVisual;
                // Maximized and minimized windows keep the system's handling; only normal windows
                // are re-sized.
                if ((window != null) && (window.WindowState == WindowState.Normal))
                {
                    // For WM_DPICHANGED, lParam points to the rectangle the system suggests for
                    // the new DPI; it is overwritten in place below.
                    RECT info = (RECT)Marshal.PtrToStructure(lParam, typeof(RECT));
                    Size size = GetCurScreenSize(window);
                    // The high word of wParam is the new Y-axis DPI, and dividing by 96 gives the
                    // scale, for example 144 / 96 = 1.5.
                    double dDpiScale = (HIWORD(uint.Parse(wParam.ToString())) / 96.0);
                    Size defaultSize;
                    // Windows that implement IArrangeWindow supply their own base size; all others
                    // use 1280 x 800.
                    if (window is IArrangeWindow arrangeWindow)
                    {
                        defaultSize = arrangeWindow.GetDefaultSize();
                    }
                    else
                    {
                        defaultSize = new Size(1280, 800);
                    }

                    // Worked example: a 2560 x 1400 work area at scale 1.0 with a 1280 x 800
                    // default gives 1280 x 800, left (2560 - 1280) / 2 = 640 and top 300. At scale
                    // 1.5 on a 1920 x 1040 work area the result is clamped to 1920 x 1040 at 0, 0.
                    double maxWidth = Math.Min(size.Width, defaultSize.Width * dDpiScale);
                    double maxHeight = Math.Min(size.Height, defaultSize.Height * dDpiScale);
                    double relativeLeft = Math.Max((size.Width - maxWidth) / 2, 0);
                    double relativeTop = Math.Max((size.Height - maxHeight) / 2, 0);
                    // Left and top are centred in the work area and offset by the work area's
                    // own origin.
                    RECT workArea = GetCurWorkArea(window);
                    info.left = workArea.left + (int)relativeLeft;
                    info.top = workArea.top + (int)relativeTop;
                    info.right = (int)maxWidth + info.left;
                    info.bottom = (int)maxHeight + info.top;

                    // Only the suggested rectangle is changed here; this branch does not call
                    // MoveWindow.
                    Marshal.StructureToPtr(info, lParam, true);

                    Log.sm_log.Info("WM_DPICHANGED:"
                        + string.Format("info.left:{0}info.top{1} info.right:{2}info.bottom:{3} dDpiScale:{4}",
                        info.left, info.top, info.right, info.bottom, dDpiScale));
                }

                // Returns at once instead of falling through to the shared return.
                return IntPtr.Zero;
            }
            else if (msg == WM_DISPLAYCHANGE)
            {
                Window window = (Window)HwndSource.FromHwnd(hwnd).RootVisual;
                if ((window != null) && (window.WindowState == WindowState.Normal))
                {
                    // For WM_DISPLAYCHANGE, the low and high words of lParam are the new
                    // horizontal and vertical resolution, for example 0x04380780 gives 1920 x
                    // 1080.
                    int width = LOWWORD(uint.Parse(lParam.ToString()));
                    int height = HIWORD(uint.Parse(lParam.ToString()));
                    var source = PresentationSource.FromVisual(window);
                    // M11 is the horizontal device scale. Without a presentation source the
                    // identity matrix gives 1.0.
                    Matrix m = source?.CompositionTarget?.TransformToDevice ?? Matrix.Identity;
                    var dDpiScale = m.M11;
                    Size defaultSize;
                    if (window is IArrangeWindow arrangeWindow)
                    {
                        // Orientation comes from the new resolution: 1920 x 1080 sets Horizontal
                        // true and 1080 x 1920 sets it false. It is assigned before GetDefaultSize
                        // is called.
                        arrangeWindow.Horizontal = width > height;
                        defaultSize = arrangeWindow.GetDefaultSize();
                    }
                    else
                    {
                        defaultSize = new Size(800, 1280);
                    }

                    Size size = GetCurScreenSize(window);
                    // Casts drop fractions. Example: a 1080 x 1880 work area at scale 1.25 with an
                    // 800 x 1280 default gives 1000 x 1600, left 40 and top 140.
                    int maxWidth = (int)(Math.Min(size.Width, defaultSize.Width * dDpiScale));
                    int maxHeight = (int)(Math.Min(size.Height, defaultSize.Height * dDpiScale));
                    int maxLeft = (int)(Math.Max((size.Width - maxWidth) / 2, 0));
                    int maxTop = (int)(Math.Max((size.Height - maxHeight) / 2, 0));

                    RECT workArea = GetCurWorkArea(window);
                    // The centred offsets are relative to the work area, so its origin is added.
                    // This matters on monitors whose work area does not start at 0, 0.
                    MoveWindow(hwnd, workArea.left + maxLeft, workArea.top + maxTop, maxWidth, maxHeight, true);

                    Log.sm_log.Info("WM_DISPLAYCHANGE" + maxWidth + ":" + maxHeight + ":" + dDpiScale);
                }
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Upper 16 bits, for example 0x04380780 gives 0x0438 = 1080.
        /// </summary>
        public static ushort HIWORD(uint value)
        {
            return (ushort)(value >> 16);
        }

        /// <summary>
        /// Lower 16 bits, for example 0x04380780 gives 0x0780 = 1920.
        /// </summary>
        public static ushort LOWWORD(uint value)
        {
            return (ushort)(value & 0xffff);
        }

        /// <summary>
        /// Builds an AccentPolicy and passes it to the window through
        /// SetWindowCompositionAttribute. Enabling picks acrylic blur on OS versions above
        /// 10.0.17763 and plain blur-behind otherwise. Disabling sends ACCENT_DISABLED with every
        /// other field zero. It uses the window's handle, so it should be called once the window
        /// has one.
        /// </summary>
        public static void SetBlur(Window window, bool enable)
        {
            var windowHelper = new WindowInteropHelper(window);

            AccentPolicy accent = new AccentPolicy();
            if (enable)
            {
                Version osVersion = Environment.OSVersion.Version;
                Version win10Version = new Version(10, 0, 17763);
                accent.AccentState = AccentState.ACCENT_ENABLE_BLURBEHIND;
                if (osVersion > win10Version)
                {
                    accent.AccentState = AccentState.ACCENT_ENABLE_ACRYLICBLURBEHIND;
                }

                accent.GradientColor = 0xC3C3C3;
                accent.AccentFlags = 0x1E0;
            }
            else
            {
                accent = new AccentPolicy() { AccentState = AccentState.ACCENT_DISABLED };
            }

            int accentStructSize = Marshal.SizeOf(accent);
            // The unmanaged copy of the policy is needed only during the call and is freed right
            // after it.
            IntPtr accentPtr = Marshal.AllocHGlobal(accentStructSize);
            Marshal.StructureToPtr(accent, accentPtr, false);
            WindowCompositionAttributeData data = new WindowCompositionAttributeData()
            {
                Attribute = WindowCompositionAttribute.WCA_ACCENT_POLICY,
                SizeOfData = accentStructSize,
                Data = accentPtr
            };
            SetWindowCompositionAttribute(windowHelper.Handle, ref data);
            Marshal.FreeHGlobal(accentPtr);
        }

        /// <summary>
        /// 加上阴影
        /// </summary>
        /// <param name="window"></param>
        public static void AddShadow(Window window)
        {
            var windowHelper = new WindowInteropHelper(window);
            AccentPolicy accent = new AccentPolicy();
            accent.AccentState = AccentState.ACCENT_INVALID_STATE;
            accent.GradientColor = 0xC3C3C3;
            accent.AccentFlags = 0x1E0;
            int accentStructSize = Marshal.SizeOf(accent);
            IntPtr accentPtr = Marshal.AllocHGlobal(accentStructSize);
            Marshal.StructureToPtr(accent, accentPtr, false);
            WindowCompositionAttributeData data = new WindowCompositionAttributeData()
            {
                Attribute = WindowCompositionAttribute.WCA_ACCENT_POLICY,
                SizeOfData = accentStructSize,
                Data = accentPtr
            };
            SetWindowCompositionAttribute(windowHelper.Handle, ref data);
            Marshal.FreeHGlobal(accentPtr);
        }

        /// <summary>
        /// 窗体绑定事件
        /// </summary>
        /// <param name="win"></param>
        public static void WindowBinding(Window win, bool isEnable, bool ShowGlass = true)
        {
            // 系统命令绑定
            if (isEnable)
            {
                if (!_internalStates.TryGetValue(win, out GlassWindowInternalState _internalState))
                {
                    var windowHelper = new WindowInteropHelper(win);
                    // RemoveHook in the disable branch matches this hook because both wrap the
                    // same static method.
                    HwndSource.FromHwnd(windowHelper.Handle).AddHook(WndProc);

                    // 命令绑定
                    CommandBinding closeCmdBinding = new CommandBinding(SystemCommands.CloseWindowCommand, (_, __) => { SystemCommands.CloseWindow(win); });
                    CommandBinding miniMizeCmdBinding = new CommandBinding(SystemCommands.MinimizeWindowCommand, (_, __) => { SystemCommands.MinimizeWindow(win); });
                    CommandBinding maximizeCmdBinding = new CommandBinding(SystemCommands.MaximizeWindowCommand, (_, __) => { SystemCommands.MaximizeWindow(win); });
                    CommandBinding restoreCmdBinding = new CommandBinding(SystemCommands.RestoreWindowCommand, (_, __) => { SystemCommands.RestoreWindow(win); });

                    win.CommandBindings.Add(closeCmdBinding);
                    win.CommandBindings.Add(miniMizeCmdBinding);
                    win.CommandBindings.Add(maximizeCmdBinding);
                    win.CommandBindings.Add(restoreCmdBinding);

                    // The bindings are kept so the disable branch can remove exactly these
                    // instances. IsEnable decides whether WM_EXITSIZEMOVE restores the blur.
                    _internalState = new GlassWindowInternalState()
                    {
                        RestoringState = WindowRestoreState.Default,
                        CloseCommand = closeCmdBinding,
                        MinimizeCommand = miniMizeCmdBinding,
                        MaximizeCommand = maximizeCmdBinding,
                        RestoreCommand = restoreCmdBinding,
                        IsEnable = ShowGlass
                    };

                    _internalStates.Add(win, _internalState);

                    // 修复初始状态也是最大化的情况
                    if (win.WindowState == WindowState.Maximized)
                    {
                        // A window that is already maximized when it is bound gets no WM_SIZE
                        // maximize message, so it is fitted to the work area here.
                        FixMaximizedWindowSize(windowHelper.Handle);
                    }

                    // The handler is declared before it is assigned so the lambda can unsubscribe
                    // itself; it runs on the first ContentRendered only.
                    EventHandler onContentRendered = null;
                    onContentRendered = (sender, e) =>
                    {
                        if (win.SizeToContent != SizeToContent.Manual)
                        {
                            // Windows that size to their content are measured again once the
                            // content has been rendered.
                            win.InvalidateMeasure();
                        }

                        win.ContentRendered -= onContentRendered;
                        InvalidateRect(windowHelper.Handle, IntPtr.Zero, true);
                    };
                    win.ContentRendered += onContentRendered;
                    InvalidateRect(windowHelper.Handle, IntPtr.Zero, true);
                }
            }
            else // 解除绑定
            {
                // Unbinding a window that was never bound does nothing.
                if (_internalStates.TryGetValue(win, out GlassWindowInternalState _internalState))
                {
                    var windowHelper = new WindowInteropHelper(win);
                    HwndSource.FromHwnd(windowHelper.Handle).RemoveHook(WndProc);

                    var bindings = win.CommandBindings;
                    bindings.Remove(_internalState.CloseCommand);
                    bindings.Remove(_internalState.MinimizeCommand);
                    bindings.Remove(_internalState.MaximizeCommand);
                    bindings.Remove(_internalState.RestoreCommand);

                    _internalStates.Remove(win);
                }
            }
        }

        /// <summary>
        /// 修正全屏问题
        /// </summary>
        /// <param name="hwnd"></param>
        public static void FixMaximizedWindowSize(IntPtr hwnd)
        {
            // 状态复原
            Window window = (Window)HwndSource.FromHwnd(hwnd).RootVisual;
            if (window != null)
            {
                if (_internalStates.TryGetValue(window, out GlassWindowInternalState _internalState))
                {
                    _internalState.RestoringState = WindowRestoreState.Default;
                }
            }

            // The nearest monitor is used so that on multi-monitor setups the window fills the
            // screen it is on.
            IntPtr monitor = MonitorFromWindow(hwnd, MONITOR_DEFAULTTONEAREST);
            MONITORINFO monitorInfo = new MONITORINFO();
            monitorInfo.cbSize = Marshal.SizeOf(typeof(MONITORINFO));
            GetMonitorInfo(monitor, ref monitorInfo);

            RECT rcWorkArea = monitorInfo.rcWork;
            int maxLeft = rcWorkArea.left;
            int maxTop = rcWorkArea.top;
            int maxWidth = Math.Abs(rcWorkArea.right - rcWorkArea.left);
            int maxHeight = Math.Abs(rcWorkArea.bottom - rcWorkArea.top);

            MoveWindow(hwnd, maxLeft, maxTop, maxWidth, maxHeight, true);
        }

        /// <summary>
        /// curScreen
        /// </summary>
        public static Size GetCurScreenSize(Window window)
        {
            var windowHelper = new WindowInteropHelper(window);
            if (windowHelper == null)
                return new Size();
            IntPtr monitor = MonitorFromWindow(windowHelper.Handle, MONITOR_DEFAULTTONEAREST);
            MONITORINFO monitorInfo = new MONITORINFO();
            monitorInfo.cbSize = Marshal.SizeOf(typeof(MONITORINFO));
            GetMonitorInfo(monitor, ref monitorInfo);

            RECT rcWorkArea = monitorInfo.rcWork;
            int maxWidth = Math.Abs(rcWorkArea.right - rcWorkArea.left);
            int maxHeight = Math.Abs(rcWorkArea.bottom - rcWorkArea.top);

            return new Size(maxWidth, maxHeight);
        }

        /// <summary>
        /// Returns the work area with its origin. On a monitor to the right of a 1920-wide primary,
        /// left can be 1920, and that value is added to the centred offsets.
        /// </summary>
        private static RECT GetCurWorkArea(Window window)
        {
            IntPtr monitor = MonitorFromWindow(new WindowInteropHelper(window).Handle, MONITOR_DEFAULTTONEAREST);
            MONITORINFO monitorInfo = new MONITORINFO();
            monitorInfo.cbSize = Marshal.SizeOf(typeof(MONITORINFO));
            GetMonitorInfo(monitor, ref monitorInfo);
            return monitorInfo.rcWork;
        }

        /// <summary>
        /// Per-window state stored in _internalStates and changed in place by WndProc and
        /// FixMaximizedWindowSize.
        /// </summary>
        private class GlassWindowInternalState
        {
            public bool IsEnable { get; set; }
            public WindowRestoreState RestoringState { get; set; }

            public CommandBinding CloseCommand { get; set; }

            public CommandBinding MinimizeCommand { get; set; }

            public CommandBinding MaximizeCommand { get; set; }

            public CommandBinding RestoreCommand { get; set; }
        }

        /// <summary>
        /// SC_RESTORE moves Default to Restoring, and SIZE_RESTORED moves it back to Default.
        /// SIZE_RESTORED while still Maximized moves Default to RestoreMove, which lasts until
        /// WM_EXITSIZEMOVE or FixMaximizedWindowSize sets Default again.
        /// </summary>
        private enum WindowRestoreState
        {
            Default,
            Restoring,
            RestoreMove
        }

        /// <summary>
        /// ConditionalWeakTable does not keep a Window alive; an entry goes away when its window is
        /// collected, even if WindowBinding was never called with false.
        /// </summary>
        private static ConditionalWeakTable<Window, GlassWindowInternalState> _internalStates = new ConditionalWeakTable<Window, GlassWindowInternalState>();

        static List<int> msgs = new List<int>();
    }
}
