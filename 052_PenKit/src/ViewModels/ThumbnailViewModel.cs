/*
 * View model for the thumbnail shown after a picture is saved. It subscribes to
 * MessageShowSaveWindow when constructed and acts only on the first non-null SaveMsg. From that
 * message it takes the file path and an image source, and it chooses a stretch mode by comparing
 * the bitmap's aspect ratio with wndRatio. For a forced close it also disables the view and lowers
 * ClosedTime. Every exposed value raises change notifications through SetProperty for binding.
 */
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using PenKit.Event;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using PenUtils;

namespace PenKit.ViewModels
{
    public class ThumbnailViewModel : BindableBase
    {
        /// <summary>
        /// Scales width over height by ten so the ratio can be compared with whole-number bounds.
        /// </summary>
        const double BIGGER_TEN = 10.0;
        const int MOUSE_CLICK_TIME_INTERVEL = 300;

        readonly IContainerExtension container;
        double wndRatio;
        /// <summary>
        /// Starts at 5000; a forced close lowers it to 2000.
        /// </summary>
        private int _closedTime = 5000;
        private bool isEnabled = true;
        private MessageShowSaveWindow saveWindowEvent;

        public ThumbnailViewModel(IContainerExtension container, IEventAggregator aggregator)
        {
            this.container = container;
            saveWindowEvent = aggregator.GetEvent<MessageShowSaveWindow>();
            saveWindowEvent.Subscribe(SubImageSourceChanged);
        }
        public void SubImageSourceChanged(SaveMsg obj)
        {
            if (obj == null)
            {
                Logger.LoggerError("Input Param is null.");
                return;
            }
            // After the first valid message the subscription is dropped, so each view model reacts
            // to one save only; a null message is logged and ignored, and the subscription stays.
            saveWindowEvent?.Unsubscribe(SubImageSourceChanged);
            saveWindowEvent = null;
            FilePath = obj.path;
            // Fill is used when the bitmap's ratio is close to wndRatio; otherwise Uniform keeps
            // the image's proportions.
            if (ResetPos(obj.bitmap.Width, obj.bitmap.Height))
            {
                Logger.LoggerDebug("Thumbnail image fill.");
                BrushStretch = Stretch.Fill;
            }
            else
            {
                Logger.LoggerDebug("Thumbnail image Uniform.");
                BrushStretch = Stretch.Uniform;
            }
            ThumbnailImageSource = BitmapToBitmapImage(obj.bitmap);
            // Butt means an ordinary save; any other value marks a forced close.
            if (obj.forcedCLosedType != ForceCloseWin.Butt)
            {
                ProcessForceCloseEvent(obj.forcedCLosedType);
            }
        }

        private void ProcessForceCloseEvent(ForceCloseWin type)
        {
            // Every forced close disables the view and sets ClosedTime to 2000 instead of 5000.
            IsEnabled = false;
            ClosedTime = 2000;
        }

        private bool ResetPos(int width,int height)
        {
            // Multiplying by the double constant first keeps the division in floating point. A
            // 1920 by 1080 bitmap gives 10 * 1920 / 1080 = 17.8. The test accepts values from
            // Floor(wndRatio) - 2 to Ceiling(wndRatio) + 2; with wndRatio at 17.5 that range is 15
            // to 20, so this bitmap would be filled.
            double whRatio = BIGGER_TEN * width / height;

            Logger.LoggerDebug("Thumbnail ResetPos:" + whRatio);
            if (whRatio <= Math.Ceiling(wndRatio) + 2 && whRatio >= Math.Floor(wndRatio) - 2)
            {
                return true;
            }
            return false;
        }
        public int ClosedTime { get { return _closedTime; } set { SetProperty(ref _closedTime, value); } }
        public bool IsEnabled
        {
            get
            {
                return isEnabled;
            }
            set
            {
                this.SetProperty(ref isEnabled, value);
            }
        }

        private string filePath;
        public string FilePath
        {
            get
            {
                return filePath;
            }
            set
            {
                this.SetProperty(ref filePath, value);
            }
        }

        private Stretch brushStretch = Stretch.None;
        public Stretch BrushStretch
        {
            get
            {
                return brushStretch;
            }
            set
            {
                this.SetProperty(ref brushStretch, value);
            }
        }

        private BitmapImage thumbnailImageSource;
        public BitmapImage ThumbnailImageSource
        {
            get { return thumbnailImageSource; }
            set
            {
                this.SetProperty(ref thumbnailImageSource, value);
            }
        }

        private BitmapImage BitmapToBitmapImage(Bitmap bitmap)
        {
            BitmapImage thumbnailImage = new BitmapImage();
            // The bitmap is encoded to PNG in memory. With CacheOption set to OnLoad, EndInit
            // reads the whole stream, so the stream can be disposed afterwards.
            using (MemoryStream ms = new MemoryStream())
            {
                bitmap.Save(ms, ImageFormat.Png);
                thumbnailImage.BeginInit();
                thumbnailImage.StreamSource = ms;
                thumbnailImage.CacheOption = BitmapCacheOption.OnLoad;
                thumbnailImage.EndInit();
                // Freezing makes the image read-only and usable from threads other than the one
                // that created it.
                thumbnailImage.Freeze();
            }
            return thumbnailImage;
        }
    }
}
