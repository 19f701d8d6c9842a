/*
 * Asks Windows which display topology is active in two steps: first the buffer sizes, then the
 * query into unmanaged buffers of those sizes. Only the topology id is kept; the path and mode
 * records are filled in and then thrown away. Every failure is logged and gives 0.
 */
using System;
using System.Runtime.InteropServices;

namespace PenUtils
{
    /// <summary>
    /// DISPLAYCONFIG_TOPOLOGY_ID as QueryDisplayConfig reports it. PC_SCREEN_COIL is the
    /// "PC screen only" topology (the built-in screen with the pen coil).
    /// </summary>
    public enum DisplayConfigTopology
    {
        DISPLAYCONFIG_TOPOLOGY_PC_SCREEN_COIL = 0x1,
        DISPLAYCONFIG_TOPOLOGY_EXTERNAL = 0x8,
    }

    public static class MonitorApi
    {
        // sizeof(DISPLAYCONFIG_PATH_INFO) and sizeof(DISPLAYCONFIG_MODE_INFO)
        private const int PathInfoSize = 72;
        private const int ModeInfoSize = 64;

        /// <summary>
        /// The topology of the current display database; 0 when it cannot be read.
        /// </summary>
        public static DisplayConfigTopology QueryDisplayConfigTopology()
        {
            IntPtr paths = IntPtr.Zero;
            IntPtr modes = IntPtr.Zero;
            try
            {
                int error = NativeMethods.GetDisplayConfigBufferSizes(NativeMethods.QDC_DATABASE_CURRENT, out int numPath, out int numMode);
                if (error != 0)
                {
                    Logger.LoggerError("GetDisplayConfigBufferSizes error " + error);
                    return 0;
                }
                // The sizes come from the first call, so 2 paths and 3 modes give buffers of 144
                // and 192 bytes.
                paths = Marshal.AllocHGlobal(numPath * PathInfoSize);
                modes = Marshal.AllocHGlobal(numMode * ModeInfoSize);
                error = NativeMethods.QueryDisplayConfig(NativeMethods.QDC_DATABASE_CURRENT, ref numPath, paths, ref numMode, modes, out int topology);
                if (error != 0)
                {
                    Logger.LoggerError("QueryDisplayConfig error " + error);
                    return 0;
                }
                // Any other topology value is cast through unchanged and matches none of the named
                // members.
                return (DisplayConfigTopology)topology;
            }
            catch (Exception ex)
            {
                Logger.LoggerError(ex.GetType().Name + " thrown while querying display topology, exception message:\n" + ex.Message);
                return 0;
            }
            finally
            {
                // This runs on every exit; FreeHGlobal does nothing for IntPtr.Zero, so it also
                // covers a return before either buffer was allocated.
                Marshal.FreeHGlobal(paths);
                Marshal.FreeHGlobal(modes);
            }
        }
    }
}
