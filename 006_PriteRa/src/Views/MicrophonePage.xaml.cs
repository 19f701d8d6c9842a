/*
 * Draws two scrolling microphone level meters, one raw and one filtered, on a page whose data
 * context is a MicrophoneViewModel. On load, if CommonUtils reports version-3 support, a
 * System.Threading.Timer calls DoPaint every SharedMemory.period. DoPaint pushes the latest
 * SharedMemory levels into two fixed-length histories and asks Paint to redraw. Paint moves to the
 * UI thread and rebuilds both panels, drawing one vertical line per history entry with the newest
 * entry at the right edge. When capture is off and both histories are flat, redrawing stops after
 * one final flat frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using PriteRa.Common;
using SharedMemory = SmartSound.Common.SharedMemory;
using PriteRa.ViewModels;
using Brushes = System.Windows.Media.Brushes;

namespace PriteRa.Views
{
    public partial class MicrophonePage : UserControl
    {
        // distinct lines width is 1, there are 26 lines
        private const int lineWidth = 1;

        // distinct lines distance is 2
        private const int lineSpace = 2;

        // minimum height of line
        private const int lineMinHeight = 5;

        // scale applied to sound bar data to get the line height, 12/30=0.4
        private const double lineHeightPercent = 12.0 / 30;

        /// <summary>
        /// Newest-first history of raw levels, kept at lineNumber entries; it starts filled with
        /// lineMinHeight so the first frame shows flat bars.
        /// </summary>
        private List<int> rawSoundBarData;

        /// <summary>
        /// Same layout as rawSoundBarData, for the filtered levels; Paint draws only as many
        /// columns as the shorter of the two lists holds.
        /// </summary>
        private List<int> filteredSoundBarData;

        // draw lines number
        private const int lineNumber = 26;

        /// <summary>
        /// Created in OnLoaded only when version 3 is supported; otherwise it stays null, which
        /// OnUnLoaded checks before disposing.
        /// </summary>
        private Timer timer;

        // 空闲状态隐藏横条要在回调函数中多屏蔽一次绘制
        private bool updateOnce = false;

        private MicrophoneViewModel microphoneViewModel;

        public MicrophonePage()
        {
            this.InitializeComponent();
            microphoneViewModel = new MicrophoneViewModel();
            this.DataContext = microphoneViewModel;
            rawSoundBarData = new List<int>(Enumerable.Repeat(lineMinHeight, lineNumber));
            filteredSoundBarData = new List<int>(Enumerable.Repeat(lineMinHeight, lineNumber));
        }

        /// <summary>
        /// DataContext is set again because OnUnLoaded clears it, so a page that is unloaded and
        /// then loaded again gets its view model back.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            DataContext = microphoneViewModel;
            if (CommonUtils.IsSupportVersion3())
            {
                // Draws the initial flat bars at once instead of waiting one timer period for the
                // first DoPaint.
                Paint();
                Visualization.Visibility = Visibility.Visible;
                timer = new Timer(DoPaint, this, SharedMemory.period, SharedMemory.period);
            }

            microphoneViewModel.Init();
        }

        private void OnUnLoaded(object sender, RoutedEventArgs e)
        {
            Logger.Debug("MicrophonePage OnUnLoaded", "OnUnLoaded");
            microphoneViewModel.Uninit();
            DataContext = null;
            // The timer exists only under version-3 support; its reference is not cleared after
            // disposal, and the next OnLoaded replaces it with a new timer.
            if (CommonUtils.IsSupportVersion3() && timer != null)
            {
                timer.Dispose();
            }
        }

        private void OnClickImage(object sender, MouseButtonEventArgs e)
        {
            microphoneViewModel.NavigateToUseMachineSkills();
        }

        /// <summary>
        /// Runs as the timer callback on a thread-pool thread; exceptions are logged so they do not
        /// escape to the thread pool.
        /// </summary>
        private void DoPaint(object state)
        {
            try
            {
                // Puts SharedMemory's current levels in front of new lists; Paint reads these fields
                // later on the UI thread, so it draws whatever they hold then.
                rawSoundBarData = new List<int>(rawSoundBarData.Prepend(SharedMemory.RawSoundBarData).Take(lineNumber));
                // Take(lineNumber) drops the oldest reading, so with 26 entries the old index 25
                // falls off as the new value enters at index 0.
                filteredSoundBarData = new List<int>(filteredSoundBarData.Prepend(SharedMemory.FilteredSoundBarData).Take(lineNumber));

                // Idle means capture is off and the largest entry in each history equals
                // lineMinHeight, so both bars are flat.
                if (!CommonUtils.GetIsCapture() &&
                    rawSoundBarData.Max() == lineMinHeight &&
                    filteredSoundBarData.Max() == lineMinHeight)
                {
                    // Trace: after activity updateOnce is true, so the first idle tick clears it
                    // and paints the flat frame; later idle ticks return here without painting
                    // until activity resumes.
                    if (!updateOnce)
                    {
                        return;
                    }

                    updateOnce = false;
                }
                else
                {
                    updateOnce = true;
                }

                Paint();
            }
            catch (Exception error)
            {
                Logger.Error(error.ToString(), "DoPaint");
            }
        }

        /// <summary>
        /// Can be called from any thread: the drawing is queued to the dispatcher and reads the
        /// history fields when it runs, not when it is queued.
        /// </summary>
        private void Paint()
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    RawSoundBar.Children.Clear();
                    FilteredSoundBar.Children.Clear();
                    // x starts at the panel's right edge and steps left by lineWidth + lineSpace =
                    // 3 per entry, so the newest reading is rightmost; with a width of 78 the 26
                    // lines land at x = 78, 75, ..., 3, and a narrower panel stops early once x
                    // reaches 0.
                    for (int i = 0, x = (int)RawSoundBar.Width; i < rawSoundBarData.Count && i < filteredSoundBarData.Count && x > 0; i++, x -= lineWidth + lineSpace)
                    {
                        // The level is scaled by 0.4, so 30 gives 12 and the minimum 5 gives 2; Y1
                        // and Y2 below centre the line vertically in the panel.
                        var rawSoundBarLineHeight = rawSoundBarData[i] * lineHeightPercent;
                        var rawLine = new Line
                        {
                            Stroke = new SolidColorBrush(Color.FromRgb(0x99, 0x99, 0x99)),
                            X1 = x,
                            Y1 = (RawSoundBar.Height - rawSoundBarLineHeight) / 2,
                            X2 = x,
                            Y2 = (RawSoundBar.Height + rawSoundBarLineHeight) / 2,
                            StrokeThickness = lineWidth,
                        };
                        RawSoundBar.Children.Add(rawLine);
                        var filteredSoundBarLineHeight = filteredSoundBarData[i] * lineHeightPercent;
                        // A new brush is built for each line, running a vertical gradient between
                        // the two stop colours over that line's own length.
                        var gradientBrush = new LinearGradientBrush
                        {
                            StartPoint = new Point(0.5, 0),
                            EndPoint = new Point(0.5, 1),
                        };
                        gradientBrush.GradientStops.Add(new GradientStop(Color.FromRgb(0x9F, 0x80, 0xFF), 0));
                        gradientBrush.GradientStops.Add(new GradientStop(Color.FromRgb(0x80, 0xBF, 0xFF), 1));
                        var filteredLine = new Line
                        {
                            Stroke = gradientBrush,
                            X1 = x,
                            Y1 = (FilteredSoundBar.Height - filteredSoundBarLineHeight) / 2,
                            X2 = x,
                            Y2 = (FilteredSoundBar.Height + filteredSoundBarLineHeight) / 2,
                            StrokeThickness = lineWidth,
                        };
                        FilteredSoundBar.Children.Add(filteredLine);
                    }
                }
                catch (Exception error)
                {
                    Logger.Error(error.ToString(), "Paint");
                }

            }), (object[])null);
        }

        /// <summary>
        /// Shifts TopBorder's TranslateTransform.Y by the scroll offset so it follows the scrolled
        /// content; an offset of zero or less resets it to 0.
        /// </summary>
        private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (e.VerticalOffset > 0)
            {
                this.TopBorder.SetValue(TranslateTransform.YProperty, e.VerticalOffset);
            }
            else
            {
                this.TopBorder.SetValue(TranslateTransform.YProperty, 0.00);
            }
        }

        /// <summary>
        /// Returns the page's scroll viewer to the top, which also brings TopBorder's offset back
        /// to 0 through ScrollChanged.
        /// </summary>
        private void ScrollToTop(object sender, RoutedEventArgs e)
        {
            this.ScrollViewer.ScrollToTop();
        }
    }
}
