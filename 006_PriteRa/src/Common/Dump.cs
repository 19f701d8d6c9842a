/*
 * Supplies handlers for three sources of unhandled exceptions: the AppDomain, the WPF Dispatcher
 * and the TaskScheduler. Each logs the exception at error level with a banner naming its source.
 * The first two then rethrow it so it keeps propagating, while the task handler marks it observed
 * instead. RegisterCrashHandler is a native DorviTec.dll entry point taking a dump-window flag, a
 * restart flag and a language type.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace PriteRa.Common
{
    class Dump
    {
        [DllImport("DorviTec.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void RegisterCrashHandler(bool isShowDumpWnd, bool ifRestart, int langType);

        public void CurrentDomainUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject need not be an Exception. In that case the as-cast yields null, and
            // throw null raises a NullReferenceException instead.
            Exception i_exception = e.ExceptionObject as Exception;
            string messageLog = "Dump  ****************CurrentDomainUnhandledException***********************";
            messageLog += "Unhandled exception:" + i_exception;

            Logger.Error(messageLog, "CurrentDomainUnhandledException");
            throw i_exception;
        }

        public void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            Exception i_exception = e.Exception;
            string messageLog = "Dump  ****************App_DispatcherUnhandledException***********************";
            messageLog += "Unhandled exception:" + i_exception;

            Logger.Error(messageLog, "App_DispatcherUnhandledException");
            throw i_exception;
        }

        public void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            Exception i_exception = e.Exception;
            string messageLog = "Dump  ****************TaskScheduler_UnobservedTaskException***********************";
            messageLog += "Unhandled exception:" + i_exception;

            Logger.Error(messageLog, "TaskScheduler_UnobservedTaskException");
            e.SetObserved();
        }
    }
}
