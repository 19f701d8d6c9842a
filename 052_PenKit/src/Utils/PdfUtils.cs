/*
 * Turns a saved picture file into a one-page PDF with PdfSharp and can remove the picture
 * afterwards; any failure is logged and returned as false instead of thrown.
 */
using System;
using System.IO;
using System.Windows;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PenUtils;

namespace PenKit.Utils
{
    public static class PdfUtils
    {
        /// <summary>
        /// Writes the picture as a one-page PDF of the picture's size in pixels (at 96 dpi).
        /// deleteImage removes the picture file afterwards.
        /// </summary>
        public static bool SaveAsPdf(string imageFile, Size size, string pdfFile, bool deleteImage)
        {
            try
            {
                using (var document = new PdfDocument())
                {
                    PdfPage page = document.AddPage();
                    // Pixels at 96 dpi become points at 72 per inch, so a 1920 × 1080 picture
                    // gives a 1440 × 810 pt page.
                    page.Width = XUnit.FromPoint(size.Width * 72 / 96);
                    page.Height = XUnit.FromPoint(size.Height * 72 / 96);
                    using (XGraphics graphics = XGraphics.FromPdfPage(page))
                    using (XImage image = XImage.FromFile(imageFile))
                    {
                        // The picture is stretched over the whole page, so its proportions follow
                        // the size passed in, not the file's own size.
                        graphics.DrawImage(image, 0, 0, page.Width.Point, page.Height.Point);
                    }
                    document.Save(pdfFile);
                }
                // The delete runs only after the PDF is saved; if the delete throws, the method
                // returns false although the PDF was written.
                if (deleteImage)
                {
                    File.Delete(imageFile);
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.LoggerError(ex.GetType().Name + " thrown while saving " + pdfFile + ", exception message:\n" + ex.Message);
                return false;
            }
        }
    }
}
