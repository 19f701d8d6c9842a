/*
 * Gathers static helpers around native image-cutting and messaging libraries. CutPiture has
 * CutPicture.dll write a polygon crop to a file. CalcAndSavePicture pulls the cropped bytes back,
 * frees the native buffer and passes them to SendBMPInfoToIPC, which places them in shared memory
 * and sends a path|length|name message through IPCHelper. Other helpers read the user locale and
 * first-use flags from the current-user registry, and hand finished snips to a viewer process or a
 * thumbnail.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Text;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using DrawingPoint = System.Drawing.Point;


namespace ScreenSnipper.Common
{
    class Util
    {
        /// <summary>
        /// GetCurrentLanguage folds any of these locales into es-MX.
        /// </summary>
        public static List<string> LatinAmericaCountryList = new List<string>()
        {
            "es-UY",
            "es-GT",
            "es-EC",
            "es-CO",
            "es-CR",
            "es-DO",
            "es-NI",
            "es-PY",
            "es-PA",
            "es-CL",
            "es-HN",
            "es-BO",
            "es-PE",
            "es-SV",
        };

        /// <summary>
        /// Holds 64-bit coordinates; PointColToArray fills it from WPF points.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct POINT
        {
            public long x;
            public long y;
        }
        #region 图像处理dll

        [DllImport("CutPicture.dll")]
        public static extern void CutPictureFun(
            int[] x,
            int[] y,
            int pointNum,
            IntPtr srcImg,
            string saveName);

        /// <summary>
        /// Returns a native buffer holding the cropped image and writes its byte count into length.
        /// The caller copies the bytes out and passes the pointer to Delete, as CalcAndSavePicture
        /// does.
        /// </summary>
        [DllImport("CutPicture.dll")]
        public static extern IntPtr CalcAndGetPictureFunc(
            int[] x,
            int[] y,
            int pointNum,
            IntPtr srcImg,
            ref int length);

        [DllImport("CutPicture.dll")]
        public static extern void Delete(IntPtr resource);
        #endregion

        #region Transdll
        [DllImport("MessageCenterUITrans.dll")]
        [return: MarshalAsAttribute(UnmanagedType.I1)]
        public static extern bool SendToMessageCenterUi([MarshalAs(UnmanagedType.LPWStr)]string filename);

        [DllImport("MessageCenterUITrans.dll")]
        [return: MarshalAsAttribute(UnmanagedType.I1)]
        public static extern bool CreateProcessNormal(
            [MarshalAs(UnmanagedType.LPWStr)]string exepath,
            [MarshalAs(UnmanagedType.LPWStr)]string para);

        [DllImport("MessageCenterUITrans.dll")]
        [return: MarshalAs(UnmanagedType.I1)]
        //path-value的路径，item-value的名称，value-值，legth-长度
        public static extern bool GetCurUserRegistValue(
             [MarshalAs(UnmanagedType.LPWStr)]string path,
             [MarshalAs(UnmanagedType.LPWStr)]string item,
             [MarshalAs(UnmanagedType.LPArray, SizeConst = 1024)] byte[] value,
             int length);

        [DllImport("MessageCenterUITrans.dll")]
        [return: MarshalAs(UnmanagedType.I1)]
        //path-value的路径，item-value的名称，value-值，legth-长度
        public static extern bool SetCurUserRegistValue(
             [MarshalAs(UnmanagedType.LPWStr)]string path,
             [MarshalAs(UnmanagedType.LPWStr)]string item,
             [MarshalAs(UnmanagedType.LPArray, SizeConst = 1024)] byte[] value);

        [DllImport("ScreenSnipperUITrans.dll")]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool SupportTouchDevice();

        [DllImport("ScreenSnipperUITrans.dll")]
        public static extern IntPtr InitCpluLogger();

        /// <summary>
        /// Byte size of the registry read buffers, room for 128 UTF-16 characters.
        /// </summary>
        private const int REG_VALUE_LENGHT = 256;

        [DllImport("ScreenSnipperUITrans.dll")]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool IsWindows11System();

        [DllImport("ScreenSnipperUITrans.dll")]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern void HideImageThumbnail();

        [DllImport("ScreenSnipperUITrans.dll")]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool CheckDiracMachine();

        #endregion

        #region 添加图片、保存图片API封装

        /// <summary>
        /// Notifies the message center of the file, then starts the viewer executable from the
        /// application's startup folder with the argument TriFinger|filename.
        /// </summary>
        public static void ShowSnipperImage(string filename)
        {
            SendToMessageCenterUi(filename);
            Util.CreateProcessNormal(System.Windows.Forms.Application.StartupPath + @"\HwPhotoViewer.exe", "TriFinger" + "|" + filename);
        }

        /// <summary>
        /// Trailing NUL characters are trimmed before UTF-8 encoding so they are not sent to
        /// IPCHelper as part of the path.
        /// </summary>
        public static void ShowSnipperImageThumbnail(string filename)
        {
            SendToMessageCenterUi(filename);
            byte[] dateBuf = System.Text.Encoding.UTF8.GetBytes(filename.TrimEnd('\0'));
            IPCHelper.ShowSnipperImageThumbnail(dateBuf, dateBuf.Length);
        }

        /// <summary>
        /// Returns false when the coordinate arrays differ in length or the native call throws;
        /// pointNum is passed through unchecked. If the native call left no file at saveName but a
        /// fixed temporary bitmap under ProgramData exists, that bitmap is copied to saveName
        /// instead.
        /// </summary>
        public static bool CutPiture(int[] x, int[] y, int pointNum, IntPtr srcImg, string saveName)
        {
            if (x.Length != y.Length)
            {
                LogerHelper.Instance.Error("Cutpicture x num != y num");
                return false;
            }
            try
            {
                CutPictureFun(x, y, pointNum, srcImg, saveName);
                if (!File.Exists(saveName)
                    && File.Exists(@"C:\ProgramData\Comms\PCManager\fingertemp.bmp"))
                {
                    FileInfo fi = new FileInfo(@"C:\ProgramData\Comms\PCManager\fingertemp.bmp");
                    fi.CopyTo(saveName, true);
                }
            }
            catch (Exception ex)
            {
                LogerHelper.Instance.Error("CutPiture fail" + ex.ToString());
                return false;
            }

            return true;
        }

        /// <summary>
        /// PointCollection和POINT[]类型转换
        /// </summary>
        /// <param name="collection">一个PointCollection型点集合</param>
        /// <returns>POINT[]数组</returns>
        public static POINT[] PointColToArray(System.Windows.Media.PointCollection collection)
        {
            // The int cast truncates toward zero, so (10.9, -3.7) becomes (10, -3).
            POINT[] retPoints = new POINT[collection.Count];
            for (int i = 0; i < collection.Count; i++)
            {
                retPoints[i] = new POINT();
                retPoints[i].x = (int)collection[i].X;
                retPoints[i].y = (int)collection[i].Y;
            }
            return retPoints;
        }


        /// <summary>
        /// Reads LocaleName under the current user's International key into a 256-byte buffer,
        /// decodes it as UTF-16 and keeps the text before the first NUL, which the zero-filled
        /// buffer supplies for values under 128 characters. Listed Latin American Spanish locales
        /// become es-MX and ru-KZ becomes ru-RU, so es-UY returns es-MX while fr-FR is returned as
        /// read.
        /// </summary>
        public static string GetCurrentLanguage()
        {
            string strCurLanguage = "";
            byte[] value = new byte[REG_VALUE_LENGHT];
            GetCurUserRegistValue(@"\Control Panel\International", "LocaleName", value, REG_VALUE_LENGHT);
            strCurLanguage = Encoding.Unicode.GetString(value);
            strCurLanguage = strCurLanguage.Substring(0, strCurLanguage.IndexOf('\0'));
            if(LatinAmericaCountryList.Contains(strCurLanguage))
            {
                strCurLanguage = "es-MX";
            }
            else if(strCurLanguage == "ru-KZ")
            {
                strCurLanguage = "ru-RU";
            }
            return strCurLanguage;
        }

        /// <summary>
        /// Each IsFirst method pairs with the SetNotFirst method that uses the same registry value
        /// name.
        /// </summary>
        public static bool IsFirstTriFinger()
        {
            return GetIfIsFirst("FirstTouchSniper", @"\Software\PCManager\MessageTips");
        }

        public static bool IsFirstMouseSnipperTouch()
        {
            return GetIfIsFirst("FirstMouseSniperTouch", @"\Software\PCManager\MessageTips");
        }

        public static bool IsFirstMouseSnipperUnTouch()
        {
            return GetIfIsFirst("FirstMouseSniperUnTouch", @"\Software\PCManager\MessageTips");
        }

        public static void SetNotFirstTrifnger()
        {
            SetNotFirst("FirstTouchSniper", @"\Software\PCManager\MessageTips");
        }

        public static void SetNotFirstMouseTouch()
        {
            SetNotFirst("FirstMouseSniperTouch", @"\Software\PCManager\MessageTips");
        }

        public static void SetNotFirstMouseUnTouch()
        {
            SetNotFirst("FirstMouseSniperUnTouch", @"\Software\PCManager\MessageTips");
        }

        /// <summary>
        /// keyName is passed as the value name and itemName as the key path. The result is true
        /// only when the decoded text is empty; if the native call writes nothing, the zero-filled
        /// buffer decodes to empty and counts as first use.
        /// </summary>
        private static bool GetIfIsFirst(string keyName, string itemName)
        {
            byte[] value = new byte[REG_VALUE_LENGHT];
            GetCurUserRegistValue(itemName, keyName, value, REG_VALUE_LENGHT);
            string strCurLanguage = Encoding.Unicode.GetString(value);
            strCurLanguage = strCurLanguage.Substring(0, strCurLanguage.IndexOf('\0'));
            if (strCurLanguage == "")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Stores the byte for the character 1 under the value, making it non-empty for later
        /// reads.
        /// </summary>
        private static void SetNotFirst(string keyName, string itemName)
        {
            byte[] setVal = Encoding.Default.GetBytes("1");
            SetCurUserRegistValue(itemName, keyName, setVal);
        }

        /// <summary>
        /// Copies the bitmap bytes into a new shared memory section. It then sends the UTF-8 path,
        /// a | byte, the length as 4 BitConverter bytes in machine byte order, another | byte and
        /// the UTF-8 section name. A 5-byte path and a 20-character name give 5 + 1 + 4 + 1 + 20 =
        /// 31 bytes. The section is released as soon as SendBitmapData returns, and nothing is sent
        /// when the section cannot be created.
        /// </summary>
        public static void SendBMPInfoToIPC(string filePath, Byte[] buffer, int length)
        {
            IntPtr pShareMemAddr = IntPtr.Zero;
            string sShareMemName = string.Empty;
            bool bRes = ShareMemory.BeginShareMemory(buffer, length, ref pShareMemAddr, ref sShareMemName);
            if (bRes)
            {
                byte[] filePathByte = System.Text.Encoding.UTF8.GetBytes(filePath.TrimEnd('\0'));
                byte[] separator = System.Text.Encoding.Default.GetBytes(@"|");
                byte[] lengthByte = BitConverter.GetBytes(length);
                byte[] sharemem = Encoding.UTF8.GetBytes(sShareMemName.TrimEnd('\0'));
                byte[] data =
                   new byte[filePathByte.Length + 2 * separator.Length + lengthByte.Length + sharemem.Length];
                // Each offset is the sum of the lengths already written, so the parts sit back to
                // back with no terminator.
                int index = 0;
                filePathByte.CopyTo(data, index);
                index = filePathByte.Length;
                separator.CopyTo(data, index);
                index = filePathByte.Length + separator.Length;
                lengthByte.CopyTo(data, index);
                index = filePathByte.Length + separator.Length + lengthByte.Length;
                separator.CopyTo(data, index);
                index = filePathByte.Length + 2 * separator.Length + lengthByte.Length;
                sharemem.CopyTo(data, index);
                IPCHelper.SendBitmapData(data, data.Length);
                ShareMemory.EndShareMemory();
           }
        }


        /// <summary>
        /// 计算包围点集并保存到指定路径
        /// </summary>
        /// <param name="x">x坐标数组</param>
        /// <param name="y">y坐标数组</param>
        /// <param name="pointNum">点个数</param>
        /// <param name="saveName">保存的路径</param>
        /// <returns></returns>
        public static bool CalcAndSavePicture(int[] x, int[] y, int pointNum, string saveName)
        {
            // Uses BitmapCreator's full-screen bitmap as the source and sends the result through
            // SendBMPInfoToIPC with saveName as its path. Returns false, after logging, on arrays
            // of different length or any exception.
            if (x.Length != y.Length)
            {
                LogerHelper.Instance.Error("Cutpicture x num != y num");
                return false;
            }
 
           
            try
            {
                int length = 0;
                IntPtr ptr = CalcAndGetPictureFunc(x, y, pointNum, BitmapCreator.GetFullScreenBmpHandle(), ref length);
                Byte[] buffer = new Byte[length];
                Marshal.Copy(ptr, buffer, 0, length);
                // Later steps use only the managed copy, so the native buffer is freed here.
                Delete(ptr);
                SendBMPInfoToIPC(saveName, buffer, length);
            }
            catch (Exception ex)
            {
                LogerHelper.Instance.Error("CutPiture fail" + ex.ToString());
                return false;
            }
             return true;
        }

        #endregion
    }
}
