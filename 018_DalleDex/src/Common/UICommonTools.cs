/*
 * Gathers helpers for the station's views. They read and write values under the current user's
 * registry key, pick a type icon for a path, probe and measure image files, fetch a shell
 * thumbnail, measure point distance and shrink a TextBlock's font until it fits. The image helpers
 * open files read-only while letting other programs write. They turn any failure into false, zero
 * sizes or null instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using TextBlock = System.Windows.Controls.TextBlock;
using Microsoft.Win32;

namespace DalleDex.Common
{
    class UICommonTools
    {
        /// <summary>
        /// All keys sit below this path in HKEY_CURRENT_USER; subKey is appended right after the
        /// trailing backslash.
        /// </summary>
        private const string REGISTRY_ROOT = "Software\\TransferStation\\";
        private const int THUMBNAIL_SIZE = 256;
        private const int SIIGBF_THUMBNAILONLY = 0x08;

        private static readonly string[] IMAGE_EXTENSIONS = { ".bmp", ".gif", ".ico", ".jpeg", ".jpg", ".png", ".tif", ".tiff" };
        private static readonly string[] VIDEO_EXTENSIONS = { ".3gp", ".avi", ".flv", ".m4v", ".mkv", ".mov", ".mp4", ".mpeg", ".mpg", ".rmvb", ".webm", ".wmv" };

        [StructLayout(LayoutKind.Sequential)]
        private struct SIZE
        {
            public int cx;
            public int cy;
        }

        [ComImport, Guid("bcc18b79-ba16-442f-80c4-8a59c30c463b"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IShellItemImageFactory
        {
            [PreserveSig]
            int GetImage(SIZE size, int flags, out IntPtr phbm);
        }

        [DllImport("shell32.dll", CharSet = CharSet.Unicode, PreserveSig = false)]
        private static extern void SHCreateItemFromParsingName(string path, IntPtr pbc,
            [MarshalAs(UnmanagedType.LPStruct)] Guid riid, [MarshalAs(UnmanagedType.Interface)] out IShellItemImageFactory factory);

        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        public static object GetRegistryKey(string subKey, string name)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(REGISTRY_ROOT + subKey))
            {
                // A missing key gives null instead of an exception, and so does a missing value
                // through GetValue.
                return key?.GetValue(name);
            }
        }

        /// <summary>
        /// Keeps the display state for the next start, which MainControl reads back from "UiInfor".
        /// </summary>
        public static void SetStatuRegistryKey()
        {
            // CreateSubKey opens the key or makes it when absent, so the first save also works.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(REGISTRY_ROOT + "UiInfor"))
            {
                key.SetValue("DisplayStatus", MainControl.Instance().displayStatus.ToString());
            }
        }

        /// <summary>
        /// The icon, under Resources/images/, that shows what kind of file or folder the path is.
        /// </summary>
        public static string ChooseDocType(string filePath)
        {
            if (Directory.Exists(filePath))
            {
                return "2x/ic_folder@2x.png";
            }
            // Extension matching ignores case: "Photo.JPG" becomes ".jpg" and gets the image icon.
            // A path with no extension gets the generic file icon.
            string extension = Path.GetExtension(filePath).ToLower();
            if (IMAGE_EXTENSIONS.Contains(extension))
            {
                return "2x/ic_images@2x.png";
            }
            if (VIDEO_EXTENSIONS.Contains(extension))
            {
                return "2x/ic_Video@2x.png";
            }
            return "2x/ic_file@2x.png";
        }

        public static bool IsRealImage(string filePath)
        {
            try
            {
                // FileShare.ReadWrite lets the file be probed while another program still has it
                // open for writing.
                using (FileStream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (Image image = Image.FromStream(stream))
                {
                    // Reaching here means GDI+ decoded the stream as an image; any open or decode
                    // failure goes to the catch and returns false.
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }

        public static void GetImageWidthHeight(string filePath, out int width, out int height)
        {
            // Both outputs stay zero when the file can't be opened or decoded.
            width = 0;
            height = 0;
            try
            {
                using (FileStream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (Image image = Image.FromStream(stream))
                {
                    width = image.Width;
                    height = image.Height;
                }
            }
            catch (Exception e)
            {
                Logger.Error("[TransferStation] read image size failed: " + e.HResult);
            }
        }

        /// <summary>
        /// The shell's thumbnail of the file (the frame Explorer shows for a video), or null.
        /// </summary>
        public static Bitmap GetThumbnailByPath(string filePath)
        {
            try
            {
                // PreserveSig = false turns a failing HRESULT, such as for a path the shell can't
                // parse, into an exception caught below.
                SHCreateItemFromParsingName(filePath, IntPtr.Zero, typeof(IShellItemImageFactory).GUID, out IShellItemImageFactory factory);
                IntPtr hBitmap;
                // SIIGBF_THUMBNAILONLY asks only for a real thumbnail. A file without one gives a
                // non-zero HRESULT and so null, not a plain type icon.
                if (factory.GetImage(new SIZE { cx = THUMBNAIL_SIZE, cy = THUMBNAIL_SIZE }, SIIGBF_THUMBNAILONLY, out hBitmap) != 0)
                {
                    return null;
                }
                try
                {
                    // FromHbitmap builds a separate managed Bitmap, so the GDI handle is freed in
                    // finally whether or not the conversion succeeds.
                    return Image.FromHbitmap(hBitmap);
                }
                finally
                {
                    DeleteObject(hBitmap);
                }
            }
            catch (Exception e)
            {
                Logger.Error("[TransferStation] get thumbnail failed: " + e.HResult);
                return null;
            }
        }

        public static double GetDistance(System.Windows.Point start, System.Windows.Point end)
        {
            // Straight-line distance in the points' own units; for example, (0,0) to (3,4) gives
            // 5.
            return Math.Sqrt((end.X - start.X) * (end.X - start.X) + (end.Y - start.Y) * (end.Y - start.Y));
        }

        /// <summary>
        /// The first of the sizes, largest first, at which the text fits; the last one otherwise.
        /// </summary>
        public static void SetTextBlockFontSize(TextBlock textBlock, List<double> sizes)
        {
            // Each size is applied before it is checked, so the block keeps whichever size ended
            // the loop; an empty list leaves the font unchanged.
            foreach (double size in sizes)
            {
                textBlock.FontSize = size;
                if (UITools.FitsWidth(textBlock, size))
                {
                    return;
                }
            }
        }
    }
}
