/*
 * Shows a modal dialog in which the user draws over a cropped screenshot and, on OK, receives the
 * bitmap with those strokes at full resolution. Edit is the entry point: it builds the dialog,
 * owns it to the active window, runs ShowDialog and on a true result calls CutBitmap. On load the
 * drawing canvas is scaled to fit and centred, the hidden background canvas gets the bitmap's own
 * size, and the tint and button colours follow the brightness of the bitmap's edge pixels. OK
 * copies the strokes, scaled up to bitmap size, onto the background canvas, which CutBitmap then
 * renders unless nothing was drawn.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using PenKit.Controls;
using PenUtils;
using PenKit.Utils;
using Color = System.Windows.Media.Color;

namespace PenKit.Views
{
    public partial class Editor : Window
    {
        // record the cropped bitmap
        private CroppedBitmap croppedBitmap;

        /// <summary>
        /// Private so that instances are only created through Edit.
        /// </summary>
        private Editor(CroppedBitmap croppedBitmap)
        {
            this.InitializeComponent();
            this.croppedBitmap = croppedBitmap;
        }

        #region eventHandler

        /// <summary>
        /// Init the editor canvas
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Without a bitmap only Cancel can close the dialog, so Edit returns null.
            if (croppedBitmap == null)
            {
                OkBtn.IsEnabled = false;
                return;
            }

            penInkCanvas.Background = new ImageBrush(croppedBitmap);
            // Width is NaN when not set explicitly, so the laid-out ActualWidth is used instead.
            double layoutCanvasWidth = double.IsNaN(layoutCanvas.Width) ? layoutCanvas.ActualWidth : layoutCanvas.Width;
            double layoutCanvasHeight = double.IsNaN(layoutCanvas.Height) ? layoutCanvas.ActualHeight : layoutCanvas.Height;
            
            Size bitmapSizeInCanvas = CalculateSize(croppedBitmap);
            
            penInkCanvas.Width = bitmapSizeInCanvas.Width;
            penInkCanvas.Height = bitmapSizeInCanvas.Height;
            // Centres the image, e.g. an 800-wide layout and a 600-wide image give Left 100.
            Canvas.SetLeft(penInkCanvas, (layoutCanvasWidth - penInkCanvas.Width) / 2);
            Canvas.SetTop(penInkCanvas, (layoutCanvasHeight - penInkCanvas.Height) / 2);
            
            // The background canvas keeps the bitmap's own size; CopyStrokes scales strokes into
            // this space.
            backgroundInkCanvas.Width = croppedBitmap.Width;
            backgroundInkCanvas.Height = croppedBitmap.Height;

            Blur(croppedBitmap);

            e.Handled = true;
        }

        private Size CalculateSize(CroppedBitmap croppedBitmap)
        {
            // avoid an exception when the cropped bitmap is empty
            if (croppedBitmap.Height <= 0 || croppedBitmap.Width <= 0)
            {
                return new Size(0.0, 0.0);
            }
            
            double width = croppedBitmap.Width;
            double height = croppedBitmap.Height;
            double layoutCanvasWidth = double.IsNaN(layoutCanvas.Width) ? layoutCanvas.ActualWidth : layoutCanvas.Width;
            double layoutCanvasHeight = double.IsNaN(layoutCanvas.Height) ? layoutCanvas.ActualHeight : layoutCanvas.Height;
            // Fits width first, then height, keeping the aspect ratio. Example: 1600×900 into
            // 800×600 gives 800×450; 600×1200 passes the width test, then height becomes 600 and
            // width 300.
            if (croppedBitmap.Width > layoutCanvasWidth)
            {
                width = layoutCanvasWidth;
                height = croppedBitmap.Height / croppedBitmap.Width * width;
            }
            if (height > layoutCanvasHeight)
            {
                height = layoutCanvasHeight;
                width = croppedBitmap.Width / croppedBitmap.Height * height;
            }

            return new Size(width, height);
        }
        
        private void Blur(CroppedBitmap croppedBitmap)
        {
            var isDartBack = IsDarkBitmap(croppedBitmap);
            
            // Dark images get black text on a light tint, light ones white text on a dark tint.
            OkBtn.Foreground = isDartBack ? Brushes.Black : Brushes.White;
            cancelBtn.Foreground =  isDartBack? Brushes.Black : Brushes.White;
            
            // The literal carries alpha 0x99; formatting it with X gives "#99FAFAFA" or
            // "#991F1F1F", which ColorConverter reads as ARGB.
            var color = isDartBack ? 0x99_FAFAFA : 0x99_1F1F1F;
            WindowBlur.SetBlur(window, color);
            
            var rgb = $"#{color:X}";
            backgroundCanvas.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString(rgb));

        }
        
        private bool IsDarkBitmap(CroppedBitmap bitmapSource)
        {
            try
            {
                float tempBri = 0;
                using (var bitmap = ScreenshotHelper.ToBitmap(bitmapSource))
                {
                    // Each column is sampled at top and bottom and each row at left and right, so
                    // n = 2W + 2H with corners counted twice; a 100×50 image gives 300 samples.
                    int n = bitmap.Width * 2 + bitmap.Height * 2;
                    for (int ix = 0; ix < bitmap.Width; ix++)
                    {
                        var pixel = bitmap.GetPixel(ix, 0);
                        tempBri += pixel.GetBrightness();
                        pixel = bitmap.GetPixel(ix, bitmap.Height - 1);
                        tempBri += pixel.GetBrightness();
                    }
                    for (int iy = 0; iy < bitmap.Height; iy++)
                    {
                        var pixel = bitmap.GetPixel(0, iy);
                        tempBri += pixel.GetBrightness();
                        pixel = bitmap.GetPixel(bitmap.Width - 1, iy);
                        tempBri += pixel.GetBrightness();
                    }
                    tempBri = tempBri / n;
                    // Average GetBrightness (0 to 1) below 0.3 counts as dark.
                    return tempBri < 0.3;
                }
            }
            catch(Exception e)
            {
                Logger.LoggerError($"Error occurred while detecting Bitmap is dark or light picture. see below for " +
                 $"more details:\n{e}");
                // Any failure is treated as a light image.
                return false;
            }
        }

        /// <summary>
        /// If the "cancel btn" is clicked, the editor closes and discards all changes
        /// </summary>
        private void OnCancelBtnClick(object sender, RoutedEventArgs e)
        {
            Logger.LoggerInfo("Discard changes");
            // A false DialogResult closes the dialog and makes Edit return null.
            this.DialogResult = false;
        }

        /// <summary>
        /// If the "ok btn" is clicked, the editor closes and saves all changes
        /// </summary>
        private void OnOkBtnClick(object sender, RoutedEventArgs e)
        {
            Logger.LoggerInfo("Save changes");
            // Stops drawing so no stroke arrives after the copy.
            penInkCanvas.EditingMode = InkCanvasEditingMode.None;
            CopyStrokes();
            // Swaps the full-size background canvas in for the scaled layout before the dialog
            // closes.
            backgroundInkCanvas.Visibility = Visibility.Visible;
            layoutCanvas.Visibility = Visibility.Hidden;
            this.DialogResult = true;
            e.Handled = true;
        }

        private RenderTargetBitmap GetInkCanvasBitmap()
        {
            Size size = penInkCanvas.RenderSize;
            // Renders the drawing canvas at its current render size; Measure and Arrange run first
            // so layout is up to date.
            var rtBmp = new RenderTargetBitmap(
                    (int)size.Width,
                        (int)size.Height,
                            0,0,
                            PixelFormats.Default);
            penInkCanvas.Measure(size);
            penInkCanvas.Arrange(new Rect( size));

            rtBmp.Render(penInkCanvas);
            return rtBmp;
        }

        private void CopyStrokes()
        {
            // Cleared first so a repeated copy does not duplicate strokes.
            backgroundInkCanvas.Strokes.Clear();
            // Maps display size to bitmap size; a 1600-wide bitmap shown 800 wide gives scaleX 2,
            // so a point at x = 100 lands at 200.
            double scaleX = croppedBitmap.Width / penInkCanvas.Width;
            double scaleY = croppedBitmap.Height / penInkCanvas.Height;
            foreach (var stroke in penInkCanvas.Strokes)
            {
                // Cloned so the strokes on the drawing canvas stay unscaled.
                var newStroke = stroke.Clone();
                var scaleMatrix = new System.Windows.Media.Matrix();
                scaleMatrix.Scale(scaleX, scaleY);
                // false leaves the stylus tip unscaled, so line thickness is not multiplied by the
                // factors.
                newStroke.Transform(scaleMatrix, false);
                backgroundInkCanvas.Strokes.Add(newStroke);
                
            }
        }

        /// <summary>
        /// Cut the bitmap with the specified shape
        /// </summary>
        /// <returns>Cropped bitmap</returns>
        private CroppedBitmap CutBitmap()
        {
            // If there is no additional strokes, no need to process the bitmap
            if (penInkCanvas.Strokes.Count == 0)
            {
                // With no strokes the original bitmap is returned unchanged.
                return croppedBitmap;
            }

            // Renders the whole background canvas, bitmap plus scaled strokes, at the bitmap's
            // size.
            return ScreenshotHelper.CutBitmap(new Rect(0, 0, backgroundInkCanvas.Width, backgroundInkCanvas.Height), backgroundInkCanvas);
        }

        #endregion

        #region externalMethod

        /// <summary>
        /// Edit the cropped bitmap with editor and then return the result
        /// </summary>
        /// <returns>The edited bitmap, null if the editing process is cancelled</returns>
        public static CroppedBitmap Edit(CroppedBitmap croppedBitmap)
        {
            var instance = new Editor(croppedBitmap);
            Window applicationWindow = FrameworkElementHelper.GetActiveWindow((Application.Current));
            instance.Owner = applicationWindow;
            // ShowDialog returns a nullable bool; only true produces a bitmap, false or null yield
            // null.
            var result = instance.ShowDialog();
            return result == true ? instance.CutBitmap() : null;
        }

        #endregion
    }
}
