/*
 * Declares two cdecl imports from BasicLib.dll that return ResultT: one takes no arguments, and
 * the other takes a registry subkey.
 */
using System.Runtime.InteropServices;

namespace LCDUtil.CSharpAdapter
{
    // 封装特权获取API
    public class PriviledgeApi
    {
        /// <summary>
        /// 获取注册表权限的方法
        /// 必须调用，否则没有相应权限； 也可以调用RegKeySecurityPriviledge来获取文件的权限（如果用户知道特定文件的话）
        /// </summary>
        [DllImport("BasicLib.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern ResultT EnablePriviledge();

        /// <summary>
        /// LPTStr marshals subKey as a platform-default null-terminated string, which is UTF-16 on
        /// Windows.
        /// </summary>
        [DllImport("BasicLib.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern ResultT RegKeySecurityPriviledge([In, MarshalAs(UnmanagedType.LPTStr)] string subKey);
    }
}
