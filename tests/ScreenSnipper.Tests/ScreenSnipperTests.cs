/*
 * Checks the startup argument parsers of ScreenSnipper and WebViewer, and the geometry in
 * PointCalculator that classifies touch tracks. Parser tests pass argument arrays and compare the
 * chosen capture type or the filled APP_STARTUP_PARA. Geometry tests build tracks from coordinate
 * pairs, circular arcs and straight segments. They then ask whether a track crosses itself, is
 * nearly closed, fits a bounding rectangle or looks like a rectangle's corner.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using ScreenSnipper;
using ScreenSnipper.Common;
using WebViewer;
using Xunit;

namespace ScreenSnipper.Tests
{
    public class StartupArgsTests
    {
        // \r must reach the mouse handlers, which test REGION.
        [Theory]
        [InlineData("\\f", CAPTURE_TYPE.FULLSCREEN)]
        [InlineData("\\R", CAPTURE_TYPE.REGION)]
        [InlineData("\\w", CAPTURE_TYPE.WINDOW)]
        [InlineData("\\T", CAPTURE_TYPE.TOUCH)]
        [InlineData("\\a", CAPTURE_TYPE.ARBITARY)]
        [InlineData("\\x", CAPTURE_TYPE.TOUCH)]
        public void SnipperSwitchPicksCaptureType(string captureSwitch, CAPTURE_TYPE expected)
        {
            // An unknown letter such as x gives back the default passed as the second argument.
            Assert.Equal(expected, StartupArgs.CaptureType(captureSwitch, CAPTURE_TYPE.TOUCH));
        }

        [Fact]
        public void WebViewerTimebackFillsEveryField()
        {
            APP_STARTUP_PARA para = new APP_STARTUP_PARA();
            // The order is switch, width, height, video URL, NFC image, phone type, function URL
            // and switch state, where 1 gives ON.
            string[] args = { "\\timeback", "880", "501", "http://localhost/v.mp4", "nfc.png", "phone", "http://localhost/more", "1" };

            Assert.True(WebViewer.StartupArgs.Parse(args, ref para));
            Assert.Equal(VIDEO_TYPE.VIDEO_TIME_BACK, para.video_type);
            Assert.Equal(880, para.width);
            Assert.Equal(501, para.height);
            Assert.Equal("http://localhost/v.mp4", para.video_url);
            Assert.Equal("nfc.png", para.nfc_image);
            Assert.Equal("phone", para.phone_type);
            Assert.Equal("http://localhost/more", para.func_url);
            Assert.Equal(SwitchState.ON, para.switch_state);
        }

        /// <summary>
        /// \normal succeeds with width, height and URL. A missing URL, a width that is not a
        /// number, a switch without its backslash or no arguments at all make Parse return false,
        /// and so does the \nfc row with six values.
        /// </summary>
        [Theory]
        [InlineData(true, "\\normal", "880", "501", "http://localhost/v.mp4")]
        [InlineData(false, "\\normal", "880", "501")]
        [InlineData(false, "\\nfc", "880", "501", "http://localhost/v.mp4", "nfc.png", "phone")]
        [InlineData(false, "\\normal", "wide", "501", "http://localhost/v.mp4")]
        [InlineData(false, "normal", "880", "501", "http://localhost/v.mp4")]
        [InlineData(false)]
        public void WebViewerStartsOnlyOnACompleteCommand(bool expected, params string[] args)
        {
            APP_STARTUP_PARA para = new APP_STARTUP_PARA();
            Assert.Equal(expected, WebViewer.StartupArgs.Parse(args, ref para));
        }
    }

    public class PointCalculatorTests
    {
        /// <summary>
        /// Reads coordinates as x, y pairs, so the count must be even.
        /// </summary>
        private static List<Point> Track(params double[] xy)
        {
            List<Point> track = new List<Point>();
            for (int i = 0; i < xy.Length; i += 2)
            {
                track.Add(new Point(xy[i], xy[i + 1]));
            }
            return track;
        }

        /// <summary>
        /// Points every 10 degrees, both ends included, on a circle of radius 100 about (200, 200).
        /// For example, Arc(0, 320) gives 33 points and leaves a 40 degree gap.
        /// </summary>
        private static List<Point> Arc(double fromDegrees, double toDegrees)
        {
            List<Point> track = new List<Point>();
            for (double d = fromDegrees; d <= toDegrees; d += 10)
            {
                double r = d * Math.PI / 180;
                track.Add(new Point(200 + 100 * Math.Cos(r), 200 + 100 * Math.Sin(r)));
            }
            return track;
        }

        [Fact]
        public void LassoThatCrossesItselfGivesTheEnclosedPoints()
        {
            // Out to the right, round a square, and back across the first step.
            List<Point> track = Track(0, 50, 100, 50, 100, 100, 50, 100, 50, 0);
            int first = 0;
            int last = 0;

            Assert.True(PointCalculator.IsCrossCircle(track, ref first, ref last));
            // first is the end of the first crossing step and last the start of the second, which
            // is how the next call picks its four points.
            Assert.Equal(1, first);
            Assert.Equal(3, last);
            bool flag;
            Point cross = PointCalculator.GetCrossPoint(track[first - 1], track[first], track[last], track[last + 1], out flag);
            Assert.True(flag);
            Assert.Equal(new Point(50, 50), cross);
        }

        [Fact]
        public void OpenStrokeDoesNotCross()
        {
            int first = 0;
            int last = 0;
            Assert.False(PointCalculator.IsCrossCircle(Arc(0, 300), ref first, ref last));
        }

        [Fact]
        public void ParallelLinesGiveTheMidpointOfTheirEnds()
        {
            bool flag;
            Point cross = PointCalculator.GetCrossPoint(new Point(0, 0), new Point(10, 0), new Point(0, 20), new Point(30, 20), out flag);
            Assert.False(flag);
            // There is no crossing, so the result is the midpoint of the second ends: ((10 + 30) /
            // 2, (0 + 20) / 2) = (20, 10).
            Assert.Equal(new Point(20, 10), cross);
        }

        [Theory]
        [InlineData(0, 320, true)]
        [InlineData(0, 180, false)]
        public void NearlyClosedStrokeIsACircle(double fromDegrees, double toDegrees, bool expected)
        {
            Assert.Equal(expected, PointCalculator.IsNearCircle(Arc(fromDegrees, toDegrees)));
        }

        [Fact]
        public void MinRectHoldsEveryPoint()
        {
            MyRect rect = PointCalculator.FindMinRect(Track(30, 40, 10, 90, 70, 20));
            // left and top are the smallest x and y (10 and 20), and right and bottom the largest
            // (70 and 90), taken from different points.
            Assert.Equal(new[] { 10.0, 20, 70, 90 }, new[] { rect.left, rect.top, rect.right, rect.bottom });
        }

        /// <summary>
        /// angle and relativeAngles as the touch handler collects them for a track.
        /// </summary>
        private static bool IsRectangle(List<Point> track)
        {
            List<double> angle = new List<double>();
            List<double> relativeAngles = new List<double>();
            for (int i = 1; i < track.Count; i++)
            {
                Point p = track[i];
                angle.Add(p.X != track[0].X ? Math.Atan((p.Y - track[0].Y) / (p.X - track[0].X)) : 1.57);
                if (p.X != track[i - 1].X)
                {
                    double a = Math.Atan((p.Y - track[i - 1].Y) / (p.X - track[i - 1].X));
                    // Negative step angles are raised by 3.14 into 0 to 3.14. A flat step after
                    // one above 1.57 is raised too, so it reads as 3.14 rather than 0.
                    if (a < 0)
                        a += 3.14;
                    else if (a == 0 && relativeAngles.Count > 0 && relativeAngles.Last() > 1.57)
                        a += 3.14;
                    relativeAngles.Add(a);
                }
                else
                {
                    angle.Add(1.57);
                }
            }
            return PointCalculator.IsRectangle(angle, relativeAngles, track);
        }

        private static List<Point> Line(Point from, Point to, int steps)
        {
            // Returns steps points from just past from up to to, leaving from out so segments
            // chain without repeats.
            return Enumerable.Range(1, steps).Select(i => from + (to - from) * i / steps).ToList();
        }

        [Fact]
        public void TwoSidesOfARectangleAreARectangle()
        {
            // Left along the top, then down the side.
            List<Point> track = new List<Point> { new Point(400, 100) };
            // The one-unit offsets keep every step's X changing, so each step gets a slope: about
            // 3.14 along the top and about 1.57 down the side.
            track.AddRange(Line(new Point(400, 100), new Point(100, 101), 15));
            track.AddRange(Line(new Point(100, 101), new Point(101, 300), 15));
            Assert.True(IsRectangle(track));
        }

        [Fact]
        public void DiagonalStrokeIsNotARectangle()
        {
            List<Point> track = new List<Point> { new Point(100, 100) };
            // Every step has slope 2/3, so every step angle is about 0.59.
            track.AddRange(Line(new Point(100, 100), new Point(400, 300), 30));
            Assert.False(IsRectangle(track));
        }
    }
}
