/*
 * Reads the primary screen size in WPF units from SystemParameters and in physical pixels from
 * GetSystemMetrics, and derives the ratios between the two.
 */
using System.Windows;

namespace PenUtils
{
    /// <summary>
    /// Primary screen measures. The scale factors turn WPF units into physical pixels.
    /// </summary>
    public static class GlobalParameters
    {
        private const int SM_CXSCREEN = 0;
        private const int SM_CYSCREEN = 1;

        public static double TaskbarHeight => SystemParameters.PrimaryScreenHeight - SystemParameters.WorkArea.Height;

        public static double PrimaryScreenWidthInPixels => NativeMethods.GetSystemMetrics(SM_CXSCREEN);

        /// <summary>
        /// With 2880 × 1620 pixels reported as 1920 × 1080 units, the Y factor is 1.5 and a
        /// 1040-unit work area gives 1560 pixels.
        /// </summary>
        public static double PrimaryScreenClientAreaHeightInPixels => SystemParameters.WorkArea.Height * ScaleFactorInYAxis;

        public static double ScaleFactorInXAxis => NativeMethods.GetSystemMetrics(SM_CXSCREEN) / SystemParameters.PrimaryScreenWidth;

        public static double ScaleFactorInYAxis => NativeMethods.GetSystemMetrics(SM_CYSCREEN) / SystemParameters.PrimaryScreenHeight;
    }
}
