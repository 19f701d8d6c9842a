/*
 * Publishes a byte buffer to other processes through a named Windows file mapping backed by the
 * paging file, named with a fresh random 20-character string. BeginShareMemory creates and maps
 * the region. It copies the data in, followed by a trailer that holds the total size, and returns
 * the address and name through ref parameters. EndShareMemory unmaps and closes the region. The
 * mapping handle and view address live in static fields, so only one region is tracked at a time,
 * and EndShareMemory releases whichever BeginShareMemory call ran last.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace ThumbnailWnd.Common {
    public class ShareMemory
    {
        const int INVALID_HANDLE_VALUE = -1;
        const int PAGE_READWRITE = 0x4;
        const int FILE_MAP_ALL_ACCESS = 0x0002;
        /// <summary>
        /// Mapping handle and view address from the most recent BeginShareMemory; EndShareMemory
        /// reads both.
        /// </summary>
        static IntPtr handle;
        static IntPtr addr;
        /// <summary>
        /// 第一步：创建共享内存对象，返回内存对象的句柄
        /// </summary>
        /// <param name="hFile">文件句柄，取-1时表示使用系统页面文件</param>
        /// <param name="lpAttributes">SECURITY_ATTRIBUTES结构，NULL表示默认</param>
        /// <param name="flProtect">保护设定，页面为可读可写PAGE_READWRITE</param>
        /// <param name="dwMaximumSizeHigh">最大空间大小</param>
        /// <param name="dwMaximumSizeLow">最大空间大小</param>
        /// <param name="lpName">内存名称</param>
        /// <returns>句柄</returns>
        [DllImport("Kernel32.dll")]
        static extern IntPtr CreateFileMapping(IntPtr hFile, uint lpAttributes, uint flProtect, uint dwMaximumSizeHigh, uint dwMaximumSizeLow, string lpName);

        /// <summary>
        /// 第二步：把一个文件的部份或者全部影射到内存中，这时你可以象读写内存一样读写文件
        /// </summary>
        /// <param name="hFileMappingObject">Handle类型，内存映射对象，为CreateFileMapping创建的内存映射对象句柄</param>
        /// <param name="dwDesiredAccess">存取模式，可选值为FILE_MAP_WRITE、FILE_MAP_READ、FILE_MAP_ALL_ACCESS（通常用此值，在CreateFileMapping中，页面可读写对应此处也可读写）</param>
        /// <param name="dwFileOffsetHight">DWORD类型，映射对象的起始位置的高32位值</param>
        /// <param name="dwFileOffsetLow">DWORD类型，映射对象的起始位置的低32位值</param>
        /// <param name="dwNumberOfBytesToMap">DWORD类型，欲映射文件的长度（单位：字节），如为0则整个档案都映射进去</param>
        /// <returns>内存映射文件开始的内存地址</returns>
        [DllImport("Kernel32.dll")]
        static extern IntPtr MapViewOfFile(IntPtr hFileMappingObject, uint dwDesiredAccess, uint dwFileOffsetHight, uint dwFileOffsetLow, uint dwNumberOfBytesToMap);
        /// <summary>
        /// 注销内存共享
        /// </summary>
        /// <param name="lpBaseAddress">文件视图映射对象指针，由MapViewOfFile返回地址</param>
        /// <returns>Bool类型，非0表示成功</returns>
        [DllImport("Kernel32.dll")]
        static extern int UnmapViewOfFile(IntPtr lpBaseAddress);
        /// <summary>
        /// 关闭句柄
        /// </summary>
        /// <param name="hObject">对象句柄</param>
        /// <returns>1成功，0失败</returns>
        [DllImport("Kernel32.dll")]
        static extern int CloseHandle(IntPtr hObject);

        [DllImport("kernel32.dll")]
        static extern uint GetFileSize(IntPtr hFile, IntPtr lpFileSizeHigh);

        [DllImport("psapi.dll")]
        public static extern uint GetMappedFileName(IntPtr m_hProcess, IntPtr lpv,
            System.Text.StringBuilder lpFilename, uint nSize);

        /// <summary>
        /// shareMemLength is the full region size, trailer included; the first shareMemLength -
        /// lenOfOffsetCheckBytes bytes come from shareData, which must hold at least that many.
        /// Returns false if the mapping or its view cannot be created, with ShareMemName already
        /// assigned.
        /// </summary>
        public static bool BeginShareMemory(byte[] shareData, int shareMemLength, ref IntPtr shareMemAddr, ref string ShareMemName, int lenOfOffsetCheckBytes)
        {
            ShareMemName = GenShareMemName(20);

            // A handle of -1 asks Windows for a region backed by the system paging file rather
            // than a disk file; the high size word is 0, so the size must fit in 32 bits.
            IntPtr hFile = new IntPtr(INVALID_HANDLE_VALUE);
            handle = CreateFileMapping(hFile, 0, PAGE_READWRITE, 0, Convert.ToUInt32(shareMemLength), ShareMemName);
            if (handle == IntPtr.Zero)
            {
                return false;
            }

            // 影射文件到内存
            addr = MapViewOfFile(handle, FILE_MAP_ALL_ACCESS, 0, 0, 0);
            // MapViewOfFile above maps the whole object because its byte count is 0; a zero
            // address means the view could not be created.
            if (addr == IntPtr.Zero)
            {
                return false;
            }
            // Copy位图数据到内存
            byte[] shareMemByte = BitConverter.GetBytes(shareMemLength);
            Marshal.Copy(shareData, 0, addr, shareMemLength - lenOfOffsetCheckBytes);
            // The trailer is the int shareMemLength in machine byte order, placed right after the
            // data. For example, shareMemLength 1004 with 4 check bytes puts 1000 data bytes at
            // offsets 0–999 and the value 1004 at offsets 1000–1003. lenOfOffsetCheckBytes may not
            // exceed the 4 bytes that GetBytes returns.
            Marshal.Copy(shareMemByte, 0, (IntPtr)addr + shareMemLength - lenOfOffsetCheckBytes, lenOfOffsetCheckBytes);

            shareMemAddr = addr;

            return true;
        }

        /// <summary>
        /// 关闭共享内存
        /// </summary>
        public static void EndShareMemory()
        {
            // Unmaps the view before closing the mapping handle; Windows removes the named region
            // once every process has released it.
            if (addr != System.IntPtr.Zero) // 注销内存共享
                UnmapViewOfFile(addr);
            try
            {
                if (handle != System.IntPtr.Zero)
                    CloseHandle(handle);    // 关闭句柄   
            }
            catch (Exception)
            {

                LogerHelper.Error("CloseHandle fail");
            }
           
        }
        /// <summary>
        /// Builds a name of the requested length from cryptographically random 64-bit values,
        /// taking 5 bits at a time as an index from 0 to 31 into the alphabet string. A length
        /// below 1 gives an empty string.
        /// </summary>
        private static string GenShareMemName(int length)
        {

            if (length < 1)
                return string.Empty;
            //配置共享内存名称：内存名：储存格式为base32编码
            RandomNumberGenerator rm = RandomNumberGenerator.Create();
            byte[] buffer = new byte[8];
            ulong flag = 31;
            ulong num = 0;
            int value = 0;//当前value
            // Capacity rounds up to a multiple of 5, e.g. length 20 reserves 25 characters.
            StringBuilder sbuilder = new StringBuilder((length / 5 + 1) * 5);
            while (sbuilder.Length < length)//直到输出的字符数满足需求
            {
                rm.GetBytes(buffer);         //取8字节随机值
                num = BitConverter.ToUInt64(buffer, 0);

                // Each 64-bit value yields at most 13 characters. Once the remaining bits are all
                // zero, the inner loop stops and fresh bytes are drawn, so a value of 0x1F gives
                // one character (index 31) and is then replaced.
                while (num > 0 && sbuilder.Length < length)
                {
                    value = (int)(flag & num);//依次取低5位
                    sbuilder.Append("ABCDEFGHJKLMNPQRSTUVWXYZ123456789"[value]);
                    num >>= 5;
                }
            }

            return sbuilder.ToString();
        }
    }
}
