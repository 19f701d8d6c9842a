/*
 * Declares entry points into the native SetColorDll.dll for the nature-colour feature. They cover
 * merging ball and sensor colour temperature, setting its parameters, loading a CCT-to-RGB
 * mapping, toggling its status, and starting or removing per-monitor objects. The class only
 * forwards calls, and all behaviour lives in the library.
 */
using System.Runtime.InteropServices;

namespace LCDUtil
{
    public class NatureColorUtils
    {
        /// <summary>
        /// Ball gains go in as floats. The merged r, g and b come back through the ref doubles, and
        /// an int status is returned.
        /// </summary>
        [DllImport("SetColorDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int MergeCircleCtAndSensorCt(float circleR, float circleG, float circleB, ref double r, ref double g, ref double b);

        [DllImport("SetColorDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetNatureColorAll(int frameCount, int frameTime, int isNewMethod, float dimmingThreshold, float ctLowLuma, float luminanceThresh);

        [DllImport("SetColorDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void ClearMappingInfo();

        [DllImport("SetColorDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void AddCctMappingInfo(float cct, double rVal, double gVal, double bVal);

        [DllImport("SetColorDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetNatureColorStatus(int status);

        [DllImport("SetColorDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int StartMonitorNatureColor(int monitorType);

        [DllImport("SetColorDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int UninstallNatureColorObject(int monitorType);

        [DllImport("SetColorDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void InitMonitorId();

        [DllImport("SetColorDll.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int SetDefaultNatureColor();
    }
}
