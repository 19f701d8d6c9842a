using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;

namespace WebViewer.common
{
    /// <summary>
    /// Shows a WebBrowser over a placement element of a window that allows transparency: such a
    /// window cannot draw the browser's own window, so the browser lives in a borderless window
    /// owned by it and kept over the element's place on screen.
    /// </summary>
    class WebBrowserOverlay
    {
        private FrameworkElement placementTarget;
        private Window owner;
        private Window overlay;

        public WebBrowser WebBrowser { get; private set; }

        public WebBrowserOverlay(FrameworkElement placementTarget)
        {
            this.placementTarget = placementTarget;
            owner = Window.GetWindow(placementTarget);
            WebBrowser = new WebBrowser();
            overlay = new Window
            {
                WindowStyle = WindowStyle.None,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
                Content = WebBrowser
            };
            // WPF takes an owner only once it has a window handle. The overlay gets its own handle
            // then too, still hidden, so the browser has a window to load the page in before the
            // first Show.
            owner.SourceInitialized += (sender, e) =>
            {
                overlay.Owner = owner;
                new WindowInteropHelper(overlay).EnsureHandle();
            };
            owner.LocationChanged += (sender, e) => OnSizeLocationChanged();
            placementTarget.SizeChanged += (sender, e) => OnSizeLocationChanged();
        }

        public void Show()
        {
            overlay.Show();
            OnSizeLocationChanged();
        }

        public void Hide()
        {
            overlay.Hide();
        }

        /// <summary>
        /// Moves the overlay onto the placement element. Nothing moves before the owner is on
        /// screen.
        /// </summary>
        public void OnSizeLocationChanged()
        {
            PresentationSource source = PresentationSource.FromVisual(placementTarget);
            if (source == null)
            {
                return;
            }
            Matrix fromDevice = source.CompositionTarget.TransformFromDevice;
            Point topLeft = fromDevice.Transform(placementTarget.PointToScreen(new Point(0, 0)));
            overlay.Left = topLeft.X;
            overlay.Top = topLeft.Y;
            overlay.Width = placementTarget.ActualWidth;
            overlay.Height = placementTarget.ActualHeight;
        }
    }
}
