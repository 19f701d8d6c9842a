/*
 * Writes level-tagged lines through System.Diagnostics.Trace, so the output goes to the configured
 * trace listeners. Each line is the local time as yyyy-MM-dd HH:mm:ss.fff, then the level, then
 * the message.
 */
using System;
using System.Diagnostics;

namespace FenlaNor.Infrastructure.Helper
{
    public static class Logger
    {
        public static void Debug(string message)
        {
            Write("DEBUG", message);
        }

        public static void Warn(string message)
        {
            Write("WARN", message);
        }

        public static void Error(string message)
        {
            Write("ERROR", message);
        }

        private static void Write(string level, string message)
        {
            Trace.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {level} {message}");
        }
    }
}
