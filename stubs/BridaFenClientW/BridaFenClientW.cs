// Stand-in for BridaFenClientW.dll (C++/CLI client of the audio service): the default render device is the type
// named by STANDIN_RENDER_DEVICE ("NATIVE" built-in speaker, "JACK", "USB", "BTH"; default "NATIVE") and no change
// of it is announced; usage reports are appended to STANDIN_TRACE when it is set.
using System;
using System.IO;

namespace BridaFenClientW
{
    public class BridaFenEventWraper : IDisposable
    {
        public delegate void DefaultRenderDevChangedHandler(string devType);

        public event DefaultRenderDevChangedHandler OnDefaultRenderDevChanged;

        public static BridaFenEventWraper Create()
        {
            return new BridaFenEventWraper();
        }

        public string GetInitRenderDeviceType()
        {
            string device = Environment.GetEnvironmentVariable("STANDIN_RENDER_DEVICE");
            return string.IsNullOrEmpty(device) ? "NATIVE" : device;
        }

        public static string GetLocalMachineName()
        {
            return Environment.MachineName;
        }

        public void Dispose()
        {
            OnDefaultRenderDevChanged = null;
        }
    }

    public static class DataReporterWraper
    {
        public static void ReportUserClickOperation(string action)
        {
            Trace("ReportUserClickOperation(" + action + ")");
        }

        public static void ReportModeSwitchOrAudition(string type, string mode, string isAudition)
        {
            Trace("ReportModeSwitchOrAudition(" + type + ", " + mode + ", " + isAudition + ")");
        }

        private static void Trace(string line)
        {
            string path = Environment.GetEnvironmentVariable("STANDIN_TRACE");
            if (!string.IsNullOrEmpty(path))
            {
                File.AppendAllText(path, "BridaFenClientW " + line + Environment.NewLine);
            }
        }
    }
}
