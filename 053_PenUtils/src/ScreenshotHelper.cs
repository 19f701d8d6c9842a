/*
 * Captures the screen and converts between System.Drawing bitmaps and WPF images at physical-pixel
 * scale, using GlobalParameters for the ratio between WPF units and pixels.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace PenUtils
{
    public static class ScreenshotHelper
    {
        /// <summary>
        /// The primary screen in physical pixels.
        /// </summary>
        public static Bitmap CapturePrimaryScreen()
        {
            int width = (int)GlobalParameters.PrimaryScreenWidthInPixels;
            // Index 1 is SM_CYSCREEN as in GlobalParameters, so width and height are both physical
            // pixels of the primary screen, copied from its top-left corner.
            int height = NativeMethods.GetSystemMetrics(1);
            var bitmap = new Bitmap(width, height);
            using (var graphics = Graphics.FromImage(bitmap))
            {
                graphics.CopyFromScreen(0, 0, 0, 0, new System.Drawing.Size(width, height));
            }
            return bitmap;
        }

        public static ImageSource ToImageSource(Bitmap bitmap)
        {
            // GetHbitmap creates a GDI bitmap handle, and the finally block deletes it even when
            // the conversion throws.
            IntPtr hBitmap = bitmap.GetHbitmap();
            try
            {
                return Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            }
            finally
            {
                NativeMethods.DeleteObject(hBitmap);
            }
        }

        public static Bitmap ToBitmap(this BitmapSource source)
        {
            // PNG keeps the alpha channel through the trip through memory.
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(source));
            using (var stream = new MemoryStream())
            {
                encoder.Save(stream);
                using (var image = new Bitmap(stream))
                {
                    // A copy, so the bitmap does not hold the stream.
                    return new Bitmap(image);
                }
            }
        }

        /// <summary>
        /// Renders the element at the screen's pixel scale and cuts the rectangle (in WPF units)
        /// out of it.
        /// </summary>
        public static CroppedBitmap CutBitmap(Rect rect, FrameworkElement element)
        {
            double scaleX = GlobalParameters.ScaleFactorInXAxis;
            double scaleY = GlobalParameters.ScaleFactorInYAxis;
            // The render uses 96 times the scale as its dpi, so one WPF unit covers that many
            // pixels and the bitmap matches the screen's physical resolution.
            var rendered = new RenderTargetBitmap(
                (int)Math.Ceiling(element.ActualWidth * scaleX), (int)Math.Ceiling(element.ActualHeight * scaleY),
                96 * scaleX, 96 * scaleY, PixelFormats.Pbgra32);
            rendered.Render(element);
            var area = new Int32Rect((int)(rect.X * scaleX), (int)(rect.Y * scaleY), (int)(rect.Width * scaleX), (int)(rect.Height * scaleY));
            // The clamp keeps the crop inside the render: at scale 1.5 a 1280 × 720 element
            // renders to 1920 × 1080, and rect (100, 50, 1200, 700) becomes (150, 75, 1800, 1050),
            // cut down to 1770 × 1005.
            area.Width = Math.Min(area.Width, rendered.PixelWidth - area.X);
            area.Height = Math.Min(area.Height, rendered.PixelHeight - area.Y);
            return new CroppedBitmap(rendered, area);
        }
    }
}
