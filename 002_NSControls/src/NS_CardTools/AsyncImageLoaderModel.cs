/*
 * Holds an image for WPF binding. LoadImageAsync downloads it on a background thread through
 * ControlTools.DownloadImage, decodes it into a frozen BitmapImage and assigns it to Image, whose
 * setter raises PropertyChanged. Failures are logged, not thrown, and a null stream leaves Image
 * unchanged.
 */
using System;
using System.ComponentModel;

using System.Threading;
using System.Windows.Media.Imaging;

namespace NS_CardTools
{
    public class AsyncImageLoaderModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string p)
        {
            //verify that this event has some suscriber
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(p));
            }
        }
        private BitmapSource _bitmapSource;
        public BitmapSource Image
        {
            get
            {
                return _bitmapSource;
            }
            set
            {
                _bitmapSource = value;
                // The event is raised on the caller's thread, which is the worker thread when
                // LoadImageAsync sets it.
                OnPropertyChanged("Image");
            }
        }

        public void LoadImageAsync( string url)
        {
            // A null or empty url returns before any thread starts, so Image keeps its previous
            // value.
            if (string.IsNullOrEmpty(url))
            {
                Log.sm_log.Error("LoadImageAsync error url is null.");
                return;
            }
            try
            {
                Thread thread = new Thread(new ThreadStart(() =>
                {
                    try
                    {
                        var stream = ControlTools.DownloadImage(url);
                        if (stream == null)
                            return;

                        var bitmapImage = new BitmapImage();
                        bitmapImage.BeginInit();
                        // OnLoad reads the whole stream during EndInit, so the bitmap no longer
                        // needs the stream afterwards.
                        bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                        bitmapImage.StreamSource = stream;
                        bitmapImage.EndInit();
                        // Freezing makes the bitmap read-only, so the UI thread can use it even
                        // though the worker thread created it.
                        bitmapImage.Freeze();
                        Image = bitmapImage;
                    }
                    catch (Exception ex)
                    {
                        Log.sm_log.Error("LoadImageAsync error:" + ex.StackTrace);
                    }
                }))
                { IsBackground = true };
                thread.Start();
            }
            catch (Exception ex)
            {
                // This catch covers only creating and starting the thread. Errors inside the
                // download are caught on the worker, because an exception escaping a thread would
                // end the process.
                Log.sm_log.Error("LoadImageAsync error:" + ex.StackTrace);
            }
        }
    }
}
