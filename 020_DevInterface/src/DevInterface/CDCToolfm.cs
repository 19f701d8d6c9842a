/*
 * Runs one device's data tool session: it starts a worker thread that calls the device tool's
 * vbStart, stops it on request, turns the latest raw node arrays into fixed-width text grids, and
 * can append each frame to CSV record files. All data lives in the shared per-device entries
 * GlobeVariable.GBV.CDC_M[iDev] and Globe_M[iDev]. The display methods read the raw arrays from
 * there and write back the text buffer strMutual_X_Y, the bNewLine flag and the derived Delta and
 * Signal arrays. CDC_ThreadStart must set bRunningStatus before vbShowAllNodeColorGrid renders
 * anything. Recording needs RecordFile_Header to set the file path, through vfRecordCDC, before
 * RecordCDC_RAW appends frames.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Threading;

namespace DevInterface
{
    /// <summary>
    /// One instance serves one device index and keeps that device's recording counters, file path,
    /// frame timer and the mutual min/max range that widens over successive frames.
    /// </summary>
    public class CDCToolfm
    {
        /// <summary>
        /// Each maximum starts at Int32.MinValue and each minimum at Int32.MaxValue, so the first
        /// real value passed through the comparisons replaces both; in this class only AANode's
        /// mutual pair is written, by TChart_ColorPaletteReset_Mutual.
        /// </summary>
        public class Node
        {
            public int iMutual_Max = Int32.MinValue;
            public int iMutual_Min = Int32.MaxValue;

            public int iSelfX_Max = Int32.MinValue;
            public int iSelfX_Min = Int32.MaxValue;

            public int iSelfY_Max = Int32.MinValue;
            public int iSelfY_Min = Int32.MaxValue;
        }

        public int inIIR_Old = 0;
        public int inIIR_New = 1;                               //default New

        /// <summary>
        /// Each using block in RecordFile_Header and RecordCDC_RAW assigns a new writer here and
        /// disposes it at the block's end, so no file stays open between frames.
        /// </summary>
        System.IO.StreamWriter sr_RecordFile = null;
        /// <summary>
        /// Set by RecordFile_Header and read by RecordCDC_RAW, so a header must be written before
        /// the first frame is appended.
        /// </summary>
        private string strRecordFilePath = "";
        /// <summary>
        /// Together with m_iRecordFrameCounts this gives the running frame number m_iFileCount *
        /// 1000 + m_iRecordFrameCounts, which RecordCDC_RAW caps at 65535.
        /// </summary>
        int m_iFileCount = 0;                                   //already record file numbers
        int m_iRecordFrameCounts = 1;                           //already record frames
        /// <summary>
        /// Stays 0 until the first recorded frame finishes; after that it holds the stopwatch's
        /// elapsed milliseconds and is written as the next frame's time.
        /// </summary>
        private double LogTicktime = 0;
        /// <summary>
        /// Index into GlobeVariable.GBV.Globe_M, GlobeVariable.GBV.CDC_M and the USB device list;
        /// every per-device read and write in this class goes through it.
        /// </summary>
        private int iDev = -1;

        /// <summary>
        /// Restarted only when RecordCDC_RAW sees LogTicktime equal to 0, and stopped by
        /// vfRecordCDC when recording is off.
        /// </summary>
        private System.Diagnostics.Stopwatch checktime = new System.Diagnostics.Stopwatch();
        private int[] inFrameCountType = new int[] { 100, 1000 };    //Balance_Count NOTICE!! Don't remove it

        #region Node setting
        private Node KeyNode = new Node();
        /// <summary>
        /// Holds the accumulated mutual range shown as Max, Min and Delta on screen and written as
        /// AN_Progression_Max and AN_Progression_Min in the record file.
        /// </summary>
        private Node AANode = new Node();

        private double MinValueSet = 0;
        /// <summary>
        /// The getter never returns less than 150: after a set to 100 it returns 150, and after a
        /// set to 200 it returns 200.
        /// </summary>
        private double dMinValue        //for CDC grid 抓的範圍最小值
        {
            get
            {
                if (this.MinValueSet >= 150)
                    return this.MinValueSet;
                else
                    return 150;
            }
            set { MinValueSet = value; }
        }
        #endregion Node setting

        /// <summary>
        /// Stores the device index only; no thread, file or data is touched until the other methods
        /// are called.
        /// </summary>
        public CDCToolfm(int inIndex)
        {
            iDev = inIndex;
        }

        /// <summary>
        /// Rebuilt for each mutual frame: UpdatePage_MutualPage clears it, RecordCDC_RAW appends
        /// the frame count, and the page text then includes it.
        /// </summary>
        string strRecord_Msg = "";

        /// <summary>
        /// Marks the device as running and, unless the domain is Network_S, starts a new worker
        /// thread named "CDC Tool" that runs CDC_Thread.
        /// </summary>
        public void CDC_ThreadStart()
        {
            // The thread is still alive when its state has none of the Unstarted, Stopped or
            // Aborted bits, so a second call while it runs leaves it alone.
            if (GlobeVariable.GBV.Globe_M[iDev].ThreadFun != null && (GlobeVariable.GBV.Globe_M[iDev].ThreadFun.ThreadState & (ThreadState.Unstarted |
                  ThreadState.Stopped | ThreadState.Aborted)) == 0)
            {
                return;
            }

            if (GlobeVariable.GBV.TPStudio.Domin_Selected == GlobeVariable.GBV.TPStudio.DominInterface.Network_C)
            {
                // Pumps pending Windows Forms messages before the running flag is set for the
                // Network_C domain.
                Application.DoEvents();
            }
            // This is set before the Network_S return, so under Network_S the device reports
            // running while no thread is created.
            GlobeVariable.GBV.CDC_M[iDev].bRunningStatus = true;

            if (GlobeVariable.GBV.TPStudio.Domin_Selected == GlobeVariable.GBV.TPStudio.DominInterface.Network_S)
            {
                return;             //Don't Create Thread , Just Search Dll Function
            }

            Thread.Sleep(100);

            Application.DoEvents();

            // The flag must be cleared before the new thread starts, or a stop request left from
            // the previous run would still be set.
            GlobeVariable.GBV.CDC_M[iDev].bForceStopCDC = false;
            GlobeVariable.GBV.Globe_M[iDev].ThreadFun = new Thread(CDC_Thread);
            GlobeVariable.GBV.Globe_M[iDev].ThreadFun.Name = "CDC Tool";
            // Starting the thread returns at once; CDC_Thread then calls vbStart on the new
            // thread.
            GlobeVariable.GBV.Globe_M[iDev].ThreadFun.Start();
        }

        /// <summary>
        /// This method is for Net work.
        /// 使用者關掉界面做的動作block, force stop,如果有record，要記錄檔案...
        /// </summary>
        public bool CDC_ThreadStop()
        {
            // Clearing this first makes vbShowAllNodeColorGrid return false from now on, so no
            // further frames are rendered or recorded.
            GlobeVariable.GBV.CDC_M[iDev].bRunningStatus = false;

            // vbStop is called only when at least one of the five raw-data decode flags is set;
            // with all five clear the method only sets flags and may write a record header.
            bool bForceStop = GlobeVariable.GBV.CDC_M[iDev].CDC_Decode_Type.bMutualRawDataIn || GlobeVariable.GBV.CDC_M[iDev].CDC_Decode_Type.bSelfRawDataIn || GlobeVariable.GBV.CDC_M[iDev].CDC_Decode_Type.bV3OpenDataIn || GlobeVariable.GBV.CDC_M[iDev].CDC_Decode_Type.bShortRawDataIn || GlobeVariable.GBV.CDC_M[iDev].CDC_Decode_Type.bKeyRawDataIn;
            if (bForceStop)
            {
                GlobeVariable.GBV.Globe_M[iDev]._CDCTool_.vbStop();
            }

            // Always set, whether or not vbStop was called.
            GlobeVariable.GBV.CDC_M[iDev].bForceStopCDC = true;

            // With recording on, this calls vfRecordCDC, which writes a fresh header to a file
            // named by the current m_iFileCount and the current time.
            if (GlobeVariable.GBV.CDC.boRecrodeStatus)
            {
                vfRecordCDC();
            }

            // The result tells the caller whether vbStop was called, not whether the thread has
            // ended.
            return bForceStop;
        }

        /// <summary>
        /// Runs on the worker thread; what it does depends on how vbStart behaves, and its result
        /// decides whether the full stop sequence runs.
        /// </summary>
        private void CDC_Thread()
        {
            string strErrorMessage = "";

            bool bRet = GlobeVariable.GBV.Globe_M[iDev]._CDCTool_.vbStart(ref strErrorMessage);

            // Cleared as soon as vbStart returns, whether it succeeded or failed.
            GlobeVariable.GBV.CDC_M[iDev].bRunningStatus = false;
            if (!bRet)
            {
                // Only a failed start runs the stop path, which also calls vbStop if a decode flag
                // is set and writes a record header if recording is on.
                CDC_ThreadStop();
            }
        }

        /// <summary>
        /// Renders one frame for the selected mode and returns false without output when the
        /// session is not running or the option change flag is set.
        /// </summary>
        public bool vbShowAllNodeColorGrid()
        {
            if (!GlobeVariable.GBV.CDC_M[iDev].bRunningStatus || GlobeVariable.GBV.CDC.boOptionChangeFlag)
            {
                //all send command Error:CDC Thread has been closed.
                return false;
            }

            // For V3 and V6 the short test mode gets the short page and every other selected mode
            // gets the mutual grid; any other protocol always gets the mutual grid.
            if (GlobeVariable.GBV.Globe_M[iDev].ProtocolType == GlobeVariable.GBV.Globe.enPROTOCOL.V3)
            {
                if (GlobeVariable.GBV.CDC.V3_NowSelect_CDC.Type_Name == V3_CDC_MODE_Define.CDC_Type_Mutual.TEST_MODE_SHORT)
                    UpdatePage_ShortPage(GlobeVariable.GBV.Globe_M[iDev].ProtocolType);
                else
                    UpdatePage_MutualPage();
            }
            else if (GlobeVariable.GBV.Globe_M[iDev].ProtocolType == GlobeVariable.GBV.Globe.enPROTOCOL.V6)
            {
                if (GlobeVariable.GBV.CDC.V6_NowSelect_CDC.Type_Name == V6_CDC_MODE_Define.CDC_Type_Mutual.TEST_MODE_SHORT)
                    UpdatePage_ShortPage(GlobeVariable.GBV.Globe_M[iDev].ProtocolType);
                else
                    UpdatePage_MutualPage();
            }
            else
            {
                UpdatePage_MutualPage();
            }


            // Pumps UI messages after rendering only when boCDCAppDoEvents is set.
            if (GlobeVariable.GBV.CDC.boCDCAppDoEvents)
            {
                Application.DoEvents();
            }

            return true;
        }

        /// <summary>
        /// Get Mutual transfer value for ColorGrid by driver type
        /// </summary>
        private void vfTChartChangeMinMax_Mutual()
        {
            // Widens the stored mutual range with this frame's extremes, taken from the array that
            // matches the current data format.
            int ColumnCount = GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_X;
            int rowCount = GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_Y;

            // Formats 4 and 3 read the Signal and Delta arrays. vfTChartAdd fills these later in
            // the same UpdatePage_MutualPage pass, so here they still hold the previous pass's
            // values, and Cast<int> scans every element of the array, not only the X by Y region.
            if (GlobeVariable.GBV.CDC.inCDCDataFormat == 4)
            {
                TChart_ColorPaletteReset_Mutual(
                    GlobeVariable.GBV.CDC_M[iDev].iMutualRawData_Signal.Cast<int>().Min(),
                    GlobeVariable.GBV.CDC_M[iDev].iMutualRawData_Signal.Cast<int>().Max()
                );
            }
            else if (GlobeVariable.GBV.CDC.inCDCDataFormat == 3)
            {
                TChart_ColorPaletteReset_Mutual(
                    GlobeVariable.GBV.CDC_M[iDev].iMutualRawData_Delta.Cast<int>().Min(),
                    GlobeVariable.GBV.CDC_M[iDev].iMutualRawData_Delta.Cast<int>().Max()
                );
            }
            else
            {
                // Copies only the X by Y region of iMutualRawData into one array per column before
                // taking extremes, so cells outside the active channel counts are ignored.
                var matrix = Enumerable.Range(0, ColumnCount)
                    .Select(x => Enumerable
                                .Range(0, rowCount)
                                .Select(y => GlobeVariable.GBV.CDC_M[iDev].iMutualRawData[x, y])
                                .ToArray())
                    .ToArray();

                // With a column count of 0 the loop never runs, and passing Int32.MaxValue and
                // Int32.MinValue leaves the stored range unchanged.
                int minVal = Int32.MaxValue;
                int maxVal = Int32.MinValue;
                foreach (var array in matrix)
                {
                    var curMin = array.Cast<int>().Min();
                    minVal = (curMin < minVal) ? curMin : minVal;

                    var curMax = array.Cast<int>().Max();
                    maxVal = (curMax > maxVal) ? curMax : maxVal;
                }

                TChart_ColorPaletteReset_Mutual(minVal, maxVal);
            }
        }

        /// <summary>
        /// The stored range only widens: with a stored 100 to 200, a call with 90 and 250 makes it
        /// 90 to 250, and a later call with 120 and 180 changes nothing.
        /// </summary>
        private void TChart_ColorPaletteReset_Mutual(int inMin, int inMax)
        {
            int inSetFlag = 0;
            // Because the stored values start at the int extremes, the first call always adopts
            // both inputs.
            if ((AANode.iMutual_Min >= inMin) || (this.AANode.iMutual_Max <= inMax))
            {
                if (AANode.iMutual_Min >= inMin)
                {
                    AANode.iMutual_Min = inMin;
                    inSetFlag++;
                }
                if (AANode.iMutual_Max <= inMax)
                {
                    AANode.iMutual_Max = inMax;
                }
            }
        }

        /// <summary>
        /// Used as the converter for List.ConvertAll to turn int lists into double lists.
        /// </summary>
        private double TransToDouble(int i)
        {
            return System.Convert.ToDouble(i);
        }

        /// <summary>
        /// Returns a new list of the same length and order, each value passed through the device
        /// tool's ConvertRes with the same dumpTime and VrefL.
        /// </summary>
        private List<double> ConvertRes(List<double> inputValue, double dumpTime, double VrefL)
        {
            List<double> dValue = new List<double>();
            foreach (double ii in inputValue)
            {
                dValue.Add(GlobeVariable.GBV.Globe_M[iDev]._CDCTool_.ConvertRes(ii, dumpTime, VrefL));
            }
            return dValue;
        }

        /// <summary>
        /// Builds the short-test text from four lists: iShortValue[0] and [1] form the X pair, and
        /// iShortValue[2] and [3] form the Y pair.
        /// </summary>
        private void UpdatePage_ShortPage(GlobeVariable.GBV.Globe.enPROTOCOL Protocol_Type)
        {

            string TestOut_X_UpValue = "";       //x_up = press+x_Link;
            string TestOut_X_DownValue = "";     //x_down = press-x_Link;
            string TestOut_Y_UpValue = "";
            string TestOut_Y_DownValue = "";
            string TestOut_X_Difference = "";
            string TestOut_Y_Difference = "";
            // The shared text buffer is reset here, so each call replaces the previous page rather
            // than appending to it.
            GlobeVariable.GBV.CDC_M[iDev].strMutual_X_Y = "";
            GlobeVariable.GBV.CDC_M[iDev].strMutual_X_Y += GlobeVariable.GBV.CDC_M[iDev].strCDCFormat + "\r\n\r\n";

            List<double> TestOut_X_Value = new List<double>();
            List<double> TestOut_X_LinkValue = new List<double>();
            List<double> TestOut_Y_Value = new List<double>();
            List<double> TestOut_Y_LinkValue = new List<double>();
            List<double> TestOut_X_Difference_abs = new List<double>();
            List<double> TestOut_Y_Difference_abs = new List<double>();

            //Get Difference
            int X_Ampdiff = 0;
            int Y_Ampdiff = 0;
            int iCnt = 0;
            // The difference lists cover only the shorter list of each pair, so extra entries in
            // the longer list get no difference.
            if (GlobeVariable.GBV.CDC_M[iDev].iShortValue[0].ListArray.Count > GlobeVariable.GBV.CDC_M[iDev].iShortValue[1].ListArray.Count)
            {
                iCnt = GlobeVariable.GBV.CDC_M[iDev].iShortValue[1].ListArray.Count;
            }
            else
            {
                iCnt = GlobeVariable.GBV.CDC_M[iDev].iShortValue[0].ListArray.Count;
            }
            for (int i = 0; i < iCnt; i++)
            {
                // Each entry is the absolute gap between the two readings, for example 812 and 790
                // give 22.
                X_Ampdiff = Math.Abs(GlobeVariable.GBV.CDC_M[iDev].iShortValue[0].ListArray[i] - GlobeVariable.GBV.CDC_M[iDev].iShortValue[1].ListArray[i]);
                TestOut_X_Difference_abs.Add(X_Ampdiff);
            }
            if (GlobeVariable.GBV.CDC_M[iDev].iShortValue[2].ListArray.Count > GlobeVariable.GBV.CDC_M[iDev].iShortValue[3].ListArray.Count)
            {
                iCnt = GlobeVariable.GBV.CDC_M[iDev].iShortValue[3].ListArray.Count;
            }
            else
            {
                iCnt = GlobeVariable.GBV.CDC_M[iDev].iShortValue[2].ListArray.Count;
            }
            for (int i = 0; i < iCnt; i++)
            {
                Y_Ampdiff = Math.Abs(GlobeVariable.GBV.CDC_M[iDev].iShortValue[2].ListArray[i] - GlobeVariable.GBV.CDC_M[iDev].iShortValue[3].ListArray[i]);
                TestOut_Y_Difference_abs.Add(Y_Ampdiff);
            }

            // V6 shows only the first list of each pair. Format 0 shows raw counts and format 1
            // converts them with each list's ResistancePara and VrefL. Any other format leaves the
            // lists empty, so only the labels are printed.
            if (Protocol_Type == GlobeVariable.GBV.Globe.enPROTOCOL.V6)
            {
                switch (GlobeVariable.GBV.CDC.inCDCDataFormat)
                {
                    case 0: //INT_TYPE == 24 16 Bits
                        TestOut_X_Value = GlobeVariable.GBV.CDC_M[iDev].iShortValue[0].ListArray.ConvertAll(TransToDouble);
                        TestOut_Y_Value = GlobeVariable.GBV.CDC_M[iDev].iShortValue[2].ListArray.ConvertAll(TransToDouble);
                        break;
                    case 1: //INT_TYPE == 16 Digit
                        List<double> CC_Temp = GlobeVariable.GBV.CDC_M[iDev].iShortValue[0].ListArray.ConvertAll(TransToDouble);
                        TestOut_X_Value = ConvertRes(CC_Temp, GlobeVariable.GBV.CDC_M[iDev].iShortValue[0].ResistancePara, GlobeVariable.GBV.CDC_M[iDev].iShortValue[0].VrefL);
                        CC_Temp = GlobeVariable.GBV.CDC_M[iDev].iShortValue[2].ListArray.ConvertAll(TransToDouble);
                        TestOut_Y_Value = ConvertRes(CC_Temp, GlobeVariable.GBV.CDC_M[iDev].iShortValue[2].ResistancePara, GlobeVariable.GBV.CDC_M[iDev].iShortValue[2].VrefL);
                        break;
                    default:

                        break;
                }

                // Columns use an 8-character label field and then 6 characters per channel, so X0
                // to X2 give a header of eight spaces followed by X0, X1 and X2, each padded to 6.
                GlobeVariable.GBV.CDC_M[iDev].strMutual_X_Y += "".PadRight(8, ' ');
                for (int i = 0; i < TestOut_X_Value.Count; i++)
                {
                    GlobeVariable.GBV.CDC_M[iDev].strMutual_X_Y += ("X" + i.ToString()).PadRight(6, ' ');
                    TestOut_X_UpValue += TestOut_X_Value[i].ToString().PadRight(6, ' ');
                }
                GlobeVariable.GBV.CDC_M[iDev].strMutual_X_Y += "\r\n" + "X_SLK:".PadRight(8, ' ') + TestOut_X_UpValue + "\r\n\r\n";

                GlobeVariable.GBV.CDC_M[iDev].strMutual_X_Y += "".PadRight(8, ' ');
                for (int i = 0; i < TestOut_Y_Value.Count; i++)
                {
                    GlobeVariable.GBV.CDC_M[iDev].strMutual_X_Y += ("Y" + i.ToString()).PadRight(6, ' ');
                    TestOut_Y_UpValue += TestOut_Y_Value[i].ToString().PadRight(6, ' ');
                }
                GlobeVariable.GBV.CDC_M[iDev].strMutual_X_Y += "\r\n" + "Y_SLK:".PadRight(8, ' ') + TestOut_Y_UpValue;
            }
            else
            {
                // The loops below index the link and difference lists by each X or Y value
                // position, so iShortValue[1] and [3] must be at least as long as [0] and [2], or
                // indexing throws ArgumentOutOfRangeException.
                TestOut_X_Value = GlobeVariable.GBV.CDC_M[iDev].iShortValue[0].ListArray.ConvertAll(TransToDouble);
                TestOut_X_LinkValue = GlobeVariable.GBV.CDC_M[iDev].iShortValue[1].ListArray.ConvertAll(TransToDouble);
                TestOut_Y_Value = GlobeVariable.GBV.CDC_M[iDev].iShortValue[2].ListArray.ConvertAll(TransToDouble);
                TestOut_Y_LinkValue = GlobeVariable.GBV.CDC_M[iDev].iShortValue[3].ListArray.ConvertAll(TransToDouble);

                GlobeVariable.GBV.CDC_M[iDev].strMutual_X_Y += "".PadRight(8, ' ');
                for (int i = 0; i < TestOut_X_Value.Count; i++)
                {
                    GlobeVariable.GBV.CDC_M[iDev].strMutual_X_Y += ("X" + i.ToString()).PadRight(6, ' ');
                    TestOut_X_UpValue += TestOut_X_Value[i].ToString().PadRight(6, ' ');
                    TestOut_X_DownValue += TestOut_X_LinkValue[i].ToString().PadRight(6, ' ');
                    TestOut_X_Difference += TestOut_X_Difference_abs[i].ToString().PadRight(6, ' ');
                }
                // Three aligned rows follow the header: the first list, the link list and their
                // absolute difference.
                GlobeVariable.GBV.CDC_M[iDev].strMutual_X_Y += "\r\n" + "X_SLK:".PadRight(8, ' ') + TestOut_X_UpValue + "\r\n" + "X_LK:".PadRight(8, ' ') + TestOut_X_DownValue + "\r\n" + "X_DIFF:".PadRight(8, ' ') + TestOut_X_Difference + "\r\n\r\n";

                GlobeVariable.GBV.CDC_M[iDev].strMutual_X_Y += "".PadRight(8, ' ');
                for (int i = 0; i < TestOut_Y_Value.Count; i++)
                {
                    GlobeVariable.GBV.CDC_M[iDev].strMutual_X_Y += ("Y" + i.ToString()).PadRight(6, ' ');
                    TestOut_Y_UpValue += TestOut_Y_Value[i].ToString().PadRight(6, ' ');
                    TestOut_Y_DownValue += TestOut_Y_LinkValue[i].ToString().PadRight(6, ' ');
                    TestOut_Y_Difference += TestOut_Y_Difference_abs[i].ToString().PadRight(6, ' ');
                }
                GlobeVariable.GBV.CDC_M[iDev].strMutual_X_Y += "\r\n" + "Y_SLK:".PadRight(8, ' ') + TestOut_Y_UpValue + "\r\n" + "Y_LK:".PadRight(8, ' ') + TestOut_Y_DownValue + "\r\n" + "Y_DIFF:".PadRight(8, ' ') + TestOut_Y_Difference + "\r\n\r\n";

            }

            // The console is cleared and rewritten with the full page on each frame.
            Console.Clear();
            Console.WriteLine(GlobeVariable.GBV.CDC_M[iDev].strMutual_X_Y);
        }

        /// <summary>
        /// Update Mutual Raw data (Only use in MutualPage)
        /// </summary>
        private void UpdatePage_MutualPage()
        {
            // Steps run in a fixed order: reset the text, widen the range, print the range, record
            // the frame, then print key data, the driven grid and the optional self rows.
            GlobeVariable.GBV.CDC_M[iDev].strMutual_X_Y = "";
            strRecord_Msg = "";
            GlobeVariable.GBV.CDC_M[iDev].strMutual_X_Y += GlobeVariable.GBV.CDC_M[iDev].strCDCFormat + "\r\n\r\n";

            // The range must be updated before the summary lines and before RecordCDC_RAW, because
            // both read AANode.
            vfTChartChangeMinMax_Mutual();

            GlobeVariable.GBV.CDC_M[iDev].strMutual_X_Y += "Max : " + AANode.iMutual_Max.ToString() + "\r\n";
            GlobeVariable.GBV.CDC_M[iDev].strMutual_X_Y += "Min : " + AANode.iMutual_Min.ToString() + "\r\n";
            // Delta is the width of the accumulated range, for example Max 540 and Min 480 give
            // Delta 60.
            GlobeVariable.GBV.CDC_M[iDev].strMutual_X_Y += "Delta : " + (AANode.iMutual_Max - AANode.iMutual_Min).ToString() + "\r\n\r\n";

            bool bKeyData = false;
            // Key rows appear only when key info exists and the device tool reports its key mode
            // as a hardware key.
            if (GlobeVariable.GBV.Globe_M[iDev].DevPanelInfo.g_KeyInfo != null)
                bKeyData = GlobeVariable.GBV.Globe_M[iDev]._CDCTool_.IsHW_Key(GlobeVariable.GBV.Globe_M[iDev].DevPanelInfo.g_KeyInfo.Key_Mode);

            //if it check record status
            if (GlobeVariable.GBV.CDC.boRecrodeStatus)
            {
                // Whatever the display format, the recorded frame always holds iMutualRawData.
                RecordCDC_RAW(GlobeVariable.GBV.CDC_M[iDev].iMutualRawData);
                GlobeVariable.GBV.CDC_M[iDev].strMutual_X_Y += strRecord_Msg + "\r\n\r\n";
            }

            if (bKeyData)
            {   //Print Key Value 只有Mutual, self因為和圖表的行列是一樣的，要看數值可以從圖表看
                GlobeVariable.GBV.CDC_M[iDev].strMutual_X_Y += "Key Data\r\n";
                GlobeVariable.GBV.CDC_M[iDev].strMutual_X_Y += "Mutual:".PadRight(12, ' ');
                TChart_KeyAdd(GlobeVariable.GBV.CDC.enCDCSMStyle.Mutual, GlobeVariable.GBV.CDC_M[iDev].iKeyAmounts);
                if (GlobeVariable.GBV.Globe_M[iDev].ProtocolType == GlobeVariable.GBV.Globe.enPROTOCOL.V6)
                {
                    // For V6 a single Self_Y key value is appended on the Mutual line, and a new
                    // Self line then lists the Self_X key values.
                    TChart_KeyAdd(GlobeVariable.GBV.CDC.enCDCSMStyle.Self_Y, 1);
                    GlobeVariable.GBV.CDC_M[iDev].strMutual_X_Y += "\r\n" + "Self:".PadRight(12, ' ');
                    TChart_KeyAdd(GlobeVariable.GBV.CDC.enCDCSMStyle.Self_X, GlobeVariable.GBV.CDC_M[iDev].iKeyAmounts);
                }
                GlobeVariable.GBV.CDC_M[iDev].strMutual_X_Y += "\r\n\r\n";
            }

            string strColumnHead = "";       //for Show Column Index Data
            string strPercentage = "";
            GlobeVariable.GBV.CDC_M[iDev].strMutual_X_Y += "Driven Data\r\n";
            // Outer loop over Y rows and inner loop over X columns, so each printed line is one Y
            // row.
            for (int j = 0; j < GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_Y; j++)   //	X->Y
            {
                // Setting bNewLine makes the first value printed for this row start a new line
                // with its row label.
                GlobeVariable.GBV.CDC_M[iDev].bNewLine = true;

                // The header offset matches the row prefix. With flag 0x0100 a row begins with a
                // 6-wide self value plus "Y" and a 6-wide index, 13 characters; without it the row
                // begins with "Y" and a 6-wide index, 7 characters.
                if ((GlobeVariable.GBV.CDC_M[iDev].iCDC_Data_Style & 0x0100) == 0x0100)
                    strColumnHead = strColumnHead.ToString() + strPercentage.PadRight(13, ' ');         //100%
                else
                    strColumnHead = strColumnHead.ToString() + strPercentage.PadRight(7, ' ');

                // Column titles X0, X1 and so on are written only once, before the first row.
                if (j == 0)
                {   //Show Title
                    for (int i = 0; i < GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_X; i++)
                    {
                        String Column_val = "X" + i.ToString();  //see from Column;
                        strColumnHead = strColumnHead.ToString() + Column_val.ToString().PadRight(6, ' ');
                    }
                    GlobeVariable.GBV.CDC_M[iDev].strMutual_X_Y += strColumnHead.ToString() + "\n";
                }

                // When the Self_Y value is printed first it clears bNewLine, so the mutual cells
                // that follow get no second row label.
                if ((GlobeVariable.GBV.CDC_M[iDev].iCDC_Data_Style & 0x0100) == 0x0100)
                    vfTChartSelfAdd(GlobeVariable.GBV.CDC.enCDCSMStyle.Self_Y, j);

                for (int i = 0; i < GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_X; i++)
                {
                    vfTChartAdd(i, j);
                }
            }

            // Flag 0x0010 adds one extra line of Self_X values under the grid, one per X column.
            if ((GlobeVariable.GBV.CDC_M[iDev].iCDC_Data_Style & 0x0010) == 0x0010)
            {
                GlobeVariable.GBV.CDC_M[iDev].bNewLine = true;
                for (int x = 0; x < GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_X; x++)
                {
                    vfTChartSelfAdd(GlobeVariable.GBV.CDC.enCDCSMStyle.Self_X, x);
                }
            }

            Console.Clear();
            Console.WriteLine(GlobeVariable.GBV.CDC_M[iDev].strMutual_X_Y);
        }

        /// <summary>
        /// 把Raw Data做轉換使用 for Mutual
        /// </summary>
        /// <param name="inX"></param>
        /// <param name="inY"></param>
        private void vfTChartAdd(int inX, int inY)     //Raw Data Out
        {
            // Picks one cell's value by data format: 0 raw, 1 max, 2 min, 3 max minus min, 4 first
            // frame minus current; any other format shows 0.
            double dRes = 0;
            switch (GlobeVariable.GBV.CDC.inCDCDataFormat)
            {
                case 0: //INT_TYPE == 24 16 Bits
                    dRes = GlobeVariable.GBV.CDC_M[iDev].iMutualRawData[inX, inY];
                    break;
                case 1: //INT_TYPE != 24
                    dRes = GlobeVariable.GBV.CDC_M[iDev].iMutualRawData_Max[inX, inY];
                    break;
                case 2:
                    dRes = GlobeVariable.GBV.CDC_M[iDev].iMutualRawData_Min[inX, inY];
                    break;
                case 3:
                    // The difference is also saved to the Delta array, for example max 520 and min
                    // 480 store 40; vfTChartChangeMinMax_Mutual reads that array on the next pass.
                    dRes = GlobeVariable.GBV.CDC_M[iDev].iMutualRawData_Max[inX, inY] - GlobeVariable.GBV.CDC_M[iDev].iMutualRawData_Min[inX, inY];
                    GlobeVariable.GBV.CDC_M[iDev].iMutualRawData_Delta[inX, inY] = (int)dRes;
                    break;
                case 4:
                    // The first-frame value minus the current value is saved to the Signal array,
                    // which format 4 uses for its range on the next pass.
                    dRes = GlobeVariable.GBV.CDC_M[iDev].iMutualRawData_1stFrame[inX, inY] - GlobeVariable.GBV.CDC_M[iDev].iMutualRawData[inX, inY];
                    GlobeVariable.GBV.CDC_M[iDev].iMutualRawData_Signal[inX, inY] = (int)dRes;
                    break;
                default:
                    break;
            }

            // A new row starts with a line break, "Y" and the row index padded to 6; other cells
            // just add the 6-wide value.
            if (GlobeVariable.GBV.CDC_M[iDev].bNewLine)
            {
                GlobeVariable.GBV.CDC_M[iDev].strMutual_X_Y += "\nY" + (inY).ToString().PadRight(6, ' ') + dRes.ToString().PadRight(6, ' ');
            }
            else
            {
                GlobeVariable.GBV.CDC_M[iDev].strMutual_X_Y += dRes.ToString().PadRight(6, ' ');
            }

            // Cleared after every cell, so only the first cell of a row gets the label.
            GlobeVariable.GBV.CDC_M[iDev].bNewLine = false;
        }

        /// <summary>
        /// 把Raw Data做轉換使用 for Self
        /// </summary>
        /// <param name="bSelf"></param>
        /// <param name="index"></param>
        private void vfTChartSelfAdd(GlobeVariable.GBV.CDC.enCDCSMStyle bSelf, int index)
        {
            double dRes = 0;
            // Index 0 of the self arrays is used for Self_X and index 1 for every other style.
            int iArryIndex = (bSelf == GlobeVariable.GBV.CDC.enCDCSMStyle.Self_X) ? 0 : 1;

            switch (GlobeVariable.GBV.CDC.inCDCDataFormat)
            {
                case 0: //INT_TYPE == 24 16 Bits
                    dRes = GlobeVariable.GBV.CDC_M[iDev].iSelfRawData[iArryIndex][index];
                    break;
                case 1: //INT_TYPE != 24
                    dRes = GlobeVariable.GBV.CDC_M[iDev].iSelfRawData_Max[iArryIndex][index];
                    break;
                case 2:
                    dRes = GlobeVariable.GBV.CDC_M[iDev].iSelfRawData_Min[iArryIndex][index];
                    break;
                case 3:
                    dRes = GlobeVariable.GBV.CDC_M[iDev].iSelfRawData_Max[iArryIndex][index] - GlobeVariable.GBV.CDC_M[iDev].iSelfRawData_Min[iArryIndex][index];
                    GlobeVariable.GBV.CDC_M[iDev].iSelfRawData_Delta[iArryIndex][index] = (int)dRes;
                    break;
                case 4:
                    dRes = GlobeVariable.GBV.CDC_M[iDev].iSelfRawData_1stFrame[iArryIndex][index] - GlobeVariable.GBV.CDC_M[iDev].iSelfRawData[iArryIndex][index];
                    GlobeVariable.GBV.CDC_M[iDev].iSelfRawData_Signal[iArryIndex][index] = (int)dRes;
                    break;
                default:
                    break;
            }

            // Self_X starts its line after a blank line and a 13-space indent, so its values sit
            // under the grid columns that follow the 13-character row prefix.
            if (GlobeVariable.GBV.CDC_M[iDev].bNewLine)
            {
                if (bSelf == GlobeVariable.GBV.CDC.enCDCSMStyle.Self_X)
                {
                    string strColumnHead = "";
                    strColumnHead = strColumnHead.ToString().PadRight(13, ' ');
                    GlobeVariable.GBV.CDC_M[iDev].strMutual_X_Y += "\n\n" + strColumnHead.ToString() + dRes.ToString().PadRight(6, ' ');
                }
                else
                {       //bSelf==Self_Y
                    // Self_Y puts the value before the row label, which makes the 13-character
                    // prefix the header padding allows for.
                    GlobeVariable.GBV.CDC_M[iDev].strMutual_X_Y += "\n" + dRes.ToString().PadRight(6, ' ') + "Y" + index.ToString().PadRight(6, ' ');
                }
            }
            else
                GlobeVariable.GBV.CDC_M[iDev].strMutual_X_Y += dRes.ToString().PadRight(6, ' ');

            GlobeVariable.GBV.CDC_M[iDev].bNewLine = false;
        }

        /// <summary>
        /// 把Key Raw Data做轉換使用
        /// </summary>
        /// <param name="_CDC_Type"></param>
        /// <param name="width"></param>
        private void TChart_KeyAdd(GlobeVariable.GBV.CDC.enCDCSMStyle _CDC_Type, int width)
        {
            double dRes = 0;
            // Self_X reads index 0 of the self key arrays and other styles read index 1; the
            // Mutual style uses the one-dimensional mutual key arrays instead.
            int iArryIndex = (_CDC_Type == GlobeVariable.GBV.CDC.enCDCSMStyle.Self_X) ? 0 : 1;
            bool Cut_Spot = false;

            for (int i = 0; i < width; i++)
            {
                // Positions at or past iKeyAmounts are skipped, so asking for more than
                // iKeyAmounts entries prints only iKeyAmounts values.
                if (i >= GlobeVariable.GBV.CDC_M[iDev].iKeyAmounts) //add for 912 V4.0 Fixed
                    Cut_Spot = true;

                if (!Cut_Spot)
                {
                    switch (GlobeVariable.GBV.CDC.inCDCDataFormat)
                    {
                        case 0: //INT_TYPE == 24 16 Bits
                            dRes = (_CDC_Type == GlobeVariable.GBV.CDC.enCDCSMStyle.Mutual) ? GlobeVariable.GBV.CDC_M[iDev].iMutualKeyRawData[i] : GlobeVariable.GBV.CDC_M[iDev].iSelfKeyRawData[iArryIndex][i];
                            break;
                        case 1: //INT_TYPE != 24
                            dRes = (_CDC_Type == GlobeVariable.GBV.CDC.enCDCSMStyle.Mutual) ? GlobeVariable.GBV.CDC_M[iDev].iMutualKeyRawData_Max[i] : GlobeVariable.GBV.CDC_M[iDev].iSelfKeyRawData_Max[iArryIndex][i];
                            break;
                        case 2:
                            dRes = (_CDC_Type == GlobeVariable.GBV.CDC.enCDCSMStyle.Mutual) ? GlobeVariable.GBV.CDC_M[iDev].iMutualKeyRawData_Min[i] : GlobeVariable.GBV.CDC_M[iDev].iSelfKeyRawData_Min[iArryIndex][i];
                            break;
                        case 3:
                            // In this method format 3 computes the difference but does not store
                            // it, while format 4 stores its result in the matching key Signal
                            // array.
                            dRes = (_CDC_Type == GlobeVariable.GBV.CDC.enCDCSMStyle.Mutual) ? GlobeVariable.GBV.CDC_M[iDev].iMutualKeyRawData_Max[i] - GlobeVariable.GBV.CDC_M[iDev].iMutualKeyRawData_Min[i] : GlobeVariable.GBV.CDC_M[iDev].iSelfKeyRawData_Max[iArryIndex][i] - GlobeVariable.GBV.CDC_M[iDev].iSelfKeyRawData_Min[iArryIndex][i];
                            break;
                        case 4:
                            dRes = (_CDC_Type == GlobeVariable.GBV.CDC.enCDCSMStyle.Mutual) ? GlobeVariable.GBV.CDC_M[iDev].iMutualKeyRawData_1stFrame[i] - GlobeVariable.GBV.CDC_M[iDev].iMutualKeyRawData[i] : GlobeVariable.GBV.CDC_M[iDev].iSelfKeyRawData_1stFrame[iArryIndex][i] - GlobeVariable.GBV.CDC_M[iDev].iSelfKeyRawData[iArryIndex][i];
                            if (_CDC_Type == GlobeVariable.GBV.CDC.enCDCSMStyle.Mutual)     //Key Signal
                                GlobeVariable.GBV.CDC_M[iDev].iMutualKeyRawData_Signal[i] = (int)dRes;
                            else
                                GlobeVariable.GBV.CDC_M[iDev].iSelfKeyRawData_Signal[iArryIndex][i] = (int)dRes;
                            break;
                        default:
                            break;
                    }

                    if (_CDC_Type == GlobeVariable.GBV.CDC.enCDCSMStyle.Mutual)
                    {
                        // Key values are printed after a cast to short, each padded to 6
                        // characters.
                        GlobeVariable.GBV.CDC_M[iDev].strMutual_X_Y += ((short)dRes).ToString().PadRight(6, ' ');
                    }

                    if (_CDC_Type == GlobeVariable.GBV.CDC.enCDCSMStyle.Self_Y)
                    {
                        // Each Self_Y entry carries its own 12-wide "Self:" label on the current
                        // line.
                        GlobeVariable.GBV.CDC_M[iDev].strMutual_X_Y += "Self:".PadRight(12, ' ') + ((short)dRes).ToString().PadRight(6, ' ');
                    }

                    if (_CDC_Type == GlobeVariable.GBV.CDC.enCDCSMStyle.Self_X)
                    {
                        GlobeVariable.GBV.CDC_M[iDev].strMutual_X_Y += ((short)dRes).ToString().PadRight(6, ' ');
                    }
                }
            }
        }

        #region Record Function
        /// <summary>
        /// Record File Method
        /// </summary>
        public void vfRecordCDC()
        {
            // With recording on, makes sure the Record_File folder exists under the tool directory
            // and starts a file with a header; with recording off it only stops the frame
            // stopwatch.
            if (GlobeVariable.GBV.CDC.boRecrodeStatus)
            {         //If Record button be enabled,then initial some variables
                string strFilePath = GlobeVariable.GBV.ITS_Directory.Tool_CurrentDirectory + "\\" + "Record_File";
                if (!(System.IO.Directory.Exists(strFilePath)))
                {
                    System.IO.Directory.CreateDirectory(strFilePath);
                }
                // Uses the current m_iFileCount, so a new file started here keeps the same number
                // suffix as the last one.
                RecordFile_Header(m_iFileCount);        //Record file about header
            }
            else
            {
                checktime.Stop();
            }
        }

        /// <summary>
        /// inFileNu=0 不加數字
        /// </summary>
        /// <param name="inFileNu"></param>
        private void RecordFile_Header(int inFileNu)
        {
            // File 0 is named by the time pattern yyyy_MM_dd_HH_mm_ss plus ".csv"; file 2 gets
            // ".2.csv" after the same pattern, and the time comes from the moment the header is
            // written.
            strRecordFilePath = ((inFileNu == 0) ? (GlobeVariable.GBV.ITS_Directory.Tool_CurrentDirectory + "\\" +
                      "Record_File" + "\\" + DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss") + ".csv") : (GlobeVariable.GBV.ITS_Directory.Tool_CurrentDirectory + "\\" + "Record_File" + "\\" + DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss") + "." + inFileNu.ToString() + ".csv"));

            // The writer opens in append mode, so if a path with the same name already exists the
            // header is added to its end instead of replacing it.
            using (sr_RecordFile = new System.IO.StreamWriter(strRecordFilePath, true))
            {
                sr_RecordFile.WriteLine("WelroVik Test Studio Utility : CDC V." + System.Windows.Forms.Application.ProductVersion);
                sr_RecordFile.WriteLine("===================================================================");
                sr_RecordFile.WriteLine("{0,-16}=ILI{1:X4}", ThirdPartyTools.EnumTool.GetEnumDescription(GlobeVariable.GBV.ParserDefine.IC_Type), GlobeVariable.GBV.Globe_M[iDev].DevPanelInfo.MCU);
                string strDevname = ThirdPartyTools.EnumTool.GetEnumDescription(DrariTra.USBHID.lsMain_USBDevInfo[iDev].stDeviceType);
                string strProtocol = string.Format("{0}_{1}", GlobeVariable.GBV.Globe_M[iDev].ProtocolType, strDevname);
                sr_RecordFile.WriteLine("{0,-16}={1}", ThirdPartyTools.EnumTool.GetEnumDescription(GlobeVariable.GBV.ParserDefine.Protocol_Type), strProtocol);

                if (GlobeVariable.GBV.Globe_M[iDev].ProtocolType == GlobeVariable.GBV.Globe.enPROTOCOL.V6)
                {
                    sr_RecordFile.WriteLine("{0,-16}={1}", ThirdPartyTools.EnumTool.GetEnumDescription(GlobeVariable.GBV.ParserDefine.Sensing_Method), GlobeVariable.GBV.CDC.V6_NowSelect_CDC.Type_Name);
                    sr_RecordFile.WriteLine("{0,-16}={1}", ThirdPartyTools.EnumTool.GetEnumDescription(GlobeVariable.GBV.ParserDefine.CDC_Type), GlobeVariable.GBV.CDC.V6_NowSelect_CDC.Type_Name);
                    sr_RecordFile.WriteLine("{0,-16}={1}", ThirdPartyTools.EnumTool.GetEnumDescription(GlobeVariable.GBV.ParserDefine.Data_Format), "_16_Bits");
                    sr_RecordFile.WriteLine("{0,-16}={1}", ThirdPartyTools.EnumTool.GetEnumDescription(GlobeVariable.GBV.ParserDefine.Over_8_Bits), Boolean.TrueString);
                }
                else
                {
                    sr_RecordFile.WriteLine("{0,-16}={1}", ThirdPartyTools.EnumTool.GetEnumDescription(GlobeVariable.GBV.ParserDefine.Sensing_Method), GlobeVariable.GBV.CDC.V3_NowSelect_CDC.Type_Name);
                    sr_RecordFile.WriteLine("{0,-16}={1}", ThirdPartyTools.EnumTool.GetEnumDescription(GlobeVariable.GBV.ParserDefine.CDC_Type), GlobeVariable.GBV.CDC.V3_NowSelect_CDC.Type_Name);
                    sr_RecordFile.WriteLine("{0,-16}={1}", ThirdPartyTools.EnumTool.GetEnumDescription(GlobeVariable.GBV.ParserDefine.Data_Format), GlobeVariable.GBV.CDC.V3_NowSelect_CDC.DATA_Resolution_Mutual);
                    // Writes True only when the V3 mutual resolution is _16_Bits.
                    sr_RecordFile.WriteLine("{0,-16}={1}", ThirdPartyTools.EnumTool.GetEnumDescription(GlobeVariable.GBV.ParserDefine.Over_8_Bits), GlobeVariable.GBV.CDC.V3_NowSelect_CDC.DATA_Resolution_Mutual == V3_CDC_MODE_Define._DATA_Resolution._16_Bits);
                }
                // The MCU value is written as four uppercase hex digits.
                sr_RecordFile.WriteLine("{0,-16}={1:X4}", ThirdPartyTools.EnumTool.GetEnumDescription(GlobeVariable.GBV.ParserDefine.MCU_Type), GlobeVariable.GBV.Globe_M[iDev].DevPanelInfo.MCU);

                sr_RecordFile.WriteLine("{0,-16}={1}", ThirdPartyTools.EnumTool.GetEnumDescription(GlobeVariable.GBV.ParserDefine.X_Channel), GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_X);
                sr_RecordFile.WriteLine("{0,-16}={1}", ThirdPartyTools.EnumTool.GetEnumDescription(GlobeVariable.GBV.ParserDefine.Y_Channel), GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_Y);

                // The key section of the header is written only when flag 0x1000 is set in
                // iCDC_Data_Style.
                if ((GlobeVariable.GBV.CDC_M[iDev].iCDC_Data_Style & 0x1000) == 0x1000)
                {
                    bool bKeyData = GlobeVariable.GBV.Globe_M[iDev].DevPanelInfo.g_KeyInfo != null && GlobeVariable.GBV.Globe_M[iDev]._CDCTool_.IsHW_Key(GlobeVariable.GBV.Globe_M[iDev].DevPanelInfo.g_KeyInfo.Key_Mode);

                    sr_RecordFile.WriteLine("{0,-16}={1}", ThirdPartyTools.EnumTool.GetEnumDescription(GlobeVariable.GBV.ParserDefine.Support_HW_Key), bKeyData);
                    if (bKeyData)
                    {
                        sr_RecordFile.WriteLine("{0,-16}={1}", ThirdPartyTools.EnumTool.GetEnumDescription(GlobeVariable.GBV.ParserDefine.Key_Mode), GlobeVariable.GBV.Globe_M[iDev].DevPanelInfo.g_KeyInfo.Key_Mode);
                        sr_RecordFile.WriteLine("{0,-16}={1}", ThirdPartyTools.EnumTool.GetEnumDescription(GlobeVariable.GBV.ParserDefine.Key_Amounts), GlobeVariable.GBV.CDC_M[iDev].iKeyAmounts);
                    }
                }
                sr_RecordFile.Close();
            }
        }

        /// <summary>
        /// 紀錄最後計算出來的結果在檔案最後
        /// </summary>
        /// <param name="inAllNodeBuf"></param>
        private void RecordCDC_RAW(int[,] inAllNodeBuf)
        {
            // Stops recording once the running frame number would pass 65535, for example file 65
            // and frame 536; it still adds the count to the on-screen message.
            if (((m_iFileCount * 1000) + m_iRecordFrameCounts) > 65535)
            {       //max value;Balance_Count
                strRecord_Msg += "\r\n" + string.Format("Record : {0:D} Frames", m_iRecordFrameCounts + (1000 * m_iFileCount));
                return;     //not record
            }
            // A file holds frames 1 to 999. When the counter reaches 1000 a new file starts with
            // its own header, and its first frame is shown as 1001.
            if (m_iRecordFrameCounts >= 1000)
            {
                m_iFileCount++;                                                 //repeat record from a new file
                m_iRecordFrameCounts = 1;                                     //frame start from the 1st ;            //Balance_Count
                RecordFile_Header(m_iFileCount);
            }

            // The format string comes from the grid style table and is inserted into every numeric
            // field below, so it must be a valid .NET numeric format.
            string strRawDataFormat = GlobeVariable.GBV.CDC.GridData.strStyleValue[GlobeVariable.GBV.CDC_M[iDev].griddata.inStyleFlag];

            using (sr_RecordFile = new System.IO.StreamWriter(strRecordFilePath, true))
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();

                // The message shows the running total, not the number within this file.
                strRecord_Msg += string.Format("Record : {0:D} Frames", m_iRecordFrameCounts + (1000 * m_iFileCount));    //Balance_Count
                sr_RecordFile.WriteLine("===================================================================");
                sr_RecordFile.WriteLine(string.Format("No                    = {0:D}", m_iRecordFrameCounts));
                // Max, Min and Average are taken over the whole buffer, not only the X by Y
                // region.
                sr_RecordFile.WriteLine(string.Format("Max                   = {0:" + strRawDataFormat + "}", inAllNodeBuf.Cast<int>().Max()));
                sr_RecordFile.WriteLine(string.Format("Min                   = {0:" + strRawDataFormat + "}", inAllNodeBuf.Cast<int>().Min()));
                sr_RecordFile.WriteLine(string.Format("Average               = {0:" + strRawDataFormat + "}", inAllNodeBuf.Cast<int>().Average()));
                sr_RecordFile.WriteLine("StdDev                = 0");
                sr_RecordFile.WriteLine("Uniformity            = 0");

                // On the first recorded frame the time is 0 and the stopwatch restarts; later
                // frames write the elapsed milliseconds measured at the end of the previous frame.
                if (LogTicktime == 0)
                {
                    sr_RecordFile.WriteLine("Time(Frame)           = 0");
                    checktime.Reset();
                    checktime.Start();
                }
                else
                {
                    sr_RecordFile.WriteLine(string.Format("Time(Frame)           = {0:0}", LogTicktime));
                }
                // These are the accumulated range from AANode, not this frame's extremes.
                sr_RecordFile.WriteLine(string.Format("AN_Progression_Max    = {0:" + strRawDataFormat + "}", AANode.iMutual_Max));
                sr_RecordFile.WriteLine(string.Format("AN_Progression_Min    = {0:" + strRawDataFormat + "}", AANode.iMutual_Min));
                sr_RecordFile.WriteLine("SC_X_Progression_Max  = 0");
                sr_RecordFile.WriteLine("SC_X_Progression_Min  = 0");
                sr_RecordFile.WriteLine("SC_Y_Progression_Max  = 0");
                sr_RecordFile.WriteLine("SC_Y_Progression_Min  = 0");
                sr_RecordFile.WriteLine("");     //For Set Break Line

                bool bKeyData = false;
                if (GlobeVariable.GBV.Globe_M[iDev].DevPanelInfo.g_KeyInfo != null)
                    bKeyData = GlobeVariable.GBV.Globe_M[iDev]._CDCTool_.IsHW_Key(GlobeVariable.GBV.Globe_M[iDev].DevPanelInfo.g_KeyInfo.Key_Mode);

                // Key rows are recorded only when a hardware key is present and flag 0x1000 is
                // set, the same flag that put key fields in the header.
                if (bKeyData)
                    bKeyData &= (0x1000 == (GlobeVariable.GBV.CDC_M[iDev].iCDC_Data_Style & 0x1000));

                if (bKeyData)
                {   //Print Key Value 只有Mutual, self因為和圖表的行列是一樣的，要看數值可以從圖表看
                    sb.AppendLine("Key Data");

                    sb.Append("       ,");
                    int Num = 1;
                    // One title per mutual key value, Key1, Key2 and so on, each right-aligned in
                    // an 8-character field.
                    foreach (int j in GlobeVariable.GBV.CDC_M[iDev].iMutualKeyRawData)
                    {
                        sb.AppendFormat("{0,8},", string.Format("Key{0:D}", Num++));
                    }
                    sb.AppendLine();

                    sb.AppendFormat("KeyDrv{0:D},", 1);

                    foreach (int j in GlobeVariable.GBV.CDC_M[iDev].iMutualKeyRawData)
                    {
                        sb.AppendFormat("{0,8},", string.Format("{0:" + strRawDataFormat + "}", (short)j));
                    }

                    // For V6, the Self_Y key values (index 1) follow the mutual values on the
                    // KeyDrv1 row, and the Self_X key values (index 0) go on the next row.
                    if (GlobeVariable.GBV.Globe_M[iDev].ProtocolType == GlobeVariable.GBV.Globe.enPROTOCOL.V6)
                    {
                        foreach (int j in GlobeVariable.GBV.CDC_M[iDev].iSelfKeyRawData[1])
                        {
                            sb.AppendFormat("{0,8},", string.Format("{0:" + strRawDataFormat + "}", (short)j));
                        }
                    }
                    sb.AppendLine();

                    sb.Append("       ,");
                    if (GlobeVariable.GBV.Globe_M[iDev].ProtocolType == GlobeVariable.GBV.Globe.enPROTOCOL.V6)
                    {
                        foreach (int j in GlobeVariable.GBV.CDC_M[iDev].iSelfKeyRawData[0])
                        {
                            sb.AppendFormat("{0,8},", string.Format("{0:" + strRawDataFormat + "}", (short)j));
                        }
                    }
                    sb.AppendLine();
                    sb.AppendLine();
                }

                //write all X channel data for the 1st row
                sb.AppendLine("Driven Data");
                sb.Append("    ,");
                // The column count of the header comes from the buffer's first dimension, while
                // each row below fills only iAA_RawData_X cells.
                var range = Enumerable.Range(0, inAllNodeBuf.GetLength(0));
                foreach (var v in range)
                {
                    sb.AppendFormat(" X{0:D3},", v + 1);
                }
                sb.AppendLine();

                // Rows and columns are numbered from 1, so the cell in row Y001 and column X001 is
                // inAllNodeBuf[0, 0].
                for (int yy = 1; yy <= GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_Y; yy++)
                {
                    sb.AppendFormat("Y{0:D3},", yy);

                    for (int xx = 1; xx <= GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_X; xx++)
                    {
                        sb.AppendFormat("{0,5},", string.Format("{0:" + strRawDataFormat + "}", inAllNodeBuf[xx - 1, yy - 1]));
                    }
                    // Flag 0x0010 adds the index 1 self value at the end of each row.
                    if ((GlobeVariable.GBV.CDC_M[iDev].iCDC_Data_Style & 0x0010) == 0x0010)
                    {
                        sb.AppendFormat("{0,5},", string.Format("{0:" + strRawDataFormat + "}", GlobeVariable.GBV.CDC_M[iDev].iSelfRawData[1][yy - 1]));
                    }
                    sb.AppendLine();
                }

                // Flag 0x0100 adds one final row with the index 0 self values, one per X column.
                if ((GlobeVariable.GBV.CDC_M[iDev].iCDC_Data_Style & 0x0100) == 0x0100)
                {
                    sb.Append("    ,");
                    for (int xx = 1; xx <= GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_X; xx++)
                    {
                        sb.AppendFormat("{0,5},", string.Format("{0:" + strRawDataFormat + "}", GlobeVariable.GBV.CDC_M[iDev].iSelfRawData[0][xx - 1]));
                    }
                    sb.AppendLine();
                }
                sr_RecordFile.WriteLine(sb.ToString());
                sr_RecordFile.Close();

                // Stored after the frame is written, so the next frame writes the time as it stood
                // at the end of this write.
                LogTicktime = checktime.Elapsed.TotalMilliseconds;
                // Counted only after a successful write, so a frame skipped by the 65535 cap does
                // not advance the counter.
                m_iRecordFrameCounts++;
            }
        }
        #endregion Record File Method

        #region Data Format Menu Events
        private int inDataFormatItemCount;
        private ToolStripMenuItem[] m_StripMenuItem_DataFormatItem;
        private String[] strDataFormatItemText;
        #endregion Data Format Menu Events
    }

}
