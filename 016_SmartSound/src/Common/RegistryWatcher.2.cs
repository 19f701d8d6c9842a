/*
 * Watches a registry key and its subtree on a background thread and raises RegChanged each time
 * the key changes. The constructor maps a hive name to a predefined handle. Start launches the
 * thread, which opens the key and loops: it arms a one-shot change notification, then waits for
 * either that notification or the terminate event. Stop sets the terminate event and joins the
 * thread. Dispose stops the watcher and then blocks further Start and Stop calls. RegChanged
 * handlers run on the watcher thread, not on the caller's thread.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using BelvaRel.Util;

namespace SmartSound.Common
{
    public class RegistryWatcher : IDisposable
    {
        [DllImport("advapi32.dll", SetLastError = true)]
        static extern int RegOpenKeyEx(nint hKey, string subKey, uint options, int samDesired, out nint phkResult);

        [DllImport("advapi32.dll", SetLastError = true)]
        static extern int RegNotifyChangeKeyValue(nint hKey, bool bWatchSubtree, int dwNotifyFilter, nint hEvent, bool fAsynchronous);

        [DllImport("advapi32.dll", SetLastError = true)]
        static extern int RegCloseKey(nint hKey);

        /// <summary>
        /// Predefined Win32 hive handles, built through an unchecked int cast so the top bit
        /// carries over to the native handle value.
        /// </summary>
        private static readonly nint HKEY_CURRENT_USER = new IntPtr(unchecked((int)0x80000001));
        private static readonly nint HKEY_LOCAL_MACHINE = new IntPtr(unchecked((int)0x80000002));

        private const int KEY_QUERY_VALUE = 0x0001;
        private const int KEY_NOTIFY = 0x0010;

        private static readonly int REG_NOTIFY_CHANGE_NAME = 0x00000001;
        private static readonly int REG_NOTIFY_CHANGE_ATTRIBUTES = 0x00000002;
        private static readonly int REG_NOTIFY_CHANGE_LAST_SET = 0x00000004;
        private static readonly int REG_NOTIFY_CHANGE_SECURITY = 0x00000008;

        private nint Hkey { get; set; }
        private string RegPath { get; set; }

        /// <summary>
        /// Reports subkey additions and deletions, attribute changes, value writes and security
        /// changes.
        /// </summary>
        private readonly int regFilter = REG_NOTIFY_CHANGE_NAME | REG_NOTIFY_CHANGE_ATTRIBUTES | REG_NOTIFY_CHANGE_LAST_SET | REG_NOTIFY_CHANGE_SECURITY;
        private readonly ManualResetEvent eventTerminate;
        private bool disposed;
        private readonly object threadLock;
        private Thread thread;

        /// <summary>
        /// Only the two hive names below are recognised; any other string leaves Hkey at zero, and
        /// the path is used as given.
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
                default:
                    break;
            }

            RegPath = path;
            eventTerminate = new ManualResetEvent(false);
            disposed = false;
            threadLock = new object();
        }

        public event EventHandler RegChanged;

        private void OnRegChanged()
        {
            RegChanged?.Invoke(this, null);
        }

        private void ThreadLoop()
        {
            // KEY_NOTIFY is needed for RegNotifyChangeKeyValue; if opening fails the thread ends
            // at once and no event is ever raised.
            int result = RegOpenKeyEx(Hkey, RegPath, 0, KEY_QUERY_VALUE | KEY_NOTIFY, out nint registryKeyHandle);
            if (result != 0)
            {
                Logger.Error($"Open Hkey failed.");
                return;
            }

            try
            {
                AutoResetEvent eventNotify = new AutoResetEvent(false);
                var handles = new WaitHandle[] { eventNotify, eventTerminate };


                while (true)
                {
                    Logger.Debug("Registry watch begin.");
                    // The asynchronous notification fires only once, so it is re-armed at the top
                    // of every loop pass before waiting.
                    result = RegNotifyChangeKeyValue(registryKeyHandle, true, regFilter, eventNotify.Handle, true);
                    if (result != 0)
                    {
                        Logger.Error($"RegNotifyChangeKeyValue failed.");
                        return;
                    }

                    // Index 0 is a registry change and index 1 is Stop's terminate event; the
                    // order in the handles array decides these indices.
                    int signaledIndex = WaitHandle.WaitAny(handles);
                    if (signaledIndex == 0)
                    {
                        Logger.Debug("Registry event happened.");
                        OnRegChanged();
                        continue;
                    }
                    else
                    {
                        break;
                    }
                }
                Logger.Debug("Registry watch end.");
            }
            finally
            {
                Logger.Debug("Register monitor over.");
                // The key handle is closed on every exit path, including a failed re-arm.
                if (registryKeyHandle != IntPtr.Zero)
                    RegCloseKey(registryKeyHandle);
            }
        }

        /// <summary>
        /// Stop runs before disposed is set, because Stop returns early once the instance is marked
        /// disposed.
        /// </summary>
        public void Dispose()
        {
            Stop();

            disposed = true;
            GC.SuppressFinalize(this);
        }

        public void Start()
        {
            if (disposed)
            {
                Logger.Error($"This instance is already disposed");
                return;
            }

            lock (threadLock)
            {
                // Clears a terminate signal left by an earlier Stop; otherwise the new thread
                // would exit on its first wait.
                eventTerminate.Reset();
                thread = new Thread(ThreadLoop)
                {
                    IsBackground = true
                };
                thread.Start();
            }
        }

        public void Stop()
        {
            if (disposed)
            {
                Logger.Error($"This instance is already disposed");
                return;
            }

            lock (threadLock)
            {
                if (thread != null)
                {
                    // Setting the terminate event wakes the WaitAny in ThreadLoop, and Join then
                    // blocks until the key is closed.
                    eventTerminate.Set();
                    thread.Join();
                }
            }
        }
    }
}
