using System;
using System.Collections.Generic;
using System.Threading;
using System.Runtime.InteropServices;
using MyTool;
using GlobeVariable;
using ThirdPartyTools;
using DrariTra.Protocol;

namespace MelvaDor
{
    /// <summary>
    /// Wraps the sensor and CDC tests for one device index. The console-close handler it installs
    /// always works on device 0.
    /// </summary>
    public class SensorTestToolFm
    {
        public List<GBV.SenTest.MainSetting> lsMainSetting;       
        // Declare the SetConsoleCtrlHandler function
        // as external and receiving a delegate.
        [DllImport("kernel32.dll")]
        static extern bool SetConsoleCtrlHandler(ControlCtrlDelegate HandlerRoutine, bool Add);

        // A delegate type to be used as the handler routine
        // for SetConsoleCtrlHandler.
        public delegate bool ControlCtrlDelegate(int CtrlType);

        // An instance of the delegate.
        static ControlCtrlDelegate cancelHandler = new ControlCtrlDelegate(HandlerRoutine);
      
        int iDev = -1;
        public SensorTestToolFm(int inIndex)
        {
             iDev = inIndex;
        }

        #region SensorTest
        public void ICFWVerCheck(bool FWVerCheck)
        {
            GBV.SenTest_M[iDev].b_FWVerCheck = FWVerCheck;
        }
        public bool SensorTestFm(string profile_path)
        {
            
            // The handler is installed only after the profile loads, so a failed load leaves
            // Ctrl+C behaviour unchanged.
            if(!GBV.Globe_M[iDev]._SensorTestTool_.SensorTest(profile_path))
            {
                return false;
            }
            // Called on every test run, so the same handler can be registered more than once.
            SetConsoleCtrlHandler(cancelHandler, true);
            GBV.Globe_M[iDev]._SensorTestTool_.m_RunTest();
            return true;
        }
       public bool ReadTestResult_FWVer()
        {
           GBV.Globe_M[iDev]._SensorTestTool_.decode_BlockBox();
           Console.WriteLine(GBV.HomeConsole_M[iDev].strInforMessage);
           return true;
        }
        public bool CDCTestFm(string strCDCOption, string strDataFormat, bool bRecord)
        {
            SetConsoleCtrlHandler(cancelHandler, true);
            GBV.Globe_M[iDev]._CDCTool_.m_CDCTest(strCDCOption, strDataFormat, bRecord);
            return true;
        }
        #endregion

        /// <summary>
        /// 當點擊Console Log視窗右上角"X"字號時,主動關閉console白框視窗
        /// </summary>
        /// <param name="CtrlType">The ctrl type.</param>
        /// <returns>Return <c>true</c> if this function is activated successfully;<c>false</c> otherwise.</returns>
        public static bool HandlerRoutine(int CtrlType)
        {
            switch (CtrlType)
            {
                // Events 0 (Ctrl+C) and 2 (window close) stop the worker threads and put the chip
                // back into normal touch mode. Other events only wait.
                case 0: //CTRL_C_EVENT
                    vfCloseConsele();
                    break;
                case 2: //CTRL_CLOSE_EVENT // Close after user close console window
                    vfCloseConsele();
                    break;
            }
            Console.ReadLine();
            // Returning false hands the event on to the next handler, so the default termination
            // still happens after cleanup.
            return false;
        }

        /// <summary>
        /// 結束程式時,主動關閉非主程式的Thread
        /// </summary>
        /// <returns>Return <c>true</c> if this function is activated successfully;<c>false</c> otherwise.</returns>
        private static bool vfCloseConsele()
        {
            #region Close CDC Thread

            // The CDC recording stops first, then the thread gets up to 1000 ms to stop.
            if (GBV.CDC_M[0].bRunningStatus)
            {
                if (GBV.CDC.boRecrodeStatus)
                {
                    GBV.Globe_M[0]._CDCTool_.vfStopRecordCDC();
                }

                Tool.WaitUntilFinish(GBV.Globe_M[0]._CDCTool_.vfCDC_ThreadStop, 1000);
                Tool.Delay_ms(10);
            }
            #endregion

            #region Close FW Update Thread
            if (GBV.Firmware_M[0].bRunningStatus)
            {
                GBV.Firmware_M[0].bRunningStatus = false;
            }
            #endregion
            vfCloseAllThread();

            // Runs last so the chip is back in normal touch mode even if a thread was killed
            // mid-command.
            GBV.Globe_M[0]._Protocol_.SetTouchMode(GBV.TPStudio.TouchMode.NormalMode, PROTOCOL_DEFAULT.CMD_Def._SWITCH.Dis);

            return true;
        }

        private static void vfCloseAllThread()
        {

            // Only a thread that has started and not ended is killed. It is aborted through its
            // managed Thread object.
            if (GBV.Globe_M[0].ThreadFun != null && (GBV.Globe_M[0].ThreadFun.ThreadState & (ThreadState.Unstarted | ThreadState.Stopped | ThreadState.Aborted)) == 0)
                GBV.Globe_M[0].ThreadFun.Abort();
        }
    }
}
