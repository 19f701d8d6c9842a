/*
 * Declares opaque fixed-size blocks for interop. The StructLayout Size sets each one's unmanaged
 * byte length, and the single private field only sets its alignment.
 */
using System.Runtime.InteropServices;

namespace SoftBus
{
    [StructLayout(LayoutKind.Sequential, Size = 72)]
    internal struct ConnectAddr
    {
        private long data;
    }

    /// <summary>
    /// The int field gives 4-byte alignment, where the other blocks use a long for 8.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 12)]
    internal struct DataSection
    {
        private int data;
    }

    [StructLayout(LayoutKind.Sequential, Size = 272)]
    internal struct DeviceInfo
    {
        private long data;
    }

    [StructLayout(LayoutKind.Sequential, Size = 80)]
    internal struct SubscribeInfo
    {
        private long data;
    }

    [StructLayout(LayoutKind.Sequential, Size = 32)]
    internal struct UnibleDataStruct
    {
        private long data;
    }
}
