/*
 * Runs as a helper process that answers driver-version requests arriving through the native
 * HwDriverWrapper library. Main hands a ManualResetEvent to the IPCHelper singleton, asks the
 * native side to verify the caller, and returns at once if that fails. Otherwise a background
 * thread registers two managed callbacks with the native library, and the main thread blocks on
 * the event. Each query callback loads a managed assembly by path, calls its version method
 * through reflection and replies with the result. The quit callback sets the event, which lets
 * Main return and the process end.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using static HwDriverVersionQueryCSharp.IPCHelper;

namespace HwDriverVersionQueryCSharp
{
    class HwDriverVersionQueryCSharp
    {
        private static HwDriverVersionQueryCSharp instance;

        private HwDriverVersionQueryCSharp()
        {
        }

        /// <summary>
        /// Creates the single instance on the first call and returns that same object on every
        /// later call.
        /// </summary>
        public static HwDriverVersionQueryCSharp GetInstance()
        {
            if (instance == null)
            {
                instance = new HwDriverVersionQueryCSharp();
            }
            return instance;
        }
    }

    class Program
    {
        /// <summary>
        /// Starts unsignaled; Main blocks on it until OnRecvQuitMessage sets it, so it is what
        /// keeps the process alive once the monitor thread has finished.
        /// </summary>
        static ManualResetEvent mre = new ManualResetEvent(false);

        [System.Runtime.InteropServices.DllImport("kernel32", EntryPoint = "GetCurrentThreadId")]
        private static extern long GetCurrentThreadId();

        [System.Runtime.InteropServices.DllImport("HwDriverWrapper.dll", EntryPoint = "VerifyCaller")]
        public static extern Boolean VerifyCaller();


        private static void StartIPCMonitor()
        {
            IPCHelper.GetInstance().StartMonitor();
        }

        static void Main(string[] args)
        {
            LogTool.StopLogger();
            LogTool.LOGGER_WARN("[C# Query]HwDriverVersionQuery C# process start!");
            // The event is handed over before the monitor starts, because a quit callback arriving
            // earlier would call Set on a null resetEvent.
            IPCHelper.GetInstance().SetEvent(mre);
            if (VerifyCaller() == false)
            {
                LogTool.LOGGER_ERROR("[C# Query] verify caller failed!, process exit");
                return;
            }

            // IsBackground means this thread never holds the process open; StartMonitor only
            // registers callbacks and returns, so the thread ends soon after starting and the
            // callbacks are then invoked from the native library.
            var ipcThread = new Thread(StartIPCMonitor)
            {
                IsBackground = true
            };
            ipcThread.Start();
            mre.WaitOne();
            LogTool.LOGGER_WARN("[C# Query]HwDriverVersionQuery C# process exit!");
        }
    }
    public class IPCHelper
    {
        /// <summary>
        /// Kept in static fields so the delegates stay reachable while native code holds the
        /// function pointers made from them; a delegate reclaimed by the garbage collector would
        /// leave those pointers dangling.
        /// </summary>
        private static QueryDriverMessageCallback queryDriverMessageCallback;
        private static QuitMessageCallback quitMessageCallback;
        ManualResetEvent resetEvent;

        private static IPCHelper instance;
        private IPCHelper()
        {

        }

        public static IPCHelper GetInstance()
        {
            if (instance == null)
            {
                instance = new IPCHelper();
            }
            return instance;
        }

        /// <summary>
        /// Both strings are marshaled as pointers to UTF-16 strings, to match the argument the
        /// native side passes to the query callback.
        /// </summary>
        public struct QueryPara
        {
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
            public string dllpath;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
            public string driverName;
        }

        [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Winapi)]
        public delegate void QueryDriverMessageCallback(QueryPara driverVersion);

        [System.Runtime.InteropServices.UnmanagedFunctionPointer(System.Runtime.InteropServices.CallingConvention.Winapi)]
        public delegate void QuitMessageCallback();

        [System.Runtime.InteropServices.DllImport("HwDriverWrapper.dll", EntryPoint = "RegisterQueryDriverMessageCallback")]
        public static extern Boolean RegisterQueryDriverMessageCallback(QueryDriverMessageCallback ptr);

        [System.Runtime.InteropServices.DllImport("HwDriverWrapper.dll", EntryPoint = "RegisterQuitMessageCallback")]
        public static extern Boolean RegisterQuitMessageCallback(QuitMessageCallback ptr);

        [System.Runtime.InteropServices.DllImport("HwDriverWrapper.dll", EntryPoint = "ReplyQueryResult")]
        public static extern void ReplyQueryResult([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string driverVersion);

        public void SetEvent(ManualResetEvent manualResetEvent)
        {
            this.resetEvent = manualResetEvent;
        }

        public void StartMonitor()
        {
            queryDriverMessageCallback = new QueryDriverMessageCallback(OnRecvQueryDriverMessage);
            quitMessageCallback = new QuitMessageCallback(OnRecvQuitMessage);
            RegisterQueryDriverMessageCallback(queryDriverMessageCallback);
            RegisterQuitMessageCallback(quitMessageCallback);
        }
        private void OnRecvQueryDriverMessage(QueryPara driverVersion)
        {
            LogTool.LOGGER_WARN("[C# Query] driverName : " + driverVersion.driverName);
            string version = "";
            // Appends the extension unless the path ends with exactly ".dll": "a" (length 1)
            // becomes "a.dll", "a.dll" stays as it is, and the comparison is case-sensitive, so
            // "a.DLL" becomes "a.DLL.dll".
            int pathLength = driverVersion.dllpath.Length;
            string path = driverVersion.dllpath;
            if ((pathLength < 4) || (driverVersion.dllpath.Substring(pathLength - 4, 4) != ".dll"))
            {
                path += ".dll";
            }
            if (!File.Exists(path))
            {
                LogTool.LOGGER_ERROR("[C# Query] dll not exist, dll path : " + path);
            }
            else
            {
                Assembly DLLAssemlby = Assembly.LoadFrom(path);
                LogTool.LOGGER_WARN("[C# Query] LoadFrom dll ok");
                try
                {
                    // Errors in these steps are caught below and give an empty version; for
                    // example, a missing type makes GetType return null, and CreateInstance then
                    // throws.
                    Type DLLType = DLLAssemlby.GetType("DriverVersionQuery.GeneralVersionQuery");
                    object DLLObj = Activator.CreateInstance(DLLType);
                    MethodInfo DLLMethod = DLLType.GetMethod("GetDriverVersion");
                    // object[] is used to store items and send then to the DLL as an array.
                    object[] obja = { driverVersion.driverName, version };
                    // Invoke copies ref and out parameter values back into the array, so after the
                    // call slot 1 holds the version the method wrote, not the empty string passed
                    // in.
                    DLLMethod.Invoke(DLLObj, obja);
                    version = (string)obja[1];
                    LogTool.LOGGER_WARN("dll path : " + path + ", verison : " + version);
                }
                catch (Exception e)
                {
                    version = "";
                    LogTool.LOGGER_ERROR("[C# Query] query version failed, dll path : " + path + ", error : " + e.Message);
                }
            }

            // A reply is sent for every query, carrying an empty string when the file is missing
            // or the lookup threw.
            ReplyQueryResult(version);
        }

        /// <summary>
        /// Signals the event Main waits on, so Main returns and the process ends.
        /// </summary>
        private void OnRecvQuitMessage()
        {
            resetEvent.Set();
        }
    }
    /// <summary>
    /// Forwards messages to the native Log export, with the calling method's class and method name
    /// appended to each message.
    /// </summary>
    class LogTool
    {
        /// <summary>
        /// Declaration order gives the values 0 to 3, and these values are what the native Log
        /// receives as the level.
        /// </summary>
        enum LOG_LEVEL { LOG_LEVEL_DEBUG, LOG_LEVEL_INFO, LOG_LEVEL_WARN, LOG_LEVEL_ERROR };
        [System.Runtime.InteropServices.DllImport("HwDriverWrapper.dll", EntryPoint = "Log")]
        static extern void Log(LOG_LEVEL reply_event, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string message);

        [System.Runtime.InteropServices.DllImport("HwDriverWrapper.dll", EntryPoint = "StopLogger")]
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

        private static void LogOut(LOG_LEVEL level, string message)
        {
            // Frame 0 is LogOut and frame 1 is the LOGGER_ wrapper, so frame 2 is the code that
            // called the wrapper; a LOGGER_WARN("start") call from Main is sent as
            // "start[Program.Main]".
            var method = new System.Diagnostics.StackTrace().GetFrame(2).GetMethod();
            string className = method.ReflectedType.Name;
            string methodName = method.Name;
            StringBuilder sb = new StringBuilder(1024);
            sb.Append(message);
            sb.Append("[");
            sb.Append(className);
            sb.Append(".");
            sb.Append(methodName);
            sb.Append("]");
            Log(level, sb.ToString());
        }
    }
}
