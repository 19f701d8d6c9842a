/*
 * Grades sensor test readings against limits and writes each reading into a per-item report table,
 * marking failures with a leading "*". Every judge method takes a TestStatus by reference and
 * updates the same shared fields: the DataTable picked by iReportIndex in DT_ReportArr, the
 * failure counter iFailCnts and, for the delta and P2P checks, the error text strErrCode. The
 * low-limit checks only fill cells and count failures. The TX and RX delta checks also print a
 * PASS, NG or Not Test line to the console and list the failing coordinates in strErrCode. Device
 * geometry and number formatting come from the shared CDC_M entry for iDev.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MyTool;
using static DevInterface.SensorTestTool;
using static GlobeVariable.GBV.SenTest;
using static GlobeVariable.GBV;
using System.Drawing;
using System.Windows.Forms;
using System.Data;

namespace DevInterface
{
    public class SensorTest_Judgement
    {
        public SensorTest_Judgement() { }

        
        public void Judge_KeyOpen_LowLimit(int iDev, int[,] ReportData, int iReportIndex, int Min_Threshold, ref TestStatus NowTestitem)
        {
            // The display format is picked from the style table by the device grid's style flag
            // and spliced into a composite format such as "{0:<format>}".
            string ReportFormat = CDC.GridData.strStyleValue[CDC_M[iDev].griddata.inStyleFlag];
            // One reading per key, read at Y index iAA_RawData_Y (the position just past the
            // active-area rows) and written to the report row with the same index.
            for (int i = 0; i < CDC_M[iDev].iKeyAmounts; i++)
            {
                #region 显示传进来的参数
                double _Value = ReportData[i, CDC_M[iDev].iAA_RawData_Y];
                // A zero Min_Threshold disables failing, but the value is still written unmarked.
                // Example: value 80 with limit 100 is written as "*80" and adds one failure.
                if (_Value < Min_Threshold && Min_Threshold != 0)
				{
					NowTestitem.DT_ReportArr[iReportIndex].Rows[CDC_M[iDev].iAA_RawData_Y][i] = string.Format("*{0:" + ReportFormat + "}", _Value);
					NowTestitem.iFailCnts += 1;
				}
				else
				{
					NowTestitem.DT_ReportArr[iReportIndex].Rows[CDC_M[iDev].iAA_RawData_Y][i] = string.Format("{0:" + ReportFormat + "}", _Value);
				}
                #endregion
            }
        }

		public void Judge_Open_LowLimit(int iDev, int[,] ReportData, int iReportIndex, int Min_Threshold, ref TestStatus NowTestitem)
		{
			string ReportFormat = CDC.GridData.strStyleValue[CDC_M[iDev].griddata.inStyleFlag];
			// ReportData is indexed [x, y] while report rows are y and columns are x, so the table
			// holds the transpose of the array.
			for (int width = CDC_M[iDev].iAA_RawData_X, i = 0; i < width; i++)
			{
                for (int height = CDC_M[iDev].iAA_RawData_Y, j = 0; j < height; j++)
                {
					#region 显示传进来的参数
					double _Value = ReportData[i, j];
					// Same rule as the key check: each cell below a nonzero minimum counts as one
					// failure.
					if (_Value < Min_Threshold && Min_Threshold != 0)
					{
						NowTestitem.DT_ReportArr[iReportIndex].Rows[j][i] = string.Format("*{0:" + ReportFormat + "}", _Value);
						NowTestitem.iFailCnts += 1;
					}
					else
					{
						NowTestitem.DT_ReportArr[iReportIndex].Rows[j][i] = string.Format("{0:" + ReportFormat + "}", _Value);
					}
					#endregion
				}
			}
		}
        #region Input item
        //TX Delta:14 , ~Rule: Max-Min
        /// <summary>
        /// Judgement Input item
        /// </summary>
        public void Judge_Tx_Delta(bool bTestEn, int[,] ReportData, int iReportIndex, object Threshold, bool bAvoidCorner, ref TestStatus NowTestitem)
        {
            // The label is padded to 33 characters so console and error lines align; longer labels
            // are not cut.
            string cs_TestItemstr = MyTool.Tool.AppendRight(string.Format("      ({0:S})", MicroOpen_TestItems.TX_Avg_Delta.ToString()), 33, ' ');
            //Retrieve value
            var cs_Retrieve_ThresholdDic = Threshold as Dictionary<MicroOpen_TestItems, List<_RawGolden_>>;
            // The lookup runs before the enable check, so a missing TX entry throws even when the
            // test is disabled.
            var cs_Retrieve_Threshold = cs_Retrieve_ThresholdDic[MicroOpen_TestItems.TX_Avg_Delta];
            //if not enable return
            if (!bTestEn)
            {
                NowTestitem.strErrCode += string.Format("{0},{1,10},\r\n", cs_TestItemstr, "Not Test");
                myconsole.Write("     {0} : {1}\r\n", cs_TestItemstr, "Not Test"); ;
                return;
            }
            //Judegement
            var builder = new StringBuilder();
            int iPos = 0;
            // Compares each neighbouring pair along the first row of the second dimension, so n
            // values give n-1 deltas; the limit for pair i is the first MaxValue entry of
            // threshold row i.
            for (int i = 0, j = ReportData.GetLength(1) - 1; i < j; i++)
            {
                int iBeforeVal = ReportData[0, i];
                int iAfterVal = ReportData[0, i + 1];
                int iDelta = Math.Abs(iBeforeVal - iAfterVal);
                int iLimitVal = int.Parse(cs_Retrieve_Threshold[i].MaxValue[0]);
                // Example: neighbours 100 and 130 give delta 30; with limit 20 the cell gets
                // "*30", one failure is counted and "(Y_001 Y_002) Diff:030" is listed.
                if (iDelta >  iLimitVal )
                {
                    NowTestitem.iFailCnts += 1;
                    // A new indented line starts before every fifth listed failure.
                    if (iPos % 5 == 0) { builder.Append("\r\n      "); }
                    builder.AppendFormat("(Y_{0:D03} Y_{1:D03}) Diff:{2:D03}, ", i + 1, i + 2, iDelta);
                    NowTestitem.DT_ReportArr[iReportIndex].Rows[i][0] = string.Format("*{0}", iDelta);
                    iPos++;
                }
                else
                {
                    // A passing delta only fills an empty cell, so any value already in the cell
                    // is kept.
                    if (string.IsNullOrEmpty(NowTestitem.DT_ReportArr[iReportIndex].Rows[i][0].ToString()))
                    {
                        NowTestitem.DT_ReportArr[iReportIndex].Rows[i][0] = string.Format("{0}", iDelta);
                    }
                }
            }
            // A single failing pair is enough for NG; the label, failure count and listed pairs go
            // into strErrCode.
            if (iPos > 0)
            {
                KeyValuePair<string, string> _Val = new KeyValuePair<string, string>(string.Format("{0},FailChannels:{1},", cs_TestItemstr, iPos), builder.ToString());
                //Judge
                NowTestitem.strErrCode += string.Format("\r\n{0}", _Val.Key);
                NowTestitem.strErrCode += string.Format("{0}\r\n", _Val.Value);
                myconsole.Write("     {0} : {1}\r\n", cs_TestItemstr, "NG");
            }
            else
            {
                myconsole.Write("     {0} : {1}\r\n", cs_TestItemstr, "PASS");
            }
        }
        public virtual void Judge_Rx_Delta(bool TestEn, int[,] ReportData, int iReportIndex, object Threshold, int iRX_Diff_Tolerance, ref TestStatus NowTestitem)
        {
            var cs_Retrieve_ThresholdDic = Threshold as Dictionary<MicroOpen_TestItems, List<_RawGolden_>>;
            var cs_Retrieve_Threshold = cs_Retrieve_ThresholdDic[MicroOpen_TestItems.RX_Delta];
            string cs_TestItemstr = MyTool.Tool.AppendRight(string.Format("      ({0})", MicroOpen_TestItems.RX_Delta.ToString()), 33, ' ');
            if (!TestEn)
            {
                NowTestitem.strErrCode += string.Format("{0},{1,10},\r\n", cs_TestItemstr, "Not Test");
                myconsole.Write("     {0} : {1}\r\n", cs_TestItemstr, "Not Test");
                return;
            }
            //Judegement
            int iPos = 0;
            var builder = new StringBuilder();
            int iWidth = ReportData.GetLength(0);
            for (int iHeight = ReportData.GetLength(1), j = 0; j < iHeight; j++)
            {
                for (int i = 0; i < iWidth; i++)
                {
                    Point ndex = new Point(i,j);
                    // Tolerance per cell comes from threshold row y, column x; a blank or
                    // unparsable entry leaves it 0, which means no limit.
                    int iDelta = ReportData[ndex.X, ndex.Y]; double iTolerance = 0;
                    double.TryParse(cs_Retrieve_Threshold[j].MaxValue[i], out iTolerance);
                    // Only deltas strictly above the tolerance fail; coordinates are listed
                    // 1-based, so cell [0,2] appears as (001,003).
                    if (iDelta> iTolerance&& iTolerance != 0)
                    {
                        if (iPos % 5 == 0)
                        {
                            builder.Append("\r\n      ");
                        }
                        builder.AppendFormat("({0:D03},{1:D03}) Diff:{2:D03}, ", int.Parse((ndex.X + 1).ToString()),
                                                                                  int.Parse((ndex.Y + 1).ToString()), iDelta);
                        NowTestitem.DT_ReportArr[iReportIndex].Rows[j][i] = string.Format("*{0}", iDelta);
                        iPos++;
                    }
                    else
                    {
                        NowTestitem.DT_ReportArr[iReportIndex].Rows[j][i] = string.Format("{0}", iDelta);
                    }
                }
            }
            // Up to iRX_Diff_Tolerance failing cells still give PASS, though those cells keep
            // their "*" marks. On NG the count replaces iFailCnts rather than adding to it.
            if (iPos > iRX_Diff_Tolerance)
            {
                NowTestitem.iFailCnts = iPos;
                KeyValuePair<string, string> _Val = new KeyValuePair<string, string>(string.Format("{0},FailCounts:{1},",
                    cs_TestItemstr, iPos), builder.ToString());
                //Judge
                NowTestitem.strErrCode += string.Format("\r\n{0}", _Val.Key);
                NowTestitem.strErrCode += string.Format("{0}\r\n", _Val.Value);
                myconsole.Write("     {0} : {1}\r\n", cs_TestItemstr, "NG");
            }
            else
            {
                myconsole.Write("     {0} : {1}\r\n", cs_TestItemstr, "PASS");
            }
        }

        public virtual void Judge_P2P(int iDev, int[,] ReportData, int iReportIndex, int Threshold, ref TestStatus NowTestitem)
        {
            string cs_TestItemstr = MyTool.Tool.AppendRight(string.Format("      (P2P Test)"),33,' ');
            // A zero threshold skips the check and logs Not Test; nothing is written to the report
            // table.
            if (Threshold == 0) { NowTestitem.strErrCode += string.Format("{0},{1,10},\r\n", cs_TestItemstr, "Not Test"); return; }
            // Flattens the array to find the largest reading over all cells; an empty array throws
            // here.
            List<int> num_List = ReportData.Cast<int>().ToList();
            int _MaxValue = num_List.Max();
			#region 显示传进来的参数
			int iWidth = ReportData.GetLength(0);
			for (int iHeight = ReportData.GetLength(1), j = 0; j < iHeight; j++)
			{
				for (int i = 0; i < iWidth; i++)
				{
					Point ndex = new Point(i, j);
					double iNumVal = ReportData[ndex.X, ndex.Y];
                    // Every cell equal to the maximum is marked with "*", even when the maximum
                    // passes, so the peak always stands out in the report.
                    if (iNumVal == _MaxValue)
                    {
                        NowTestitem.DT_ReportArr[iReportIndex].Rows[j][i] = string.Format("*{0}", iNumVal);
                    }
                    else
                    {
                        NowTestitem.DT_ReportArr[iReportIndex].Rows[j][i] = string.Format("{0}", iNumVal);
                    }
				}
			}
			#endregion
			// Only the peak is compared: a peak above the threshold adds a single failure however
			// many cells exceed it, and the message pairs the peak with the threshold. No console
			// line is printed here.
			if (_MaxValue > Threshold)
            {
                NowTestitem.iFailCnts += 1;
                string str3 = string.Format("MaxValue:{0}, Delta:{1}", _MaxValue, Threshold);
                KeyValuePair<string, string> _Val = new KeyValuePair<string, string>(string.Format("{0},", cs_TestItemstr), str3);
                //Judge
                NowTestitem.strErrCode += string.Format("\r\n{0}", _Val.Key);
                NowTestitem.strErrCode += string.Format("{0}\r\n", _Val.Value);
            }
        }
        #endregion
    }
}
