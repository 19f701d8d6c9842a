/*
 * Writes a WPF bitmap to disk as JPEG and turns both bad arguments and write errors into a logged
 * false result.
 */
using System;
using System.IO;
using System.Windows.Media.Imaging;

namespace PenUtils
{
    public static class FileOperation
    {
        /// <summary>
        /// Writes the bitmap as a JPEG file; false when there is no bitmap or path, or the write
        /// fails.
        /// </summary>
        public static bool SaveAsPicture(BitmapSource bitmap, string path)
        {
            if (bitmap == null || string.IsNullOrEmpty(path))
            {
                Logger.LoggerError("SaveAsPicture: no bitmap or path.");
                return false;
            }
            try
            {
                var encoder = new JpegBitmapEncoder();
                // BitmapFrame.Create wraps the source so the encoder can take it as its single
                // frame.
                encoder.Frames.Add(BitmapFrame.Create(bitmap));
                // FileMode.Create replaces any file already at the path; the stream is closed
                // before success is logged, so the file is complete by then.
                using (var stream = new FileStream(path, FileMode.Create))
                {
                    encoder.Save(stream);
                }
                Logger.LoggerInfo("Picture saved: " + path);
                return true;
            }
            catch (Exception ex)
            {
                Logger.LoggerError(ex.GetType().Name + " thrown while saving " + path + ", exception message:\n" + ex.Message);
                return false;
            }
        }
    }
}
