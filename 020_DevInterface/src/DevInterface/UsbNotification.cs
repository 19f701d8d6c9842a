/*
 * Registers a window through user32 for device-change notices about USB device interfaces. It
 * keeps the returned handle in one static field so UnregisterUsbDeviceNotification can release it.
 * A zero window handle registers nothing. A second registration overwrites the stored handle.
 */
using System;
using System.Runtime.InteropServices;

namespace DevInterface
{
    /// <summary>
    /// Registers the host window for WM_DEVICECHANGE on USB device arrival and removal.
    /// </summary>
    public static class UsbNotification
    {
        private const int DBT_DEVTYP_DEVICEINTERFACE = 5;
        /// <summary>
        /// The well-known USB device interface class GUID; only devices of this class are reported.
        /// </summary>
        private static readonly Guid GuidDevinterfaceUSBDevice = new Guid("A5DCBF10-6530-11D2-901F-00C04FB951ED");
        private static IntPtr notificationHandle = IntPtr.Zero;

        /// <summary>
        /// Mirrors DEV_BROADCAST_DEVICEINTERFACE; Name marks the start of the variable-length name
        /// field.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct DevBroadcastDeviceinterface
        {
            internal int Size;
            internal int DeviceType;
            internal int Reserved;
            internal Guid ClassGuid;
            internal short Name;
        }

        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern IntPtr RegisterDeviceNotification(IntPtr recipient, IntPtr notificationFilter, int flags);

        [DllImport("user32.dll")]
        private static extern bool UnregisterDeviceNotification(IntPtr handle);

        public static void RegisterUsbDeviceNotification(IntPtr windowHandle)
        {
            if (windowHandle == IntPtr.Zero)
            {
                return;
            }
            var dbi = new DevBroadcastDeviceinterface
            {
                DeviceType = DBT_DEVTYP_DEVICEINTERFACE,
                ClassGuid = GuidDevinterfaceUSBDevice
            };
            // Size must be the marshaled size, set before the struct is copied to native memory.
            dbi.Size = Marshal.SizeOf(dbi);
            IntPtr buffer = Marshal.AllocHGlobal(dbi.Size);
            Marshal.StructureToPtr(dbi, buffer, true);
            // Flags 0 means the recipient is a window handle. A failed call returns zero, which
            // leaves Unregister with nothing to do.
            notificationHandle = RegisterDeviceNotification(windowHandle, buffer, 0);
            Marshal.FreeHGlobal(buffer);
        }

        public static void UnregisterUsbDeviceNotification()
        {
            if (notificationHandle != IntPtr.Zero)
            {
                UnregisterDeviceNotification(notificationHandle);
                notificationHandle = IntPtr.Zero;
            }
        }
    }
}
