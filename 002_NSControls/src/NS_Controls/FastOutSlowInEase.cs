/*
 * Easing function for WPF animations that shapes progress with a quadratic Bézier curve built from
 * two control points, Pt1 and Pt2. Each point is checked to lie within the unit square.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace NS_Controls
{
    /// <summary>
    /// https://developer.android.com/reference/android/support/transition/FastOutSlowInInterpolator
    /// </summary>
    public class FastOutSlowInEase : EasingFunctionBase
    {
        public static readonly DependencyProperty Pt1Property
             = DependencyProperty.Register(
                        "Pt1", typeof(Point), typeof(FastOutSlowInEase),
                        new UIPropertyMetadata(new Point(0.4, 0)), ValidatePoint);

        public static readonly DependencyProperty Pt2Property
        = DependencyProperty.Register(
                   "Pt2", typeof(Point), typeof(FastOutSlowInEase),
                   new UIPropertyMetadata(new Point(0.2, 1)), ValidatePoint);

        static FastOutSlowInEase()
        { }

        /// <summary>
        /// Freezable requires this factory so WPF can clone and freeze the easing object.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new FastOutSlowInEase();
        }

        protected override double EaseInCore(double normalizedTime)
        {
            if (normalizedTime.Equals(1))
            {
                return 1;
            }

            return calculate((Point)GetValue(Pt1Property), (Point)GetValue(Pt2Property), normalizedTime / 1);
        }

        private static bool ValidatePoint(object value)
        {
            var pt = (Point)value;

            // Returning false makes WPF reject the value with an exception, so both coordinates
            // must stay within 0 to 1.
            if (pt.X >= 0 && pt.X <= 1 &&
             pt.Y >= 0 && pt.Y <= 1)
            {
                return true;
            }

            return false;
        }


        private double calculate(Point point1, Point point2, double x)
        {
            var start = new Point(1, 1);
            // Only the Y coordinates enter the result: t squared times Pt1.Y, plus 2tx times
            // Pt2.Y, plus x squared. With the defaults and x = 0.5 this gives 0 + 0.5 + 0.25 =
            // 0.75.
            double t = 1 - x;


            return Math.Pow(t, 2) * Math.Pow(x, 0) * point1.Y +
                    2 * Math.Pow(t, 1) * Math.Pow(x, 1) * point2.Y +
                    Math.Pow(t, 0) * Math.Pow(x, 2) * start.Y;
        }
    }
}
