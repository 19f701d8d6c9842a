/*
 * Wraps native BasicLib.dll queries about the host machine and exposes them as static properties:
 * desktop or all-in-one form, hardware monitor presence, display type and device type string. Each
 * property calls its native function on first read and keeps the answer in a static field. Later
 * reads return that stored answer without another call, except DeviceType, which calls again while
 * its stored string is empty. The data-report upload and user-language calls are exposed directly,
 * with no caching.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace LCDUtil.CSharpAdapter
{
   
    public class BasicApi
    {
        /// <summary>
        /// Each cached value is paired with an ...Init flag. The flag, not the value, records
        /// whether the native call has run, because false is itself a valid answer.
        /// </summary>
        private static bool isDesktopDevice = false;
        private static bool isDesktopDeviceInit = false;

        private static bool isAllInOneDevice = false;
        private static bool isAllInOneDeviceInit = false;

        private static bool isHwMonitor = false;
        private static bool isHwMonitorInit = false;

        /// <summary>
        /// Starts as DISPLAY_TYPE_NONE, but the getter returns it without a native call only after
        /// isDisplayTypeInit is set.
        /// </summary>
        private static DISPLAY_TYPE displayType = DISPLAY_TYPE.DISPLAY_TYPE_NONE;
        private static bool isDisplayTypeInit = false;

        /// <summary>
        /// Uses the empty string as its not-yet-fetched marker instead of a flag, so an empty
        /// native result is fetched again on every read.
        /// </summary>
        private static string deviceType = "";

        /// <summary>
        /// I1 return marshaling reads the native bool as a single byte rather than the default
        /// four-byte BOOL. The same applies to the other bool imports here.
        /// </summary>
        [DllImport("BasicLib.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool IsDesktopComputer();
        [DllImport("BasicLib.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool IsAllInOneComputer();
        /// <summary>
        /// Fills the caller's StringBuilder as an ANSI string, with len passed alongside the
        /// buffer.
        /// </summary>
        [DllImport("BasicLib.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void GetDeviceType([Out][MarshalAs(UnmanagedType.LPStr)] StringBuilder deviceType, int len);
        [DllImport("BasicLib.dll", CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool IsHaveHWMonitor();
        [DllImport("BasicLib.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern DISPLAY_TYPE GetDisplayType();
        [DllImport("BasicLib.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void DataReportUpload(string code, string value);
        [DllImport("BasicLib.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern ResultT GetCurrentUserLanguage([Out][MarshalAs(UnmanagedType.LPStr)] StringBuilder deviceType, int len);
        
        public static bool IsDesktopDevice
        {
            get
            {
                if (isDesktopDeviceInit)
                {
                    return isDesktopDevice;
                }
                isDesktopDevice = IsDesktopComputer();
                isDesktopDeviceInit = true;
                return isDesktopDevice;
            }
        }

        public static bool IsAllInOneDevice
        {
            get
            {
                if (isAllInOneDeviceInit)
                {
                    return isAllInOneDevice;
                }
                isAllInOneDevice = IsAllInOneComputer();
                isAllInOneDeviceInit = true;
                return isAllInOneDevice;
            }
        }

        public static bool IsHwMonitor
        {
            get
            {
                if (isHwMonitorInit)
                {
                    return isHwMonitor;
                }
                isHwMonitor = IsHaveHWMonitor();
                isHwMonitorInit = true;
                return isHwMonitor;
            }
        }
        public static DISPLAY_TYPE DisplayType
        {
            get
            {
                if (isDisplayTypeInit)
                {
                    return displayType;
                }
                displayType = GetDisplayType();
                isDisplayTypeInit = true;
                return displayType;
            }
        }
        public static string DeviceType
        {
            get 
            {
                if (!deviceType.Equals(""))
                {
                    return deviceType;
                }
                // The builder's capacity and the len argument are both 1024, so the native side is
                // told of exactly the room the builder holds.
                StringBuilder deviceSb = new StringBuilder(1024);
                GetDeviceType(deviceSb, 1024);
                deviceType = deviceSb.ToString();
                return deviceType;
            }
        }
    }
    /// <summary>
    /// Holds a colour-ball position as two doubles. ColorTemperatureBase keeps one as its current
    /// ball position and passes x and y to the RGB gain conversion.
    /// </summary>
    public struct ColorTemperatureConfig
    {
        public ColorTemperatureConfig(double x, double y)
        {
            this.x = x;
            this.y = y;
        }

        public double x; // X坐标
        public double y; // Y坐标
    }
}
