/*
 * Plays a looping frame animation: thirty PNG frames are loaded into gridRoot as hidden
 * rectangles, and a 25 ms dispatcher timer shows one frame at a time while hiding the rest. Start
 * resets to the first frame and starts the timer, and Stop pauses on whatever frame is showing.
 */
using System;
using System.Windows.Threading;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace WebViewer
{
    /// <summary>
    /// LoadingControl.xaml 的交互逻辑
    /// </summary>
    public partial class LoadingControl : UserControl
    {
        private DispatcherTimer timer;
        private const int max_index = 30;
        public LoadingControl()
        {
            InitializeComponent();
            Init();
            timer = new DispatcherTimer();
            timer.Interval = new TimeSpan(0, 0, 0, 0, 25);
            timer.Tick += Timer_Tick;
        }

        #region

        /// <summary>
        /// cur_index is 1-based, hence the minus one; after frame 30 it wraps to 1, so a full cycle
        /// takes 30 × 25 ms = 750 ms.
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            HideAllRect();
            gridRoot.Children[cur_index - 1].Visibility = Visibility.Visible;
            cur_index++;
            if (cur_index > max_index)
            {
                cur_index = 1;
            }
        }
        /// <summary>
        /// Performs the same step for a System.Timers timer, whose events arrive off the UI thread,
        /// so the grid update is marshalled through Dispatcher.Invoke.
        /// </summary>
        private void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            Action action = () =>
            {
                HideAllRect();
                gridRoot.Children[cur_index - 1].Visibility = Visibility.Visible;
                cur_index++;
                if (cur_index > max_index)
                {
                    cur_index = 1;
                }
            };
            this.Dispatcher.Invoke(action);
        }
        #endregion

        public void Start()
        {
            cur_index = 1;
            timer.Start();
        }
        public void Stop()
        {
            timer.Stop();
        }

        private int cur_index = 1;

        private void Init()
        {
            // Clearing first keeps child i-1 matched to loading_i.png, which the timer's indexing
            // relies on.
            gridRoot.Children.Clear();
            for (int i = 1; i <= max_index; i++)
            {
                Rectangle rect = new Rectangle();
                BitmapImage myBitmapImage = new BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + "res\\drawable\\WebViewer\\Loading\\loading_" + i.ToString() + ".png", UriKind.RelativeOrAbsolute));
                rect.Fill = new ImageBrush(myBitmapImage);
                rect.Visibility = Visibility.Hidden;
                gridRoot.Children.Add(rect);
            }
        }

        private void HideAllRect()
        {
            for (int i = 0; i < gridRoot.Children.Count; i++)
            {
                gridRoot.Children[i].Visibility = Visibility.Hidden;
            }
        }
    }
}
