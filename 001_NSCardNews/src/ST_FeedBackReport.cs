/*
 * Defines a fixed-size feedback report record whose seven string fields marshal to unmanaged
 * memory as inline character buffers.
 */
using System.Runtime.InteropServices;

namespace NS_CardNews
{
    /// <summary>
    /// Sequential layout keeps the buffers in declaration order.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct ST_FeedBackReport
    {
        /// <summary>
        /// Each field holds at most SizeConst minus one characters plus a terminator, so here seven
        /// characters fit and longer values are cut on marshaling.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 8)]
        public string szUserGrant;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string cardId;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string cpId;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string action;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string info;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string strategyId;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string requestId;
    }
}
