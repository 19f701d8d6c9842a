using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;

namespace NS_CardTools
{
    public class ClipboardEX
    {
        /// <summary>
        /// The clipboard may be held by another program for a moment, so the text is put on it up
        /// to retryTimes times, 100 ms apart.
        /// </summary>
        public static bool SetText(string text, int retryTimes)
        {
            for (int i = 0; i < Math.Max(1, retryTimes); i++)
            {
                try
                {
                    Clipboard.SetDataObject(text, true);
                    return true;
                }
                catch (COMException ex)
                {
                    Log.sm_log.Warn("clipboard busy: " + ex.Message);
                    Thread.Sleep(100);
                }
            }
            return false;
        }
    }
}
