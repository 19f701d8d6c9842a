/*
 * Forces a full garbage collection and then asks Windows to trim the process working set. A static
 * flag makes any call that arrives while a release is running return at once.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace NS_Common
{
    public class MemoryUtils
    {
        private static bool IsReleasing = false;

        [DllImport("kernel32.dll")]
        public static extern bool SetProcessWorkingSetSize(IntPtr proc, int min, int max);

        /// <summary>
        /// 释放内存，但是由于内核机制，应用程序在使用到已释放内存的时候，会相应的重新分配
        /// </summary>
        public static void ReleaseMemory()
        {
            if (IsReleasing)
            {
                return;
            }

            IsReleasing = true;

            GC.Collect();
            GC.WaitForPendingFinalizers();// 强制执行垃圾回收，释放被占用的内存。

            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                // Passing -1 for both the minimum and maximum sizes tells Windows to remove as
                // many pages as it can from the working set.
                SetProcessWorkingSetSize(Process.GetCurrentProcess().Handle, -1, -1);
            }

            IsReleasing = false;
        }

    }
}
