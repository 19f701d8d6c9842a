/*
 * UI helper actions: starting the snipping tool in a chosen mode, reading the saved mode from the
 * registry, opening Notepad and another executable, and looking up localized strings. Snipping and
 * Notepad launches each send a usage report through CommonTools.DataReport after acting, and
 * launch failures are logged rather than thrown.
 */
using System;
using System.Text;
using System.Windows;

namespace QuickAccess.Common
{
    public class UICommonTools
    {
        // 打开截图
        [System.Runtime.InteropServices.DllImport("MessageCenterUITrans.dll")]
        private static extern void OpenSnipper(SNIPPER_TYPE snipper_type);

        /// <summary>
        /// Numbered 0 to 3 in order; this number is what gets reported and what GetSnipperType
        /// parses.
        /// </summary>
        public enum SNIPPER_TYPE
        {
            SNIPPER_TYPE_RECT = 0,
            SNIPPER_TYPE_WND,
            SNIPPER_TYPE_SCREEN,
            SNIPPER_TYPE_ARBITARY,
        };

        /// <summary>
        /// Falls back to the en_US dictionary, then to an empty string, when the application
        /// resources lack the key.
        /// </summary>
        public static object GetResourceValue(object resourceKey)
        {
            if (Application.Current.TryFindResource(resourceKey) == null)
            {
                ResourceDictionary stringResource = Application.LoadComponent(
                    new Uri("Xaml/en_US.xaml", UriKind.Relative)) as ResourceDictionary;
                if (stringResource == null || stringResource[resourceKey] == null)
                {
                    return "";
                }
                else
                {
                    return stringResource[resourceKey];
                }
            }

            return Application.Current.TryFindResource(resourceKey);
        }

        public static void Snipper(SNIPPER_TYPE snipper_type)
        {
            OpenSnipper(snipper_type);

            // The mode is reported as its number, e.g. SNIPPER_TYPE_WND sends "1".
            QuickAccess.Common.CommonTools.DataReport(ConstDefine.DATA_REPORT_SNIPPER, ((int) snipper_type).ToString());
        }

        /// <summary>
        /// Decodes the SniperType value as UTF-16, keeps the text before the first NUL and parses
        /// it; bytes for "2" then NUL give SNIPPER_TYPE_SCREEN. A failed read or non-numeric text
        /// gives SNIPPER_TYPE_RECT.
        /// </summary>
        public static SNIPPER_TYPE GetSnipperType()
        {
            byte[] value = new byte[256];
            bool result = QuickAccess.Common.CommonTools.GetCurUserRegistValue(@"\Software\PCManager\MessageTips", "SniperType", value);
            if (result)
            {
                string national = Encoding.Unicode.GetString(value);
                national = national.Substring(0, national.IndexOf('\0'));
                int type_no = 0;
                if (Int32.TryParse(national, out type_no))
                {
                    return (SNIPPER_TYPE) type_no;
                }
                return SNIPPER_TYPE.SNIPPER_TYPE_RECT;
            }
            return SNIPPER_TYPE.SNIPPER_TYPE_RECT;
        }

        public static void OpenNotepad()
        {
            try
            {
                var psi = new System.Diagnostics.ProcessStartInfo("notepad.exe");
                // Personal is the user's Documents folder, used as Notepad's working directory.
                psi.WorkingDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                System.Diagnostics.Process.Start(psi);
            }
            catch (System.ComponentModel.Win32Exception ex)
            {
                UIControl.Common.LogTools.LOGGER_DEBUG("OpenNotepad Exception=[" + ex.StackTrace + "]");
            }
            // Placed after the try block, so the report is sent even when starting Notepad failed
            // and was logged.
            QuickAccess.Common.CommonTools.DataReport(ConstDefine.DATA_REPORT_OPEN_NOTEPAD, "");
        }

        public static void OpenControlCenter()
        {
            try
            {
                var psi = new System.Diagnostics.ProcessStartInfo("WelneBex.exe");
                // The executable is resolved from the application's own base directory; unlike the
                // other launchers, no usage report is sent.
                psi.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
                System.Diagnostics.Process.Start(psi);
            }
            catch (System.ComponentModel.Win32Exception ex)
            {
                UIControl.Common.LogTools.LOGGER_DEBUG("OpenControlCenter Exception=[" + ex.StackTrace + "]");
            }
        }

        public static bool IsSupportMicrosoftSnipper()
        {
            return QuickAccess.Common.CommonTools.IsSupportMicrosoftSnipper();
        }
    }
}
