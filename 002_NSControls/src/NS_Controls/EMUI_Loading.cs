/*
 * Plays a looping frame-by-frame spinner by swapping the Border's Background through 72 image
 * brushes loaded from packed PNG resources. LoadPictures builds the Storyboard from the current
 * LoadingSize, LoadingColor and Seepd values, and runs again whenever size or color changes.
 * LoadingRun starts or stops the storyboard. Changes to IsRunning and to visibility both call
 * LoadingRun, so whichever changed last decides whether frames play, and _isRun carries that
 * choice across a rebuild.
 */
using NS_CardTools;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace NS_Controls
{
    /// <summary>
    /// Loading 控件
    /// </summary>
    public class EMUI_Loading : Border
    {
        /// <summary>
        /// Rebuilt from scratch by each LoadPictures call; the previous instance is stopped first
        /// so only the new one drives Background.
        /// </summary>
        private Storyboard _sbDisappear;

        /// <summary>
        /// Last value passed to LoadingRun; LoadPictures reads it to restart playback on the
        /// rebuilt storyboard, so changing size or color while running keeps the spinner going.
        /// </summary>
        private bool _isRun;

        public EMUI_Loading()
        {
            // These fixed values stand while LoadingSize keeps its default, because OnSizeChange
            // runs only when that value actually changes.
            this.Width = 24;
            this.Height = 24;
            this.SnapsToDevicePixels = true;
            // Runs while LoadingSize and LoadingColor still hold their defaults, so the default
            // frame set exists before any XAML value is applied; later property changes rebuild
            // it.
            LoadPictures();
            // Becoming hidden stops the storyboard and becoming visible starts it from the first
            // frame, regardless of what IsRunning last requested.
            this.IsVisibleChanged += EMUI_Loading_IsVisibleChanged;
        }

        private void EMUI_Loading_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            (sender as EMUI_Loading).LoadingRun((bool)e.NewValue);
        }

        /// <summary>
        /// Registered as attached but only acted on when the target is an EMUI_Loading; the enum's
        /// numeric value serves both as the pixel width and height and as part of the resource
        /// folder name.
        /// </summary>
        public static readonly DependencyProperty LoadingSizeProperty =
            DependencyProperty.RegisterAttached("LoadingSize", typeof(LoadingSize), typeof(EMUI_Loading), new PropertyMetadata(LoadingSize.Loading24, new PropertyChangedCallback(OnSizeChange)));

        public static LoadingSize GetLoadingSize(DependencyObject obj)
        {
            return (LoadingSize)obj.GetValue(LoadingSizeProperty);
        }

        public static void SetLoadingSize(DependencyObject obj, LoadingSize value)
        {
            obj.SetValue(LoadingSizeProperty, value);
        }

        private static void OnSizeChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            EMUI_Loading emui_Loading = d as EMUI_Loading;
            if (emui_Loading == null)
            {
                return;
            }
            // For an int-backed enum, GetHashCode returns the underlying value, so a member backed
            // by 24 yields width and height 24.0 and, in LoadPictures, the folder "loading 24dp".
            double loadingSize = ((LoadingSize)e.NewValue).GetHashCode();
            emui_Loading.SetValue(EMUI_Loading.WidthProperty, loadingSize);
            emui_Loading.SetValue(EMUI_Loading.HeightProperty, loadingSize);
            // Frames are stored per size, so a size change needs a new frame set.
            emui_Loading.LoadPictures();

        }

        /// <summary>
        /// 控件是否是旋转状态
        /// </summary>
        public static readonly DependencyProperty IsRunningProperty =
            DependencyProperty.Register("IsRunning", typeof(bool), typeof(EMUI_Loading), new PropertyMetadata(false, new PropertyChangedCallback(IsRunningChanged)));


        /// <summary>
        /// 控件是否是旋转状态
        /// </summary>

        public static bool GetIsRunning(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsRunningProperty);
        }

        public static void SetIsRunning(DependencyObject obj, bool value)
        {
            obj.SetValue(IsRunningProperty, value);
        }

        private static void IsRunningChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            EMUI_Loading emui_Loading = d as EMUI_Loading;
            if (emui_Loading == null)
            {
                return;
            }
            // Fires only on an actual change, so setting IsRunning to true twice does not restart
            // the animation.
            emui_Loading.LoadingRun((bool)e.NewValue);
        }








        /// <summary>
        /// Returns the suffix appended to the resource folder name: empty for Normal or any
        /// unlisted value, and " dark" with a leading space for dark, giving for example "loading
        /// 24dp dark".
        /// </summary>
        private string GetColor()
        {
            LoadingColor loadingColor = (LoadingColor)GetValue(LoadingColorProperty);
            switch (loadingColor)
            {
                case LoadingColor.Normal:
                    return "";
                case LoadingColor.dark:
                    return " dark";
                default:
                    return "";
            }
        }


        /// <summary>
        /// Begin restarts from the first frame each time it is called; Stop ends the animation so
        /// Background falls back to its non-animated value. The storyboard must already exist,
        /// which the constructor's LoadPictures call ensures.
        /// </summary>
        public void LoadingRun(bool isRun)
        {
            _isRun = isRun;
            if (isRun)
            {
                _sbDisappear.Begin();
            }
            else
            {
                _sbDisappear.Stop();
            }
        }

        /// <summary>
        /// Frames per second used to space the key frames. It is read only inside LoadPictures, so
        /// a new value takes effect on the next rebuild, and it must be nonzero because it divides
        /// 1000.
        /// </summary>
        public static readonly DependencyProperty SeepdProperty =
           DependencyProperty.Register("Seepd", typeof(int), typeof(EMUI_Loading), new PropertyMetadata(60));


        public static int GetSeepd(DependencyObject obj)
        {
            return (int)obj.GetValue(SeepdProperty);
        }

        public static void SetSeepd(DependencyObject obj, int value)
        {
            obj.SetValue(SeepdProperty, value);
        }

        public void LoadPictures()
        {
            // Stopping the old storyboard before replacing it releases its hold on Background;
            // otherwise it would keep animating alongside the new one.
            if (_sbDisappear != null)
            {
                _sbDisappear.Stop();
            }
            _sbDisappear = new Storyboard();

            string loading = "loading ";

            loading += ((LoadingSize)GetValue(LoadingSizeProperty)).GetHashCode().ToString() + "dp";

            string colorName = GetColor();

            loading += colorName;

            // Frames live in the DllControl assembly's resources, one folder per size and color
            // combination, each file named after its folder plus a four-digit index.
            string zipPath = "pack://application:,,,/DllControl;component/Themes/EMUIStyle/Resources/Loading/" + loading + "/";

            // 72 frames, indices 0 to 71, formatted as 0000 to 0071; frame 5 of the 24 dp normal
            // set is, for example, "loading 24dp_0005.png".
            for (int i = 0; i < 72; i++)
            {
                string path = zipPath + loading + "_" + String.Format("{0:D4}", i) + ".png";
                ObjectAnimationUsingKeyFrames objectAnimation = new ObjectAnimationUsingKeyFrames();
                ImageBrush imageBrush = new ImageBrush();
                BitmapImage bitmapImage = ControlTools.GetLocalImage(path);
                imageBrush.ImageSource = bitmapImage;
                DiscreteObjectKeyFrame keyFrame = new DiscreteObjectKeyFrame();
                // Integer division: with the default Seepd of 60, 1000 / 60 is 16, so frame i
                // appears at i * 16 ms and frame 71 at 1136 ms, which sets the length of one loop.
                keyFrame.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(i * (1000 / GetSeepd(this))));
                keyFrame.Value = imageBrush;
                objectAnimation.KeyFrames.Add(keyFrame);
                // All 72 animations target the same Background property, each switching it to its
                // own brush at its own key time, so the brushes show in index order.
                Storyboard.SetTargetProperty(objectAnimation, new PropertyPath("Background"));
                Storyboard.SetTarget(objectAnimation, this);
                _sbDisappear.Children.Add(objectAnimation);

            }

            // Forever makes the storyboard jump back to frame 0 after its last key time.
            _sbDisappear.RepeatBehavior = RepeatBehavior.Forever;
            _sbDisappear.Completed += LoadingCompleted;
            // Restores the running state after a size or color rebuild.
            if (_isRun)
            {
                _sbDisappear.Begin();
            }

        }

        /// <summary>
        /// Changing the color, like changing the size, rebuilds the frame set through LoadPictures.
        /// </summary>
        public static readonly DependencyProperty LoadingColorProperty = DependencyProperty.RegisterAttached("LoadingColor", typeof(LoadingColor), typeof(EMUI_Loading), new PropertyMetadata(LoadingColor.Normal, new PropertyChangedCallback(LoadingColorChanged)));

        public static LoadingColor GetLoadingColor(DependencyObject obj)
        {
            return (LoadingColor)obj.GetValue(LoadingColorProperty);
        }

        public static void SetLoadingColor(DependencyObject obj, LoadingColor value)
        {
            obj.SetValue(LoadingColorProperty, value);
        }

        private static void LoadingColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            EMUI_Loading emui_Loading = d as EMUI_Loading;
            if (emui_Loading == null)
            {
                return;
            }
            emui_Loading.LoadPictures();
        }

        public System.EventHandler LoadingCompleted = new EventHandler(OnLoadingCompleted);

        protected static void OnLoadingCompleted(object sender, EventArgs e)
        {

        }
    }
}
