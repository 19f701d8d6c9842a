/*
 * Gathers helpers used across the device code: Win32 message imports, enum and string padding,
 * conversion between relative and absolute paths, busy-wait delays, daily text logs, int and hex
 * conversions in both byte orders, CRC wrappers, bit operations, run counting over integer lists,
 * string-to-number parsing and a polling wait. Most members are static and stateless. An instance
 * carries only a device index that names its log file, and all instances share one static mutex
 * that serializes SendMessage calls. DecToHex builds on IntToHexStr, and WaitUntilFinish builds on
 * Delay_ms.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Diagnostics;
using System.Runtime.InteropServices;
using ThirdPartyTools;
using System.Windows.Forms;
using System.Threading;
using System.IO;

namespace MyTool
{
    public class Tool
    {
        /// <summary>
        /// Start of the Win32 range for application-defined window messages; custom messages are
        /// offsets from it.
        /// </summary>
        public const int WM_USER = 0x0400;

        /// <summary>
        /// Zero-based device index; the log file name shows it plus one.
        /// </summary>
        private int iDev = -1;

        public Tool(int inDevIndex)
        {
            iDev = inDevIndex;
        }

        #region 相關卷標介面
        /// <summary>
        /// Imports the kernel32 call that ends a thread by handle with the given exit code.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern bool TerminateThread(int hThread, uint dwExitCode);

        /// <summary>
        /// PostMessage places the message in the target window's queue and returns at once; this
        /// overload passes lParam as a Unicode string.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr PostMessage(
            IntPtr hWnd,      // handle to destination window
            int Msg,   // message
            IntPtr wParam,    // first message parameter
            string lParam   // second message parameter
        );

        [DllImport("user32.dll")]
        public static extern IntPtr PostMessage(
            IntPtr hWnd,
            int Msg,
            IntPtr wParam,
            IntPtr lParam
            );

        /// <summary>
        /// SendMessage blocks until the target window procedure has handled the message and returns
        /// its result.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr SendMessage(
            IntPtr hWnd,      // handle to destination window
            int msg,   // message
            IntPtr wParam,    // first message parameter
            IntPtr lParam
        );

        /// <summary>
        /// The string overloads marshal their text arguments as Unicode for messages whose
        /// parameters point to text.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr SendMessage(
            IntPtr hWnd,
            int Msg,
            IntPtr wParam,
            string lParam
           );

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr SendMessage(
            IntPtr hWnd,
            int Msg,
            string wParam,
            string lParam
           );
        #endregion

        /// <summary>
        /// 獲取enum類型變量在enum裡面是第幾個值
        /// </summary>
        /// <param name="value">enum类型的值</param>
        /// <returns>enum类型的值的索引</returns>
        public static int GetEnumIndex(Enum value)
        {
            // Returns the position in Enum.GetValues order, which is sorted by underlying value
            // rather than declaration order; -1 when value matches no member.
            return Array.IndexOf(Enum.GetValues(value.GetType()), value);
        }
        /// <summary>
        /// 在字符串的**右侧**通過添加指定個數的字符來使字符串達到一定的長度
        /// </summary>
        /// <param name="strKeyWord">要處理的字符串</param>
        /// <param name="inlen">字符個數</param>
        /// <param name="ChString">要添加的字符</param>
        /// <returns>處理後的字符串</returns>
        public static string AppendRight(string strKeyWord, int inlen, char ChString)
        {
            // PadRight never shortens, so a string already inlen long or longer comes back
            // unchanged.
            return strKeyWord.PadRight(inlen, ChString);
        }
        /// <summary>
        /// 在字符串的**左側**通過添加指定個數的字符來使字符串達到一定的長度
        /// </summary>
        /// <param name="strKeyWord">要處理的字符串</param>
        /// <param name="inlen">字符個數</param>
        /// <param name="ChString">要添加的字符</param>
        /// <returns>處理後的字符串</returns>
        public static string AppendLeft(string strKeyWord, int inlen, char ChString)
        {
            // Pads on the left instead, e.g. ("7", 3, '0') gives "007".
            return strKeyWord.PadLeft(inlen, ChString);
        }
        /// <summary>
        /// 將目標路徑格式化成相對於基本路徑的相對路徑
        /// </summary>
        /// <param name="basePath">基本路徑</param>
        /// <param name="targetPath">目標路徑</param>
        /// <returns>目標路徑已格式轉換</returns>
        public static string GetAbsoluteToRelativePath(string basePath, string targetPath)
        {
            targetPath = targetPath.Trim();
            basePath = basePath.Trim();

            // The forced trailing backslash makes the last split element of basePath empty, so the
            // loops below stop at Length - 1 and treat every base element as a folder.
            if (basePath[basePath.Length - 1] != '\\')
            {
                basePath += "\\";
            }

            //例如basePath路徑為"D:\面板及IC資料\02.2220s\2220s_V3.2a_20170822_320PIN_IOSIF27_UPF類比功耗電流\"
            //其中的 "\\" 結尾會使 string.split("\\")產生1個多餘的項目
            string[] targetPathElements = targetPath.Split('\\');
            string[] basePathElements = basePath.Split('\\');

            var maxlength = targetPathElements.Length < basePathElements.Length ? targetPathElements.Length : basePathElements.Length;

            // Index of the last element both paths share, -1 when even the first (drive) differs,
            // in which case the target comes back as given.
            var sameDeepth = -1;

            // find the same folders
            for (var i = 0; i < maxlength; i++)
            {
                if (targetPathElements[i] != basePathElements[i]) { break; }

                sameDeepth = i;
            }

            if (sameDeepth == -1)
            {
                return targetPath;
            }

            var str = new StringBuilder();
            // One "..\" per base folder below the shared part. Example: base "C:\A\B" and target
            // "C:\A\C\f.txt" share up to "A", so this adds "..\" for B, the next loop adds "C\",
            // and "f.txt" closes it: "..\C\f.txt".
            for (var i = sameDeepth + 1; i < basePathElements.Length - 1; i++)
            {
                if (basePathElements[i].Length > 0)
                {
                    str.Append("..\\");
                }
            }

            for (var i = sameDeepth + 1; i < targetPathElements.Length - 1; i++)
            {
                str.Append(targetPathElements[i] + "\\");
            }

            // The last target element is the file or folder name, so it gets no trailing
            // backslash. When it already matched (the target is the base folder or one of its
            // parents), the "..\" parts alone lead there, so it is not added again.
            if (sameDeepth < targetPathElements.Length - 1)
            {
                str.Append(targetPathElements[targetPathElements.Length - 1]);
            }

            return str.ToString();
        }

        /// <summary>
        /// 相对路径转绝对路径
        /// </summary>
        /// <param name="basePath">基准路径，就是当前运行应用程序的绝对路径</param>
        /// <param name="targetPath">要转换的相对路径</param>
        /// <returns></returns>
        public static string GetRelativeToAbsolutePath(string basePath, string targetPath)
        {
            // Path.Combine returns targetPath alone when it is rooted; GetFullPath then resolves
            // "." and "..", so "C:\App" with "..\Data" gives "C:\Data".
            string defaultPath = Path.Combine(basePath, targetPath);
            return Path.GetFullPath(defaultPath);
        }

        public static string GetRelativeToAbsolutePath(string basePath)
        {
            string str = string.Format("{0}", basePath);
            // Gives the folder that holds the path, e.g. "C:\App\run.exe" yields "C:\App"; a
            // relative path is first resolved against the current directory.
            return Path.GetDirectoryName(Path.GetFullPath(str));
        }
        #region 外部調用函數

        /// <summary>
        /// us级延时
        /// </summary>
        /// <param name="delay_Time">延迟时间-μs</param>
        public static void Delay_us(Int64 delay_Time)
        {
            Stopwatch tmpST = new Stopwatch();
            tmpST.Start();
            double tt = 0;
            do
            {
                // Spins on the CPU without yielding, turning elapsed milliseconds into
                // microseconds; it ends only once elapsed time strictly exceeds delay_Time.
                tt = tmpST.Elapsed.TotalMilliseconds * 1000;
            } while (!(tt > delay_Time));
        }

        /// <summary>
        /// ms级延时
        /// </summary>
        /// <param name="delay_Time">延迟时间-ms</param>
        public static void Delay_ms(Int64 delay_Time)
        {
            Stopwatch tmpST = new Stopwatch();
            tmpST.Start();
            do
            {
                // Delays of 10 ms or more sleep 1 ms per pass; shorter ones spin without sleeping.
                // Either way the loop ends only when the stopwatch reaches delay_Time.
                if (delay_Time >= 10) { Thread.Sleep(1); }

            } while (tmpST.ElapsedMilliseconds < delay_Time);
            tmpST.Reset();
        }

        /// <summary>
        /// 儲存Tmp Log文件
        /// </summary>
        /// <param name="cs_tmp_log">欲儲存的文件資訊</param>
        public static void Static_Save_tmp_Log(string cs_tmp_log)
        {

            string cs_Filepath = @"C:\tmp";
            // Logging is skipped silently unless the C:\tmp folder already exists; it is never
            // created here.
            if (Directory.Exists(cs_Filepath) == false)
            {
                return;
            }
            string cs_Date = "";
            string cs_Dateal = "";
            DateTime dt = DateTime.Now;
            // One file per calendar day, named with the year, two-digit month and two-digit day
            // joined by dashes.
            cs_Date = dt.Year.ToString() + "-" + dt.Month.ToString("D2") + "-" + dt.Day.ToString("D2") + "";
            // Each entry is a tab followed by the message, with no timestamp.
            cs_Dateal = cs_Dateal + "\t";
            cs_Dateal = cs_Dateal + cs_tmp_log;
            try
            {
                // Opened in append mode, so entries build up over the day; any I/O failure is
                // swallowed and the entry is lost.
                using (StreamWriter sw = new StreamWriter(@"C:\tmp\Tim_Log " + cs_Date + ".txt", true))
                {
                    sw.WriteLine(cs_Dateal);
                    sw.Close();
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// 日誌記錄
        /// 參數：要記錄的日誌
        /// </summary>
        public void Save_tmp_Log(string cs_tmp_log)
        {
            string cs_Filepath = @"C:\tmp";
            if (Directory.Exists(cs_Filepath) == false)
            {
                return;
            }
            string cs_Date = "";
            string cs_Dateal = "";
            DateTime dt = DateTime.Now;
            cs_Date = dt.Year.ToString() + "-" + dt.Month.ToString("D2") + "-" + dt.Day.ToString("D2") + "";
            cs_Dateal = cs_Dateal + "\t";
            cs_Dateal = cs_Dateal + cs_tmp_log;
            try
            {
                // Same as the static logger, but each device writes its own file tagged "Dev" with
                // the one-based number, so iDev 0 writes to a "Dev1" file.
                using (StreamWriter sw = new StreamWriter(@"C:\tmp\Tim_Log " + string.Format("Dev{0} ", iDev + 1) + cs_Date + ".txt", true))
                {
                    sw.WriteLine(cs_Dateal);
                    sw.Close();
                }
            }
            catch (Exception)
            {
            }
        }
        static Func<string, int> lg;
        #endregion

        #region 類型轉換工具

        //load mutex
        private static Mutex mutsendmessage = new Mutex();
        /// <summary>
        /// 16进制字符串格式化为 int，起與格式话为INT（0，-35，24）不同是它自动查询字节高低
        /// </summary>
        /// <param name="str">字符串例如 0x55 0xAA 0x1F</param>
        /// <param name="HexType">HEX格式</param>
        /// <returns>轉換結構</returns>
        public static int HexToInt(string str, HEX_TYPE HexType)
        {
            //暫存字符串
            string str2 = "";
            //將字符串內容轉換為大寫
            str = str.ToUpper();
            // Prefixes and separators are stripped first, so "0x34,0x12" becomes "3412" before
            // byte order is handled.
            if (str.Contains("0X")) { str = str.Replace("0X", ""); }
            if (str.Contains(",")) { str = str.Replace(",", ""); }
            #region bug修改方法(用于解决int转16进制字符串里有逗号分割符号的问题)
            //判断是大端还是小端格式 功能是统一格式
            if (HexType == HEX_TYPE.LITTLE_ENDIAN)
            {
                int length = (str.Length + 1) / 2;// number of bytes; an odd last digit makes one more
                if (str.Length % 2 != 0)//如果得到的字符长度是奇数
                {
                    str = str.Insert(str.Length - 1, "0");// the odd last digit is the low digit of the last, most significant byte: "0xAB,0xC" gives 0x0CAB
                }
                // Little-endian input lists the low byte first, so each pair is prepended to
                // reverse the order: "3412" becomes "1234", parsed as 0x1234 = 4660.
                for (int i = 0; i < length; i++)//如果他总个数大于2 得到个数进入循环
                {
                    str2 = str.Substring(i * 2, 2) + str2;//则打印截取到字符串 (Substring) 区分开始位置 const
                }
            }
            else
            {
                // Big-endian input is already most significant first; an odd digit count gets a
                // leading zero and the digits are parsed in written order, so "0x12,0x34" also
                // gives 4660.
                if (str.Length % 2 != 0)
                {
                    str = str.Insert(0, "0");
                }
                for (int i = 0; i < str.Length / 2; i++)
                {
                    str2 = str2 + str.Substring(i * 2, 2);
                }
                str2 = str;

            }
            #endregion
            // Parsed as hex into a signed int, so a value with the top bit set, such as
            // "FFFFFFFF", comes out negative.
            return int.Parse(str2, System.Globalization.NumberStyles.HexNumber);
        }


        /// <summary>
        /// int值轉為 HEX
        /// </summary>
        /// <param name="inNum">進行轉換的int值</param>
        /// <param name="iLen">多少字節</param>
        /// <param name="HexType">Big Ending or  Little Ending</param>
        /// <returns>翻譯ため“0X1F,0X1E”等 卻沒有""</returns>
        public static string IntToHexStr(int inNum, int iLen, HEX_TYPE HexType)
        {
            string hexStr = "";
            string str_int = "";

            // Format "X0n" pads to iLen*2 hex digits, two per byte; 0x1234 with iLen 2 gives
            // "1234".
            hexStr = inNum.ToString(string.Format("X0{0}", iLen * 2));
            if (HexType == HEX_TYPE.LITTLE_ENDIAN)
            {
                // Little-endian walks the pairs from the end, so "1234" becomes "0x34,0x12";
                // big-endian keeps the order, giving "0x12,0x34".
                for (int i = iLen * 2; i > 0; i -= 2)
                {
                    str_int = str_int + "0x" + hexStr.Substring(i - 2, 2) + ",";
                }
            }
            else if (HexType == HEX_TYPE.BIG_ENDIAN)
            {
                for (int i = 0, length = iLen * 2; i < length; i += 2)
                {
                    str_int = str_int + "0x" + hexStr.Substring(i, 2) + ",";
                }
            }
            // Drops the trailing comma left by the last pair.
            return str_int.Remove(str_int.Length - 1);
        }

        /// <summary>
        /// 将目标INT值转换为指定的16进制
        /// </summary>
        /// <param name="inNum">进行转换的INT值</param>
        /// <param name="iLen">转换后为多少位字节</param>
        /// <param name="HexType">LIttle Ending or Big Ending Method</param>
        /// <returns>返回INT[]</returns>
        public static int[] DecToHex(int inNum, int iLen, HEX_TYPE HexType)
        {
            //將int函式中轉換格式為16進制字符串時，得到的字符串中有分隔符,，
            string[] strtmparr = IntToHexStr(inNum, iLen, HexType).Split(',');
            // Convert.ToInt32 with base 16 accepts the "0x" prefix, so "0x34,0x12" becomes {52,
            // 18}, one element per byte.
            return strtmparr.Select(x => Convert.ToInt32(x, 16)).ToArray();
        }

        //多线程锁机制的发送消息模式
        public void MultiDev_SendMSG(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam)
        {
            // The mutex is static, so every Tool instance and thread waits its turn; because
            // SendMessage blocks until the window handles the message, the lock is held for that
            // whole time.
            mutsendmessage.WaitOne();
            #region 消息处理
            SendMessage(hWnd, msg, wParam, lParam);
            #endregion
            if (mutsendmessage != null) { mutsendmessage.ReleaseMutex(); }
        }
        #endregion

        #region 清空buffer
        /// <summary>
        /// 清除字符ARRARY
        /// </summary>
        /// <param name="inCMDLen"></param>
        /// <param name="inArr"></param>
        public static void ClearBuff(out int inCMDLen, out string[,] inArr)
        {
            // Discards the caller's array and hands back a new 40 by 2 array of nulls, with the
            // length reset to 0.
            inCMDLen = 0;
            inArr = new string[40, 2];
        }


        /// <summary>
        ///  清空数据用的int[]数组;ref 传址过来呢！(修改传进来的地址的值)
        /// </summary>
        /// <param name="inCMDLen">命令长度：Int</param>
        /// <param name="strData">传进来的string[,]数组</param>
        /// <param name="DefaultValue">How To Set</param>
        public static void ClearBuff(ref int inCMDLen, ref string[,] strData, string DefaultValue)
        {
            inCMDLen = 0;
            int iOne = strData.GetLength(0);
            int iTwo = strData.GetLength(1);
            for (int i = 0; i < iOne; i++)
            {
                for (int j = 0; j < iTwo; j++)
                {
                    // An empty or null DefaultValue resets cells to null; any other value is
                    // copied into every cell. The array is filled in place, so the caller keeps
                    // the same instance.
                    strData[i, j] = string.IsNullOrEmpty(DefaultValue) ? null : DefaultValue;
                }
            }
        }
        #endregion
        #region CRC
        /// <summary>
        /// 传入一个重丛某一索引值尾开始的范围，来计算CheckSum值
        /// </summary>
        /// <param name="inArr">传入要计算CheckSum的字节数组</param>
        /// <param name="StartAddr">开始地址</param>
        /// <param name="Length">长度</param>
        /// <returns>返回计算好的CheckSum值</returns>
        public static uint ReturnCRC16_byRange(byte[] inArr, uint StartAddr, uint Length)
        {
            // Each call uses a new CRC_CCITT, initialised before the update, so no state carries
            // over between calls.
            CRC_CCITT tmp = new CRC_CCITT();
            uint my_Check_Value = 33800;
            tmp.Init();
            tmp.Update_Range(inArr, StartAddr, Length, my_Check_Value);
            return tmp.GetDigest();
        }

        /// <summary>
        /// 传入一个重丛某一索引值尾开始的范围，来计算CheckSum值
        /// </summary>
        /// <param name="inArr">传入要计算CheckSum的字节数组</param>
        /// <param name="StartAddr">开始地址</param>
        /// <param name="EndAddr">结束地址</param>
        /// <returns>返回计算好的CheckSum值</returns>
        public static uint ReturnCRC16_byAddress(byte[] inArr, uint StartAddr, uint EndAddr)
        {
            // Same steps as the range version; only the span is given by start and end address
            // instead of a length.
            CRC_CCITT tmp = new CRC_CCITT();
            uint my_Check_Value = 33800;
            tmp.Init();
            tmp.Update_Addr(inArr, StartAddr, EndAddr, my_Check_Value);
            return tmp.GetDigest();
        }
        #endregion

        #region 位运算
        /// <summary>
        /// Set Value of some Bit of param
        /// </summary>
        /// <param name="_Resource">input param</param>
        /// <param name="_Mask">positon of Bit,from 0</param>
        /// <param name="flag">[true 1]|[false 0]</param>
        /// <returns></returns>
        public static int SetIntegerSomeBit(int _Resource, int _Mask, bool flag)
        {
            #region  |
            //》左移运算符<<的运用
            // 1 << 0 =0001    00000001    1 
            // 1 << 1 =0010    00000010    2
            // 1 << 2 =0100    00000100    4
            // 1 << 3 =1000    00001000    8
            // 1 << 4 =0001 0000   00010000    16
            // 1 << 5 =0010 0000   00100000    32
            // 1 << 6 =0100 0000   01000000    64
            // 1 << 7 =1000 0000   10000000    128
            // 》 | 或运算符
            // 00110000|00000100 =00110100 
            #endregion  
            if (flag) { _Resource |= (1 << _Mask); } else { _Resource &= ~(1 << _Mask); }
            // Clearing ANDs with the inverted bit, e.g. 0x34 with bit 4 cleared gives 0x24. C#
            // masks an int shift count to five bits, so _Mask 32 acts like 0.
            return _Resource;
        }
        /// <summary>
        ///  Get Value of some Bit of Param
        /// </summary>
        /// <param name="_Resource"></param>
        /// <param name="_Mask"></param>
        /// <returns></returns>
        public static int GetIntegerSomeBit(int _Resource, int _Mask)
        {
            #region   >>
            //》右移运算符>>的运用
            //256  100000000   >>3 =  00000100000000  =32    
            // n右移1位相当于n除以2
            #endregion
            return ((_Resource >> _Mask) & 1);
        }
        #endregion

        #region 連續計數
        /// <summary>
        /// 检查检查 给定的值，是否在容差内相邻，  ：value -> 给定 int
        /// </summary>
        /// <param name="numList">给定的值List</param>
        /// <param name="iTolerance">容差范围</param>
        /// <returns>相差则返回ture</returns>
        public static bool IsContinuous(List<int> numList, int iTolerance)
        {
            // Series counts consecutive rising steps: any rise of 1 or more extends the run, and a
            // flat or falling step resets it to 0.
            int Series = 0;
            for (int i = 0; i < numList.Count(); i++)
            {
                if (i == numList.Count() - 1) break;
                int DetaVal = numList[i + 1] - numList[i];
                Series = DetaVal < 1 ? 0 : Series + 1;
                // Returns true as soon as a run reaches iTolerance steps: [1,2,3,5] with tolerance
                // 3 has steps 1,1,2 and returns true at the last one. Lists with fewer than two
                // items give false.
                if (Series >= iTolerance) { return true; }
            }
            return false;
        }

        /// <summary>
        /// 检查检查 给定的值，是否在容差内相邻
        /// </summary>
        /// <param name="numList">给定的值List</param>
        /// <param name="iTolerance">容差范围</param>
        /// <returns>相差则返回ture</returns>
        public static int ContinuousCount(List<int> numList, int iTolerance)
        {
            int Series = 0;
            int exceptCnt = 0;
            bool flag = false;
            for (int i = 0; i < numList.Count(); i++)
            {
                if (i == numList.Count() - 1) break;
                int DetaVal = numList[i + 1] - numList[i];
                flag = ((DetaVal < 1 ? 0 : 1) != 0 ? true : false);
                Series = !flag ? 0 : Series + 1;
                // Unlike IsContinuous, this keeps going and counts every step at which the run is
                // at least iTolerance long: [1,2,3,4] with tolerance 2 gives runs 1,2,3 and
                // returns 2.
                if (Series >= iTolerance) { exceptCnt++; }
            }
            return exceptCnt;
        }
        #endregion
        #region 特殊数值
        /// <summary>
        /// Double convert from string
        /// </summary>
        /// <param name="toDouble">Max 3 specific point</param>
        /// <returns>result string convert params to double </returns>
        public static double StringToDouble(string toDouble)
        {
            // A comma is accepted as the decimal mark and turned into a dot; more than one mark
            // throws.
            toDouble = toDouble.Replace(",", ".");
            int iCnt = 0;
            foreach (char ch in toDouble)
            {
                if (ch == '.') { iCnt++; }
            }
            if (iCnt > 1) { throw new Exception(); }
            string str2 = toDouble.Split('.')[0];
            string str1 = toDouble.Split('.')[1];
            int int1 = int.Parse(str2);
            int int2 = int.Parse(str1);
            // The integer and fraction parts are parsed separately and recombined: "-1.25" gives
            // -1 and 25, then 25 * 10^-2 = 0.25, and the sign test yields -1.25. "1.05" keeps its
            // leading zero's weight and gives 1.05.
            double dbFrac = int2 * Math.Pow(10, -(str1.Length));
            // The sign is taken from the text, not from int1, so "-0.5" stays negative even though
            // its integer part parses as 0.
            double db1 = str2.Trim().StartsWith("-") ? int1 - dbFrac : int1 + dbFrac;
            return db1;
        }

        /// <summary>
        /// 将16进制的字符串，转换为byte类型的值
        /// </summary>
        /// <param name="strHexString">传入的字符串，必须是“0xFF”类型</param>
        /// <returns>返回转换完成的值，到底是不是byte？？？</returns>
        public static byte? StringToByte(string strHexString)
        {
            // Strips an optional "0x" and converts the first two hex digits, so "0x1F" gives 31
            // and "0x1F2" also gives 31; a single digit, a bad digit or null returns null.
            try
            {
                //可以返回16进制的FF，执行了这个语句将0X改成空的了！
                if (strHexString.ToUpper().Contains("0X"))
                {
                    strHexString = strHexString.ToUpper().Replace("0X", "");
                }
                // 获取16进制字符串的其中两位，即0x12或者0x12形式的格式化为16进制数
                return Convert.ToByte(strHexString.Substring(0, 2), 16);
            }
            catch (Exception)
            {
                return null;
            }
        }
        #endregion

        public static void GetVersion()
        {
            // Prints the running assembly's version under a fixed header to standard output.
            Console.Write("[IXBENIX_USBlib.dll]\n{0}\n",System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString());
        }


		/// <summary>
		/// Condition polled by WaitUntilFinish; it takes no arguments.
		/// </summary>
		public delegate bool CALLBACK();

		public static bool WaitUntilFinish(CALLBACK TmpFunc, int iTimeout)
		{
            bool flag = false;
            int _Resource = iTimeout;
			do
			{
				// The callback runs about once per millisecond. A false result ends the wait and
				// returns false at once; while it keeps returning true the loop runs iTimeout + 1
				// times and then returns true.
				flag = TmpFunc();
                Tool.Delay_ms(1);
				if (!flag)
				{
                    break;
				}
			}
			while (_Resource-- > 0);
            return flag;
		}


	}
}
