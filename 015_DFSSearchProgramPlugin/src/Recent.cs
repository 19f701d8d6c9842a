/*
 * Collects the documents a given program recently opened, using the current user's Recent shortcut
 * folder and Explorer's per-user registry records. GetRecentTypeFile is the entry point.
 * GetExetionWithProgram maps each program to the extensions whose latest open-with choice it is.
 * GetFullFileName reads the document names recorded for those extensions. GetRecentFile keeps only
 * the Recent shortcuts whose names match, resolves them to existing files and returns them keyed
 * by full path. The result is sorted newest first by last-write time, filtered to the extension
 * list and deduplicated. Each call builds fresh collections, so no state carries over between
 * calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Windows.Input;
using Microsoft.Win32;
using FenlaNor.Infrastructure.Helper;
using DFSSearchPluginCommonModle;
using System.Windows;
using System.Windows.Controls;

namespace DFSSearchProgramPlugin
{
    public class Recent
        {
        /// <summary>
        /// Buffer length in characters handed to the native link resolver.
        /// </summary>
        const int MAX_PATH_SIZE = 1024;
        /// <summary>
        /// Native shortcut resolver that receives a pre-sized text buffer and its length; only
        /// GetTargetPath calls it, while the recent-file lookup resolves links through
        /// WScript.Shell instead.
        /// </summary>
        [DllImport("LibDFSSearch.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern void GetLinkTarget([MarshalAs(UnmanagedType.LPWStr)] string lnkPath, [MarshalAs(UnmanagedType.LPWStr)] string targetPath, [MarshalAs(UnmanagedType.I4)] int len);

        
        Dictionary<string, FileList> dic = new Dictionary<string, FileList>();
        /// <summary>
        /// 快捷方式中，真实指向的类型
        /// </summary>
        public Dictionary<string, FileTypeEnum> fileTypeMap = new Dictionary<string, FileTypeEnum>
        {
            { ".doc",FileTypeEnum.WORD_TYPE},
            { ".docx",FileTypeEnum.WORD_TYPE},
            { ".xls",FileTypeEnum.EXCEL_TYPE},
            { ".xlsx",FileTypeEnum.EXCEL_TYPE},
            { ".ppt",FileTypeEnum.PPT_TYPE},
            { ".pptx",FileTypeEnum.PPT_TYPE},
        };
        /// <summary>
        /// 根据LINK文件返回真实文件路径
        /// </summary>
        /// <param name="lnkPath"></param>
        /// <returns></returns>
        public static string GetTargetPath(string lnkPath)
        {
            // The buffer starts as MAX_PATH_SIZE null characters, so trimming trailing nulls
            // leaves only the text the native call produced, or an empty string if it produced
            // none.
            string targetPath = new string('\0', MAX_PATH_SIZE);
            GetLinkTarget(lnkPath, targetPath, MAX_PATH_SIZE);
            return targetPath.TrimEnd('\0');
        }

        /// <summary>
        /// 获取最近打开过的文档
        /// </summary>
        /// <param name="programName">最近打开软件的名字 : word, wps...</param>
        /// <param name="typeList">最近打开软件的后缀 : .doc, .docx, .xlsx, .xls</param>
        /// <returns>Dictionary<string, FileList></returns>
        public Dictionary<string, FileList> GetRecentFile(string programName, List<string> typeList)
        {
            // Recent holds the shell's shortcuts to recently used items; GetFiles with a pattern
            // only searches this folder, not its subfolders.
            DirectoryInfo folder = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.Recent));

            var files = folder.GetFiles("*.lnk");
            Dictionary<string, FileList> resList = new Dictionary<string, FileList>();

            Dictionary<string, string> fileNameList = new Dictionary<string, string>();
            // Keys are Recent-folder paths and values are bare recorded names such as report.docx;
            // only the values are used below.
            fileNameList = GetFullFileName(typeList);

            var files_new = new ConcurrentBag<string>();

            Parallel.ForEach(files, file =>
            {
                // A shortcut is kept when its name minus .lnk occurs inside any recorded name,
                // e.g. report.docx.lnk gives report.docx, which matches a recorded report.docx;
                // matching is by substring and case-sensitive.
                if (fileNameList.Values.ToList().Exists(t => t.Contains(Path.GetFileNameWithoutExtension(file.Name)))
                    || fileNameList.Values.ToList().Exists(t => t.Equals(Path.GetFileNameWithoutExtension(file.Name))))
                {
                    files_new.Add(file.FullName);
                }
            });

            // Resolves each kept shortcut on the thread pool; GetShortcutTargetFilePath returns an
            // empty string on failure, which File.Exists rejects, so broken or unresolvable
            // shortcuts are dropped.
            Parallel.ForEach(files_new, file =>
               {
                   string temp = GetShortcutTargetFilePath(file);

                   if (File.Exists(temp))
                   {
                       FileInfo existfi = new FileInfo(temp);
                       // FullFilePath and TargetFilePath both hold the resolved target, not the
                       // shortcut path, and ModifyDate is the target's UTC last-write time used
                       // later for ordering.
                       FileList existFileInfo = new FileList()
                       {
                           ModifyDate = existfi.LastWriteTimeUtc,
                           FullFilePath = existfi.FullName,
                           TargetFilePath = existfi.FullName,
                           FileType = existfi.Extension
                       };

                       // Dictionary is not thread-safe, so the lock serializes writes. If two
                       // shortcuts resolve to the same file, the entry is simply overwritten.
                       lock (resList)
                       {
                           resList[existfi.FullName] = existFileInfo;
                       }
                   }
               });

            // Empty when no registry names were found, when no shortcut matched, or when no target
            // exists.
            return resList;
        }

        /// <summary>
        /// 获取最近的使用软件打开文件
        /// </summary>
        /// <param name="programName"></param>
        /// <returns></returns>
        public List<string> GetRecentTypeFile(string programName)
        {
            // Built anew from the registry on every call; its keys are lowercased program values.
            Dictionary<string, List<string>> programExetionMap = GetExetionWithProgram();
            List<string> resList = new List<string>();

            // The lookup is case-sensitive against lowercased keys, so a programName with capitals
            // finds nothing and yields an empty list.
            if (!programExetionMap.Keys.Contains(programName))
            {
                return resList;
            }
            List<string> typelist = programExetionMap[programName];

            // Orders newest first by the target's last-write time, so the returned list keeps that
            // order through the filters below.
            List<FileList> recentList = new List<FileList>(GetRecentFile(programName, typelist).Values.ToList()).ToList().OrderByDescending(r => r.ModifyDate).ToList();


            List<string> fileList = new List<string>();
            foreach (var temp in recentList)
            {
                // Rechecks existence because files may vanish after GetRecentFile ran, and
                // excludes directories that shortcuts may point to.
                if (!Directory.Exists(temp.TargetFilePath) && File.Exists(temp.TargetFilePath))
                {
                    fileList.Add(temp.TargetFilePath);
                }
            }

            // Path.GetExtension keeps the leading dot, so this only matches when the extensions
            // from the registry also carry it; comparison is on the lowercased extension.
            resList = fileList.FindAll(r => typelist.Contains(Path.GetExtension(r).ToLower()));

            // Distinct keeps the first occurrence, so the newest-first order is preserved.
            resList = resList.Distinct().ToList();
            return resList;
        }

        /// <summary>
        ///  获取文件后缀名和Program
        ///  根据用户打开某个后缀文件时让其选择使用什么软件进行打开的记录获取
        /// </summary>
        /// <returns>key:processtext value:ext</returns>
        public Dictionary<string, List<string>> GetExetionWithProgram()
        {
            // Maps a lowercased program value to lowercased extensions; empty if the FileExts key
            // is missing.
            Dictionary<string, List<string>> programExetionMap = new Dictionary<string, List<string>>();

            var userKey = Registry.CurrentUser;
            string subkeyName = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\FileExts";
            RegistryKey userKey_SubKey = userKey.OpenSubKey(subkeyName);

            if (userKey_SubKey == null)
            {
                Logger.Debug("Registry Key is null!");
                return programExetionMap;
            }

            string[] extList = userKey_SubKey.GetSubKeyNames();
            foreach (string ext in extList)
            {
                // Opened from the root user key with the full path rather than from
                // userKey_SubKey; extensions without an OpenWithList subkey or MRUList value are
                // skipped.
                RegistryKey subKey = userKey.OpenSubKey(subkeyName + "\\" + ext + "\\OpenWithList");
                if (subKey != null && subKey.GetValueNames().Contains("MRUList"))
                {
                    // The first character of MRUList names the value holding the most recent
                    // choice. For example, MRUList "ba" reads value "b". Only that first entry is
                    // used, so each extension maps to at most one program.
                    string MruList = subKey.GetValue("MRUList").ToString();
                    object mruValue = MruList.Length > 0 ? subKey.GetValue(MruList[0].ToString()) : null;
                    if (mruValue == null)
                    {
                        continue;
                    }
                    string process_str = mruValue.ToString().ToLower();
                    if (programExetionMap.ContainsKey(process_str))
                    {
                        // Several extensions can share one program, e.g. .doc and .docx both
                        // appending to the same list.
                        programExetionMap[process_str].Add(ext.ToLower());
                    }
                    else
                    {
                        List<string> exetionList = new List<string>();
                        exetionList.Add(ext.ToLower());
                        programExetionMap.Add(process_str, exetionList);
                    }
                }
            }
            return programExetionMap;
        }

        /// <summary>
        /// Reads Explorer's RecentDocs records for each extension in typeList and returns
        /// Recent-folder path to recorded file name; it is empty if the RecentDocs key is missing.
        /// </summary>
        public Dictionary<string, string> GetFullFileName(List<string> typeList)
        {
            string lnk_Folder = Environment.GetFolderPath(Environment.SpecialFolder.Recent);

            var userKey = Registry.CurrentUser;
            string subkeyName = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\RecentDocs";

            RegistryKey userKey_SubKey = userKey.OpenSubKey(subkeyName);
            Dictionary<string, string> fileNameList = new Dictionary<string, string>();

            if (userKey_SubKey == null)
            {
                Logger.Debug("Open registrykey error, registrykey is null!");
                return fileNameList;
            }

            foreach (string extKey in typeList)
            {
                // An extension with no RecentDocs subkey contributes nothing.
                RegistryKey subKey = userKey.OpenSubKey(subkeyName + "\\" + extKey);
                if (subKey != null)
                {
                    subKey.GetValueNames().ToList().ForEach(r =>
                    {
                        try
                        {
                            // The cast throws for non-binary values; that, and a duplicate key in
                            // Add below, land in the catch, which logs and moves on to the next
                            // value.
                            string get_data_str = ConvertBytes((byte[])subKey.GetValue(r));

                            if (get_data_str.Contains(extKey))
                            {
                                // The name is cut right after the first occurrence of the
                                // extension, e.g. decoded text report.docx followed by other bytes
                                // becomes report.docx; the check is case-sensitive.
                                int start_index = get_data_str.IndexOf(extKey, 0);

                                string fileNameWithExt = get_data_str.Remove(start_index + extKey.Length);

                                fileNameList.Add(Path.Combine(lnk_Folder, fileNameWithExt), fileNameWithExt);
                            }
                        }
                        catch
                        {
                            Logger.Debug("get full filename error!");
                        }
                    });

                }
            }
            return fileNameList;
        }

        /// <summary>
        /// Decodes registry bytes as UTF-16 little-endian text with every null character removed,
        /// so embedded separators vanish and strings run together.
        /// </summary>
        private string ConvertBytes(byte[] data)
        {


            string resToString = System.Text.Encoding.Default.GetString(data);
            try
            {
                // This result replaces the default-encoding one; the default-encoding text is only
                // returned if UTF-16 decoding throws.
                resToString = System.Text.Encoding.Unicode.GetString(data);
                //去除原来的字符串中的\0
                resToString = resToString.Replace("\0", string.Empty);
                return resToString;
            }
            catch
            {
                Logger.Debug("convert error");
                return resToString;
            }
        }


        // 从快捷方式获取原始路径
        public static string GetShortcutTargetFilePath(string shortcutFilename)
        {
            string path = "";
            try
            {
                // Late-binds the WScript.Shell COM object through reflection and reads the
                // shortcut's TargetPath; any failure is logged and the empty default is returned.
                Type t = Type.GetTypeFromProgID("WScript.Shell");
                object p = Activator.CreateInstance(t);
                object shortcutObject = t.InvokeMember("CreateShortCut", System.Reflection.BindingFlags.InvokeMethod, null, p, new object[] { shortcutFilename });
                path = shortcutObject.GetType().InvokeMember("TargetPath", System.Reflection.BindingFlags.GetProperty, null, shortcutObject, null) as string;
            }
            catch
            {
                Logger.Debug("Shortcuts do not end in .lnk or .url, " + shortcutFilename);
            }

            return path;
        }
        }
}
