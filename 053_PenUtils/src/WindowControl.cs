/*
 * Keeps one running instance of a window across processes by means of a named semaphore keyed on
 * the process name plus the window title. The first process creates the semaphore and starts a
 * background thread that waits on it. A later process finds the semaphore already exists, releases
 * it once, and exits. That release wakes the first process's thread, which runs the activation
 * callback on the window's dispatcher. Closing the window sets a stop flag and releases the
 * semaphore, so the waiting thread can leave its loop before it is joined.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using System.Diagnostics;
using System.Threading;

namespace PenUtils
{
    public static class WindowControl
    {
        public enum WindowOpenMode
        {
            WINDOW_SINGLETON_ACTIVATE_WITH_FUN,
            WINDOW_SINGLETON_ACTIVATE_MESG,
            WINDOW_MODE_UNKNOW,
        }

        private static Semaphore singleInstanceWatcher;
        private static bool createdNew;
        private static Window windowObj;

        public delegate void ActivateCallBackHandler();
        private static ActivateCallBackHandler ActivateHandle;
        private static Thread mThread;
        private static bool isFini;

        /// <summary>
        /// Only WINDOW_SINGLETON_ACTIVATE_WITH_FUN is handled, and other modes return false. True
        /// is returned even when the semaphore setup threw and was logged.
        /// </summary>
        public static bool SetWindowModeAndCheck(this Window window, WindowOpenMode mode, ActivateCallBackHandler handle = null)
        {
            Logger.LoggerInfo("SetWindowModeAndCheck mode is " + mode);
            windowObj = window;
            ActivateHandle = handle;

            if (mode == WindowOpenMode.WINDOW_SINGLETON_ACTIVATE_WITH_FUN)
            {
                SingletonActivateCheckWithSemaphore();
            }
            else
            {
                Logger.LoggerError("Not supported mode " + mode);
                return false;
            }
            return true;
        }

        private static void SingletonActivateCheckWithSemaphore()
        {
            try
            {
                var semaphoreName = System.Diagnostics.Process.GetCurrentProcess().ProcessName + windowObj.Title;
                // The initial count is 0 and the maximum is 1, so the first process's WaitOne
                // blocks until another process calls Release.
                singleInstanceWatcher = new Semaphore(0, 1, semaphoreName, out createdNew);
                if (!createdNew)
                {
                    Logger.LoggerDebug("This Window is opened,Window name is " + windowObj.Title);
                    // Release 
                    singleInstanceWatcher.Release();
                    // The duplicate process ends right after signaling, so its own window never
                    // runs.
                    Environment.Exit(0);
                }
                else
                {
                    // Thread loops awaiting signals from other processes.
                    mThread = new Thread(ThreadFunc);
                    windowObj.Closed += new EventHandler(ExitThread);
                    mThread.Start();
                }
            }
            catch (Exception ex)
            {
                Logger.LoggerError("SingletonActivateCheckWithSemaphore Exception: " + ex.Message);

            }
        }

        private static void ExitThread(object sender, EventArgs e)
        {
            // The flag is set before the release, so the woken thread skips the callback and ends
            // its loop.
            isFini = true;
            if (singleInstanceWatcher!=null)
            {
                singleInstanceWatcher.Release();
            }
            try
            {
                mThread.Join();
            }
            catch (Exception ex)
            {
                Logger.LoggerError("ExitThread Exception" + ex.Message);
            }
        }

        private static void ThreadFunc()
        {
            while (!isFini)
            {
                singleInstanceWatcher.WaitOne();
                if (ActivateHandle != null && !isFini)
                {
                    Logger.LoggerDebug("This Window is opened.");
                    // Runs the callback on the window's UI thread and waits up to one second for
                    // the dispatcher.
                    windowObj.Dispatcher.Invoke(DispatcherPriority.Normal, TimeSpan.FromSeconds(1), ActivateHandle);
                }
            }
        }
    }
}
