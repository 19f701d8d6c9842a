/*
 * Console logging that exists only in DEBUG builds, because [Conditional("DEBUG")] removes the
 * calls otherwise. The params overload joins its arguments with no separator; the other overload
 * takes a composite format string.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace MyTool
{
    public static class _DEBUG_
    {
        [Conditional("DEBUG")]
        public static void WriteLine(params object[] args)
        {
            string strInfo = "";
            foreach (var item in args)
            {
                strInfo += string.Format("{0}", item);
            }
            Console.WriteLine(strInfo);
        }
        [Conditional("DEBUG")]
        public static void WriteLine(string str, params object[] args)
        {
            Console.WriteLine(str, args);
        }
    }
}
