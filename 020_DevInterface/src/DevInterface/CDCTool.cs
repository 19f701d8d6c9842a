/*
 * Base class for per-device capacitive data (CDC) testing: each instance holds a device index and
 * reads and writes the shared per-device state in GlobeVariable.GBV.CDC_M and Globe_M. m_CDCTest
 * stores the option, data format and record flag, then starts the tool registered for that device.
 * vbStart keeps calling the overridable CDC_MainEntry_Local until a pass fails or vbStop clears
 * the running flag. The decoders unpack device packets into the shared iMutualRawData grid,
 * filling X across a row and then wrapping to the next Y. vfMaxMinAnalysis folds each decoded
 * frame into running max/min arrays. Many members are virtual with placeholder results for derived
 * classes to override.
 */
using System;
using ThirdPartyTools;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using MyTool;
using DrariTra.Protocol;

namespace DevInterface
{
    /// <summary>
    /// CDC Common Tool
    /// </summary>
    public class CDCTool
    {
        /// <summary>
        /// The index of device.
        /// </summary>
        private int iDev = -1;
        /// <summary>
        /// CDC worker thread.
        /// </summary>
        public static Thread ThreadFun = null;            
        /// <summary>
        /// Static, so one form object is shared by every CDCTool instance and every device;
        /// vfCDC_ThreadStop on any instance goes to this same object.
        /// </summary>
        public static CDCToolfm fm_CDCTool = new CDCToolfm(0);
        /// <summary>
        /// 为Circle bar菜单栏对CDC Test区分MainBit和Option做的MenuItem
        /// </summary>
        public static System.Windows.Forms.ToolStripMenuItem MenuItemCDCOption = new System.Windows.Forms.ToolStripMenuItem();
        /// <summary>
        /// INI_Tool type of CDC Tool instance.
        /// </summary>
        protected INI_Tool CDC_Tool_INI = new INI_Tool(GlobeVariable.GBV.ITS_Directory.CDCTool);
        /// <summary>
        /// 2014/04/18  Take Place of mutual_tab =mutual_or_self
        /// </summary>
        public enum enTutbo
        {
            /// <summary>
            /// 2014/04/18 GetData
            /// </summary>
            GetData = 1,
            /// <summary>
            /// 2014/04/18 CopyData
            /// </summary>
            CopyData = 2,
        };
        /// <summary>
        /// The list to record the CDC styles compared with CDC Calulating format...
        /// </summary>
        List<V6_CDC_MODE_Define.CDC_Contain> CDC_Style = new List<V6_CDC_MODE_Define.CDC_Contain>();
        static Func<string, bool> ax;

        /// <summary>
        /// 建构子 - 使用前先建立它的实体，才有办法进行存取操作!
        /// </summary>
        /// <param name="inIndex">The index of device.</param>
        public CDCTool(int inIndex)
        {
            // Every method indexes GlobeVariable.GBV.CDC_M and Globe_M with this value, so it must
            // be a valid device slot before any other member is called.
            iDev = inIndex;
        }
        /// <summary>
        /// 执行 的方法
        /// </summary>
        /// <param name="strCDCOption">增加形参 strCDCOption  related func is SelectCDCTest()</param>
        /// <param name="strDataFormat">增加形参 DataFormat  related func is AA_Test()</param>
        /// <param name="bRecord">增加形参 Record,to determine whether the Data write to txt file! </param>
        public void m_CDCTest(string strCDCOption, string strDataFormat, bool bRecord)
        {
            
            // Lower-casing here means later comparisons against the stored option and format need
            // only lower-case text; a null argument throws at this point, before anything is
            // stored.
            GlobeVariable.GBV.CDC_M[iDev].strCDCOption = strCDCOption.ToLower();
            GlobeVariable.GBV.CDC_M[iDev].strDataFormat = strDataFormat.ToLower();
            GlobeVariable.GBV.CDC_M[iDev].bRecord = bRecord;
            // The console buffer is widened to 5000 columns and 1000 rows so that wide raw-data
            // rows printed later are not wrapped.
            Console.SetBufferSize(5000, 1000);
            // Starts through the tool object registered for this device, not necessarily this
            // instance, so an override of m_CDCStart in that object is the one that runs.
            GlobeVariable.GBV.Globe_M[iDev]._CDCTool_.m_CDCStart();
        }
        /// <summary>
        /// 开始CDC测试
        /// </summary>
        /// <returns></returns>
        public virtual bool m_CDCStart()
        {
            // The base start does nothing and reports success.
            return true;            
        }
        /// <summary>
        /// 停止记录CDC到txt中
        /// </summary>
        public virtual void vfStopRecordCDC()
        {

        }
        /// <summary>
        /// 停止CDC测试
        /// </summary>
        /// <returns></returns>
        public bool vfCDC_ThreadStop()
        {
            //2017/11/27, for CDCTool on Form, that could be stuck on the WIN10 OS...
            return (fm_CDCTool.CDC_ThreadStop());            
        }

        /// <summary>
        /// 释放对象
        /// </summary>
        public void Dispose()
        {
            // Only suppresses finalization; no resources are released here.
            GC.SuppressFinalize(this);//从系统的垃圾回收器中删除一个对象
        }
        /// <summary>
        /// 初始化CDC Tool
        /// </summary>
        public virtual bool bCDCTool_Init(bool bStripMenuItemCheck = true, int? iFrameCount = null, Object FromSenTest_V6 = null)
        {
            return true;
        }
        /// <summary>
        /// 停止运行CDC Test
        /// </summary>
        /// <returns></returns>
        public bool vbStop()
        {
            // Acknowledge mode is turned off and interrupt listening stopped before the running
            // flag is cleared; clearing the flag is what ends the loop in vbStart at its next
            // check.
            GlobeVariable.GBV.Globe_M[iDev]._Protocol_.Switch_AckMode(false);
            GlobeVariable.GBV.Globe_M[iDev]._Protocol_.Stop_ListenInterrupt();     
            GlobeVariable.GBV.CDC_M[iDev].bRunningStatus = false;
            return true;
        }
        
        /// <summary>
        /// Drives the test loop: each pass resets strErrCode, so after return it holds only the
        /// last pass's message. The loop ends when a pass returns false, which also clears
        /// bRunningStatus, or when vbStop clears that flag from elsewhere.
        /// </summary>
        public  bool vbStart( ref string strErrCode)
        {
            //主程式在真實裝置才使用(bIsInt,DB_or_Con...)
            bool bOK = false;
            // Both flags stay true for every pass made from here.
            bool bIsNeedLimit = true;
            bool bIsNeedShowUI = true;
            try
            {
                do
                {
                    strErrCode = "";
                    //0.檢驗類
                    bOK = CDC_MainEntry_Local( ref strErrCode, bIsNeedLimit,bIsNeedShowUI);
                    if (bOK == false) { 
                        // Clearing the flag on failure keeps other code that reads bRunningStatus
                        // from treating the test as still running.
                        GlobeVariable.GBV.CDC_M[iDev].bRunningStatus = false; 
                        break; 
                    } 
                }                
                while (GlobeVariable.GBV.CDC_M[iDev].bRunningStatus == true && bOK != false); //2016/6/6, modify for CDC Data Format at Thread issue... 
            }
            catch (Exception ex)
            {
                 // Exceptions are only printed. The method then returns the last bOK, which is
                 // false if the first pass threw.
                 Console.WriteLine(ex);
            }
            return bOK;
        }

        public bool vbPlayStop()
        {
            return true;
        }
        
        //---------------CDC Tool Common Functions as following:--------------------------------------
        #region //----------------CDC Tool Common Functions
        /// <summary>
        /// Local CDC Process...
        /// </summary>
        /// <param name="strMsg"></param>
        /// <param name="bIsNeedLimit"></param>
        /// <param name="IsNeedShowUI"></param>
        /// <returns></returns>
        public virtual bool CDC_MainEntry_Local(ref string strMsg, bool bIsNeedLimit, bool IsNeedShowUI)
        {            
            // With this base result, vbStart stops after a single pass unless a derived class
            // overrides the method.
            return false;
        }
        
        /// <summary>
        /// 主程式在真實裝置才使用(bIsInt,DB_or_Con...)
        /// <para>MainFormSelfCDC 功能調整於本Function</para>
        /// <para>took place of Switch case1+2+3 from MainForm_app Cs</para>
        /// <para>took place of Switch (enumSelfCDCmode) switch case1+2+3+4...</para>
        /// </summary>
        /// <returns></returns>
        public virtual void vfCDCCalculate_WiFi()
        {

        }

        public virtual void vfCDCOptionDefault()
        {

        }
        /// <summary>
        /// The CDC H-line sorting process...
        /// </summary>
        /// <param name="IsNeedShowUI"></param>
        /// <returns></returns>
        protected virtual bool MutualCDC_Main(ref string strErrCode, bool IsNeedShowUI)
        {
            // The base mutual routine reports success without doing any work.
            return true;
        }
        /// <summary>
        /// The CDC Self sorting process...
        /// </summary>        
        /// <returns></returns>
        protected virtual bool SelfCDC_Main(ref string strErrCode)
        {
           
            // The base self routine reports failure without setting strErrCode.
            return false;
        }
        /// <summary>
        /// The CDC MutualKey sorting process...
        /// </summary>                
        /// <returns></returns>
        protected virtual bool MutualKeyCDC_Main(ref string strErrCode)
        {
            // The message is set so callers that show strErrCode can tell the user why this mode
            // failed.
            strErrCode = "Function not available.";
            return false;
        }
        
        /// <summary>
        /// Decode the CDC ShortTest data...
        /// </summary>
        public virtual bool Decode_CDC_ShortData(int inReturnLen, byte[] InBuffer, string strQRespons)
        {            
            return true;
        }
        /// <summary>
        /// Decode the CDC Free Inch data...
        /// </summary>
        public bool vbFreeCDC(int inReturnLen, byte[] InBuffer)
        {            
             // Copies inReturnLen - 2 payload bytes starting at buffer offset 6. For example,
             // inReturnLen 10 appends bytes 6 through 13. m_listFreeCDC is not cleared here, so
             // repeated calls keep appending, and inReturnLen of 2 or less adds nothing.
             for (int inI = 0; inI < inReturnLen - 2; inI++)
            {
                GlobeVariable.GBV.CDC_M[iDev].m_listFreeCDC.Add(InBuffer[inI + 6]);//12.06.25 省略0XAA與封包長度
            }
             return true;
        }
        /// <summary>
        /// 初始化CDC参数
        /// </summary>
        /// <param name="inCDC_Type"></param>
        public virtual void vfSetAllParameter(Object inCDC_Type, bool bStripMenuItemCheck, Int32? iFrameCnt, Object SenTest)
        {
           
        }
        /// <summary>
        /// Initia; the CDC style choices...
        /// </summary>
        /// <param name="inArr"></param>
        /// <param name="bRegMenuEn"></param>
        public virtual void init_CDC_Style(ref Object inArr, bool bRegMenuEn)
        {
            return;
        }
        #endregion


        //-------------CDC Common Uility Function-----------------------
        #region CDC Rw Data...
        public bool Parse_CDC_MutualRawData(List<Byte> InBuffer, string DecodeFormat)
        {                        
            // Empty input yields false before any parsing, so the shared grid is left unchanged.
            if (string.IsNullOrEmpty(DecodeFormat) || InBuffer.Count == 0)
                return false;

            int iTmpIndex = 0, iDataCnt = 0;

            // The text before the first ';' is matched by the regex below. The text after it must
            // contain '_' followed by the packet count; a missing ';' or '_', or a non-integer
            // count, throws here.
            string strValue = DecodeFormat.Split(';')[0];
            string strX = DecodeFormat.Split(';')[1];
            int inCount = int.Parse(strX.Split('_')[1]);

            // Groups used: 3 is a hex per-packet length, 5 and 6 give the byte offsets of the
            // channel indexes, and 7 is the first data byte within a packet.
            Match mResult = Regex.Match(strValue.Replace(";", ""), @"(.*),(.*):(.*),(.*):X_ADD,(.*):Y_ADD,(.*):STARTBYTE_6,(.*):(.*),(.*)");

            if (!mResult.Success) 
                return false;
                        
            // Turns the packet length into a value count. If HexToInt returns 58, 16-bit data
            // gives 58/2-1 = 28 values per packet, while 8-bit data gives 58-2 = 56.
            int iRow = GlobeVariable.GBV.CDC.V3_NowSelect_CDC.DATA_Resolution_Mutual == V3_CDC_MODE_Define._DATA_Resolution._16_Bits ? (MyTool.Tool.HexToInt(mResult.Groups[3].ToString(), HEX_TYPE.LITTLE_ENDIAN)) / 2 - 1 : MyTool.Tool.HexToInt(mResult.Groups[3].ToString(), HEX_TYPE.LITTLE_ENDIAN) - 2;
            
            int xAdd = 0, yAdd = 0;
            // A capture that is not a number leaves the offset at 0, because TryParse writes 0 on
            // failure.
            int.TryParse(mResult.Groups[6].ToString(), out xAdd);
            int.TryParse(mResult.Groups[5].ToString(), out yAdd);

            // iTmpIndex is still 0 here, so iDataGroup is just the start byte; the packet offset
            // is added again at each read below.
            int iDataGroup = Convert.ToInt32(mResult.Groups[7].ToString()) + iTmpIndex;

            int drP,drM = 0;
            int iSP = 0;

            for (int i = 0; i < inCount; i++)
            {
                // Each 64-byte packet carries its own starting Y (drP) and X (drM) channel indexes
                // at fixed offsets from the packet start.
                drP = InBuffer[yAdd + iTmpIndex];
                drM = InBuffer[xAdd + iTmpIndex];

                // A header index at or past the panel size stops decoding; values already stored
                // stay in the grid.
                if (drP >= GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_Y || drM >= GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_X)
                    break;

                for (int z = 0; z < iRow; z++)
                {
                    // Caps the total across all packets at iAA_MutualRawData_Points, so surplus
                    // values in the last packet are ignored.
                    if(iSP == GlobeVariable.GBV.CDC_M[iDev].iAA_MutualRawData_Points)
                        break;
                   
                    if (GlobeVariable.GBV.CDC.V3_NowSelect_CDC.DATA_Resolution_Mutual == V3_CDC_MODE_Define._DATA_Resolution._8_Bits)
                    {
                        iDataCnt = (iDataGroup + z + iTmpIndex);
                        // For 8-bit data the signed setting decides whether a byte such as 0xFF is
                        // stored as -1 or as 255.
                        if (GlobeVariable.GBV.CDC.V3_NowSelect_CDC.CDC_Signed_Mutual == V3_CDC_MODE_Define._CDC_Signed._Signed)
                            GlobeVariable.GBV.CDC_M[iDev].iMutualRawData[drM, drP] = (sbyte)InBuffer[iDataCnt];
                        else
                            GlobeVariable.GBV.CDC_M[iDev].iMutualRawData[drM, drP] = InBuffer[iDataCnt];
                    }
                    else
                    {
                        // 16-bit values are little-endian: low byte first. Bytes 0x34, 0x12 give
                        // 0x1234 = 4660. Bytes 0xFF, 0xFF give -1 when signed and 65535 when
                        // unsigned.
                        iDataCnt = (iDataGroup + 2 * z + iTmpIndex);
                        if (GlobeVariable.GBV.CDC.V3_NowSelect_CDC.CDC_Signed_Mutual == V3_CDC_MODE_Define._CDC_Signed._Signed)
                            GlobeVariable.GBV.CDC_M[iDev].iMutualRawData[drM, drP] = (short)((InBuffer[iDataCnt + 1] << 8) | InBuffer[iDataCnt]);
                        else
                            GlobeVariable.GBV.CDC_M[iDev].iMutualRawData[drM, drP] = (ushort)((InBuffer[iDataCnt + 1] << 8) | InBuffer[iDataCnt]);
                    }

                    iSP++;

                    // X walks across a row and wraps to 0 after iAA_RawData_X - 1, and Y advances
                    // only on that wrap. With 3 X channels, (2,0) is followed by (0,1).
                    drM = drM == GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_X - 1 ? 0 : ++drM;
                    drP = drM == 0 ? ++drP : drP;
                    
                    // Reaching the row count means the whole frame is filled, so decoding ends
                    // early with success.
                    if (drP == GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_Y)
                            return true;
                }
                // Moves to the next 64-byte packet. The check that follows stops once either
                // header offset would fall outside the buffer.
                iTmpIndex += 64;

                if (xAdd + iTmpIndex >= InBuffer.Count || yAdd + iTmpIndex >= InBuffer.Count)
                    break;
            }
            // Also reached when a header was out of range or the buffer ran out, so true does not
            // guarantee a full frame.
            return true;
        }
        /// <summary>
        /// CDC HID raw data解码(6671 family)
        /// </summary>
        public virtual bool HID_Parse_CDC_KeyRawData(List<Byte> InBuffer, string DecodeFormat)
        {
            // The base key decoder reports failure; derived classes supply the real decoding.
            return false;
        }
        /// <summary>
        /// CDC I2C raw data解码(260X, 261X, 6558, 653X)
        /// </summary>
        public virtual bool I2C_Parse_CDC_KeyRawData(Byte[] InBuffer, string[] DecodeFormat)
        {
            return false;
        }
        /// <summary>
        /// 针对self raw types of result的解码under the specific settings...
        /// </summary>
        /// <param name="InBuffer"></param>
        /// <param name="DecodeFormat"></param>
        /// <returns></returns>
        public virtual bool Parse_CDC_SelfRawData(List<Byte> InBuffer, string DecodeFormat)
        {
            return false;
        }
        /// <summary>
        /// Decode the CDC Mutual Rawdata result...
        /// </summary>        
        public virtual bool Decode_CDC_MutualRawData(int inReturnLen, byte[] InBuffer, string strQRespons)
        {
            // 对Channel 與 Data的Decode作格式解析
            bool bOK = true;
            // Counts values to decode: raw bytes for 8-bit data, or (inReturnLen - 2) / 2 pairs
            // for 16-bit data. For example, inReturnLen 10 gives 8 bytes or 4 values.
            int t_inReturnLen = 0;
            int inX, inY;
            // A non-empty strQRespons supplies the packet layout. Otherwise the fixed layout is
            // used: Y at byte 4, X at byte 5 and data from byte 6.
            if (strQRespons != "")
            {
                //----parse based upon the decode format from QR_Mutual_Para------------
                Match m = Regex.Match(strQRespons, @"X_ADD,(.*);Y_ADD,(.*);STARTBYTE_(.*),(.*)");
                if (!m.Success)
                    return false;
                
                // The captures are byte positions, not channel values: X and Y are read from the
                // buffer at those positions. A non-numeric capture throws in Convert.ToInt32.
                inX = InBuffer[Convert.ToInt32(m.Groups[1].ToString())];
                inY = InBuffer[Convert.ToInt32(m.Groups[2].ToString())];

                int inaddress = Convert.ToInt32(m.Groups[3].ToString());
                int datapacket = Convert.ToInt32(m.Groups[4].ToString());

                if (inX > GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_X || inY > GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_Y)
                {
               
                    // The message goes to the device's console state, so the user sees why the
                    // frame was rejected; a regex mismatch returns false without a message.
                    GlobeVariable.GBV.HomeConsole_M[iDev].strErrorMessage = String.Format("Decoding the X and Y channels was failure, x = {0}, y={1}, realXChannel={2}, readYChannel={3}\n", 
                                                                                                inX, inY, GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_X, GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_Y);
                    return false;
                }

                if (GlobeVariable.GBV.CDC.V3_NowSelect_CDC.DATA_Resolution_Mutual == V3_CDC_MODE_Define._DATA_Resolution._8_Bits)//一個data一個var值8Bit 
                {
                    t_inReturnLen = (inReturnLen - 2);

                    for (int inI = 0; inI < t_inReturnLen; inI++)
                    {
                        // In this branch 8-bit values are stored as unsigned bytes; no signed
                        // conversion is applied.
                        GlobeVariable.GBV.CDC_M[iDev].iMutualRawData[inX, inY] = InBuffer[inI + inaddress];
                        inX = inX == GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_X - 1 ? 0 : ++inX;
                        inY = inX == 0 ? ++inY : inY;

                        if (inY == GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_Y) break;
                    }
                }
                else //---- 1 rawdata resolution is 16 bit ------------
                {
                    t_inReturnLen = (inReturnLen - 2) / 2;//得到raw data的的筆數...                 
                    for (int inI = 0; inI < t_inReturnLen; inI++) // 
                    {
                        // A flag of 1 puts the high byte first. Bytes 0x12, 0x34 then give 0x1234.
                        // Any other flag reads the same bytes as 0x3412.
                        if (datapacket == 1)
                            GlobeVariable.GBV.CDC_M[iDev].iMutualRawData[inX, inY] = (InBuffer[inaddress + 2 * inI] << 8) + InBuffer[inaddress + 1 + 2 * inI];
                        else
                            GlobeVariable.GBV.CDC_M[iDev].iMutualRawData[inX, inY] = InBuffer[inaddress + 2 * inI] + (InBuffer[inaddress + 1 + 2 * inI] << 8);

                        inX = inX == GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_X - 1 ? 0 : ++inX;
                        inY = inX == 0 ? ++inY : inY;

                        if (inY == GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_Y) break;
                    }
                }//End-If-when DATA_Resolution = 1...                
            }
            else//根据主系统不同的IC, 进行CDC Decode的方式...無指定DecodeFormat...
            {
                inX = InBuffer[5];
                inY = InBuffer[4];
                if (inX > GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_X || inY > GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_Y)
                {
                    GlobeVariable.GBV.HomeConsole_M[iDev].strErrorMessage = String.Format("Decoding the X and Y channels was failure, x = {0}, y={1}, realXChannel={2}, readYChannel={3}\n",
                                                                                                inX, inY, GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_X, GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_Y);
                    return false;
                }

                if (GlobeVariable.GBV.CDC.V3_NowSelect_CDC.DATA_Resolution_Mutual == V3_CDC_MODE_Define._DATA_Resolution._8_Bits) 
                {
                    t_inReturnLen = (inReturnLen - 2);//raw data byte counts...
                    for (int inI = 0; inI < t_inReturnLen; inI++)
                    {                        
                        GlobeVariable.GBV.CDC_M[iDev].iMutualRawData[inX, inY] = InBuffer[inI + 6];
                        inX = inX == GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_X - 1 ? 0 : ++inX;
                        inY = inX == 0 ? ++inY : inY;

                        if (inY == GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_Y) break;
                    }
                }
                else //---- 1 rawdata resolution is 16 bit ------------
                {
                    t_inReturnLen = (inReturnLen - 2) / 2;//得到raw data的的筆數...                 
                    for (int inI = 0; inI < t_inReturnLen; inI++)
                    {
                        // The fixed layout is always little-endian and never applies a signed
                        // conversion.
                        GlobeVariable.GBV.CDC_M[iDev].iMutualRawData[inX, inY] = InBuffer[6 + 2 * inI] + (InBuffer[7 + 2 * inI] << 8);
                        inX = inX == GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_X - 1 ? 0 : ++inX;
                        inY = inX == 0 ? ++inY : inY;

                        if (inY == GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_Y) break;
                    }
                }//End-If-when DATA_Resolution = 1...
            }//End-If-strQRespons
            // bOK is never changed after it is set, so every failure is reported through the early
            // returns above.
            return bOK;
        }
        /// <summary>
        /// 针对self raw types of result的解码under the specific settings...
        /// </summary>
        /// <param name="inReturnLen"></param>
        /// <param name="InBuffer"></param>
        /// <param name="strQRespons"></param>
        /// <returns></returns>
        public virtual bool Decode_CDC_SelfRawData(int inReturnLen, byte[] InBuffer, string strQRespons)
        {
            
            return true;
        }
        /// <summary>
        /// 解码获取Open值
        /// </summary>
        /// <param name="inReturnLen"></param>
        /// <param name="InBuffer"></param>
        /// <returns></returns>
        public bool V3_Receive_Open_Data(int inReturnLen, byte[] InBuffer)
        {
            // 对Channel 與 Data的Decode作格式解析           
            int inDataNumber = 0, inData_High_Low_Location = 0;
                                    
            // Same fixed header as the default mutual layout: X at byte 5, Y at byte 4 and data
            // from byte 6.
            int inX = InBuffer[5];
            int inY = InBuffer[4];

            if (inX > GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_X || inY > GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_Y)//判断超过XY 则跳过
                return false;

            int a_inX = inX, a_inY = inY;

            // The value count comes from the reported length, not from the panel size. For
            // example, inReturnLen 66 gives 32 values.
            inDataNumber = (inReturnLen - 2) / 2;//得到raw data的的筆數...                 

            for (int inI = 0; inI < inDataNumber; inI++)//解码raw data...
            {
                inData_High_Low_Location = 6 + 2 * inI;
                // Values are unsigned little-endian 16-bit and are written into the same mutual
                // grid as the other decoders.
                GlobeVariable.GBV.CDC_M[iDev].iMutualRawData[a_inX, a_inY] = (InBuffer[inData_High_Low_Location + 1] << 8 | InBuffer[inData_High_Low_Location]);
                
                a_inX = a_inX == GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_X - 1 ? 0 : ++a_inX;
                a_inY = a_inX == 0 ? ++a_inY : a_inY;

                // The loop stops early only after the row index passes iAA_RawData_Y; otherwise it
                // runs for all inDataNumber values.
                if (a_inY > GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_Y) break;
            }
            return true;            
        }
        /// <summary>
        /// 兼容性CDC raw data解码(6825系列HID0x39新格式)
        /// </summary>
        public bool Parse_NewOpen_Data_HID(List<Byte> OneFrame, string Para)
        {
            // The parameter text is upper-cased and split on ':'. The token containing DECODECUTS_
            // gives the number of 64-byte pages; without such a token, First throws.
            string[] tagGet = Para.ToUpper().Split(':');
            int DecodeCuts = int.Parse(tagGet.First(x => x.Contains("DECODECUTS_")).Split('_')[1]);

            int inDataNumber = 0;

            // In this format X is at byte 4 and Y at byte 5, the reverse of V3_Receive_Open_Data.
            int inX = OneFrame[4];
            int inY = OneFrame[5];

            if (inX > GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_X || inY > GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_Y)//判断超过XY 则跳过
                return false;
            
            int Page = 64;//64B
            // Each 64-byte page has a 6-byte header, leaving 58 bytes, which is 29 little-endian
            // 16-bit values per page.
            inDataNumber = (Page - 6) / 2;
            for (int i = 0; i < DecodeCuts; i++)
            {
                // Page i starts at byte i * 64; data in each page again begins 6 bytes past its
                // start.
                int offset = i * Page;
                for (int x = 0; x < inDataNumber; x++)
                {
                    int inData_High_Low_Location = 6 + 2 * x + offset;
                    GlobeVariable.GBV.CDC_M[iDev].iMutualRawData[inX, inY] = (OneFrame[inData_High_Low_Location + 1] << 8 | OneFrame[inData_High_Low_Location]);

                    inX = inX == GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_X - 1 ? 0 : ++inX;
                    inY = inX == 0 ? ++inY : inY;

                    // Because && binds tighter than ||, the loop breaks either in an HW key mode
                    // once Y passes the row count, or in any mode other than HW_Key_1 once Y
                    // equals it. The break ends only the current page's loop.
                    if (GlobeVariable.GBV.Globe_M[iDev]._CDCTool_.IsHW_Key(GlobeVariable.GBV.Globe_M[iDev].DevPanelInfo.g_KeyInfo.Key_Mode) && inY > GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_Y || GlobeVariable.GBV.Globe_M[iDev].DevPanelInfo.g_KeyInfo.Key_Mode != PROTOCOL_DEFAULT.CMD_Def.enKey_Mode.HW_Key_1 && inY == GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_Y)
                        break;                    
                }
            }
            return true;
        }
        /// <summary>
        /// 求取最大与最小值
        /// </summary>
        public void vfMaxMinAnalysis()
        {
            // for mutual max and min
            for (int j = 0; j < GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_X; j++)
            {
                // Compares element by element with the current frame. The max/min arrays are not
                // reset here, so they hold extremes across every frame since they were last
                // initialised elsewhere.
                for (int i = 0; i < GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_Y; i++)
                {
                    GlobeVariable.GBV.CDC_M[iDev].iMutualRawData_Max[j, i] = Math.Max(GlobeVariable.GBV.CDC_M[iDev].iMutualRawData_Max[j, i], GlobeVariable.GBV.CDC_M[iDev].iMutualRawData[j, i]);
                    GlobeVariable.GBV.CDC_M[iDev].iMutualRawData_Min[j, i] = Math.Min(GlobeVariable.GBV.CDC_M[iDev].iMutualRawData_Min[j, i], GlobeVariable.GBV.CDC_M[iDev].iMutualRawData[j, i]);
                }
            }

            // for self max and min
            if ((GlobeVariable.GBV.CDC_M[iDev].iCDC_Data_Style & 0x100) == 0x100)
            {
                // Bit 0x100 of iCDC_Data_Style enables tracking for self row 0, which has one
                // entry per X channel.
                for (int j = 0; j < GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_X; j++)
                {
                    GlobeVariable.GBV.CDC_M[iDev].iSelfRawData_Max[0][j] = Math.Max(GlobeVariable.GBV.CDC_M[iDev].iSelfRawData_Max[0][j], GlobeVariable.GBV.CDC_M[iDev].iSelfRawData[0][j]);
                    GlobeVariable.GBV.CDC_M[iDev].iSelfRawData_Min[0][j] = Math.Min(GlobeVariable.GBV.CDC_M[iDev].iSelfRawData_Min[0][j], GlobeVariable.GBV.CDC_M[iDev].iSelfRawData[0][j]);
                }
            }


            if ((GlobeVariable.GBV.CDC_M[iDev].iCDC_Data_Style & 0x10) == 0x10)
            {
                // Bit 0x10 enables tracking for self row 1, which has one entry per Y channel.
                for (int i = 0; i < GlobeVariable.GBV.CDC_M[iDev].iAA_RawData_Y; i++)
                {
                    GlobeVariable.GBV.CDC_M[iDev].iSelfRawData_Max[1][i] = Math.Max(GlobeVariable.GBV.CDC_M[iDev].iSelfRawData_Max[1][i], GlobeVariable.GBV.CDC_M[iDev].iSelfRawData[1][i]);
                    GlobeVariable.GBV.CDC_M[iDev].iSelfRawData_Min[1][i] = Math.Min(GlobeVariable.GBV.CDC_M[iDev].iSelfRawData_Min[1][i], GlobeVariable.GBV.CDC_M[iDev].iSelfRawData[1][i]);
                }
            }

            // The null check comes before IsHW_Key because && stops at the first false test, so
            // Key_Mode is never read from a missing g_KeyInfo.
            if ((GlobeVariable.GBV.CDC_M[iDev].iCDC_Data_Style & 0x1000) == 0x1000 && GlobeVariable.GBV.Globe_M[iDev].DevPanelInfo.g_KeyInfo != null && GlobeVariable.GBV.Globe_M[iDev]._CDCTool_.IsHW_Key(GlobeVariable.GBV.Globe_M[iDev].DevPanelInfo.g_KeyInfo.Key_Mode))
            {
                for (int i = 0; i < GlobeVariable.GBV.CDC_M[iDev].iKeyAmounts; i++)
                {
                    GlobeVariable.GBV.CDC_M[iDev].iMutualKeyRawData_Max[i] = Math.Max(GlobeVariable.GBV.CDC_M[iDev].iMutualKeyRawData_Max[i], GlobeVariable.GBV.CDC_M[iDev].iMutualKeyRawData[i]);
                    GlobeVariable.GBV.CDC_M[iDev].iMutualKeyRawData_Min[i] = Math.Min(GlobeVariable.GBV.CDC_M[iDev].iMutualKeyRawData_Min[i], GlobeVariable.GBV.CDC_M[iDev].iMutualKeyRawData[i]);
                }
            }
        }
        /// <summary>
        /// 获取第一张CDC图像后...
        /// </summary>
        public virtual  void vfGetFirstFrameData()
        {
            
        }
        /// <summary>
        /// 同步菜单项...
        /// </summary>
        /// <param name="m_MainfmContexMenu"></param>
        public virtual bool SyncContexMenu(System.Windows.Forms.ToolStripMenuItem m_MainfmContexMenu)
        {
            // The base class does not sync the menu and reports false.
            return false;
        }
        #endregion

        #region //------CDC Sence Resistor calculatation-----------------------
        /// <summary>
        /// 读取Segment Type(First and Second)
        /// </summary>
        /// <returns></returns>
        public virtual double ReadResDumpTime()
        {
            // Both values come from the [ShortTest] section of the CDC tool INI file as big-endian
            // hex, with defaults used when the key is missing.
            int FirstSegmentType = MyTool.Tool.HexToInt(CDC_Tool_INI.IniReadValue("ShortTest", "Dump1", "0x25"), HEX_TYPE.BIG_ENDIAN);//寄存器上不同的设定值,对应64/32/16/8倍频及输入频率,再算出单位值...
            int SecondSegmentType = MyTool.Tool.HexToInt(CDC_Tool_INI.IniReadValue("ShortTest", "Dump2", "0x15"), HEX_TYPE.BIG_ENDIAN);
            // Only the gap between the two values matters, and its order does not. For example,
            // values 10 and 25 give |25 - 10| * 4 / 30 = 2.0.
            double dumpTime = Math.Abs(SecondSegmentType - FirstSegmentType) * 4.0 / 30.0;
            return dumpTime;
        }
        /// <summary>
        /// 数据转换处理...
        /// </summary>
        /// <param name="VrefL"></param>
        /// <returns></returns>
        public int ConvertVrefL(double VrefL)
        {
            // Values at or above 0.8 have 0.8 subtracted, and lower values have 0.8 added. The
            // result is scaled by 10 and truncated toward zero, so 0.3 gives 1.1 * 10, which
            // becomes 11.
            if (VrefL >= 0.8)//VrefL暂时固定为0.3
                return (int)((VrefL - 0.8) * 10.0);
            else
                return (int)((VrefL + 0.8) * 10.0);
        }
        /// <summary>
        /// 读取Vrel设定值...
        /// </summary>
        /// <param name="VrefL"></param>
        public virtual void ReadShort_VrefL(ref double VrefL)
        {
            // The default applies when the key is absent.
            string strVref0375L = CDC_Tool_INI.IniReadValue("ShortTest", "VrefL", "0.3");
            // Commas are replaced with dots, so a value written with a comma decimal separator
            // still parses as a decimal fraction.
            strVref0375L = strVref0375L.Replace(",", ".");
            VrefL = MyTool.Tool.StringToDouble(strVref0375L);//最小格值电压只从ini文件读取了一次
        }
        /// <summary>
        /// for 5828B only via 'ReadShort_VrefL()'...
        /// </summary>
        /// <param name="MinValue"></param>
        /// <param name="dumpTime"></param>
        /// <param name="VrefL"></param>
        /// <returns></returns>
        public virtual  double ConvertRes(double MinValue, double dumpTime, double VrefL)
        {
            // The base conversion returns 0.0 whatever its inputs; derived classes supply the real
            // formula.
            return 0.0;
        }
        
        /// <summary>
        /// 很多型号的参数要单独设置
        /// </summary>
        public bool IsHW_Key(Object shape)
        {
            // The unboxing cast requires a boxed enKey_Mode or its underlying integer type; any
            // other object throws InvalidCastException. Only HW_Key_1 and HW_Key_2 give true.
            PROTOCOL_DEFAULT.CMD_Def.enKey_Mode shapeT = (PROTOCOL_DEFAULT.CMD_Def.enKey_Mode)(shape);
            if (shapeT == PROTOCOL_DEFAULT.CMD_Def.enKey_Mode.HW_Key_1)            
                return true;            
            else if (shapeT == PROTOCOL_DEFAULT.CMD_Def.enKey_Mode.HW_Key_2)            
                return true;            
            else            
                return false;            
        }
        #endregion
    }
}
