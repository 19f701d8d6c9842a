using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using PenKit.ViewModels;
using PenUtils;

namespace PenKit.Views
{
    /// <summary>
    /// Full-screen annotation over a picture of the screen.
    /// </summary>
    public partial class Annotate : Window
    {
        public Annotate()
        {
            InitializeComponent();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // The snapshot becomes the canvas background, so the ink and the screen render
            // together on save.
            using (var bitmap = ScreenshotHelper.CapturePrimaryScreen())
            {
                annotateFullScreenCanvas.Background = new ImageBrush(ScreenshotHelper.ToImageSource(bitmap));
            }
        }

        /// <summary>
        /// Saving is offered once there is ink to save.
        /// </summary>
        private void AnnotateFullScreenCanvas_StrokeCollected(object sender, InkCanvasStrokeCollectedEventArgs e)
        {
            saveButton.IsEnabled = true;
            pdfButton.IsEnabled = true;
        }

        protected override void OnClosed(System.EventArgs e)
        {
            base.OnClosed(e);
            (this.DataContext as AnnotateViewModel)?.ClosingWindowCommand?.Execute(annotateFullScreenCanvas);
        }
    }
}
