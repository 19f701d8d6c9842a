/*
 * Draws a document's download progress as an arc on a path. Setting Percentage runs the
 * dependency-property callback, which swaps between a start glyph and the progress path, then
 * collapses the whole control once the value reaches 100. For values in between, SetPathData
 * reshapes the first arc of the geometry group that the XAML gives the progress path. At the
 * halfway mark it flips the arc's sweep direction and width, so one arc covers both halves of the
 * circle.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using UIControl.Common;

namespace DllCardDoc.Controls
{
    /// <summary>
    /// DocProgress.xaml 的交互逻辑
    /// </summary>
    public partial class DocProgress : UserControl
    {
        private const int PATH_RADIUS = 25;

        private const int LARGE_ARC_LIMIT = 50;

        private const int LOCAL_FILE_PROGRESS = 100;

        private const double PERCENT = 100;

        private const int CIRCLE_ANGLE = 360;

        private const int HALF_CIRCLE_ANGLE = 180;

        private const int SEGMENTS_COUNT = 3;

        private const double HALF_PERCENT = 50.0;

        private const double QUARTER = 18.0;

        private const int INDEX_ONE = 1;

        /// <summary>
        /// Defaults to 0, so a fresh control shows the start glyph; every change, bound or set in
        /// code, runs PercentageChangedCallback.
        /// </summary>
        public static readonly DependencyProperty PercentageProperty =
            DependencyProperty.Register("Percentage", typeof(int), typeof(DocProgress),
                new PropertyMetadata(0, PercentageChangedCallback));

        public DocProgress()
        {
            InitializeComponent();
        }

        public int Percentage
        {
            get { return (int)GetValue(PercentageProperty); }
            set { SetValue(PercentageProperty, value); }
        }

        private static void PercentageChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as DocProgress).PercentageChanged((int)e.NewValue);
        }

        /// <summary>
        /// Which path is shown depends only on zero versus non-zero, while the control's own
        /// visibility is decided separately, so a value of 100 still reshapes the arc before the
        /// control collapses.
        /// </summary>
        private void PercentageChanged(int percentage)
        {
            if (percentage == 0)
            {
                pathStart.Visibility = Visibility.Visible;
                pathProgress.Visibility = Visibility.Collapsed;
            }
            else
            {
                pathStart.Visibility = Visibility.Collapsed;
                pathProgress.Visibility = Visibility.Visible;

                SetPathData(percentage);
            }

            if (percentage >= LOCAL_FILE_PROGRESS)
            {
                this.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.Visibility = Visibility.Visible;
            }
        }

        private void SetPathData(int percentage)
        {
            LogTools.LOGGER_DEBUG("SetPathData Enter percentage:" + percentage);
            GeometryGroup geometryGroup = pathProgress.Data as GeometryGroup;
            // The geometry must be a group of at least two children whose first child is a path
            // geometry with exactly one arc segment; any other shape returns early and leaves the
            // arc as it was.
            if (geometryGroup.IsEmpty())
            {
                return;
            }

            GeometryCollection geoColl = geometryGroup.Children;
            if (geoColl.Count <= INDEX_ONE)
            {
                return;
            }

            PathGeometry cir1 = geoColl[0] as PathGeometry;

            if (cir1.Figures[0].Segments.Count != INDEX_ONE)
            {
                return;
            }
            ArcSegment arc1 = cir1.Figures[0].Segments[0] as ArcSegment;

            if (arc1 == null)
            {
                return;
            }

            if (percentage <= HALF_PERCENT)
            {
                pathProgress.Fill = new SolidColorBrush(Color.FromArgb(0x40, 0x80, 0x80, 0x80));
                // 半圆后设置方向不生效，路径开始方向改变
                arc1.SweepDirection = SweepDirection.Counterclockwise;

                // Width shrinks toward the middle: 25 gives (50-25)/50*18 = 9, so Size(9,18), and
                // 50 gives width 0; the int cast drops any fraction.
                var tmp1 = (HALF_PERCENT - percentage) / HALF_PERCENT * QUARTER;
                int temp = (int)tmp1;
                arc1.Size = new Size(temp, QUARTER);
            }
            else
            {
                // Past halfway the width grows again with a clockwise sweep: 75 gives
                // (75-50)/50*18 = 9, and 100 gives the full 18.
                var tmp2 = (percentage - HALF_PERCENT) / HALF_PERCENT * QUARTER;
                int temp = (int)tmp2;
                arc1.Size = new Size(temp, QUARTER);
                arc1.SweepDirection = SweepDirection.Clockwise;
            }
        }
    }
}
