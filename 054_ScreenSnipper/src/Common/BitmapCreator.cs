/*
 * Captures the whole desktop at its physical pixel size and keeps the result in static fields
 * shared by every caller: a GDI+ Bitmap, a frozen WPF BitmapImage made from it, and a native
 * bitmap handle obtained from CutPicture.dll. The static constructor takes the first capture when
 * the class is first used. GetFullScreenImage(true) takes a fresh one, and SetFullBitmap replaces
 * only the GDI+ bitmap with one loaded from a file. The cropping and saving methods read the
 * cached bitmaps rather than the screen, and CloseBmpHandle releases the native handle.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Forms;
using System.Windows.Media;
using System.Windows.Shapes;
using ScreenSnipper.Properties;


namespace ScreenSnipper.Common
{
    public class BitmapCreator
    {
        /// <summary>
        /// This is the bitmap used for cropping, and both save methods return false while it is
        /// null.
        /// </summary>
        private static Bitmap fullscreen_image = null;
        /// <summary>
        /// This is the WPF copy of the last screen capture; GetFullScreenImage returns it and
        /// SaveWholeBitmapImageIntoFile encodes it.
        /// </summary>
        private static BitmapImage fullScreen = null;

        /// <summary>
        /// IntPtr.Zero means no handle is held, and CloseBmpHandle relies on that to skip
        /// DeleteObject.
        /// </summary>
        private static IntPtr hBmpHandle = IntPtr.Zero;
        /// <summary>
        /// These are the GDI GetDeviceCaps indexes for the desktop's physical height and width,
        /// which are not reduced by DPI scaling.
        /// </summary>
        private const int DESKTOPVERTRES = 117;
        private const int DESKTOPHORZRES = 118;
        [DllImport("user32.dll", EntryPoint = "GetDC")]
        static extern IntPtr GetDC(IntPtr ptr);
        [DllImport("gdi32.dll", EntryPoint = "GetDeviceCaps")]
        static extern int GetDeviceCaps(
        IntPtr hdc,
        int nIndex
        );
        [DllImport("user32.dll", EntryPoint = "ReleaseDC")]
        static extern IntPtr ReleaseDC(IntPtr hWnd, IntPtr hDc);

        [DllImport("gdi32.dll")]
        private static extern Boolean DeleteObject(IntPtr hObject);

        [DllImport("CutPicture.dll")]
        extern public static IntPtr GetFullScreenBitmapHandle();

        /// <summary>
        /// Runs once, before the first static member is used, so touching the class at all takes a
        /// screenshot. Util.HideImageThumbnail is called before the screen is copied.
        /// </summary>
        static BitmapCreator()
        {
            Util.HideImageThumbnail();
            int x = 0; int y = 0;
            GetResolution(ref x, ref y);
            Bitmap screenshot = new Bitmap(x, y);
            using (Graphics flipGraphic = Graphics.FromImage(screenshot))
            {
                flipGraphic.CopyFromScreen(0, 0, 0, 0, new System.Drawing.Size(x, y), CopyPixelOperation.SourceCopy);
            }
            fullscreen_image = screenshot;
            fullScreen = BitmapToBitmapImage(screenshot);
            hBmpHandle = GetFullScreenBitmapHandle();
        }

        /// <summary>
        /// The handle is static, so finalizing any instance releases the one handle that all
        /// callers share.
        /// </summary>
        ~BitmapCreator()
        {
            CloseBmpHandle();
        }

        public static void GetResolution(ref int x, ref int y)
        {
            IntPtr hdc = GetDC(IntPtr.Zero);
            x = GetDeviceCaps(hdc, DESKTOPHORZRES);
            y = GetDeviceCaps(hdc, DESKTOPVERTRES);
            ReleaseDC(IntPtr.Zero, hdc);
        }

        /// <summary>
        /// With isMirrorFlip false this only returns the cached BitmapImage. With true it repeats
        /// the static constructor's capture and replaces all three cached values before returning.
        /// </summary>
        public static BitmapImage GetFullScreenImage(bool isMirrorFlip = false)
        {
            if (isMirrorFlip)
            {
                Util.HideImageThumbnail();
                int x = 0; int y = 0;
                GetResolution(ref x, ref y);
                Bitmap screenshot = new Bitmap(x, y);
                using (Graphics flipGraphic = Graphics.FromImage(screenshot))
                {
                    flipGraphic.CopyFromScreen(0, 0, 0, 0, new System.Drawing.Size(x, y), CopyPixelOperation.SourceCopy);
                }
                fullscreen_image = screenshot;
                fullScreen = BitmapToBitmapImage(screenshot);
                hBmpHandle = GetFullScreenBitmapHandle();
            }
            return fullScreen;
        }

        public static Bitmap GetFullScreen()
        {
            return fullscreen_image;
        }

        public static IntPtr GetFullScreenBmpHandle()
        {
            return hBmpHandle;
        }

        public static void CloseBmpHandle()
        {
            if (hBmpHandle != IntPtr.Zero)
            {
                DeleteObject(hBmpHandle);
                // Zeroing the handle after deletion makes a second call a no-op instead of
                // deleting the same handle again.
                hBmpHandle = System.IntPtr.Zero;
            }
        }

        /// <summary>
        /// Crops the pixel rectangle from the cached capture, copies it to the clipboard and sends
        /// the BMP bytes through Util.SendBMPInfoToIPC. Returns false when there is no capture or
        /// an exception is logged.
        /// </summary>
        public static bool SaveBitmapImageIntoFile(string filePath, int x, int y, int width, int height)
        {
            try
            {
                if (fullscreen_image == null)
                    return false;

                Bitmap bitmap;
                bitmap = new Bitmap(width, height);

                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    // The source rectangle is in capture pixels and the destination starts at 0,0,
                    // so nothing is scaled. For example, x=100, y=50, width=200, height=100 copies
                    // capture pixels 100–299 by 50–149 into the new bitmap.
                    System.Drawing.Rectangle srcRect = new System.Drawing.Rectangle(x, y, width, height);
                    System.Drawing.Rectangle destRect = new System.Drawing.Rectangle(0, 0, width, height);

                    g.DrawImage(fullscreen_image, destRect, srcRect, GraphicsUnit.Pixel);
                }
                #region Copy to ClipBoard
                System.Windows.Forms.Clipboard.SetImage(bitmap);
                #endregion

                #region  Send bitmap via IPC
                using (MemoryStream stream = new MemoryStream())
                {
                    IntPtr FileMapHandle = IntPtr.Zero;
                    string memName = String.Empty;
                    bitmap.Save(stream, ImageFormat.Bmp);
                    // After Save the position sits at the end of the written BMP data, so it
                    // equals the byte count. The stream is rewound before the bytes are read back.
                    int count = (int)stream.Position; 
                    byte[] bytes = new byte[count];
                    stream.Seek(0, SeekOrigin.Begin);
                    stream.Read(bytes, 0, count);
                    // filePath is only passed on to Util.SendBMPInfoToIPC with the bytes; this
                    // method writes no file itself.
                    Util.SendBMPInfoToIPC(filePath, bytes,count);
                }
                #endregion

            }
            catch (Exception e)
            {
                BitmapCreator bmp = new BitmapCreator();
                LogerHelper.Instance.Error("SaveBitmapImageIntoFile false" + e.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Encodes the cached BitmapImage from the last screen capture as PNG at filePath,
        /// replacing any existing file. The null check looks at the GDI+ bitmap, which
        /// SetFullBitmap can replace without changing the image that gets encoded.
        /// </summary>
        public static bool SaveWholeBitmapImageIntoFile(string filePath, int x, int y, int width, int height)
        {
            try
            {
                if (fullscreen_image == null)
                    return false;

                PngBitmapEncoder encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(GetFullScreenImage()));


                using (System.IO.FileStream stream = new System.IO.FileStream(filePath, System.IO.FileMode.Create))
                {
                    encoder.Save(stream);
                }
            }
            catch (Exception e)
            {
                BitmapCreator bmp = new BitmapCreator();
                LogerHelper.Instance.Error("SaveBitmapImageIntoFile false" + e.Message);
                return false;
            }
            return true;
        }

        private static BitmapImage BitmapToBitmapImage(System.Drawing.Bitmap bitmap)
        {
            BitmapImage _BitmapImage = new BitmapImage();
            using (MemoryStream mStream = new MemoryStream())
            {
                bitmap.Save(mStream, System.Drawing.Imaging.ImageFormat.Bmp);

                _BitmapImage.BeginInit();
                _BitmapImage.StreamSource = mStream;
                // OnLoad decodes the whole image during EndInit, which lets the MemoryStream be
                // disposed when the using block ends. Freeze then makes the image immutable and
                // usable from other threads.
                _BitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                _BitmapImage.EndInit();
                _BitmapImage.Freeze();
            }
            return _BitmapImage;
        }

        public static void SetFullBitmap(string path)
        {
            // Only the GDI+ bitmap used for cropping changes; the cached BitmapImage and the
            // native handle keep the previous capture.
            fullscreen_image = GetBitmapFromPath(path);
        }

        public static Bitmap GetBitmapFromPath(string path)
        {

            // The file is read fully into memory and closed before the Bitmap is built, so it is
            // not held open. The MemoryStream is left undisposed because a GDI+ Bitmap needs its
            // source stream for its whole lifetime.
            BinaryReader br = new BinaryReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read));
            FileInfo fi = new FileInfo(path);
            byte[] buffer = br.ReadBytes((int)fi.Length);
            br.Close();
            Bitmap bit = new Bitmap(new MemoryStream(buffer));
            return bit;

        }
    }
}
