/*
 * Runs a one-shot command chosen by the command-line arguments. Five values set a 3D colour
 * temperature on a worker thread that Main waits on for at most one second. The syncColorField
 * flag syncs the system colour field mode, and lcd_monitor_mode#0 switches to extend mode when two
 * or more physical monitors are present. Main and the worker share manu, which the worker sets
 * when it finishes so Main can stop waiting. Set3DColorTemperature only runs between
 * FunctionApi.Init and FunctionApi.Fini.
 */
using System;
using System.Globalization;
using Util;
using LCDUtil.CSharpAdapter;
using LCDUtil;
using System.Threading;
using System.Runtime.InteropServices;

namespace LCDAssistant
{
    class Program
    {

        /// <summary>
        /// Exact argument count that both selects the colour-temperature path in Main and is
        /// required by ParseColorTemperature3DInfo.
        /// </summary>
        static private readonly int colorTemperatureMsgLen = 5;
        static private readonly string syncColorFieldFlag = "syncColorField";

        /// <summary>
        /// Starts unsignalled and is set at the end of HandleColorTemperature on every path,
        /// including after a caught exception, so a true wait result means the worker finished, not
        /// that it succeeded.
        /// </summary>
        static private ManualResetEvent manu = new ManualResetEvent(false); 

    // 增加多屏判断扩展模式
    [DllImport("SetColorDll.dll", CallingConvention = CallingConvention.Cdecl)]
    extern private static Int32 GetPhyMonitorCount();

        /// <summary>
        /// Fills info from args in the order r, g, b, colorBlue, protectValue; a wrong count or any
        /// parse failure returns RET_ERR, with info possibly left partly filled.
        /// </summary>
        private static ResultT ParseColorTemperature3DInfo(string[] args, ref ColorTemperature3DInfo info)
        {
            if (args.Length != colorTemperatureMsgLen)
            {
                Logger.LoggerError($"Len error");
                return ResultT.RET_ERR;
            }
            try
            {
                // AllowDecimalPoint with the invariant culture accepts "0.95" but rejects signs,
                // exponents and comma decimals such as "0,95"; these throw and are caught below.
                info.r = double.Parse(args[0].ToLower().Trim(), NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo);
                info.g = double.Parse(args[1].ToLower().Trim(), NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo);
                info.b = double.Parse(args[2].ToLower().Trim(), NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo);
                // Parsed as an unsigned integer with the default style, so "-1" or "1.5" throws.
                info.colorBlue = uint.Parse(args[3].ToLower().Trim());
                info.protectValue = double.Parse(args[4].ToLower().Trim(), NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo);
                Logger.LoggerInfo($"Parse:" +
                                    $"r:{info.r} " +
                                    $"g:{info.g} " +
                                    $"b:{info.b} " +
                                    $"colorBlue:{info.colorBlue} " +
                                    $"protectValue:{info.protectValue}");
            }
            catch (Exception ex)
            {
                Logger.LoggerError($"Parse Exception:{ex.Message}");
                return ResultT.RET_ERR;
            }
            return ResultT.RET_OK;
        }



        /// <summary>
        /// Thread body that parses the arguments and brackets Set3DColorTemperature with Init and
        /// Fini; every failure is only logged.
        /// </summary>
        static private void HandleColorTemperature(object obj)
        {
            try
            {
                string[] args = obj as string[];
                if (obj == null)
                {
                    Logger.LoggerError("args error");
                }
                else
                {
                    ColorTemperature3DInfo info = new ColorTemperature3DInfo();
                    var ret = ParseColorTemperature3DInfo(args, ref info);
                    if (ret != ResultT.RET_OK)
                    {
                        Logger.LoggerError($"ParseColorTemperature3DInfo error");
                    }
                    else
                    {
                        ret = FunctionApi.Init();
                        if (ret != ResultT.RET_OK)
                        {
                            Logger.LoggerError($"Function init error");
                        }
                        else
                        {
                            ret = FunctionApi.Set3DColorTemperature(ref info);
                            if (ret != ResultT.RET_OK)
                            {
                                Logger.LoggerError($"Set3DColorTemperature error");
                            }
                            // Runs whenever Init succeeded, even if setting the colour temperature
                            // failed.
                            ret = FunctionApi.Fini();
                            if (ret != ResultT.RET_OK)
                            {
                                Logger.LoggerError($"Function Fini error");
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LoggerError($"HandleColorTemperature thread error:{ex.Message}");
            }
            manu.Set();
        }



        static void Main(string[] args)
        {
            if (args == null || args.Length == 0)
            {
                return;
            }
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            // Success returns and timeout or exception exits the process, so the branches below
            // only see argument counts other than five.
            if (args.Length == colorTemperatureMsgLen)
            {
                try
                {
                    Logger.LoggerInfo("begin HandleColorTemperature");
                    Thread t = new Thread(() => { HandleColorTemperature(args); });
                    t.Start();
                    // One second; if the worker has not set manu by then, it is aborted and the
                    // process exits.
                    int overtime = 1 * 1000;
                    var waitHandle = manu.WaitOne(overtime);
                    if (waitHandle == true)
                    {
                        Logger.LoggerInfo("HandleColorTemperature success");
                        return;
                    }
                    else
                    {
                        t.Abort();
                        Logger.LoggerError($"HandleColorTemperature overtime");
                        Environment.Exit(Environment.ExitCode);
                    }
                }
                catch (Exception ex)
                {
                    Logger.LoggerError($"HandleColorTemperature error:{ex.Message}");
                    Environment.Exit(Environment.ExitCode);
                }
            }

            // Exact, case-sensitive match, unlike the lower-cased comparison below.
            if (args[0].Equals(syncColorFieldFlag))
            {
                // Init must succeed before ColorField syncs; this path calls no Fini.
                if (FunctionApi.Init() != ResultT.RET_OK)
                {
                    Logger.LoggerError("Function init error");
                    return;
                }
                ColorField.Instance().SyncSysColorFieldMode();
                return;
            }
         
            try
            {
                // Lower-cased and trimmed, so " LCD_MONITOR_MODE#0 " also matches.
                string curCmd = args[0].ToLower().Trim();
         //   进入单屏大小屏判断
                if (curCmd.Equals("lcd_monitor_mode#0") && GetPhyMonitorCount() >= 2)
                {
             //将单屏切换为扩展
                        Handler.SetMonitorExtendMode();
                        Logger.LoggerInfo("Set MonitorExtendMode.");
                    }

            }
                catch (Exception ex)
                {
                    Logger.LoggerError($"SetMonitorExtendMode error:{ex.Message}");
                }
        
        }
        /// <summary>
        /// Logs and ends the process for any exception not caught elsewhere.
        /// </summary>
        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Logger.LoggerError("Have UnHandled Exception");
            Environment.Exit(Environment.ExitCode);
        }

    }
}
