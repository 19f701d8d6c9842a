/*
 * Gives windows without a system border resizable edges by answering WM_NCHITTEST.
 * AddWindowDragResize wraps a window in an instance kept in a static list, which also keeps it
 * referenced. The instance subscribes to SourceInitialized and, when that fires, hooks the
 * window's message procedure. From then on WndProc maps a cursor near a corner or edge to a
 * hit-test code, so Windows performs the resize. A window must be added before its source is
 * initialized, because the hook is only installed from that event.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Interop;

namespace NS_CardTools
{
    /// <summary>
    /// 解决WindowStyle=None的窗体边缘拖拽调整大小问题
    /// 调用：WindowDragResize.AddWindowDragResize(this);
    /// </summary>
    public class WindowDragResize
    {
        private static List<WindowDragResize> windowDragResize = new List<WindowDragResize>();
        /// <summary>
        /// Null is ignored. Adding the same window twice creates two instances and two hooks.
        /// </summary>
        public static void AddWindowDragResize(Window window)
        {
            if(window == null)
            {
                return;
            }
            windowDragResize.Add(new WindowDragResize(window));
        }

        /// <summary>
        /// Removes only the first entry for the window. It does not undo the message hook or the
        /// SourceInitialized subscription.
        /// </summary>
        public static void RemoveWindowDragResize(Window window)
        {
            if (window == null)
            {
                return;
            }
            if (windowDragResize != null)
            {
                for (int i = 0; i < windowDragResize.Count; i++)
                {
                    if (windowDragResize[i].window == window)
                    {
                        windowDragResize.RemoveAt(i);
                        break;
                    }
                }
            }
        }

        //region 窗口大小调整区域宽度
        private readonly int agWidth = 12;
        //边界厚度
        private readonly int bThickness = 4;
        /// <summary>
        /// Win32 message that asks which part of the window lies under the cursor.
        /// </summary>
        private const int WM_NCHITTEST = 0x0084;
        private Point mousePoint;
        //窗口体
        public Window window { get; set; }

        public WindowDragResize(Window window)
        {
            this.window = window;
            window.SourceInitialized += new EventHandler(OnSourceInitialized);
        }

        protected void OnSourceInitialized(object obj, EventArgs e)
        {
            Window window1 = obj as Window;
            if (window1 == null)
            {
                return;
            }
            // FromHwnd returns null when no HwndSource exists for the handle, in which case no
            // hook is added.
            HwndSource hWndSource = HwndSource.FromHwnd(new WindowInteropHelper(window1).Handle);
            if (hWndSource != null)
            {
                hWndSource.AddHook(new HwndSourceHook(WndProc));
            }

        }

        /// <summary>
        /// Maximized windows are not resizable here. Corners are tested first with the 12-unit
        /// agWidth zone, then edges with the 4-unit bThickness zone, and the first match wins.
        /// Example with Left=100, Top=100, ActualWidth=400, ActualHeight=300: the point (105,395)
        /// gives 5 and 400−395=5, both at most 12, so HTBOTTOMLEFT. The point (102,250) fails every
        /// corner test and then X−Left=2 ≤ 4 gives HTLEFT.
        /// </summary>
        protected virtual IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (window.WindowState == WindowState.Maximized)
            {
                return IntPtr.Zero;
            }

            if (msg == WM_NCHITTEST)
            {
                // lParam packs screen x in the low word and y in the high word. Casting to short
                // keeps negative coordinates on monitors left of or above the primary one.
                mousePoint.X = (short)(lParam.ToInt64() & 0xFFFF);
                mousePoint.Y = (short)((lParam.ToInt64() >> 16) & 0xFFFF);
                if (mousePoint.Y - window.Top <= agWidth
                        && mousePoint.X - window.Left <= agWidth)
                {
                    handled = true;
                    return (IntPtr)HitTest.HTTOPLEFT;
                }

                if (window.ActualHeight + window.Top - mousePoint.Y <= agWidth
                        && mousePoint.X - window.Left <= agWidth)
                {
                    handled = true;
                    return (IntPtr)HitTest.HTBOTTOMLEFT;
                }

                if (mousePoint.Y - window.Top <= agWidth
                        && window.ActualWidth + window.Left - mousePoint.X <= agWidth)
                {
                    handled = true;
                    return (IntPtr)HitTest.HTTOPRIGHT;
                }

                if (window.ActualWidth + window.Left - mousePoint.X <= agWidth
                        && window.ActualHeight + window.Top - mousePoint.Y <= agWidth)
                {
                    handled = true;
                    return (IntPtr)HitTest.HTBOTTOMRIGHT;
                }
                if (mousePoint.X - window.Left <= bThickness)
                {
                    handled = true;
                    return (IntPtr)HitTest.HTLEFT;
                }

                if (window.ActualWidth + window.Left - mousePoint.X <= bThickness)
                {
                    handled = true;
                    return (IntPtr)HitTest.HTRIGHT;
                }

                if (mousePoint.Y - window.Top <= bThickness)
                {
                    handled = true;
                    return (IntPtr)HitTest.HTTOP;
                }

                if (window.ActualHeight + window.Top - mousePoint.Y <= bThickness)
                {
                    handled = true;
                    return (IntPtr)HitTest.HTBOTTOM;
                }
            }
            // Returning zero with handled left false lets default processing answer the hit test.
            return IntPtr.Zero;
        }
    }
}
