/*
 * Wraps the RecorderTrans native recorder and camera calls in managed steps that choose devices,
 * build RecorderSetting structures, start and stop screen recording or camera capture, and turn
 * raw frame buffers into GDI+ and WPF bitmaps. State is shared through static fields.
 * RecorderInit2 records the screen size and the output file name, CameraInit records the chosen
 * camera width and height in optionWidth and optionHeight, and SetCameraSetBackground stores the
 * background that CameraStart applies. Order matters: CameraStart runs CameraInit, which parses
 * the camera's option strings, before CameraSetBackground, because the background is scaled to the
 * size CameraInit picks. Frame conversion also sizes its bitmaps from these fields.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;
using System.Windows.Forms;

namespace WeLook.Common
{
    class CommonTools
    {
        /// <summary>
        /// This value is sent to native code as recorderModel. When it is CAMERAS, BGRA32ToBitmap
        /// also mirrors camera thumbnails and uses the camera size instead of the screen size.
        /// </summary>
        public static ConstDefine.RecorderType recorderType = ConstDefine.RecorderType.SCREEN;
        /// <summary>
        /// Starts as 16 by 9 at 30 fps, but GetCameraOptions overwrites it with a real camera width
        /// and height in pixels plus frame rate, and CameraInit reads those back as the capture
        /// size.
        /// </summary>
        public static ConstDefine.AspectRatio aspectRatio = new ConstDefine.AspectRatio(16, 9, 30);
        /// <summary>
        /// Camera options count as widescreen only when width divided by height lies strictly
        /// between these bounds: 1280x720 gives 1.777 and passes, while 640x480 gives 1.333 and
        /// fails.
        /// </summary>
        public static double aspectRatioMax = 1.8;
        public static double aspectRatioMin = 1.7;
        public static string filePath = "";
        public static string fileName = "";
        /// <summary>
        /// Stays zero until CameraInit runs. It sizes camera frames in BGRA32ToBitmap and the
        /// scaled background in CameraSetBackground.
        /// </summary>
        private static int optionWidth = 0;
        private static int optionHeight = 0;
        /// <summary>
        /// Held until CameraStart passes it to CameraSetBackground. A showStatus of zero, or a
        /// missing file, sends no background image.
        /// </summary>
        private static string bkFileName = "";
        private static int showStatus = 1;
        private static int screenWidth = 0;
        private static int screenHeight = 0;

        /// <summary>
        /// A null name in aCamera means no camera has been chosen yet, in which case
        /// RecorderGetCameraOptions picks the first listed camera.
        /// </summary>
        public static ConstDefine.Device aMic;
        public static ConstDefine.Device aSpeaker;
        public static ConstDefine.Device aCamera;

        private const int CAMERA_MAX_WIDTH = 1500;
        private const int CAMERA_MAX_HEIGTH = 800;
        /// <summary>
        /// Used as the bytes-per-kilobyte divisor in ImageSize, so 5 * KB_TO_MB there is 5120 KB.
        /// </summary>
        private const double KB_TO_MB = 1024;

        /// <summary>
        /// Returns true only for an existing file of at most 5120 KB after rounding up. Invalid
        /// path strings make the FileInfo constructor throw, which is logged and reported as false.
        /// </summary>
        public static bool ImageSize(string path)
        {
            FileInfo file = null;
            try
            {
                file = new FileInfo(path);
            }
            catch (Exception ex)
            {
                WeLook.Common.LogTools.LOGGER_ERROR("Get file Info fail." + ex.ToString());
                return false;
            }
            if (file == null || !file.Exists)
            {
                return false;
            }
            // Bytes are converted to whole kilobytes, rounded up. 5,242,880 bytes gives 5120 and
            // is accepted, while 5,242,881 bytes gives 5121 and is rejected.
            int photoSize = (int)Math.Ceiling(file.Length / KB_TO_MB);
            if (photoSize < 0 || photoSize > 5 * KB_TO_MB)
            {
                LogTools.LOGGER_ERROR("The file is too large. file size:" + photoSize);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Treats any failure to decode the file with System.Drawing as "not an image", including a
        /// missing file or an unsupported format, by catching every exception.
        /// </summary>
        public static bool IsRealImage(string path)
        {
            try
            {
                System.Drawing.Image image = System.Drawing.Image.FromFile(path);
                return true;
            }
            catch (Exception ex)
            {
                LogTools.LOGGER_ERROR("The image format is incorrect." + ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Reports free space in whole megabytes, truncated, for the drive whose Name equals
        /// diskName exactly, such as "D:\\". A name like "d:\\" or "D:" matches nothing and yields
        /// 0, the same as an unknown drive.
        /// </summary>
        public static long GetHardDiskSpace(string diskName)
        {
            const long MB_TO_BYTE = 1024 * 1024;
            long totalSize = 0;
            DriveInfo[] drivers = DriveInfo.GetDrives();
            foreach (DriveInfo drive in drivers)
            {
                if (drive.Name == diskName) 
                {
                    totalSize = (drive.TotalFreeSpace / MB_TO_BYTE);
                }
            }
            return totalSize;
        }

        /// <summary>
        /// Measures the drive that holds the screenshot save path, so "D:\\Videos" is reduced by
        /// Path.GetPathRoot to "D:\\" before lookup.
        /// </summary>
        public static long GetHardDiskSpace()
        {
            string savePath = "";
            CommonTools.GetScreenshotSavePath(ref savePath);
            string rootName = Path.GetPathRoot(savePath);
            return GetHardDiskSpace(rootName);
        }
        /// <summary>
        /// The native call returns a count and a pointer to a contiguous array of RecorderDevice
        /// structures. The method returns null when the count is zero or negative, or when the type
        /// is none of the three handled kinds, since deviceCount then stays 0. Filtering can still
        /// produce an empty, non-null list, and the logged count is the native count before
        /// filtering.
        /// </summary>
        public static List<ConstDefine.Device> RecorderGetDevices(ConstDefine.DevicesType type)
        {
            IntPtr ptrData = new IntPtr();
            int deviceCount = 0;

            if (type == ConstDefine.DevicesType.SPEAKERS)
            {
                deviceCount = RecorderTrans.RecorderGetSpeakers(out ptrData);
            }
            else if (type == ConstDefine.DevicesType.MICS)
            {
                deviceCount = RecorderTrans.RecorderGetMics(out ptrData);
            }
            else if (type == ConstDefine.DevicesType.CAMERAS)
            {
                deviceCount = RecorderTrans.RecorderGetCameras(out ptrData);
            }

            if (deviceCount <= 0)
            {
                LogTools.LOGGER_ERROR("RecorderGetDevices is empty" + type);
                return null;
            }
            ConstDefine.RecorderDevice[] captureDeviceArray = new ConstDefine.RecorderDevice[deviceCount];
            List<ConstDefine.Device> captureDevices = new List<ConstDefine.Device>();
            for (int i = 0; i < deviceCount; i++)
            {
                // Element i lies i times the marshaled structure size past the base pointer, so
                // with a 200-byte structure the third entry starts 400 bytes in.
                IntPtr intPtr = new IntPtr((ptrData).ToInt64() + Marshal.SizeOf(typeof(ConstDefine.RecorderDevice)) * i);

                captureDeviceArray[i] = (ConstDefine.RecorderDevice)Marshal.PtrToStructure(intPtr, typeof(ConstDefine.RecorderDevice));
                string str = System.Text.Encoding.UTF8.GetString(captureDeviceArray[i].name);
                // The name field is a fixed byte array, so decoding it as UTF-8 leaves NUL
                // padding, and only the text before the first NUL is kept.
                string[] nameParts = str.Split('\0');
                if (type == ConstDefine.DevicesType.SPEAKERS || nameParts[0] != "Default")
                {
                    //避免出现 麦克风(Yeti Stereo Microphone)-Default 这样的
                    ConstDefine.Device aDevice = new ConstDefine.Device();
                    aDevice.id = captureDeviceArray[i].id;
                    aDevice.name = nameParts[0];
                    aDevice.isDefault = captureDeviceArray[i].isDefault;
                    captureDevices.Add(aDevice);
                }
            }
            LogTools.LOGGER_WARN("RecorderGetDevices Type:" + type + " count:" + deviceCount);
            return captureDevices;
        }

        /// <summary>
        /// Builds a full primary-monitor capture at origin 0,0 with 5,000,000 bit/s and 30 fps. It
        /// also stores the monitor size in screenWidth and screenHeight for screen thumbnails, and
        /// sets filePath and fileName for the new recording.
        /// </summary>
        public static int RecorderInit2()
        {
            LogTools.LOGGER_DEBUG("RecorderInit2");
            ConstDefine.RecorderSetting recorderSetting = new ConstDefine.RecorderSetting();
            recorderSetting.vLeft = 0;
            recorderSetting.vTop = 0;

            screenWidth = SystemInformation.PrimaryMonitorSize.Width;
            screenHeight = SystemInformation.PrimaryMonitorSize.Height;
            recorderSetting.vWidth = screenWidth;
            recorderSetting.vHeight = screenHeight;
            recorderSetting.vQb = 100;
            recorderSetting.vBitRate = 5000000;
            recorderSetting.vFrameRate = 30;
            recorderSetting.vEncId = 0;

            string savePath = "";
            CommonTools.GetScreenshotSavePath(ref savePath);
            if (!Directory.Exists(savePath))
            {
                Directory.CreateDirectory(savePath);
            }

            DateTime dateTime = new DateTime();
            dateTime = DateTime.Now;
            // The file name comes from the local time to the second, so two starts within the same
            // second produce the same output path.
            String currentTime = dateTime.ToString("yyyyMMdd_HHmmss");
            fileName = currentTime + ".mp4";
            filePath = savePath;
            recorderSetting.output = filePath + "\\" + fileName;

            recorderSetting.recorderModel = (int)recorderType;
            recorderSetting.aMic = CommonTools.aMic;
            recorderSetting.aSpeaker = CommonTools.aSpeaker;
            recorderSetting.camera = CommonTools.aCamera;
            // Only a return of 0 is treated as success, as RecorderStart shows.
            int ret = RecorderTrans.RecorderInit2(ref recorderSetting);
            LogTools.LOGGER_WARN("RecorderInit2 :" + ret);
            return ret;
        }

        /// <summary>
        /// Every start runs RecorderInit2 again, so each recording gets fresh settings and a fresh
        /// file name. Any initialization error is reported as 1 rather than the native code.
        /// </summary>
        public static int RecorderStart()
        {
            int ret = RecorderInit2();
            if (ret != 0)
            {
                LogTools.LOGGER_ERROR("RecorderInit2 fail:" + ret);
                return 1;
            }
            return RecorderTrans.RecorderStart();
        }

        /// <summary>
        /// Stop runs before release so the recorder is finished before its resources are freed. The
        /// next RecorderStart initializes again from scratch.
        /// </summary>
        public static void RecorderStop()
        {
            RecorderTrans.RecorderStop();
            RecorderTrans.RecorderRelease();
            LogTools.LOGGER_DEBUG("RecorderStop");
        }

        public static int RecorderPause()
        {
            LogTools.LOGGER_DEBUG("RecorderPause");
            return RecorderTrans.RecorderPause();
        }

        public static int RecorderResume()
        {
            LogTools.LOGGER_DEBUG("RecorderResume");
            return RecorderTrans.RecorderResume();
        }

        /// <summary>
        /// Each camera option string arrives in its own fixed 68-byte slot, padded with NULs.
        /// </summary>
        private const int CAMERA_OPTION_LENGTH = 68;
        /// <summary>
        /// Any exception inside ends in false. For example, if the camera list holds only
        /// filtered-out entries, devices[0] throws and the method reports failure instead of
        /// crashing.
        /// </summary>
        public static bool RecorderGetCameraOptions()
        {
            try
            {
                LogTools.LOGGER_DEBUG("RecorderGetCameraOptions");
                if (CommonTools.aCamera.name == null)
                {

                    List<ConstDefine.Device> devices = RecorderGetDevices(ConstDefine.DevicesType.CAMERAS);
                    if (devices == null)
                    {
                        LogTools.LOGGER_ERROR("RecorderGetDevices error");
                        return false;
                    }
                    CommonTools.aCamera = devices[0];
                }
                int num = 0;
                IntPtr ptrData = new IntPtr();
                int ret = RecorderTrans.RecorderGetCameraOptions(CommonTools.aCamera.name, out ptrData, ref num);
                // A nonzero native result or an empty option list both count as failure, so
                // GetCameraOptions never receives an empty array.
                if (num <= 0 || ret != 0)
                {
                    LogTools.LOGGER_ERROR("RecorderGetCameraOptions error : " + ret);
                    return false;
                }

                // The native buffer is read as num back-to-back slots, which is why exactly 68
                // times num bytes are copied.
                byte[] data = new byte[CAMERA_OPTION_LENGTH * num];
                Marshal.Copy(ptrData, data, 0, CAMERA_OPTION_LENGTH * num);
                string[] strArr = new string[num];
                for (int i = 0; i < num; i++)
                {
                    string slot = System.Text.Encoding.UTF8.GetString(data, i * CAMERA_OPTION_LENGTH, CAMERA_OPTION_LENGTH);
                    strArr[i] = slot.Split('\0')[0];
                }
                return GetCameraOptions(strArr, num);
            } 
            catch (System.Exception ex)
            {
                LogTools.LOGGER_ERROR("Get Camera Options");
            }
            return false;
        }

        /// <summary>
        /// Each option is split on "min s=", " fps=" and "max s=" with empty pieces dropped. For
        /// "id min s=640x480 fps=15 max s=1280x720 fps=30" the pieces are "id ", "640x480", "15 ",
        /// "1280x720" and "30", so the maximum 1280x720 at 30 fps is kept. Options with four or
        /// fewer pieces are skipped. Sizes are then sorted by width, and the narrowest one whose
        /// width-to-height ratio falls in the widescreen band wins. If none does, the narrowest of
        /// all is used. It returns false only when nothing could be parsed, and a malformed number
        /// throws to the caller's catch.
        /// </summary>
        private static bool GetCameraOptions(string[] str, int num)
        {
            List<ConstDefine.AspectRatio> widthHeightRatios = new List<ConstDefine.AspectRatio>();
            for (int i = num -1; i >= 0; i--)
            {
                string[] split = str[i].Split(new string[] { "min s=", " fps=", "max s=" }, StringSplitOptions.RemoveEmptyEntries);
                if (split.Length > 4)
                {
                    string[] laWidthHeight = split[3].Split('x');
                    string cameraFps = split[4];
                    if (laWidthHeight.Length != 0 && cameraFps.Length > 0)
                    {
                        ConstDefine.AspectRatio aspectRatio = new ConstDefine.AspectRatio(double.Parse(laWidthHeight[0]), double.Parse(laWidthHeight[1]), (int)double.Parse(cameraFps));
                        widthHeightRatios.Add(aspectRatio);
                    }
                }
            }

            widthHeightRatios.Sort((x, y) =>
            {
                return x.widthRatio.CompareTo(y.widthRatio);
            });
 
            foreach (var ar in widthHeightRatios)
            {
                double ratio = ar.widthRatio / ar.heightRatio;
                if (ratio < CommonTools.aspectRatioMax && ratio > CommonTools.aspectRatioMin)
                {
                    CommonTools.aspectRatio = ar;
                    LogTools.LOGGER_WARN("camera ratio width:"+ CommonTools.aspectRatio.widthRatio + " ratio height:"+ CommonTools.aspectRatio.heightRatio);
                    return true;
                }
            }

            if (widthHeightRatios.Count > 0)
            {
                CommonTools.aspectRatio = widthHeightRatios[0];
                return true;
            }
            return false;
        }
        /// <summary>
        /// Fails with 1 if no camera option could be read, or if the chosen size reaches 1500 wide
        /// or 800 high. So 1280x720 is accepted and 1920x1080 is rejected. On success it fixes
        /// optionWidth and optionHeight for everything that later sizes camera frames.
        /// </summary>
        public static int CameraInit()
        {
            LogTools.LOGGER_DEBUG("CameraInit");

            if (RecorderGetCameraOptions() == false)
            {
                LogTools.LOGGER_WARN("RecorderGetCameraOptions fail!");
                return 1;
            }
            if (CommonTools.aspectRatio.widthRatio >= 1500 || CommonTools.aspectRatio.heightRatio >= 800)
            {
                LogTools.LOGGER_WARN("The camera width and height are too large.:"+ CommonTools.aspectRatio.widthRatio + " Height:"+ CommonTools.aspectRatio.heightRatio);
                return 1;
            }

            ConstDefine.RecorderSetting recorderSetting = new ConstDefine.RecorderSetting();
            recorderSetting.vLeft = 0;
            recorderSetting.vTop = 0;
            optionWidth = (int)CommonTools.aspectRatio.widthRatio;
            optionHeight = (int)CommonTools.aspectRatio.heightRatio;
            recorderSetting.vWidth = optionWidth;
            recorderSetting.vHeight = optionHeight;
            recorderSetting.vQb = 100;
            recorderSetting.vBitRate = 5000000;
            recorderSetting.vFrameRate = CommonTools.aspectRatio.cameraFps;
            recorderSetting.camera = CommonTools.aCamera;
            string appDirPath = AppDomain.CurrentDomain.BaseDirectory;
            // The native initializer receives the "model" folder under the application's base
            // directory.
            recorderSetting.model = appDirPath + "model\\";
            return RecorderTrans.CameraInit(ref recorderSetting);
        }

        /// <summary>
        /// CameraInit must run before CameraSetBackground because the background is scaled to the
        /// size CameraInit chooses. Either failure is reported as 1.
        /// </summary>
        public static int CameraStart()
        {
            int ret = CameraInit();
            if (ret != 0)
            {
                LogTools.LOGGER_DEBUG("CameraInit fail:" + ret);
                return 1;
            }

            ret = CameraSetBackground(bkFileName, showStatus);
            if (ret != 0)
            {
                LogTools.LOGGER_DEBUG("CameraSetBackground fail:" + ret);
                return 1;
            }

            return RecorderTrans.CameraStart();
        }
        public static int CameraStop()
        {
            return RecorderTrans.CameraStop();
        }

        /// <summary>
        /// THUMBNAIL frames come from the camera and every other type comes from the screen
        /// recorder. The native buffer is copied into a new managed array of the reported length,
        /// and a nonzero result or a non-positive length yields null.
        /// </summary>
        public static byte[] GetImageData(ConstDefine.ImageType type)
        {
            IntPtr captureTextureBuffer = new IntPtr();
            int len = 0;
            int ret = 0;
            if (type == ConstDefine.ImageType.THUMBNAIL) 
            {
                ret = RecorderTrans.CameraAcquireFrame(out captureTextureBuffer, ref len);
            }
            else
            {
                ret = RecorderTrans.RecorderAcquireVideoFrame(out captureTextureBuffer, ref len);
            }

            if (ret != 0 || len <= 0)
            {
                return null;
            }

            IntPtr intPtr = new IntPtr((captureTextureBuffer).ToInt64());

            byte[] imgRgba = new byte[len];
            Marshal.Copy(intPtr, imgRgba, 0, len);
            return imgRgba;
        }

        /// <summary>
        /// Always asks the camera for pixels already scaled to newWidth by newHeight, whatever the
        /// type. The native call reports no length, so the length is computed as four bytes per
        /// pixel, for example 320x180 gives 230,400 bytes. A non-positive dimension yields null.
        /// </summary>
        public static byte[] GetImageData(ConstDefine.ImageType type, int newWidth, int newHeight)
        {
            IntPtr captureTextureBuffer = new IntPtr();
            int len = newWidth * newHeight * 4;
            int ret = RecorderTrans.CameraAcquirePixels(out captureTextureBuffer, newWidth, newHeight);

            if (ret != 0 || len <= 0)
            {
                LogTools.LOGGER_WARN("CameraAcquirePixels run failed, res: "+ret +" len:"+len);
                return null;
            }

            IntPtr intPtr = new IntPtr((captureTextureBuffer).ToInt64());

            byte[] imgRgba = new byte[len];
            Marshal.Copy(intPtr, imgRgba, 0, len);
            return imgRgba;
        }

        /// <summary>
        /// The bitmap is encoded as PNG into memory. OnLoad decodes it fully during EndInit, so the
        /// stream can be disposed afterwards, and Freeze makes the result usable from other
        /// threads.
        /// </summary>
        public static System.Windows.Media.Imaging.BitmapImage BitmapToBitmapImage(System.Drawing.Bitmap bitmap)
        {
            System.Windows.Media.Imaging.BitmapImage bitmapImage = new System.Windows.Media.Imaging.BitmapImage();
            using (MemoryStream ms = new MemoryStream())
            {
                bitmap.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                bitmapImage.BeginInit();
                bitmapImage.StreamSource = ms;
                bitmapImage.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                bitmapImage.EndInit();
                bitmapImage.Freeze();
            }

            return bitmapImage;
        }
        /// <summary>
        /// GetHbitmap creates a separate GDI bitmap that the garbage collector does not track, so
        /// the finally block frees it with DeleteObject even if the conversion throws.
        /// </summary>
        public static System.Windows.Media.Imaging.BitmapSource BitmapToBitmapSource(System.Drawing.Bitmap bitmap)
        {
            IntPtr ip = bitmap.GetHbitmap();
            try
            {
                return System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(ip, IntPtr.Zero,
                      System.Windows.Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
            }
            finally
            {
                BasicTools.DeleteObject(ip);
            }
        }
        /// <summary>
        /// Screen thumbnails, outside camera mode, use the screen size and keep the bytes as they
        /// are. Every other frame uses the camera size and swaps bytes 0 and 2 of each pixel,
        /// turning RGBA into the B, G, R, A memory order that Format32bppArgb expects. The result
        /// is null unless the byte count equals width times height times 4, for example 3,686,400
        /// bytes for 1280x720. Camera thumbnails in camera mode are mirrored horizontally before
        /// being returned.
        /// </summary>
        public static System.Drawing.Bitmap BGRA32ToBitmap(ConstDefine.ImageType type)
        {
            byte[] imgRgba = GetImageData(type);

            if (imgRgba == null) 
            {
                LogTools.LOGGER_ERROR("imgRgba is null.");
                return null;
            }
            int width = optionWidth;
            int height = optionHeight;
            byte[] bgra = new byte[imgRgba.Length];

            if (type == ConstDefine.ImageType.THUMBNAIL && recorderType != ConstDefine.RecorderType.CAMERAS)
            {
                width = screenWidth; 
                height = screenHeight;
                bgra = imgRgba;
            }
            else
            {
                for (int i = 0; i < bgra.Length; i += 4)
                {
                    bgra[i] = imgRgba[i + 2];
                    bgra[i + 1] = imgRgba[i + 1];
                    bgra[i + 2] = imgRgba[i];
                    bgra[i + 3] = imgRgba[i + 3];
                }
            }


            System.Drawing.Bitmap bm = new System.Drawing.Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

            if (width * height * 4 != imgRgba.Length)
            {
                return null;
            }

            System.Drawing.Rectangle rect = new System.Drawing.Rectangle(0, 0, bm.Width, bm.Height);
            System.Drawing.Imaging.BitmapData bmData = bm.LockBits(rect, System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            IntPtr p = bmData.Scan0;
            Marshal.Copy(bgra, 0, p, imgRgba.Length);
            bm.UnlockBits(bmData);
            if (bgra.Length != 0) 
            {
                // Both pixel arrays are zeroed once the bitmap holds its own copy.
                Array.Clear(bgra, 0, bgra.Length);
            }

            if (imgRgba.Length != 0)
            {
                Array.Clear(imgRgba, 0, imgRgba.Length);
            }
            if (type == ConstDefine.ImageType.THUMBNAIL && recorderType == ConstDefine.RecorderType.CAMERAS)
            {
                bm.RotateFlip(System.Drawing.RotateFlipType.RotateNoneFlipX);
            }
            return bm;
        }

        /// <summary>
        /// If the requested size is smaller than the camera size in either dimension, it fetches
        /// pre-scaled camera pixels and uses them unswapped, then mirrors the result. Otherwise it
        /// converts the full frame with the red and blue swap and no mirroring. With a 1280x720
        /// camera, a 640x360 request takes the scaled path, while a 1280x720 request takes the
        /// full-frame path.
        /// </summary>
        public static System.Drawing.Bitmap BGRA32ToBitmap(ConstDefine.ImageType type, int newWidth, int newHeight)
        {
            byte[] imgRgba;
            bool imgIsNew = false;
            if (newWidth < optionWidth || newHeight < optionHeight)
            {
                imgRgba = GetImageData(type, newWidth, newHeight);
                imgIsNew = true;
            }
            else
            {
                imgRgba = GetImageData(type);
            }

            if (imgRgba == null)
            {
                LogTools.LOGGER_ERROR("imgRgba is null.");
                return null;
            }
            byte[] bgra = new byte[imgRgba.Length];
            int width = optionWidth;
            int height = optionHeight;

            if (imgIsNew)
            {
                //图像大小缩放过，不能处理
                width = newWidth;
                height = newHeight;
                bgra = imgRgba;
            }
            else
            {
                for (int i = 0; i < bgra.Length; i += 4)
                {
                    bgra[i] = imgRgba[i + 2];
                    bgra[i + 1] = imgRgba[i + 1];
                    bgra[i + 2] = imgRgba[i];
                    bgra[i + 3] = imgRgba[i + 3];
                }
            }
             
            System.Drawing.Bitmap bm = new System.Drawing.Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            if (width * height * 4 != imgRgba.Length)
            {
                return null;
            }
           
            System.Drawing.Rectangle rect = new System.Drawing.Rectangle(0, 0, bm.Width, bm.Height);
            System.Drawing.Imaging.BitmapData bmData = bm.LockBits(rect, System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            IntPtr p = bmData.Scan0;
            Marshal.Copy(bgra, 0, p, imgRgba.Length);
            bm.UnlockBits(bmData);

            if (bgra.Length != 0)
            {
                Array.Clear(bgra, 0, bgra.Length);
            }
            if (imgRgba.Length != 0)
            {
                Array.Clear(imgRgba, 0, imgRgba.Length);
            }
            if (imgIsNew)
            {
                bm.RotateFlip(System.Drawing.RotateFlipType.RotateNoneFlipX);
            }
            return bm;
        }

        /// <summary>
        /// Only records the choice; it takes effect when CameraStart next calls
        /// CameraSetBackground.
        /// </summary>
        public static void SetCameraSetBackground(string bkFile, int isTransparent)
        {
            bkFileName = bkFile;
            showStatus = isTransparent;
        }

        /// <summary>
        /// When the file exists and isTransparent is nonzero, the image is mirrored horizontally,
        /// scaled with bicubic interpolation to optionWidth by optionHeight, read back, swapped
        /// from B, G, R, A to R, G, B, A order, and sent to native code. In all other cases null is
        /// sent with the flag. optionWidth and optionHeight must already be set by CameraInit,
        /// because a zero-sized Bitmap cannot be constructed.
        /// </summary>
        public static int CameraSetBackground(string bkFile, int isTransparent)
        {
            if (bkFile != null && File.Exists(bkFile) && isTransparent != 0)
            {
                System.Drawing.Bitmap mybitmap = new System.Drawing.Bitmap(bkFile);
                mybitmap.RotateFlip(System.Drawing.RotateFlipType.RotateNoneFlipX);
                System.Drawing.Bitmap mirroBitmap = new System.Drawing.Bitmap(optionWidth, optionHeight, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(mirroBitmap))
                {
                    g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                    System.Drawing.Rectangle rect = new System.Drawing.Rectangle(0, 0, optionWidth, optionHeight);
                    g.DrawImage(mybitmap, rect, 0, 0, mybitmap.Width, mybitmap.Height, System.Drawing.GraphicsUnit.Pixel);
                    g.Dispose();
                }

                System.Drawing.Rectangle rect1 = new System.Drawing.Rectangle(0, 0, optionWidth, optionHeight);
                System.Drawing.Imaging.BitmapData bmpData1 = mirroBitmap.LockBits(rect1, System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

                IntPtr p1 = bmpData1.Scan0;
                byte[] byBGRValues = new byte[optionWidth * optionHeight * 4];
                System.Runtime.InteropServices.Marshal.Copy(p1, byBGRValues, 0, byBGRValues.Length);
                mirroBitmap.UnlockBits(bmpData1);
                byte[] bgra1 = new byte[byBGRValues.Length];
                for (int i = 0; i < byBGRValues.Length; i += 4)
                {
                    bgra1[i] = byBGRValues[i + 2];
                    bgra1[i + 1] = byBGRValues[i + 1];
                    bgra1[i + 2] = byBGRValues[i];
                    bgra1[i + 3] = byBGRValues[i + 3];
                }

                return RecorderTrans.CameraSetBackground(bgra1, isTransparent);
            }
            
            return RecorderTrans.CameraSetBackground(null, isTransparent);
        }


        public static void SendToMessageCenterUi(string fileName)
        {
            BasicTools.SendToMessageCenterUi(fileName);
        }

        /// <summary>
        /// The 1024-byte buffer from native code is decoded as UTF-16 and cut at the first NUL. If
        /// GetAccessControl cannot read the path, or the native query returns false, the default
        /// path is used instead. The same buffer is reused for the default path, but any leftover
        /// characters after its own NUL are dropped by the same cut. The chosen directory is
        /// created if it is missing, so callers can write to it directly.
        /// </summary>
        public static void GetScreenshotSavePath(ref string savePath)
        {
            byte[] value = new byte[1024];
            bool ret = BasicTools.GetScreenshotSavePath(value, 1024);
            if (ret)
            {
                savePath = System.Text.Encoding.Unicode.GetString(value);
                savePath = savePath.Substring(0, savePath.IndexOf('\0'));
                try
                {
                    DirectorySecurity authRules = Directory.GetAccessControl(savePath);
                }
                catch
                {
                    LogTools.LOGGER_WARN("path no permission");
                    BasicTools.GetDefaultPath(value, 1024);
                    savePath = System.Text.Encoding.Unicode.GetString(value);
                    savePath = savePath.Substring(0, savePath.IndexOf('\0'));
                }
            }
            else
            {
                BasicTools.GetDefaultPath(value, 1024);
                savePath = System.Text.Encoding.Unicode.GetString(value);
                savePath = savePath.Substring(0, savePath.IndexOf('\0'));
            }
            if (!Directory.Exists(savePath))
            {
                Directory.CreateDirectory(savePath);
            }
        }

        /// <summary>
        /// Returns WPF's MenuDropAlignment setting, which is true when pop-up menus are
        /// right-aligned with their menu item.
        /// </summary>
        public static bool IsLeftHand()
        {
            bool isLeftHand = System.Windows.SystemParameters.MenuDropAlignment;

            return isLeftHand;

        }
    }
}
