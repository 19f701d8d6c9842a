/*
 * Captures the primary screen into a bitmap, puts it on the clipboard, shows it in the shared
 * Thumbnail window and sends its BMP bytes through Util.SendBMPInfoToIPC. It can also rebuild a
 * bitmap from an unmanaged buffer for the same window, or hide that window. Every method goes
 * through Thumbnail.GetInstance(), and SetOpenFilePathText is called before each ShowWnd.
 */
using System;
using System.Drawing.Imaging;
using System.IO;
using ThumbnailWnd.Common;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;

namespace ThumbnailWnd
{
    public class FullScreenShot
    {
        public FullScreenShot()
        {
        }

        /// <summary>
        /// Any exception from capture, display or sending is caught and only logged, so the steps
        /// after the failing one are skipped and the caller gets no signal.
        /// </summary>
        public void FullScreenShotWnd(string filePath, string filePathText)
        {
            try
            {
                #region shot
                int width = Screen.PrimaryScreen.Bounds.Width;
                int height = Screen.PrimaryScreen.Bounds.Height;
                // 获取整个屏幕的图像。  
                Bitmap bmp_out = new Bitmap(width, height);
                Graphics graphics = Graphics.FromImage(bmp_out);
                //把当前屏幕拷贝到graphics中  
                graphics.CopyFromScreen(new Point(0, 0), new Point(0, 0), Screen.PrimaryScreen.Bounds.Size);
                graphics.Dispose();
                Clipboard.SetImage(bmp_out);
                #endregion
                #region thumbnail wnd
                Thumbnail.GetInstance().SetOpenFilePathText(filePathText);
                Thumbnail.GetInstance().ShowWnd(filePath, bmp_out);
                #endregion
                #region send to IPC
                using (MemoryStream ms = new MemoryStream())
                {
                    bmp_out.Save(ms, ImageFormat.Bmp);
                    // After Save the stream sits at its end, so Position equals the byte count
                    // written; the stream must be rewound before Read, or nothing would be copied.
                    int length = (int)ms.Position;
                    byte[] imageBytes = new byte[length];
                    ms.Seek(0, System.IO.SeekOrigin.Begin);
                    ms.Read(imageBytes, 0, length);

                    // The bytes sent here come from the same bitmap just handed to the thumbnail
                    // window.
                    Util.SendBMPInfoToIPC(filePath, imageBytes, length, true);
                }
                #endregion
            }
            catch (System.Exception)
            {
                LogerHelper.Debug("Full Screen Shot wnd fail");
            }
        }

        public void HideThumbnailWnd(bool msgReply)
        {
            LogerHelper.Debug("Full Screen Shot wnd hide.");
            Thumbnail.GetInstance().StopWnd(msgReply);
        }


        /// <summary>
        /// The caller's buffer is copied into a managed array and then passed to Util.Delete, so
        /// the caller must not use data afterwards, and length must not exceed its size.
        /// </summary>
        public void ShowThumbnailWnd(string fileName, IntPtr data, int length, string filePathText)
        {
            #region buffer to bmp
            byte[] imageBytes = new byte[length];
            Marshal.Copy(data, imageBytes, 0, length);
            Util.Delete(data);

            MemoryStream ms = new MemoryStream(imageBytes);
            // GDI+ needs the source stream open for as long as a stream-backed Bitmap lives, so
            // the outer copy is made so the stream can be closed on the next line.
            Bitmap bmp = new Bitmap(new Bitmap(ms));
            ms.Close();
            #endregion
            #region thumnail wnd
            Thumbnail.GetInstance().SetOpenFilePathText(filePathText);
            Thumbnail.GetInstance().ShowWnd(fileName, bmp);

            #endregion
        }
    }
}
