/*
 * Copies a byte array into a named Windows file mapping so that another process can open it by
 * name. BeginShareMemory makes a random 20-character name, creates and maps the section, and
 * copies the data into it. EndShareMemory unmaps the view and closes the handle. Both are kept in
 * static fields, so only one mapping is tracked at a time, and each Begin must be paired with its
 * End before the next Begin.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;

namespace ScreenSnipper.Common
{
    public class ShareMemory
    {
        /// <summary>
        /// Passing -1 as the file handle makes CreateFileMapping back the section with the system
        /// paging file instead of a disk file.
        /// </summary>
        private const int INVALID_HANDLE_VALUE = -1;
        private const int PAGE_READWRITE = 0x0004;
        private const int FILE_MAP_ALL_ACCESS = 0x0002;

        [DllImport("Kernel32.dll")]
        private static extern IntPtr CreateFileMapping(
            IntPtr hFile,
            uint lpAttributes,
            UInt32 flProtect,
            UInt32 dwMaximumSizeHigh,
            UInt32 dwMaximumSizeLow,
            string lpName
            );

        [DllImport("Kernel32.dll", EntryPoint = "OpenFileMapping")]
        static extern IntPtr OpenFileMapping(uint dwDesiredAccess, int bInheritHandle, String lpName);

        [DllImport("Kernel32.dll", EntryPoint = "MapViewOfFile")]
        static extern IntPtr MapViewOfFile(IntPtr hFileMappingObject, uint dwDesiredAccess, uint dwFileOffsetHight, uint dwFileOffsetLow, uint dwNumberOfBytesToMap);

        [DllImport("Kernel32.dll", EntryPoint = "UnmapViewOfFile")]
        static extern int UnmapViewOfFile(IntPtr lpBaseAddress);

        [DllImport("Kernel32.dll", EntryPoint = "CloseHandle")]
        static extern int CloseHandle(IntPtr hObject);

        [DllImport("kernel32.dll", EntryPoint = "GetFileSize")]
        private static extern UInt32 GetFileSize(IntPtr hFile, IntPtr lpFileSizeHigh);

        [DllImport("psapi.dll")]
        public static extern UInt32 GetMappedFileName(IntPtr m_hProcess, IntPtr lpv, StringBuilder lpFilename, UInt32 nSize);

        /// <summary>
        /// Shared by all three methods; a second BeginShareMemory overwrites both values.
        /// </summary>
        private static IntPtr handle = IntPtr.Zero;
        private static IntPtr addr = IntPtr.Zero;

        /// <summary>
        /// Returns false when the section or view cannot be created. shareData must hold at least
        /// shareMemLength bytes or Marshal.Copy throws, and a negative length makes
        /// Convert.ToUInt32 throw. On success ShareMemName is the name a reader passes to
        /// OpenFileMapping.
        /// </summary>
        public static bool BeginShareMemory(byte[] shareData, int shareMemLength, ref IntPtr shareMemAddr, ref string ShareMemName)
        {
            ShareMemName = GenShareMemName(20);
            handle = CreateFileMapping((IntPtr)INVALID_HANDLE_VALUE, 0, PAGE_READWRITE, 0, Convert.ToUInt32(shareMemLength), ShareMemName);
            if (handle == IntPtr.Zero)
            {
                return false;
            }

            // A byte count of zero maps the whole section.
            addr = MapViewOfFile(handle, FILE_MAP_ALL_ACCESS, 0, 0, 0);
            if (addr == IntPtr.Zero)
            {
                return false;
            }
            Marshal.Copy(shareData, 0, addr, shareMemLength);

            shareMemAddr = addr;
            return true;
        }

        public static void EndShareMemory()
        {
            if (addr != IntPtr.Zero)
            {
                UnmapViewOfFile(addr);
            }

            if (handle != IntPtr.Zero)
            {
                CloseHandle(handle);
            }
        }

        /// <summary>
        /// Returns an empty string when no view is mapped, when fileHandle is zero or when
        /// GetFileSize reports zero. Otherwise it asks GetMappedFileName for the name behind the
        /// static view in this process, into a 250-character buffer.
        /// </summary>
        static string GetFileNameFromHandle(IntPtr fileHandle)
        {
            if (addr == IntPtr.Zero || fileHandle == IntPtr.Zero)
            {
                return "";
            }

            string path = string.Empty;
            IntPtr pointerToFileObject = IntPtr.Zero;
            IntPtr high = IntPtr.Zero;

            uint size = GetFileSize(fileHandle, high);
            if (size == 0)
            {
                return "";
            }

            StringBuilder sb = new StringBuilder(250);
            IntPtr targetHandle = Process.GetCurrentProcess().Handle;
            GetMappedFileName(targetHandle, addr, sb, 250);

            if (sb.Length > 0)
            {
                return sb.ToString();
            }
            else
            {
                return "";
            }
        }


        /// <summary>
        /// Each random 64-bit value is cut into 5-bit slices (0 to 31) that index the first 32
        /// characters of the alphabet. The value is shifted until it reaches zero, so one draw
        /// gives at most 13 characters, and the outer loop draws again until length is reached; for
        /// 20 the builder starts at capacity 25.
        /// </summary>
        static string GenShareMemName(int length)
        {
            if (length < 1)
            {
                return string.Empty;
            }

            Random random = new Random();
            byte[] buffer = new byte[sizeof(Int64)];
            UInt64 iRandNum = 0;
            StringBuilder sb = new StringBuilder((length / 5 + 1) * 5);
            UInt64 maskRec = 0x1F;
            Int32 maskedVal = 0;
            while (sb.Length < length)
            {
                random.NextBytes(buffer);
                iRandNum = BitConverter.ToUInt64(buffer, 0);
                for (; iRandNum > 0 && sb.Length < length; iRandNum >>= 5)
                {
                    maskedVal = (Int32)(maskRec & iRandNum);
                    sb.Append("ABCDEFGHJKLMNPQRSTUVWXYZ123456789"[maskedVal]);
                }
            }
            return sb.ToString();
        }
    }
}
