/*
 * Holds the shared helpers that the UI controls call: a logger that appends the calling class and
 * method to each message and passes it to a native DLL, wrappers for reading and writing integer
 * values under the current user's registry, a bitmap loader, the UI-language resolver, and a
 * search up the visual tree. GetCurrentLanguage reads the Windows locale name, FormatLanguage
 * rewrites it into the "xx_YY" form, and IsSupportLanguage checks it against a fixed list, falling
 * back to "en_US". IsShowPhoneConnectUI combines two registry integers read through the native
 * wrapper.
 */
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.IO;
using System.Windows.Media;
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Controls;

namespace UIControl.Common
{
    public class LogTools
    {
        /// <summary>
        /// This is only the StringBuilder's starting capacity, so longer messages grow the buffer
        /// and are not cut off.
        /// </summary>
        private const Int32 buffSize = 1024;
        /// <summary>
        /// Frame 0 is LogOut and frame 1 is the LOGGER_* wrapper, so frame 2 is the code that
        /// called the wrapper; calling LogOut from anywhere else would tag the wrong method.
        /// </summary>
        private const Int32 frameIndex = 2;
        /// <summary>
        /// The numbers 0 to 3 are what the native Log receives as the level, so adding or
        /// reordering members changes the level written.
        /// </summary>
        private enum LOG_LEVEL
        {
            LOG_LEVEL_DEBUG = 0,
            LOG_LEVEL_INFO,
            LOG_LEVEL_WARN,
            LOG_LEVEL_ERROR
        }
        /// <summary>
        /// The message is marshaled as a UTF-16 pointer, so Chinese and other non-ASCII text passes
        /// through unchanged.
        /// </summary>
        [DllImport("MessageCenterUITrans.dll")]
        private static extern void Log(LOG_LEVEL reply_event, [MarshalAs(UnmanagedType.LPWStr)] string message);
        [DllImport("MessageCenterUITrans.dll")]
        public static extern void StopLogger();
        public static void LOGGER_DEBUG(string message)
        {
            LogOut(LOG_LEVEL.LOG_LEVEL_DEBUG, message);
        }
        public static void LOGGER_INFO(string message)
        {
            LogOut(LOG_LEVEL.LOG_LEVEL_INFO, message);
        }
        public static void LOGGER_WARN(string message)
        {
            LogOut(LOG_LEVEL.LOG_LEVEL_WARN, message);
        }
        public static void LOGGER_ERROR(string message)
        {
            LogOut(LOG_LEVEL.LOG_LEVEL_ERROR, message);
        }
        /// <summary>
        /// Builds "message[Class.Method]"; for example, LOGGER_INFO("start") called from
        /// MainWindow.Init sends "start[MainWindow.Init]". If the stack has no frame at index 2,
        /// the null-conditional chain leaves both names null and the result is "start[.]".
        /// </summary>
        private static void LogOut(LOG_LEVEL level, string message)
        {
            System.Diagnostics.StackTrace s = new System.Diagnostics.StackTrace();
            // 获取父类的方法
            var d = s?.GetFrame(frameIndex)?.GetMethod();
            // 获取父类名
            string fullName = d?.ReflectedType.Name;
            // 获取方法名
            string method = d?.Name;
            System.Text.StringBuilder buf = new System.Text.StringBuilder(buffSize);
            if(buf != null)
            {
                buf.Append(message);
                buf.Append("[");
                buf.Append(fullName);
                buf.Append(".");
                buf.Append(method);
                buf.Append("]");
                Log(level, buf.ToString());
            }
            else
            {
                Log(level, message);
            }
        }
    }

    public class CommonTools
    {
        /// <summary>
        /// NONE_DEVICE is -1 so that it cannot collide with the real types, which count up from 0.
        /// </summary>
        public enum DeviceTypes
        {
            NONE_DEVICE = -1,
            PHONE_DEVICE = 0,
            PC_DEVICE,
            PAD_DEVICE,
            SCREEN_DEVICE,
            MONITOR_DEVICE
        }

        /// <summary>
        /// Returns whether the read succeeded; value is passed by ref, so the caller's starting
        /// value is what remains when the read finds nothing.
        /// </summary>
        [DllImport("MessageCenterUITrans.dll")]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool GetCurUserRegistInt([MarshalAs(UnmanagedType.LPWStr)] string path, [MarshalAs(UnmanagedType.LPWStr)]
        string item, ref int value);

        [DllImport("MessageCenterUITrans.dll")]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool SetCurUserRegistInt([MarshalAs(UnmanagedType.LPWStr)] string path, [MarshalAs(UnmanagedType.LPWStr)]
        string item, Int32 value);
        
        /// <summary>
        /// Returns a BitmapImage in every case; if the file is missing or cannot be read or
        /// decoded, the failure is logged at debug level and the caller gets the bare, unloaded
        /// instance.
        /// </summary>
        public static BitmapImage GetImage(string imagePath)
        {
            BitmapImage ret = new BitmapImage();
            if (File.Exists(imagePath))
            {
                try
                {
                    ret.BeginInit();
                    // OnLoad decodes the whole stream inside EndInit, so disposing the
                    // MemoryStream at the end of the using block is allowed; reading the bytes
                    // first means the file on disk is not kept open.
                    ret.CacheOption = BitmapCacheOption.OnLoad;
                    using (Stream mem = new MemoryStream(File.ReadAllBytes(imagePath)))
                    {
                        ret.StreamSource = mem;
                        ret.EndInit();
                        // Freezing makes the image read-only and usable from threads other than
                        // the one that created it.
                        ret.Freeze();
                    }
                }
                catch (Exception e)
                {
                    LogTools.LOGGER_DEBUG("GetImage from " + imagePath + " failed, error message : " + e.Message);
                }
            }
            return ret;
        }

        /// <summary>
        /// The starting values act as defaults when a registry read fails: a missing permit counts
        /// as 1 (allowed), and a missing DevType stays -1, so the result is false. For example,
        /// permit 1 with DevType 0 gives true, while permit 0 gives false.
        /// </summary>
        public static bool IsShowPhoneConnectUI()
        {
            int hideQuickRecMag = 1;
            int devType = (int)CommonTools.DeviceTypes.NONE_DEVICE;
            GetCurUserRegistInt(@"\SOFTWARE\Galvorio\PCManager\HiShare\PairPhone2", "PairedDeviceReconnectPermit", ref hideQuickRecMag);
            GetCurUserRegistInt(@"\SOFTWARE\Galvorio\PCManager\HiShare\PairPhone2", "DevType", ref devType);
            return (hideQuickRecMag != 0) && (devType == (int)CommonTools.DeviceTypes.PHONE_DEVICE);
        }
        /// <summary>
        /// For example, LocaleName "fr-CA" becomes "fr_CA", which is supported and returned, while
        /// "de-AT" becomes "de_AT", which is not supported, so "en_US" is returned.
        /// </summary>
        public static string GetCurrentLanguage()
        {
            string language = string.Empty;
            string real_language = string.Empty;
            RegistryKey regCurUser = null;
            try
            {
                regCurUser = Registry.CurrentUser;
                RegistryKey regInternational = regCurUser.OpenSubKey("Control Panel\\International", true);
                if (regInternational != null)
                {
                    language = regInternational.GetValue("LocaleName")?.ToString();
                    regInternational.Close();
                }
                real_language = FormatLanguage(language);
                if (IsSupportLanguage(real_language) == false)
                {
                    real_language = "en_US";
                }
            }
            catch(Exception)
            {
                // If an exception occurs, the value is formatted but not checked against the
                // supported list, so an unsupported code can be returned from this path.
                real_language = FormatLanguage(language);
            }
            finally
            {
                regCurUser?.Close();
            }
            return real_language;
        }

        /// <summary>
        /// The string is upper-cased and then only the part before the first '_' is lowered. For
        /// example, "en-us" becomes "EN_US" and then "en_US"; "zh-Hans-CN" becomes "zh_HANS_CN"; a
        /// value without a separator, such as "en", returns "en_US". Every Arabic region is mapped
        /// to "ar_SA", and "ru_KZ" is mapped to "ru_RU".
        /// </summary>
        public static string FormatLanguage(string language)
        {
            if(string.IsNullOrEmpty(language))
            {
                return "en_US";
            }
            string real_language = language.Replace('-', '_').ToUpper();
            int delimiter_index = real_language.IndexOf('_');
            if(delimiter_index == -1)
            {
                return "en_US";
            }
            string front_half = real_language.Substring(0, delimiter_index).ToLower();
            // Substring from the index keeps the '_' itself at the front of the second half, so
            // the two halves concatenate without adding a separator.
            string latter_half = real_language.Substring(delimiter_index);
            real_language = front_half + latter_half;
            if(real_language.StartsWith("ar_"))
            {
                real_language = "ar_SA";
            }
            if (real_language == "ru_KZ")
            {
                real_language = "ru_RU";
            }
            return real_language;
        }

        /// <summary>
        /// The comparison is an exact, case-sensitive match, so the input must already be in the
        /// form FormatLanguage produces; for example, "en_us" returns false.
        /// </summary>
        public static bool IsSupportLanguage(string language)
        {
            switch (language)
            {
                case "pt_PT":
                case "cs_CZ":
                case "nb_NO":
                case "el_GR":
                case "zz_ZX":
                case "ko_KR":
                case "en_US":
                case "en_GB":
                case "de_DE":
                case "da_DK":
                case "tr_TR":
                case "ru_RU":
                case "fr_FR":
                case "fr_CA":
                case "fi_FI":
                case "it_IT":
                case "ja_JP":
                case "nl_NL":
                case "sv_SE":
                case "pl_PL":
                case "ar_SA":
                case "th_TH":
                case "zh_CN":
                case "es_MX":
                case "es_ES":
                    return true;
                default:
                    return false;
            }
        }
        /// <summary>
        /// The search starts with obj itself, so the starting element can be returned. Nodes that
        /// are not UIElements are never matched but are still climbed through. The method returns
        /// null after passing the root. VisualTreeHelper.GetParent throws for an object that is not
        /// a Visual or Visual3D.
        /// </summary>
        public static DependencyObject FindVisualParent<T>(DependencyObject obj, bool IsInheritance = false)
        {
            while (obj != null)
            {
                UIElement parent = obj as UIElement;
                if (parent != null)
                {
                    if (parent.GetType() == typeof(T))
                    {
                        return parent;
                    }
                    else
                    {
                        if (IsInheritance)
                        {
                            // IsSubclassOf is false for the type itself and for interfaces, so the
                            // exact-type test above still handles the case where the type equals
                            // T.
                            if (parent.GetType().IsSubclassOf(typeof(T)))
                            {
                                return parent;
                            }
                        }
                    }
                }
                obj = VisualTreeHelper.GetParent(obj);
            }
            return null;
        }
    }
}
