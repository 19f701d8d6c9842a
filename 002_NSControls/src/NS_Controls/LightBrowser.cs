/*
 * A Grid-based browser host whose working code is static: CheckAndChangeRegister writes a
 * per-executable DWORD under the current user's browser-emulation key once, and a flag in
 * GlobalTools.g_config records that it was done. GetIsInit and SetIsInit read and persist that
 * flag, treating a missing config as already done.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using Microsoft.Win32;
using NS_CardTools;

namespace NS_Controls
{
    public class LightBrowser : Grid
    {
        public LightBrowser()
        {

        }

        private void M_scrollviewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
        }

        private void M_webBrowser_HtmlScroll(object sender, HtmlScrollArgs e)
        {
        }

        private void M_webBrowser_MouseWheel(object sender, MouseEventArgs e)
        {
        }

        private void LightBrowser_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void WebBrowser_DocumentCompleted(object sender, System.Windows.Forms.WebBrowserDocumentCompletedEventArgs e)
        {
        }

        public void Navigate(Uri strUri)
        {

        }

        public void Navigate(String strUri)
        {
        }

        public void Dispose()
        {
        }

        public void Refresh()
        {
        }

        public static void CheckAndChangeRegister(string name)
        {
            // When g_config is null GetIsInit returns true, so no registry write happens at all.
            if (!GetIsInit())
            {
                try
                {
                    // Example: name "Reader" gives the value name "Reader.exe", so the caller
                    // passes the file name without its extension.
                    string strKey = name + ".exe";
                    // If the key is missing, CreateSubKey creates it. Any exception that follows
                    // is caught and logged, the flag stays false, and a later call tries again.
                    RegistryKey Key = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_BROWSER_EMULATION");
                    Key.SetValue(strKey, 11000, RegistryValueKind.DWord);
                    Key.Close();
                    // The flag is set and saved only after the value is written and the key
                    // closed.
                    SetIsInit(true);
                }
                catch
                {
                    Log.sm_log.Error("edit LocalMachine fail");
                }
            }
        }

        public static bool GetIsInit()
        {
            if(GlobalTools.g_config == null)
            {
                return true;
            }

            return GlobalTools.g_config.m_browserIsInit;
        }

        public static void SetIsInit(bool isInit)
        {
            // Without a config nothing is stored or saved, which pairs with GetIsInit reporting
            // true in that case.
            if(GlobalTools.g_config!=null)
            {
                GlobalTools.g_config.m_browserIsInit = isInit;
                GlobalTools.SaveConfigData();
            }
        }

    }
}
