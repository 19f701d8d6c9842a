/*
 * Watches one registry key and its whole subtree on a background thread and raises RegChanged
 * after each change. The constructor picks the root hive from its name and stores the path. Start
 * clears the stop event and launches ThreadLoop, which opens the key through advapi32, arms an
 * asynchronous change notification and waits on either the change event or the stop event. Stop
 * signals the stop event and joins the thread, and Dispose calls Stop and then marks the instance
 * unusable. Handlers run on the watcher thread, not on the caller's.
 */
using System;
using System.Linq;
using System.Threading;
using System.Runtime.InteropServices;

namespace PriteRa.Common
{
    public class RegistryWatcher : IDisposable
    {
        #region Windows API definition

        /// <summary>
        /// Access rights requested when opening the key: KEY_QUERY_VALUE to read it, KEY_NOTIFY so
        /// RegNotifyChangeKeyValue can be armed on the handle.
        /// </summary>
        private const Int32 KEY_QUERY_VALUE = 0x0001;
        private const Int32 KEY_NOTIFY = 0x0010;

        /// <summary>
        /// Predefined root handles; the unchecked Int32 cast makes them negative so IntPtr
        /// sign-extends them on 64-bit, matching how Windows defines these handles.
        /// </summary>
        private static readonly IntPtr HKEY_CURRENT_USER = new IntPtr(unchecked((Int32)0x80000001));
        private static readonly IntPtr HKEY_LOCAL_MACHINE = new IntPtr(unchecked((Int32)0x80000002));

        private static readonly Int32 REG_NOTIFY_CHANGE_NAME = 0x00000001;
        private static readonly Int32 REG_NOTIFY_CHANGE_ATTRIBUTES = 0x00000002;
        private static readonly Int32 REG_NOTIFY_CHANGE_LAST_SET = 0x00000004;
        private static readonly Int32 REG_NOTIFY_CHANGE_SECURITY = 0x00000008;

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern Int32 RegOpenKeyEx(
            IntPtr hKey, String subKey, UInt32 options, Int32 samDesired,
            out IntPtr phkResult);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern Int32 RegNotifyChangeKeyValue(
            IntPtr hKey, Boolean bWatchSubtree, Int32 dwNotifyFilter,
            IntPtr hEvent, Boolean fAsynchronous);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern Int32 RegCloseKey(IntPtr hKey);

        /// <summary>
        /// 要监视的注册表键
        /// </summary>
        private IntPtr Hkey { get; set; }
        /// <summary>
        /// 要监视的注册表路径
        /// </summary>
        private string RegPath { get; set; }

        // 注册表监视器委托。定义注册表监视器委托
        public event EventHandler RegChanged;

        /// <summary>
        /// Reports subkey additions or deletions, attribute changes, value writes and
        /// security-descriptor changes alike; a RegChanged handler cannot tell which kind happened.
        /// </summary>
        private readonly Int32 regFilter = REG_NOTIFY_CHANGE_NAME |
                REG_NOTIFY_CHANGE_ATTRIBUTES |
                REG_NOTIFY_CHANGE_LAST_SET |
                REG_NOTIFY_CHANGE_SECURITY;

        #endregion

        /// <summary>
        /// Raises RegChanged with null event args; the ?. skips the call when nobody is subscribed.
        /// </summary>
        private void OnRegChanged()
        {
            RegChanged?.Invoke(this, null);
            return;
        }

        /// <summary>
        /// Maps the hive name to a root handle. Only the exact strings "HKEY_LOCAL_MACHINE" and
        /// "HKEY_CURRENT_USER" are recognized; any other value leaves Hkey at IntPtr.Zero. The key
        /// is not opened here but later, by the watcher thread.
        /// </summary>
        public RegistryWatcher(string hkey, string path)
        {
            switch(hkey)
            {
                case "HKEY_LOCAL_MACHINE":
                    Hkey = HKEY_LOCAL_MACHINE;
                    break;
                case "HKEY_CURRENT_USER":
                    Hkey = HKEY_CURRENT_USER;
                    break;
                default:
                    break;
            }

            RegPath = path;

            // Created unsignalled so the first thread started does not stop at once.
            eventTerminate = new ManualResetEvent(false);
            disposed = false;
            threadLock = new Object();
        }

        /// <summary>
        /// 线程循环
        /// </summary>
        private void ThreadLoop()
        {
            Int32 result;
            IntPtr hRegistryKey;
            // Opened on the watcher thread; if this fails, the method returns before the try, so
            // there is no handle to close and no event is ever raised.
            result = RegOpenKeyEx(Hkey, RegPath, 0, KEY_QUERY_VALUE |
                KEY_NOTIFY, out hRegistryKey);
            if (result != 0)
            {
                Logger.Error("Open Hkey Failed", "ThreadLoop");
                return;
            }
            try
            {
                // An AutoResetEvent clears itself when WaitAny picks it, so each wake-up consumes
                // exactly one notification.
                AutoResetEvent stateChangedEvent = new AutoResetEvent(false);
                WaitHandle[] waitHandles = new WaitHandle[]
                    { stateChangedEvent, eventTerminate}; // 终止事件必须置于最后

                // Each pass re-arms the notification because RegNotifyChangeKeyValue signals only
                // once per call.
                while (true)
                {
                    Logger.Debug("Registry Watch Begin", "ThreadLoop");

                    // Watch for changes. We set the bWatchSubTree parameter 
                    // to true to indicate we wish to watch sub keys. We set 
                    // the fAsynchronous parameter to true to indicate the 
                    // function is to return immediately and signal the event
                    // object when something changes.
                    result = RegNotifyChangeKeyValue(hRegistryKey, true,
                        regFilter, stateChangedEvent.Handle, true);
                    // A failed arming ends watching; the finally still closes the key, and a later
                    // Start launches a fresh thread.
                    if (result != 0)
                    {
                        Logger.Error("RegNotifyChangeKeyValue Failed", "ThreadLoop");
                        return;
                    }

                    // A timeout of -1 waits without limit, so the only outcomes are index 0 for a
                    // change or 1 for termination.
                    int waitResult = WaitHandle.WaitAny(waitHandles, -1);
                    if (waitResult != 0)
                    {
                        // terminate
                        break;
                    }

                    Logger.Debug("Registry Event Happened", "ThreadLoop");

                    // Handlers run synchronously here, and the key is not re-armed until they
                    // return.
                    OnRegChanged();
                }

                Logger.Debug("Registry Watch End", "ThreadLoop");
            }
            finally
            {
                Logger.Debug("Register monitor over.", "ThreadLoop");

                // Closing here covers every exit after a successful open: termination, a failed
                // arming, or an exception thrown by a handler.
                if (hRegistryKey != IntPtr.Zero)
                {
                    RegCloseKey(hRegistryKey);
                }
            }
        }

        /// <summary>
        /// Stop runs before disposed is set because Stop returns early once disposed is true;
        /// reversing the order would leave the thread running.
        /// </summary>
        public void Dispose()
        {
            Stop();

            disposed = true;

            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Starts watching the registry.
        /// </summary>
        public void Start()
        {
            // After Dispose, Start only logs and returns.
            if (disposed == true)
            {
                Logger.Error("This instance is already disposed", "Start");
                return;
            }


            // The stop event is manual-reset and stays signalled after a Stop, so it is cleared
            // first or the new loop would exit on its first wait.
            lock (threadLock)
            {
                // ここで初めてスレッドを生成する
                eventTerminate.Reset();
                thread = new Thread(ThreadLoop);
                // Background thread, so a watcher still running does not keep the process alive.
                thread.IsBackground = true;
                thread.Start();
            }
        }

        /// <summary>
        /// Stops watching the registry.
        /// </summary>
        public void Stop()
        {
            if (disposed == true)
            {
                Logger.Error("This instance is already disposed", "Stop");
                return;
            }

            // Blocks the caller until the thread has closed its key; the lock keeps Start from
            // launching another thread meanwhile. If Start was never called, this does nothing.
            lock (threadLock)
            {
                Thread thread = this.thread;
                if (thread != null)
                {
                    // 終了処理
                    eventTerminate.Set();
                    // スレッドが終了するまで待つ
                    thread.Join();
                }
            }
        }

        /// <summary>
        /// Manual-reset so one Set ends the loop whenever the thread next waits, and stays set
        /// until the next Start.
        /// </summary>
        private ManualResetEvent eventTerminate; // スレッド終了用

        /// <summary>
        /// Indicates whether this instance is already disposed or not.
        /// </summary>
        private Boolean disposed;
        /// <summary>
        /// A lock object for threading.
        /// </summary>
        private readonly Object threadLock;
        /// <summary>
        /// The most recent thread created by Start; Stop joins this one.
        /// </summary>
        private Thread thread;
    }
}
