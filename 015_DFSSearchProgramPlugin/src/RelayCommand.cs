/*
 * Wraps a delegate as a WPF ICommand and gathers static helpers that launch, elevate, reveal,
 * uninstall and drag programs listed by the plugin. Methods taking ProgramInfo dispatch on
 * ProgramType. System entries use RunPath, or a path from ProgramPluginView.SystemToolSetPath when
 * revealing. UWP entries use ProgramID or FilePath. All other entries use FilePath. Most launch
 * helpers catch exceptions and only log them, so callers get no failure signal. The admin
 * fallbacks, however, call Process.Start again unguarded.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Windows.Input;
using System.ComponentModel;
using Microsoft.Win32;
using FenlaNor;
using FenlaNor.Infrastructure.Helper;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Plugin.Program.Programs;
using ProgramType = FenlaNor.ProgramType;

namespace DFSSearchProgramPlugin
{
    public class RelayCommand : ICommand
    {
        /// <summary>
        /// Opens an Explorer window on the folder ID list and selects the given child items; called
        /// only from ShowFileInExplorer.
        /// </summary>
        [DllImport("shell32.dll")]
        static extern int SHOpenFolderAndSelectItems(IntPtr pidlFolder, uint cidl, [MarshalAs(UnmanagedType.LPArray)]
IntPtr[] apidl, uint dwFlags);

        /// <summary>
        /// Converts a path into a shell item ID list allocated with the COM task allocator, which
        /// the caller must free with Marshal.FreeCoTaskMem.
        /// </summary>
        [DllImport("shell32.dll")]
        static extern void SHParseDisplayName([MarshalAs(UnmanagedType.LPWStr)]
string name, IntPtr bindingContext, [Out]
out IntPtr pidl, uint sfgaoIn, [Out]
out uint psfgaoOut);

        private readonly Action<object> mAction;
        /// <summary>
        /// Environment-variable form of the Control Panel executable's path, expanded by the
        /// parameterless OpenDirectory.
        /// </summary>
        public static string controlPath = @"%SystemRoot%\System32\control.exe";

        private const int ERROR_CANCELLED = 1223; //Error code for Operation being cancelled 

        /// <summary>
        /// Native helper that writes a shortcut at outPath pointing to path; Drag aborts when it
        /// returns false.
        /// </summary>
        [DllImport("LibDFSSearch.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool CreatLinkFile([MarshalAs(UnmanagedType.LPWStr)] string path, [MarshalAs(UnmanagedType.LPWStr)] string outPath);
        
    
        public RelayCommand(Action<object> action)
        {
            mAction = action;
        }

        /// <summary>
        /// Always executable, so the empty CanExecuteChanged accessors below never need to raise
        /// anything.
        /// </summary>
        public virtual bool CanExecute(object parameter)
        {
            return true;
        }
        public event EventHandler CanExecuteChanged { add { } remove { } }

        /// <summary>
        /// With a null action the command does nothing.
        /// </summary>
        public virtual void Execute(object parameter)
        {
            this.mAction?.Invoke(parameter);
        }

        /// <summary>
        /// Both paths are made absolute and parsed to ID lists; if the folder cannot be parsed
        /// nothing opens, and if only the file fails the folder list is still freed without opening
        /// a window.
        /// </summary>
        public static void ShowFileInExplorer(string folderPath, string filePath)
        {
            SHParseDisplayName(Path.GetFullPath(folderPath), IntPtr.Zero, out var dirIdl, 0, out _);
            if (dirIdl != IntPtr.Zero)
            {
                SHParseDisplayName(Path.GetFullPath(filePath), IntPtr.Zero, out var fileIdl, 0, out _);
                if (fileIdl != IntPtr.Zero)
                {
                    var fileArray = new[] { fileIdl };
                    SHOpenFolderAndSelectItems(dirIdl, (uint)fileArray.Length, fileArray, 0);
                    Marshal.FreeCoTaskMem(fileIdl);
                }

                Marshal.FreeCoTaskMem(dirIdl);
            }
        }

        /// <summary>
        /// 文件打开方式判断
        /// </summary>
        /// <param name="programInfo"></param>
        public static void OpenFile(ProgramInfo programInfo)
        {
            // System entries launch their RunPath, UWP entries go through app activation by
            // ProgramID, and every other type launches FilePath.
            if (programInfo.ProgramType == ProgramType.ProgramTypeEnum.System)
            {
                OpenFile(programInfo.RunPath);
            }
            else if (programInfo.ProgramType == ProgramType.ProgramTypeEnum.UWP)
            {
                Launch(programInfo.ProgramID);
            }
            else
            {
                OpenFile(programInfo.FilePath);
            }
        }

        /// <summary>
        /// 文件打开
        /// </summary>
        /// <param name="filePath"></param>
        public static void OpenFile(string filePath)
        {
            try
            {
                // Shell-executes the path with its parent folder as working directory; a root path
                // has no parent, so GetParent returns null and the resulting exception is logged
                // like any launch failure.
                Process.Start(new ProcessStartInfo
                {
                    FileName = filePath,
                    WorkingDirectory = Directory.GetParent(filePath).FullName
                });
            }
            catch (Exception exp)
            {
                Logger.Error("process start exception");
            }
        }

        /// <summary>
        /// 文件打开
        /// </summary>
        /// <param name="info"></param>
        public static void OpenFile(ProcessStartInfo info)
        {
            try
            {
                // Clearing Verb undoes a runas left on a reused ProcessStartInfo, so this overload
                // never elevates.
                info.Verb = "";
                Process.Start(info);
            }
            catch (Exception exp)
            {
                Logger.Error("process start exception");
            }
        }

        /// <summary>
        /// Launches the UWP application referenced by ID via the app activation helper class.
        /// </summary>
        /// <param name="ID">The app user model ID of the target application.</param>
        public static void Launch(string ID)
        {
            // The manager is created on the calling thread and activation runs on the thread pool,
            // so Launch returns at once; the process id is discarded and failures are only logged.
            ApplicationActivationHelper.ApplicationActivationManager appManager = new ApplicationActivationHelper.ApplicationActivationManager();
            Task.Run(() => 
            {
                try
                {
                    appManager.ActivateApplication(
                       ID,
                       "",
                       ApplicationActivationHelper.ActivateOptions.None,
                       out uint unusedPid
                    );
                }
                catch (Exception exp)
                {
                    string message_1 = "Plugin: Program";
                    string message_2 = "Can't start UWP: " + ID;
                    Logger.Error("process start exception, error:" + message_1 + ": " + message_2);
                }
            });
        }

        /// <summary>
        /// Same dispatch as OpenFile(ProgramInfo); UWP entries are activated normally, without
        /// elevation.
        /// </summary>
        public static void OpenFileAsAdmin(ProgramInfo programInfo)
        {
            if (programInfo.ProgramType == ProgramType.ProgramTypeEnum.System)
            {
                OpenFileAsAdmin(programInfo.RunPath);
            }
            else if (programInfo.ProgramType == ProgramType.ProgramTypeEnum.UWP)
            {
                Launch(programInfo.ProgramID);
            }
            else
            {
                OpenFileAsAdmin(programInfo.FilePath);
            }
        }


        //以管理员身份打开选中的软件
        public static void OpenFileAsAdmin(ProcessStartInfo info)
        {
            try
            {
                info.Verb = "runas"; //在Win10下会以管理员身份弹框
                Process.Start(info);
            }
            catch (Win32Exception ex)
            {
                // ERROR_CANCELLED means the user declined the UAC prompt, and nothing further is
                // started. Other Win32 errors retry with the same info, without elevation.
                if (ex.NativeErrorCode != ERROR_CANCELLED)
                {
                    // The retry mutates the caller's ProcessStartInfo, leaving its Verb empty
                    // after the call.
                    info.Verb = "";
                    Process.Start(info);
                }
            }
            catch (Exception exp)
            {
                // Any other failure retries with the info still set to runas; an exception from
                // this retry propagates to the caller.
                Process.Start(info);
                Logger.Error("OpenFileAsAdmin failed, ex.Message:" + exp.Message);
            }
        }

        /// <summary>
        /// Non-.lnk paths, matched case-sensitively, pass through with no arguments, and null
        /// becomes an empty string. A shortcut to an executable yields its target and arguments,
        /// e.g. Tool.lnk to tool.exe with -v gives tool.exe and -v. A shortcut to anything else,
        /// e.g. a .pdf, keeps the shortcut path itself.
        /// </summary>
        private static void GetLnkTargetInfo(string lnkPath, out string realPath, out string args)
        {
            if (lnkPath == null || !lnkPath.EndsWith(".lnk"))
            {
                realPath = lnkPath == null ? "" : lnkPath;
                args = "";
                return;
            }
            dynamic shell = Activator.CreateInstance(Type.GetTypeFromProgID("WScript.Shell"));
            var shortcut = shell.CreateShortcut(lnkPath);
            realPath = shortcut.TargetPath;
            if (!realPath.ToLower().EndsWith(".exe"))
            {
                realPath = lnkPath;
                args = "";
                return;
            }
            args = shortcut.Arguments;
        }


        //以管理员身份打开选中的软件
        public static void OpenFileAsAdmin(string filePath)
        {
            // Blank input is logged and ignored before any shell or COM work.
            if(filePath == null || filePath.Equals(""))
            {
                Logger.Warn("open file path is blank");
                return;
            }
            try
            {
                string realPath ="";
                string args ="";
                GetLnkTargetInfo(filePath, out realPath, out args);

                // WorkingDirectory comes from the original path, so for a shortcut it is the
                // shortcut's folder, not the target's.
                Process.Start(new ProcessStartInfo
                {
                    FileName = realPath,
                    WorkingDirectory = Directory.GetParent(filePath).FullName,
                    Verb = "runas", //在Win10下会以管理员身份弹框
                    Arguments =args
                });
                Logger.Debug("OpenFileAsAdmin SUCCESS");
            }
            catch (Win32Exception ex)
            {
                // A cancelled UAC prompt ends the call quietly; other Win32 errors reopen the
                // original path unelevated, and failures of that reopen propagate.
                if (ex.NativeErrorCode != ERROR_CANCELLED)
                {
                    //可能用户确实没有管理员权限，直接用正常的权限打开
                    Process.Start(new ProcessStartInfo
                    {
                        FileName = filePath,
                        WorkingDirectory = Directory.GetParent(filePath).FullName
                    });
                    Logger.Debug("OpenFileAsAdmin failed_ex, ex.Message:" + ex.Message);
                }
            }
            catch (Exception exp)
            {
                // Also reached when reading the shortcut through COM fails, falling back to a
                // normal launch of the original path.
                Process.Start(new ProcessStartInfo
                {
                    FileName = filePath,
                    WorkingDirectory = Directory.GetParent(filePath).FullName
                });
                Logger.Error("OpenFileAsAdmin failed, ex.Message:" + exp.Message);
            }
        }

        /// <summary>
        /// 打开目录
        /// </summary>
        /// <param name="FilePath"></param>
        public static void OpenDirectory(string FilePath) 
        {
            try
            {
                // Opens the containing folder in Explorer with the file selected rather than
                // starting the file.
                ShowFileInExplorer(Directory.GetParent(FilePath).FullName, FilePath);
            }
            catch (Exception exp)
            {
                Logger.Error("process start exception");
            }
        }

        public static void OpenDirectory()
        {
            try
            {
                // Reveals control.exe inside the expanded System32 folder.
                string envPath = Environment.ExpandEnvironmentVariables(controlPath);
                ShowFileInExplorer(Directory.GetParent(envPath).FullName, envPath);
            }
            catch (Exception exp)
            {
                Logger.Error("process start exception");
            }
                
        }
        /// <summary>
        /// 打开UWP设置目录（传入URI即可打开对应目录）
        /// </summary>
        /// <param name="FilePath"></param>
        public static void OpenDirectoryUWP(string FilePath)
        {
            try
            {
                // Shell-executes the value, so a URI is handed to its registered handler; any
                // failure is logged without detail.
                Process.Start(new ProcessStartInfo
                {
                    FileName = FilePath,
                    WorkingDirectory = Directory.GetParent(FilePath).FullName
                });
            }
            catch
            {
                Logger.Error("OpenDirectoryUWP failed exception");
            }
        }

        public static void OpenFloderUWP(string filePath) 
        {
            try
            {
                // Same launch as OpenDirectoryUWP but logs the exception message;
                // OpenDirectory(ProgramInfo) uses it for UWP entries.
                Process.Start(new ProcessStartInfo
                {
                    FileName = filePath,
                    WorkingDirectory = Directory.GetParent(filePath).FullName
                });
            }
            catch (Exception ex)
            {
                Logger.Error("OpenFloderUWP failed, ex.Message:" + ex.Message);
            }
        }
       

        /// <summary>
        /// 打开文件所在目录
        /// </summary>
        /// <param name="programInfo"></param>
        public static void OpenDirectory(ProgramInfo programInfo) 
        {
            if (programInfo.ProgramType == ProgramType.ProgramTypeEnum.System)
            {
                // System entries are revealed at the path SystemToolSetPath derives from FilePath
                // rather than at FilePath itself.
                OpenDirectory(ProgramPluginView.SystemToolSetPath(programInfo.FilePath));
            }
            else if (programInfo.ProgramType == ProgramType.ProgramTypeEnum.UWP)
            {
                OpenFloderUWP(programInfo.FilePath);
            }
            else
            {
                OpenDirectory(programInfo.FilePath);
            }
            
        }
        /// <summary>
        /// 卸载
        /// </summary>
        public static void Uninstall() 
        {
            try
            {
                // Shell-executes the ms-settings:appsfeatures URI, opening the Windows Settings
                // list of installed apps instead of removing anything directly.
                Process.Start(new ProcessStartInfo
                {
                    FileName = "ms-settings:appsfeatures",
                });
            }
            catch (Exception ex)
            {
                Logger.Error("process start exception");
            }
        }
        /// <summary>
        /// 拖拽后绑定值
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public static void Drag(object sender,MouseEventArgs e) 
        {
            ListViewItem listViewItem = sender as ListViewItem;
            ProgramInfo item = (sender as ListViewItem)?.DataContext as ProgramInfo;
            // System entries cannot be dragged; every other entry is dragged as a freshly created
            // shortcut.
            if (item.ProgramType == ProgramType.ProgramTypeEnum.System)
            {
                return;
            }
            // The shortcut goes to the user's temp folder named after the item, e.g. FileName Calc
            // gives Calc.lnk there, replaced or reused on each drag as the native helper decides.
            string targetPath = System.IO.Path.GetTempPath() + item.FileName + ".lnk";
            if (!CreatLinkFile(item.FilePath, targetPath))
            {
                return;
            }
            
            string[] dragValue = new string[] { targetPath };
            DataObject data = new DataObject(DataFormats.FileDrop, dragValue);
            // DoDragDrop blocks until the drop finishes or is cancelled, so the report below runs
            // once per drag, whatever its outcome.
            DragDrop.DoDragDrop(listViewItem, data, DragDropEffects.Move);

            HWDataReporter.ReportTypeShowAllActionTimes("local", "drag", "apps", "");
        }
    }
}
