/*
 * Holds fixed names for a WebView2 runtime installer and executable, plus a temp folder path under
 * the local application data directory.
 */
using System;

namespace NS_Config
{
    public class Constant
    {
        public Constant()
        { }

        public static string WebViewDirectory = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PCManager\\Temp");
        public static string WebView2File = "MicrosoftEdgeWebView2RuntimeInstallerX64.exe";
        public static string WebViewRTFile = "msedgewebview2.exe";
    }
}
