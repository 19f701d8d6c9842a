using System;
using System.IO;

namespace Cards.Tests
{
    /// <summary>
    /// Points the native stand-ins at this test run: the Hiboard data beside the tests, and fresh
    /// trace and report files.
    /// </summary>
    internal static class StandIns
    {
        public static readonly string TraceFile = Path.Combine(Path.GetTempPath(), "cards-tests-trace-" + Guid.NewGuid().ToString("N") + ".txt");
        public static readonly string ReportLog = Path.Combine(Path.GetTempPath(), "cards-tests-report-" + Guid.NewGuid().ToString("N") + ".txt");

        static StandIns()
        {
            Environment.SetEnvironmentVariable("STANDIN_TRACE", TraceFile);
            Environment.SetEnvironmentVariable("HIBOARD_REPORT_LOG", ReportLog);
            Environment.SetEnvironmentVariable("HIBOARD_DATA_DIR", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "hiboard"));
        }

        public static void Use()
        {
        }

        public static string Trace()
        {
            return File.Exists(TraceFile) ? File.ReadAllText(TraceFile) : "";
        }
    }
}
