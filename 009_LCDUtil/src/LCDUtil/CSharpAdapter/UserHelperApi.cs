/*
 * Binds exports of the native BasicLib.dll with the cdecl convention to get the current user name,
 * the logon session id, and the user name or SID for a given session id.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace LCDUtil.CSharpAdapter
{
    public class UserHelperApi
    {
        /// <summary>
        /// The StringBuilder is marshaled as a wide-string buffer that the native code fills, so
        /// its capacity must be set before the call, e.g. new StringBuilder(256) passed with bufLen
        /// 256.
        /// </summary>
        [DllImport("BasicLib.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern ResultT GetCurrentUserName([Out][MarshalAs(UnmanagedType.LPWStr)] StringBuilder buf, [In][MarshalAs(UnmanagedType.I4)] int bufLen);
        
        [DllImport("BasicLib.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint GetLogonSessionId();

        /// <summary>
        /// The sessionId argument has the same uint type that GetLogonSessionId returns, and the
        /// text comes back through buf in the same way.
        /// </summary>
        [DllImport("BasicLib.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern ResultT GetUserNameBySessionId(uint sessionId, [Out][MarshalAs(UnmanagedType.LPWStr)] StringBuilder buf, [In][MarshalAs(UnmanagedType.I4)] int bufLen);

        [DllImport("BasicLib.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern ResultT GetUserSIDBySessionId(uint sessionId, [Out][MarshalAs(UnmanagedType.LPWStr)] StringBuilder buf, [In][MarshalAs(UnmanagedType.I4)] int bufLen);
    }
}
