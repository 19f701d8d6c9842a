/*
 * Keeps machine-wide setup state in HKLM: out-of-box completion markers, update and
 * data-collection consent switches, and a first-start timestamp. It decides whether the machine is
 * supported by taking the product-name prefix before the first '-' and checking it against a
 * built-in list or a list read from XML. It also manages desktop shortcuts. A vendor DLL supplies
 * the system language and feature checks, and WTS plus NTAccount turn the session's user name into
 * a SID. Shortcut definitions go from an XML file through ReadShortcutDataFromXml, then either to
 * ToShortcutItems for the UI or to ToShortcutInfos, whose results CreateShortcutByInfo turns into
 * .lnk files on the public desktop. Each method opens its registry keys fresh, and the
 * CreateSubKey writes under HKLM need write access to that hive.
 */
using Logger = BelvaRel.Util.Logger;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Xml.Serialization;
using IWshRuntimeLibrary;
using Microsoft.Win32;
using Shell32;
using File = System.IO.File;
using FileAttributes = System.IO.FileAttributes;

namespace OobeMain.Common
{
    internal class Util
    {
        /// <summary>
        /// DateTime.Ticks value of the Unix epoch; subtracting it from a UTC tick count gives the
        /// ticks elapsed since the epoch.
        /// </summary>
        public const long defaultTime = 621355968000000000;

        /// <summary>
        /// DateTime ticks per second (each tick is 100 ns), so dividing by this turns a tick
        /// difference into whole seconds.
        /// </summary>
        public const int ratio = 10000000;

        /// <summary>
        /// 机型兼容性验证
        /// </summary>
        /// <param name="id">变量字符串。</param>
        /// <param name="msg">与\0结尾的变量字符。</param>
        /// <returns></returns>
        [DllImport("ProductAdaptMgr.dll", EntryPoint = "IsSupportProperty")]
        public static extern bool IsSupportProperty(
            [MarshalAs(UnmanagedType.LPStr)] string id,
            [MarshalAs(UnmanagedType.LPStr)] string msg = "");

        /// <summary>
        /// Releases a buffer allocated by WTSQuerySessionInformation; GetCurrentUserSID calls it
        /// only after copying the string out of that buffer.
        /// </summary>
        [DllImport("Wtsapi32.dll", EntryPoint = "WTSFreeMemory")]
        protected static extern void WTSFreeMemory(IntPtr pointer);

        [DllImport("Wtsapi32.dll", EntryPoint = "WTSQuerySessionInformation")]
        protected static extern bool WTSQuerySessionInformation(IntPtr hServer, int sessionId,
            WTSInfoClass wtsInfoClass, out IntPtr ppBuffer, out uint pBytesReturned);

        /// <summary>
        /// 获取语言。
        /// </summary>
        /// <param name="language">系统语言。</param>
        /// <param name="lenLang">语言长度。</param>
        /// <returns></returns>
        [DllImport("ProductAdaptMgr.dll", EntryPoint = "GetSystemDefaultLanguage")]
        public static extern bool GetSystemDefaultLanguage(
            [Out] [MarshalAs(UnmanagedType.LPStr)]
            StringBuilder language, int lenLang);

        /// <summary>
        /// Native feature check that SetOOBEFirst combines with supportProperty before it writes
        /// the forceupdate switch.
        /// </summary>
        [DllImport("ProductAdaptMgr.dll", EntryPoint = "IsSupportMiitAuthentication")]
        public static extern bool IsSupportMiitAuthentication();

        /// <summary>
        /// 判断是不是第一次开机
        /// </summary>
        /// <returns></returns>
        public static bool IsItemExist(string key)
        {
            string retStr = "";
            var hklmLmKey = Registry.LocalMachine;
            // Read-only open; a missing path gives null rather than throwing, so each missing
            // level below ends in false.
            var tmpKey = hklmLmKey.OpenSubKey("SOFTWARE\\PCManager", false);
            // The path is not exists.
            if (tmpKey != null)
            {
                var tmpKeyOfSetting = tmpKey.OpenSubKey("setting", false);
                if (tmpKeyOfSetting == null)
                {
                    tmpKey.Close();
                    hklmLmKey.Close();
                    return false;
                }

                if (tmpKeyOfSetting.GetValue(key) == null)
                {
                    tmpKey.Close();
                    hklmLmKey.Close();
                    return false;
                }

                // Any non-empty value counts as present. SetOOBE stores DWORD 1, which reads back
                // as "1", so a key written by SetOOBE makes this return true.
                retStr = tmpKeyOfSetting.GetValue(key).ToString(); ;
                if (!retStr.Equals(""))
                {
                    tmpKey.Close();
                    hklmLmKey.Close();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 保存是不是第一次开机标志在注册表
        /// </summary>
        public static void SetOOBE(string key)
        {
            RegistryKey hklmLmKey = Registry.LocalMachine;
            // CreateSubKey opens the path if it exists and creates each missing level otherwise,
            // returning a writable key.
            RegistryKey tmpKey = hklmLmKey.CreateSubKey("SOFTWARE\\PCManager\\setting");
            // The path is not exists.
            if (tmpKey == null)
            {
            }
            else
            {
                // The stored number itself is not inspected later; IsItemExist only tests that the
                // value is non-empty.
                tmpKey.SetValue(key, 1, RegistryValueKind.DWord);
                tmpKey.Close();
                hklmLmKey.Close();
            }
        }

        /// <summary>
        /// 判断当前系统版本是不是win11系统
        /// </summary>
        /// <returns></returns>
        public static bool IsWindows11System()
        {
            var hklmLmKey = Registry.LocalMachine;
            var tmpKey = hklmLmKey.OpenSubKey("SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion", false);
            // The path is not exists.
            if (tmpKey==null)
            {
                hklmLmKey.Close();
                return false;
            }
            else
            {
                if (tmpKey.GetValue("CurrentBuildNumber")==null)
                {
                    tmpKey.Close();
                    hklmLmKey.Close();
                    return false;
                }
                // The build number is stored as a string, e.g. "22621" parses to 22621 ≥ 22000 and
                // gives true, while "19045" gives false; a non-numeric value makes int.Parse
                // throw.
                string buildNumber = tmpKey.GetValue("CurrentBuildNumber").ToString();
                tmpKey.Close();
                hklmLmKey.Close();
                int buildCode = 22000;
                int system_buildCode = int.Parse(buildNumber);
                if (system_buildCode >= buildCode)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// 是不是第一次开机完成设置
        /// </summary>
        /// <param name="supportSQG">支持SQG</param>
        /// <param name="supportProperty">支持遥测数据收集</param>
        /// <param name="agree">同意 隐私和SQG数据上报</param>
        public static void SetOOBEFirst(bool supportSQG,bool supportProperty,bool agree)
        {
            // SetValue with RegistryValueKind.DWord converts this string to a number, so every
            // switch below is stored as DWORD 1 or 0.
            string agreeStr = agree?"1":"0";
            RegistryKey hklmLmKey = Registry.LocalMachine;
            RegistryKey tmpKey = hklmLmKey.CreateSubKey("SOFTWARE\\BasicService\\setting");
            // The path is not exists.
            if (tmpKey == null)
            {
            }
            else
            {
                // These two switches are always written, whatever supportSQG and supportProperty
                // say.
                tmpKey.SetValue("selfupdate", agreeStr, RegistryValueKind.DWord);
                tmpKey.SetValue("checkupdate", agreeStr, RegistryValueKind.DWord);

                if (supportSQG)
                {
                    tmpKey.SetValue("SQGData", agreeStr, RegistryValueKind.DWord);
                }
                if (supportProperty)
                {
                    tmpKey.SetValue("appupdate", agreeStr, RegistryValueKind.DWord);
                }
                // The native check runs on every call, before supportProperty is tested;
                // forceupdate is written only when both are true.
                if (IsSupportMiitAuthentication()&&supportProperty)
                {
                    Logger.Debug("[win11OOBE] - The machine support LTE.");
                    tmpKey.SetValue("forceupdate", agreeStr, RegistryValueKind.DWord);
                }
                tmpKey.Close();
                hklmLmKey.Close();
            }
        }

        /// <summary>
        /// 保存每次进入的时间
        /// </summary>
        public static void SetStartTime()
        {
            RegistryKey hklmLmKey = Registry.LocalMachine;
            RegistryKey tmpKey = hklmLmKey.CreateSubKey("SOFTWARE\\PCManager\\setting");
            // The path is not exists.
            if (tmpKey == null)
            {
            }
            else
            {
                int nTime;
                // Example: a UTC time 90 seconds after the epoch has Ticks = defaultTime +
                // 900000000, and dividing by ratio gives 90. The cast to int keeps the value a
                // signed 32-bit count of seconds for the DWORD, and each call overwrites the
                // previous value.
                var dateTime = DateTime.Now;
                dateTime = dateTime.ToUniversalTime();
                nTime = (int) ((dateTime.Ticks - defaultTime) / ratio);
                tmpKey.SetValue("firststart", nTime, RegistryValueKind.DWord);
                tmpKey.Close();
                hklmLmKey.Close();
            }
        }

        /// <summary>
        /// 创建快捷方式
        /// </summary>
        public static void CreateShortcut()
        {
            // The primary guide page is tried first and the index page second; if neither file
            // exists, no shortcut is created.
            string deskTop = "C:/Users/Public/Desktop/";
            string sourcePath = "C:/ProgramData/Galvorio/Guide/ug";
            string targetPath = "C:/ProgramData/Galvorio/Guide/ug/default/pc_user_guide.html";
            string fileObjPathAll = deskTop + "Guide.lnk";
            if (!File.Exists(targetPath))
            {
                targetPath = "C:/ProgramData/Galvorio/Guide/ug/default/index.html";
                if(!File.Exists(targetPath))
                {
                    return;
                }
            }
            FileVersionInfo fi = System.Diagnostics.FileVersionInfo.GetVersionInfo(targetPath);
            WshShell shell = new WshShell();

            // On a path that does not exist yet, CreateShortcut only builds an in-memory shortcut;
            // nothing is written until Save.
            IWshShortcut isc = (IWshShortcut)shell.CreateShortcut(fileObjPathAll);
            isc.TargetPath = targetPath;

            isc.WorkingDirectory = sourcePath;
            isc.WindowStyle = 3;

            isc.Description = "Galvorio Device Co., Ltd.";
            // The icon path points into the guide folder, which is where CopyFile places
            // tips_manual.ico.
            isc.IconLocation = string.Format("{0}\\tips_manual.ico", sourcePath);
            isc.Arguments = "";
            // Writes the .lnk, replacing any existing shortcut of the same name on the public
            // desktop.
            isc.Save();
        }

        public static void CopyFile()
        {
            string fileName = "tips_manual.ico";
            string sourcePath = "C:\\Program Files\\Galvorio\\PCManager\\res\\drawable\\public";
            string targetPath = "C:\\ProgramData\\Galvorio\\Guide\\ug";
            string sourceFile = System.IO.Path.Combine(sourcePath, fileName);
            string destFile = System.IO.Path.Combine(targetPath, fileName);
            // CreateDirectory does nothing if the folder already exists. Copy overwrites an
            // existing icon and throws if the source icon is missing.
            System.IO.Directory.CreateDirectory(targetPath);
            System.IO.File.Copy(sourceFile, destFile, true);
        }

        /// <summary>
        /// Renames the public desktop's Guide.lnk to the given name, which must include its own
        /// extension because none is appended. If a file of that name already exists, Guide.lnk is
        /// deleted instead, so only one shortcut remains.
        /// </summary>
        public static void RenameFile(string name)
        {
            string sourcePath = "C:\\Users\\Public\\Desktop";
            string sourceFile = @"C:\Users\Public\Desktop\Guide.lnk";
            string destFile = @"C:\ProgramData\Galvorio\Guide\ug";
            string target = System.IO.Path.Combine(sourcePath, name);

            if(!System.IO.File.Exists(sourceFile))
            {
                return;
            }

            // File.Move throws when the destination exists, so this branch handles that case
            // before the move.
            if(System.IO.File.Exists(string.Format("{0}\\"+name, sourcePath)))
            {
                System.IO.File.Delete(string.Format("{0}\\Guide.lnk", sourcePath));
                return;
            }

            System.IO.Directory.CreateDirectory(destFile);
            System.IO.File.Move(sourceFile, target);
        }

        /// <summary>
        /// 是支持的软甲版本
        /// </summary>
        /// <returns></returns>
        public static bool VersionSupport()
        {
            string retStr = "";
            // Prefixes are compared exactly and case-sensitively against the part of the registry
            // Version value before its first '-'.
            string[] notSupportProduct =
            {
                "Hertz",
                "Bell",
                "Pascal",
                "Watt",
                "Marconi",
                "Mach",
                "Kepler",
                "Darwin",
                "Volta",
                "Wright",
                "Kelvin",
                "MachR",
                "KeplerR",
                "VoltaR",
                "Hubble",
                "Halley",
                "Planck",
                "Heng",
                "BohrK",
                "NobelK",
                "KelvinC",
                "WrightB",
                "BohrB",
                "NobelB",
                "MachC",
                "HubbleB",
                "BohrBZ",
                "NobelBZ",
                "KelvinC MX350",
                "Kelvin CZ",
            };

            var hklmLmKey = Registry.LocalMachine;
            var tmpKey = hklmLmKey.OpenSubKey("HARDWARE\\DESCRIPTION\\System\\Product", false);
            // The path is not exists.
            if (tmpKey == null)
            {
                return false;
            }

            if (tmpKey.GetValue("Version") == null)
            {
                return false;
            }

            retStr = tmpKey.GetValue("Version").ToString();
            if (retStr.Equals(""))
            {
                return false;
            }

            // Example: "Abc-123" gives the prefix "Abc"; a value without '-' is compared whole.
            string[] strArray = retStr.Split('-');
            if (strArray[0].Equals(""))
            {
                return false;
            }

            for (int i = 0; i < notSupportProduct.Length; i++)
            {
                if (notSupportProduct[i].Equals(strArray[0]))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// 判断是不是支持的机型
        /// </summary>
        public static bool VersionXmlSupport()
        {
            string retStr = "";
            string[] notSupportProduct = { };
            string xmlFileName = "ProductFeature.xml";
            string installPath = "C:\\Program Files\\Galvorio\\PCManager\\config\\product_adapter";
            string filepath = installPath + "\\" + xmlFileName;

            // The exclusion list is read only when the config folder exists; otherwise it stays
            // empty and any non-empty product name passes.
            if (Directory.Exists(installPath))
            {
                System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
                // Load throws if the folder exists but the file does not, and this method does not
                // catch it.
                xmlDoc.Load(filepath);
                System.Xml.XmlNode element = xmlDoc.SelectSingleNode("//sqgdata");
                if (element != null)
                {
                    string text = element.InnerText;
                    // The node text is split on CR, LF and space, and only the first non-empty
                    // token is used as the ';'-separated list. For example, "\n  Abc;Def;\n"
                    // yields "Abc;Def;" and then the entries "Abc", "Def" and "".
                    string[] lines = text.Split(new char[] { '\r', '\n', ' ' });
                    foreach (string line in lines)
                    {
                        if (!string.IsNullOrEmpty(line))
                        {
                            notSupportProduct = line.Split(';');
                            break;
                        }
                    }
                }
            }

            var hklmLmKey = Registry.LocalMachine;
            var tmpKey = hklmLmKey.OpenSubKey("SOFTWARE\\Galvorio\\PCManager", false);
            // The path is not exists.
            if (tmpKey == null)
            {
                return false;
            }

            // A missing or empty ProductName falls back to the BIOS product name; if that is empty
            // too, the empty prefix below returns false.
            if (tmpKey.GetValue("ProductName") == null)
            {
                retStr = VersionBios();
            }
            else
            {
                retStr = tmpKey.GetValue("ProductName").ToString();
            }

            if (retStr.Equals(""))
            {
                retStr = VersionBios();
            }

            string[] strArray = retStr.Split('-');
            if (strArray[0].Equals(""))
            {
                return false;
            }

            // Entries are compared case-insensitively. The loop stops before the last array entry,
            // which for a list ending in ';' is the empty string after the final semicolon.
            for (int i = 0; i < notSupportProduct.Length - 1; i++)
            {
                if (notSupportProduct[i].Equals(strArray[0], StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// 获取BIOS中的产品名称
        /// </summary>
        private static string VersionBios()
        {
            // Returns "" when the BIOS key or its SystemProductName value is absent, so callers
            // treat both cases like an empty name.
            string retStr = "";
            var hklmLmKey = Registry.LocalMachine;
            var tmpKey = hklmLmKey.OpenSubKey("HARDWARE\\DESCRIPTION\\System\\BIOS", false);
            // The path is not exists.
            if (tmpKey == null)
            {
                return "";
            }

            if (tmpKey.GetValue("SystemProductName") == null)
            {
                return "";
            }

            retStr = tmpKey.GetValue("SystemProductName").ToString();
            return retStr;
        }

        /*
         * 获取当前系统语言
         */

        public static string GetCurrentLanguage()
        {
            // This default survives if the native call returns false or throws, for example when
            // the DLL or its entry point cannot be found.
            string currentLanguage = "en-US";
            try
            {
                // The buffer capacity and the length passed to the native call are both 260, so
                // the call knows how many characters it may write.
                StringBuilder language = new StringBuilder(260);
                bool boolLang = GetSystemDefaultLanguage(language, 260);
                if (boolLang && language != null)
                {
                    Logger.Debug(string.Format("GetSystemDefaultLanguage is: {0}", language));
                    currentLanguage = language.ToString();
                }
            }
            catch (Exception ex)
            {
                Logger.Debug("GetSystemCurrentLanguage Exception:" + ex.Message);
            }

            Logger.Debug("GetSystemCurrentLanguage result language is = " + currentLanguage);
            return currentLanguage;
        }

        /// <summary>
        /// Only tests whether the registry path exists under HKLM; no value inside the key is
        /// checked.
        /// </summary>
        public static bool IsApplicationInstalled(string filePath)
        {
            var hklmLmKey = Registry.LocalMachine;
            var tmpKey = hklmLmKey.OpenSubKey(filePath, false);
            // The path is not exists.
            if (tmpKey == null)
            {
                hklmLmKey.Close();
                return false;
            }

            tmpKey.Close();
            hklmLmKey.Close();
            return true;
        }

        /// <summary>
        /// value is always assigned, and is "" on any failure. The result is true only when the
        /// path opens, key is non-null and the named value exists; the value is returned through
        /// ToString.
        /// </summary>
        public static bool GetApplicationInstallPath(string filePath, string key,out string value)
        {
            var hklmLmKey = Registry.LocalMachine;
            var tmpKey = hklmLmKey.OpenSubKey(filePath, false);
            string retStr = "";

            if ((tmpKey != null) && (key != null))
            {
                bool isSucceed = false;
                if (tmpKey.GetValue(key) != null)
                {
                    retStr = tmpKey.GetValue(key).ToString();
                    isSucceed = true;
                }
                tmpKey.Close();
                hklmLmKey.Close();
                value = retStr;
                return isSucceed;
            }
            hklmLmKey.Close();
            value = retStr;
            return false;
        }

        /// <summary>
        /// 创建桌面快捷方式
        /// </summary>
        /// <param name="shortcutInfo">快捷方式信息</param>
        /// <param name="iconPath">ICO路径</param>
        public static void CreateShortcutByInfo(ShortcutInfo shortcutInfo ,string iconPath)
        {
            //先取ico，取不到判断lnk目录是否有exe
            if(string.IsNullOrEmpty(iconPath)&& !File.Exists(shortcutInfo.TargetPath))
            {
                return;
            }

            // Execution reaches here when an icon path was supplied, even if the target is
            // missing, or when the target file exists.
            try
            {
                //创建快捷图标
                string deskTop = "C:\\Users\\Public\\Desktop";
                // The name comes from the localized Title through ToShortcutInfos. Characters that
                // are invalid in file names make the file calls throw, and the catch below logs
                // that.
                string lnkFileName = shortcutInfo.Name + ".lnk";
                string newLnk = Path.Combine(deskTop, lnkFileName);
                // Writes an empty placeholder (replacing any same-named file) so that Shell32 can
                // find it as a folder item, take its link object and save the real shortcut data
                // to the same path.
                File.WriteAllBytes(newLnk, new byte[0]);
                //避免直接用WshShell对象创建快捷方式时lnk文件名过长而导致lnk文件图标异常问题
                Shell32.Shell shell = new Shell32.Shell();
                // 获取lnk类型对象
                Shell32.Folder folder = shell.NameSpace(deskTop);
                Shell32.FolderItem folderItem = folder.Items().Item(lnkFileName);
                Shell32.ShellLinkObject link = (Shell32.ShellLinkObject)folderItem.GetLink;
                // 设置目标路径
                link.Path = shortcutInfo.TargetPath;
                //设置快捷方式的参数
                if (!string.IsNullOrEmpty(shortcutInfo.Arguments))
                {
                    link.Arguments = shortcutInfo.Arguments;
                }
                //设置起始位置
                link.WorkingDirectory = shortcutInfo.WorkingDirectory; ;
                // The icon is set only when the file exists; otherwise the shell shows the icon
                // derived from the target.
                if (!string.IsNullOrEmpty(iconPath) && File.Exists(iconPath))
                {
                    link.SetIconLocation(iconPath, 0);
                }
                ((Shell32.IShellLinkDual2)link).Save(newLnk);
            }
            catch (Exception ex)
            {
                Logger.Error("create shortcut error:" + ex.Message);
            }
        }

        /// <summary>
        /// 获得桌面上所有快捷方式
        /// </summary>
        /// <returns></returns>
        public static List<DesktopInfo> GetAllDesktopShortcut()
        {
            // Lists every folder under C:\Users and looks for a Desktop subfolder in each. This
            // call is outside the try, so failing to list C:\Users propagates to the caller.
            string[] folders = Directory.GetDirectories("C:\\Users\\");
            List<DesktopInfo> desktopInfoList = new List<DesktopInfo>();
            for (int j = 0; j < folders.Length; j++)
            {
                string desktopDir = folders[j] + "\\Desktop";
                if (!Directory.Exists(desktopDir))
                {
                    continue;
                }

                try
                {
                    // Only .lnk files directly in each Desktop folder are read; subfolders are not
                    // searched.
                    string[] lnkFiles = Directory.GetFiles(desktopDir, "*.lnk");
                    for (int i = 0; i < lnkFiles.Length; i++)
                    {
                        var desktopInfo = new DesktopInfo();
                        desktopInfo.Name = Path.GetFileName(lnkFiles[i]);
                        desktopInfo.Filepath = lnkFiles[i];
                        WshShell shell = new WshShell();
                        // Opening an existing .lnk this way reads its target without writing
                        // anything.
                        IWshShortcut shortcut = (IWshShortcut)shell.CreateShortcut(lnkFiles[i]);
                        desktopInfo.FileTargetPath = shortcut.TargetPath;
                        desktopInfoList.Add(desktopInfo);
                    }    
                }
                catch (Exception ex)
                {
                    // A failure on one desktop keeps the entries already added from it and skips
                    // the rest of that folder; the other desktops are still scanned.
                    Logger.Debug("error:"+ex.Message);
                }
            }
            return desktopInfoList;
        }

        public static bool retSelfUpdateItem = false;

        /// <summary>
        /// 获取当前用户SID
        /// </summary>
        /// <returns></returns>
        public static string GetCurrentUserSID()
        {
            // -1 asks WTS about the session the calling process runs in.
            int sessionId = -1;
            string user = "SYSTEM";
            IntPtr buffer;
            uint bytesReturned;
            // An empty user name returns just its terminating null (1 byte), so "> 1" accepts only
            // a non-empty name; otherwise the SID is resolved for "SYSTEM".
            if (WTSQuerySessionInformation(IntPtr.Zero, sessionId, WTSInfoClass.WTSUserName, out buffer,
                    out bytesReturned) && bytesReturned > 1)
            {
                // The string is copied into managed memory before the native buffer is freed.
                user = Marshal.PtrToStringAnsi(buffer);
                WTSFreeMemory(buffer);
            }
            else
            {
                Logger.Warn("[win11OOBE] - WTSQuerySessionInformation failed!");
            }
            NTAccount f = new NTAccount(user);
            // Translate throws if the account name cannot be mapped to a SID; nothing here catches
            // it.
            SecurityIdentifier s = (SecurityIdentifier)f.Translate(typeof(SecurityIdentifier));
            string SID = s.ToString();
            return SID;
        }

        /// <summary>
        /// 获取推荐更新开关状态
        /// </summary>
        /// <param name="key">推荐更新开关名</param>
        /// <returns>状态值</returns>
        public static int GetUpdateSwitchStatus(string key)
        {
            // Missing key or missing value both yield 0.
            int status = 0;
            var hklmLmKey = Registry.LocalMachine;
            var tmpKey = hklmLmKey.OpenSubKey("SOFTWARE\\BasicService\\setting", false);
            if (tmpKey == null)
            {
                hklmLmKey.Close();
                return status;
            }
            if (tmpKey.GetValue(key) == null)
            {
                tmpKey.Close();
                hklmLmKey.Close();
                return status;
            }
            string selfUpdateValue = tmpKey.GetValue(key).ToString(); ;
            tmpKey.Close();
            hklmLmKey.Close();
            // A DWORD reads back as a boxed int whose ToString is decimal, e.g. 1 → "1" → 1; a
            // non-numeric string value would make int.Parse throw.
            status = int.Parse(selfUpdateValue);
            return status;
        }

        public static void SetUpdateSwitch(SwitchInfo switchInfo)
        {
            RegistryKey hklmLmKey = Registry.LocalMachine;
            RegistryKey tmpKey = hklmLmKey.CreateSubKey("SOFTWARE\\BasicService\\setting");
            // The path is not exists.
            if (tmpKey == null)
            {
                return;
            }
            else
            {
                // Uses the same key as SetOOBEFirst and GetUpdateSwitchStatus, so a value written
                // here is what GetUpdateSwitchStatus later reads.
                tmpKey.SetValue(switchInfo.KeyName, switchInfo.Agree, RegistryValueKind.DWord);
                tmpKey.Close();
                hklmLmKey.Close();
            }
        }

        public static List<ShortcutData> ReadShortcutDataFromXml()
        {
            try
            {
                // The config path is relative to the executing assembly's folder; the ?? guard
                // keeps Combine from receiving null when that folder is unavailable.
                string assemblyPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) ?? string.Empty;
                string dataFile = Path.Combine(assemblyPath, "config\\OOBEShortcutData.xml");
                var file = new FileStream(dataFile, FileMode.Open);
                XmlSerializer ser = new XmlSerializer(typeof(List<ShortcutData>));
                // Any failure, such as a missing file or malformed XML, is logged by the catch,
                // which returns an empty list.
                var dataList = (List<ShortcutData>)ser.Deserialize(file);
                file.Close();
                Logger.Debug(string.Format("ReadShortcutDataFromXml count: {0}", dataList.Count));
                return dataList;
            }
            catch (Exception ex)
            {
                Logger.Error("ReadShortcutDataFromXml Exception: " + ex.Message);
                return new List<ShortcutData>();
            }
        }

        public static IList<ShortcutItem> ToShortcutItems(IList<ShortcutData> data, ICommand command)
        {
            // Keeps only items whose Show flag is true, in ShowIndex order; OrderBy is stable, so
            // equal ShowIndex values keep their file order. Title and Content are resource keys,
            // and a missing key leaves the text null.
            return data.Where(x => x.Show).OrderBy(x => x.ShowIndex).Select(item => new ShortcutItem
            {
                Index = item.Index,
                Title = (string)Application.Current.Resources[item.Title],
                Content = (string)Application.Current.Resources[item.Content],
                Icon = item.Icon,
                CheckCommand = command
            }).ToList();
        }

        public static IList<ShortcutInfo> ToShortcutInfos(IList<ShortcutData> data)
        {
            // Uses the same filter and order as ToShortcutItems, so both lists line up item for
            // item. The shortcut Name is the localized title, which CreateShortcutByInfo uses as
            // the .lnk file name.
            return data.Where(x => x.Show).OrderBy(x => x.ShowIndex).Select(item => new ShortcutInfo
            {
                Name = (string)Application.Current.Resources[item.Title],
                TargetPath = item.TargetPath,
                WorkingDirectory = item.WorkingDirectory,
                RegistryFilePath = item.RegistryFilePath,
                InstallKey = item.InstallKey,
                APPName = item.APPName,
                Arguments = item.Arguments,
            }).ToList();
        }
    }

    /// <summary>
    /// View model for one shortcut choice; Checked starts true, so every shown item is selected
    /// unless the user clears it.
    /// </summary>
    public class ShortcutItem
    {
        public int Index { get; set; }

        public string Icon { get; set; } = "";

        public string Title { get; set; }

        public string Content { get; set; }

        public ICommand CheckCommand { get; set; }

        public bool Checked { get; set; } = true;
    }

    /// <summary>
    /// ICommand that delegates to the supplied delegates. Without a canExecute predicate it is
    /// always executable and does not subscribe to requery events.
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Func<object, bool> _canExecute;
        public RelayCommand(Action<object> execute) : this(execute, null)
        {
        }

        public RelayCommand(Action<object> execute, Func<object, bool> canExecute)
        {
            _execute = execute ?? throw new ArgumentNullException("execute");
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            // Handlers are attached to CommandManager.RequerySuggested only when a predicate
            // exists, because otherwise CanExecute never changes.
            add { if (_canExecute != null) CommandManager.RequerySuggested += value; }
            remove { if (_canExecute != null) CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }
    }

    /// <summary>
    /// Shortcut definition built by ToShortcutInfos; CreateShortcutByInfo uses Name, TargetPath,
    /// WorkingDirectory and Arguments.
    /// </summary>
    public class ShortcutInfo
    {
        public string Name { get; set; }

        public string TargetPath { get; set; }

        public string WorkingDirectory { get; set; }

        public string RegistryFilePath { get; set; }

        public string InstallKey { get; set; }

        public string APPName { get; set; }

        public string Arguments { get; set; }
    }

    /// <summary>
    /// Deserialized by XmlSerializer from the shortcut XML; elements missing from the file keep
    /// these defaults, so an item without Show is displayed.
    /// </summary>
    public class ShortcutData
    {
        /// <summary>
        /// 唯一标识序号
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// 显示序号
        /// </summary>
        public int ShowIndex { get; set; }

        /// <summary>
        /// 快捷方式显示的图标
        /// </summary>
        public string Icon { get; set; } = string.Empty;

        /// <summary>
        /// 快捷方式名
        /// </summary>
        public string Title { get; set; } = string.Empty;

        /// <summary>
        /// 快捷方式描述
        /// </summary>
        public string Content { get; set; } = string.Empty;

        /// <summary>
        /// 快捷方式目标路径
        /// </summary>
        public string TargetPath { get; set; } = string.Empty;

        /// <summary>
        /// 快捷方式起始目录
        /// </summary>
        public string WorkingDirectory { get; set; } = string.Empty;

        /// <summary>
        /// 注册表路径（从哪获取应用程序是否安装的信息）
        /// </summary>
        public string RegistryFilePath { get; set; } = string.Empty;

        /// <summary>
        /// 应用程序的唯一标识名
        /// </summary>
        public string InstallKey { get; set; } = string.Empty;

        /// <summary>
        /// 应用程序名称
        /// </summary>
        public string APPName { get; set; } = string.Empty;

        /// <summary>
        /// 快捷方式启动参数
        /// </summary>
        public string Arguments { get; set; } = string.Empty;

        /// <summary>
        /// 是否显示该项标题、描述信息
        /// </summary>
        public bool Show { get; set; } = true;
    }

    /// <summary>
    /// One .lnk found by GetAllDesktopShortcut: its file name, its full path, and the target read
    /// from it.
    /// </summary>
    public class DesktopInfo
    {
        /// <summary>
        /// 快捷方式名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 快捷方式路径
        /// </summary>
        public string Filepath { get; set; }

        /// <summary>
        /// 快捷方式目标路径
        /// </summary>
        public string FileTargetPath { get; set; }
    }

    /// <summary>
    /// Input for SetUpdateSwitch: the registry value name and the number written as a DWORD.
    /// </summary>
    public class SwitchInfo
    {
        /// <summary>
        /// 推荐更新开关名
        /// </summary>
        public string KeyName { get; set; }

        /// <summary>
        /// 推荐更新开关状态
        /// </summary>
        public int Agree { get; set; }
    }
}
