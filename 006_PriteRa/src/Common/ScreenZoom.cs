/*
 * Measures the primary display's scaling by comparing its physical pixel width from GDI with the
 * width WPF reports in device-independent units.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;

namespace PriteRa.Common
{
    /// <summary>
    /// 缩放 API
    /// </summary>
    internal class ScreenZoom
    {
        /// <summary>
        /// 获得颜色属性
        /// </summary>
        public enum DeviceCap
        {
            /// <summary>
            /// 物理高度
            /// </summary>
            DESKTOPVERTRES = 117,

            /// <summary>
            /// 物理宽度
            /// </summary>
            DESKTOPHORZRES = 118
        }

        /// <summary>
        /// GetDeviceCaps comes from gdi32, and DeviceCap holds its index values; only
        /// DESKTOPHORZRES is read here.
        /// </summary>
        [DllImport("gdi32.dll", SetLastError = true)]
        private static extern int GetDeviceCaps(IntPtr hdc, int nIndex);

        /// <summary>
        /// 当前屏幕的真实缩放比
        /// </summary>
        public static double GetScreenScalingFactor()
        {
            // A Graphics created for the null window handle supplies a device context for the
            // desktop.
            System.Drawing.Graphics graphics = System.Drawing.Graphics.FromHwnd(IntPtr.Zero);
            IntPtr desktop = graphics.GetHdc();
            int trueScreenWidth = GetDeviceCaps(desktop, (int)DeviceCap.DESKTOPHORZRES);
            // 真实屏幕宽度/系统取值的当前屏幕宽度=缩放比
            double times = trueScreenWidth / SystemParameters.PrimaryScreenWidth;
            // The int width is divided by a double, so the ratio is not truncated: 1920 physical
            // pixels over 1280 units gives 1.5. The result is logged at warning level on every
            // call.
            Logger.Warn("ScreenWidth: " + trueScreenWidth.ToString() + " ,trueWidth: " + SystemParameters.PrimaryScreenWidth.ToString() + " ,times: " + times.ToString());
            return times;
        }
    }
}
