/*
 * Watches a registry key and its subtree on a background thread and raises RegChanged each time
 * Windows reports a change. Start launches the thread, which opens the key, sets up a one-shot
 * asynchronous change notification on an auto-reset event, and waits on that event together with a
 * manual-reset terminate event. A change closes the key handle, raises the event and loops to set
 * up the notification again. Stop signals the terminate event and joins the thread. Dispose stops
 * the watcher and flags the instance, so later Start and Stop calls only log an error.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using BelvaRel.Util;

namespace SmartCamera.Common
{
    public class RegistryWatcher : IDisposable
    {
        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern int RegOpenKeyEx(
            IntPtr hKey,
            string subKey,
            uint options,
            int samDesired,
            out IntPtr phkResult);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern int RegNotifyChangeKeyValue(IntPtr hKey,
            bool bWatchSubtree,
            int dwNotifyFilter,
            IntPtr hEvent,
            bool fAsynchronous);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern int RegCloseKey(IntPtr hKey);

        /// <summary>
        /// Predefined root key handles passed to RegOpenKeyEx; the constructor picks one from the
        /// hive name.
        /// </summary>
        private static readonly IntPtr HKEY_CURRENT_USER = new IntPtr(-2147483647);
        private static readonly IntPtr HKEY_LOCAL_MACHINE = new IntPtr(-2147483646);
        private static readonly IntPtr HKEY_USERS = new IntPtr(-2147483645);

        private const int KEY_QUERY_VALUE = 0x0001;
        private const int KEY_NOTIFY = 0x0010;

        private static readonly int REG_NOTIFY_CHANGE_NAME = 0x00000001;
        private static readonly int REG_NOTIFY_CHANGE_ATTRIBUTES = 0x00000002;
        private static readonly int REG_NOTIFY_CHANGE_LAST_SET = 0x00000004;
        private static readonly int REG_NOTIFY_CHANGE_SECURITY = 0x00000008;

        private IntPtr Hkey { get; set; }
        private string RegPath { get; set; }
        private int retryTime { get; set; }
        /// <summary>
        /// Asks for notice of subkey adds and deletes, attribute changes, value writes and security
        /// changes.
        /// </summary>
        private readonly int regFilter = REG_NOTIFY_CHANGE_NAME |
            REG_NOTIFY_CHANGE_ATTRIBUTES |
            REG_NOTIFY_CHANGE_LAST_SET |
            REG_NOTIFY_CHANGE_SECURITY;

        /// <summary>
        /// With 10 retries at 1000 ms each, the thread gives up after the 11th failed open, after
        /// about ten seconds of sleeping.
        /// </summary>
        private const int MAX_RETRY_TIMES = 10;
        private const int RETRY_INTERVAL = 1000;

        /// <summary>
        /// 注册表改变事件.
        /// </summary>
        public event EventHandler RegChanged;

        private void OnRegChanged()
        {
            // Raised on the watcher thread with null event args, so UI handlers must marshal the
            // call to their own thread.
            RegChanged?.Invoke(this, null);
        }

        /// <summary>
        /// Manual-reset, so once Stop sets it the thread's WaitAny sees it; Start resets it before
        /// launching a new thread.
        /// </summary>
        private ManualResetEvent eventTerminate;
        private bool disposed;
        private readonly object threadLock;
        private Thread thread;

        /// <summary>
        /// Hive names other than the three listed leave Hkey at IntPtr.Zero.
        /// </summary>
        public RegistryWatcher(string hkey, string path)
        {
            switch (hkey)
            {
                case "HKEY_LOCAL_MACHINE":
                    Hkey = HKEY_LOCAL_MACHINE;
                    break;
                case "HKEY_CURRENT_USER":
                    Hkey = HKEY_CURRENT_USER;
                    break;
                case "HKEY_USERS":
                    Hkey = HKEY_USERS;
                    break;
            }
            RegPath = path;
            eventTerminate = new ManualResetEvent(false);
            disposed = false;
            threadLock = new object();
        }

        private void ThreadLoop()
        {
            // Signaled by the asynchronous notification and reused on every pass of the loop.
            var autoEvent = new AutoResetEvent(false);
            var handles = new WaitHandle[] { autoEvent, eventTerminate };
            while (true)
            {
                //此时注册表可能未完全加载完毕
                IntPtr hkChanged; // handle to changed key
                // Reopened on every pass because the handle is closed after each wait.
                int result = RegOpenKeyEx(
                        Hkey, //subscribed key
                        RegPath, //subscribed key
                        0, // reserved
                        KEY_QUERY_VALUE | KEY_NOTIFY, // access
                        out hkChanged // handle to changed key
                        );
                if (result != 0)
                {
                    Logger.Debug(string.Format("[SmartCamera]Open Hkey failed. RegPath = {0}, result = {1}", RegPath, result), "ThreadLoop");
                    // Counts open failures toward MAX_RETRY_TIMES; once the count exceeds it, the
                    // thread ends without raising any event.
                    retryTime += 1;
                    if (retryTime > MAX_RETRY_TIMES)
                    {
                        Logger.Debug(string.Format("[SmartCamera]Open Hkey failed more than {0} times. exist registry watcher", MAX_RETRY_TIMES), "ThreadLoop");
                        return;
                    }
                    Thread.Sleep(RETRY_INTERVAL);
                    continue;
                }

                Logger.Debug(string.Format("[SmartCamera]Registry watch begin. RegPath = {0}", RegPath), "ThreadLoop");
                // The notification fires only once, so it is set up again on each pass; with the
                // asynchronous flag the call returns at once and signals autoEvent later.
                result = RegNotifyChangeKeyValue(
                        hkChanged, // handle to changed key
                        true, // watch subtree
                        regFilter, // filter
                        autoEvent.Handle, // event to signal on change
                        true // asynchronously
                        );
                // A failed registration is retried after a pause without counting toward
                // MAX_RETRY_TIMES.
                if (result != 0)
                {
                    Logger.Error($"[SmartCamera]RegNotifyChangeKeyValue failed.", "ThreadLoop");
                    RegCloseKey(hkChanged);
                    Thread.Sleep(RETRY_INTERVAL);
                    continue;
                }

                // Index 0 is the change event and index 1 the terminate event, matching their
                // order in handles.
                var index = WaitHandle.WaitAny(handles);

                // Closed before either branch, so the handle does not outlive this pass.
                RegCloseKey(hkChanged);
                if (index != 0)
                {
                    break;
                }

                Logger.Debug($"[SmartCamera]Registry event happened.", "ThreadLoop");
                OnRegChanged();
            }
            Logger.Debug("[SmartCamera]Registry watch end.", "ThreadLoop");
        }

        /// <summary>
        /// Releases all resources used by this object.
        /// </summary>
        public void Dispose()
        {
            // Stop runs before disposed is set, because Stop returns early once the flag is true.
            Stop();
            disposed = true;
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// 开启事件监听.
        /// </summary>
        public void Start()
        {
            if (disposed)
            {
                Logger.Error("[SmartCamera]This instance is already disposed", "Start");
                return;
            }
            // The lock serializes Start and Stop, so the thread field is not replaced while Stop
            // is joining.
            lock (threadLock)
            {
                eventTerminate.Reset();
                thread = new Thread(ThreadLoop);
                // A background thread, so it does not keep the process alive if Stop is never
                // called.
                thread.IsBackground = true;
                thread.Start();
            }
        }

        /// <summary>
        /// 停止事件监听.
        /// </summary>
        public void Stop()
        {
            if (disposed)
            {
                Logger.Error("[SmartCamera]This instance is already disposed", "Stop");
                return;
            }
            lock (threadLock)
            {
                if (thread != null)
                {
                    // Makes the loop break out of WaitAny, then blocks until the thread exits; if
                    // the thread already ended after failed retries, Join returns at once.
                    eventTerminate.Set();
                    thread.Join();
                }
            }
        }
    }
}
