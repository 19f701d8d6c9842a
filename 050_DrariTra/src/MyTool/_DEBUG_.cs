/*
 * Writes debug console output whose calls are removed at compile time unless DEBUG is defined. One
 * overload joins all arguments with no separator; the other passes a format string and its
 * arguments to Console.WriteLine.
 */
using MyTool;
using System;
using System.Diagnostics;

namespace MyTool
{
    public static class _DEBUG_
    {
        [Conditional("DEBUG")]
        public static void WriteLine(params object[] args)
        {
            string strRL = "";
            foreach (object o in args)
            {
                strRL += string.Format("{0}", o);
            }
            Console.WriteLine(strRL);
        }
        [Conditional("DEBUG")]
        public static void WriteLine(string str, params object[] args)
        {
            Console.WriteLine(str, args);
        }

    }
}
