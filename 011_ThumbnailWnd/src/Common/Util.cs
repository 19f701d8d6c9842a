/*
 * Reads the current user's locale name and maps it onto the language tags the window uses, and
 * sends bitmap data to another process. SendBMPInfoToIPC puts the bitmap into a shared memory
 * region through ShareMemory. It then builds a short message naming the file, the region size and
 * the region name, sends it through CommonTools, and releases the region.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace ThumbnailWnd.Common
{
    /// <summary>
    /// Severity levels rising from debug (0) to error (3).
    /// </summary>
    enum LOG_MESSAGE_LEVEL
    {
        LOG_MESSAGE_LEVEL_DEBUG = 0,
        LOG_MESSAGE_LEVEL_INFO = 1,
        LOG_MESSAGE_LEVEL_WARN = 2,
        LOG_MESSAGE_LEVEL_ERROR = 3
    }
    public class Util
    {
        [DllImport("CutPicture.dll", EntryPoint = "Delete")]
        public static extern void Delete(IntPtr resource);

        [DllImport("MessageCenterUITrans.dll", EntryPoint = "GetCurUserRegistValue")]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool GetCurUserRegistValue([MarshalAs(UnmanagedType.LPWStr)]string path, [MarshalAs(UnmanagedType.LPWStr)]string item, [MarshalAs(UnmanagedType.LPArray, SizeConst = 256 * 4)]byte[] value, int length);
        private const int REG_VALUE_LENGHT = 256;

        /// <summary>
        /// Reads LocaleName into a 256-byte buffer, decodes it as UTF-16 and cuts it at the first
        /// NUL, so at most 128 characters are kept. An empty value becomes en-US once underscores
        /// are turned into hyphens. Listed Latin American Spanish locales become es-MX and ru-KZ
        /// becomes ru-RU: es-CO gives es-MX, while es-ES is returned unchanged.
        /// </summary>
        public static string GetCurrentLanguage()
        {
            string language = "";
            byte[] para = new byte[REG_VALUE_LENGHT];
            Util.GetCurUserRegistValue("\\Control Panel\\International", "LocaleName", para, REG_VALUE_LENGHT);
            language = System.Text.Encoding.Unicode.GetString(para);
            language = language.Substring(0, language.IndexOf('\0'));
            if (language == string.Empty) {
                language = "en_US";
            }
            language = language.Replace('_', '-');

            // 可根据场景配置，e.g. es-MX
            if (LatinAmericaCountryList.Contains(language)) {
                language = "es-MX";
            }else if (language == "ru-KZ")
            {
                language = "ru-RU";
            }

            return language;
        }

        /// <summary>
        /// Size of the trailer ShareMemory writes after the bitmap; it matches the 4 bytes of an
        /// int from BitConverter.
        /// </summary>
        public const int LEN_OF_OFFSET_CHECKOUT_BYTES = 4;

        // 要转换的拉丁美洲国家列表
        public static List<string> LatinAmericaCountryList = new List<string>() {
                "es-UY","es-GT","es-EC","es-CO","es-CR","es-DO","es-NI","es-PY","es-PA","es-CL","es-HN","es-BO","es-PE","es-SV"
            };

        /// <summary>
        /// length is the count of bitmap bytes in buffer; it is increased by the trailer size so
        /// the region holds both. Nothing is sent if the region cannot be created.
        /// </summary>
        public static void SendBMPInfoToIPC(string filePath, byte[] buffer, int length, bool isFreeTouch = false)
        {
            IntPtr addr = IntPtr.Zero;
            string ShareMemName = string.Empty;
            length += LEN_OF_OFFSET_CHECKOUT_BYTES;
            // 共享内存启用
            if (ShareMemory.BeginShareMemory(buffer, length, ref addr, ref ShareMemName, LEN_OF_OFFSET_CHECKOUT_BYTES))
            {
                // 1.拷贝图片路径
                byte[] pic = Encoding.UTF8.GetBytes(filePath.TrimEnd('\0'));
                // 2.拷贝分隔符|
                byte[] split = Encoding.Default.GetBytes("|");
                // 3.拷贝位图长度
                byte[] len = BitConverter.GetBytes(length);
                // 4.拷贝共享内存名称
                byte[] buf = Encoding.UTF8.GetBytes(ShareMemName.TrimEnd('\0'));

                // 5.拷贝所有数据
                byte[] c = new byte[pic.Length + split.Length * 2 + len.Length + buf.Length];
                // Message layout is the UTF-8 path, '|', the 4-byte region length (trailer
                // included), '|', then the UTF-8 region name. With a 5-byte path, a one-byte
                // separator and a 20-character name, c is 5+2+4+20 = 31 bytes, and the pieces
                // start at offsets 0, 5, 6, 10 and 11.
                int target = 0;

                pic.CopyTo(c, target);
                target = pic.Length;

                split.CopyTo(c, target);
                target = pic.Length + split.Length;

                len.CopyTo(c, target);
                target = pic.Length + split.Length + len.Length;

                split.CopyTo(c, target);
                target = pic.Length + split.Length + split.Length + len.Length;

                buf.CopyTo(c, target);

                // 通过命令字发送C#
                CommonTools.SendBitmapData(c, c.Length, isFreeTouch);
                // The region is unmapped as soon as SendBitmapData returns, so in this process it
                // exists only for the duration of that call.
                ShareMemory.EndShareMemory();
            }
        }
    }
}
