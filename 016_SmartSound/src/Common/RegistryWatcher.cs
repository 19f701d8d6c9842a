/*
 * Watches one registry key on a background thread and raises RegChanged after each reported
 * change. Start must create the thread first, because Exec loops only while that thread field is
 * set and alive. Each pass re-arms the watch through ReadOrWrite and waits; the loop ends when
 * ReadOrWrite reports that the thread exited or an error occurred. Dispose aborts the native watch
 * through ReadOrWrite, while Release aborts the managed thread.
 */
using System;
using System.Threading;
namespace SmartSound.Common
{
    class RegistryWatcher : IDisposable
    {
        private Thread monitor;

        private bool disposed = false;

        private string rootKeyValue;

        private string keyValue;

        public event EventHandler RegChanged;

        public RegistryWatcher(string rootKey, string key)
        {
            rootKeyValue = rootKey;
            keyValue = key;
        }

        public void Start()
        {
            monitor = new Thread(Exec);
            monitor.Start();
        }

        public void Release()
        {
            monitor.Abort();
            monitor = null;
        }

        public void Exec()
        {
            const string NormalWatcherStatus = "REGNOTIFY_CHANGE_NAME,LATEST";
            string state = System.Enum.GetName(typeof(ReadOrWrite.WATCH_NOTIFY_STATE), ReadOrWrite.WATCH_NOTIFY_STATE.REG_NOTIFY_THREAD_EXITED);
            while (monitor != null && monitor.IsAlive)
            {
                // The watch is added again on every pass, so each wait covers one change.
                ReadOrWrite.AddRegWatcher(rootKeyValue, keyValue, NormalWatcherStatus);
                state = System.Enum.GetName(typeof(ReadOrWrite.WATCH_NOTIFY_STATE), ReadOrWrite.WaitForRegChanged());
                if (state == "REG_NOTIFY_CHANGE_LAST_SET")
                {
                    // The thread joins itself, which only waits out the 500 ms timeout before the
                    // event is raised.
                    monitor.Join(500);

                    // Handlers run on this background thread while ReadOrWrite.locker is held.
                    lock (ReadOrWrite.locker)
                    {
                        RegChanged?.Invoke(this, null);
                    }
                }
                else if (state == "REG_NOTIFY_THREAD_EXITED" || state == "REG_NOTIFY_CHANGE_ERR")
                {
                    // not find the Key in registry
                    break;
                }
            }
        }

        #region Dispose
        protected virtual void Dispose(bool disposing)
        {
            try
            {
                if (!disposed)
                {
                    if (disposing)
                    {
                        ReadOrWrite.AbortRegWatcher();
                    }
                    disposed = true;
                }
            }
            finally
            { }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
