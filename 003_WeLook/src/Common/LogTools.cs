/*
 * Debug, info, warn and error logging all pass through a native LogMessage call in LogHelper.dll.
 * Each public method tags the message with the type and method name of its caller, which it reads
 * from the call stack. For example, LOGGER_INFO("Camera Hide") called from
 * CameraVideo.ThreadCameraStop logs "Camera Hide(CameraVideo::ThreadCameraStop)".
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Controls;

namespace WeLook.Common
{
    class LogTools
    {
        [DllImport("LogHelper.dll")]
        extern private static void LogMessage(LOG_MESSAGE_LEVEL reply_event,[MarshalAs(UnmanagedType.LPWStr)]String message);
                
        private static System.Reflection.MethodBase GetStackTraceMethod()
        {
            StackTrace stackTrace = new StackTrace();           // get call stack  
            // Frame 0 is this method and frame 1 is the LOGGER_ method that called it, so frame 2
            // is the caller of that method. It must be called directly from a LOGGER_ method, or
            // the wrong method is reported.
            StackFrame stackFrame = stackTrace.GetFrame(2);  // get calling method name  
            var method = stackFrame.GetMethod();
            return method;
        }  

        public static void LOGGER_DEBUG(String message)
        { 
            var method = GetStackTraceMethod();
            LogMessage(LOG_MESSAGE_LEVEL.LOG_MESSAGE_LEVEL_DEBUG,message+"("+method.ReflectedType.Name+"::"+method.Name+")");
        }

        public static void LOGGER_INFO(String message)
        {
            var method = GetStackTraceMethod();
            LogMessage(LOG_MESSAGE_LEVEL.LOG_MESSAGE_LEVEL_INFO, message + "(" + method.ReflectedType.Name + "::" + method.Name + ")"); 
        }
        public static void LOGGER_WARN(String message)
        {
            var method = GetStackTraceMethod();
            LogMessage(LOG_MESSAGE_LEVEL.LOG_MESSAGE_LEVEL_WARN, message + "(" + method.ReflectedType.Name + "::" + method.Name + ")"); 
        }
        public static void LOGGER_ERROR(String message)
        {
            var method = GetStackTraceMethod();
            LogMessage(LOG_MESSAGE_LEVEL.LOG_MESSAGE_LEVEL_ERROR, message + "(" + method.ReflectedType.Name + "::" + method.Name + ")"); 
        }
        }
        
    }
