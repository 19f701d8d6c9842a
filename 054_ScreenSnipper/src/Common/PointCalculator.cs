using System;
using System.Collections.Generic;
using System.Windows;

namespace ScreenSnipper.Common
{
    /// <summary>
    /// Bounding rectangle of a track, in the track's own units.
    /// </summary>
    public struct MyRect
    {
        public double left;
        public double top;
        public double right;
        public double bottom;
    }

    /// <summary>
    /// Geometry of a drawn track: the loop it closes, whether it nearly closes, whether it is two
    /// sides of a rectangle, and the rectangle around it.
    /// </summary>
    public class PointCalculator
    {
        /// <summary>
        /// Distance in pixels, on each axis, within which two points count as the same place.
        /// </summary>
        private const int NEAR_DISTANCE = 30;

        /// <summary>
        /// How far, in radians, a step may lean off an axis and still run along it.
        /// </summary>
        private const double AXIS_TOLERANCE = Math.PI / 8;

        /// <summary>
        /// Share of the steps that may run off the two sides of a rectangle.
        /// </summary>
        private const double OFF_SIDE_SHARE = 0.2;

        /// <summary>
        /// The line from the first to the last point must lean at least this far from both axes,
        /// so that both sides of the rectangle have a length.
        /// </summary>
        private const double MIN_DIAGONAL = Math.PI / 12;

        private const int MIN_RECTANGLE_STEPS = 10;

        public static bool IsNearPoints(int x1, int y1, int x2, int y2)
        {
            return Math.Abs(x1 - x2) <= NEAR_DISTANCE && Math.Abs(y1 - y2) <= NEAR_DISTANCE;
        }

        /// <summary>
        /// Looks for the first step of the track that crosses an earlier, not adjacent step. On a
        /// crossing, first and last are the indexes of the points enclosed between the two steps:
        /// the earlier step ends at first, the later one starts at last.
        /// </summary>
        public static bool IsCrossCircle(IList<Point> track, ref int first, ref int last)
        {
            for (int k = 2; k < track.Count - 1; k++)
            {
                for (int m = 0; m < k - 1; m++)
                {
                    if (IsSegmentsCross(track[m], track[m + 1], track[k], track[k + 1]))
                    {
                        first = m + 1;
                        last = k;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// The track nearly closes: its ends are nearer to each other than half the shorter side
        /// of the rectangle around it.
        /// </summary>
        public static bool IsNearCircle(IList<Point> track)
        {
            if (track.Count < 3)
            {
                return false;
            }
            MyRect rect = FindMinRect(track);
            double shortSide = Math.Min(rect.right - rect.left, rect.bottom - rect.top);
            Vector gap = track[track.Count - 1] - track[0];
            return gap.Length < shortSide / 2;
        }

        /// <summary>
        /// Where the line through a1 and a2 meets the line through b1 and b2. Parallel lines set
        /// flag to false and give the point halfway between a2 and b2.
        /// </summary>
        public static Point GetCrossPoint(Point a1, Point a2, Point b1, Point b2, out bool flag)
        {
            Vector a = a2 - a1;
            Vector b = b2 - b1;
            double denominator = Vector.CrossProduct(a, b);
            if (denominator == 0)
            {
                flag = false;
                return new Point((a2.X + b2.X) / 2, (a2.Y + b2.Y) / 2);
            }
            flag = true;
            double t = Vector.CrossProduct(b1 - a1, b) / denominator;
            return a1 + t * a;
        }

        public static MyRect FindMinRect(IList<Point> track)
        {
            MyRect rect = new MyRect();
            if (track.Count == 0)
            {
                return rect;
            }
            rect.left = rect.right = track[0].X;
            rect.top = rect.bottom = track[0].Y;
            foreach (Point point in track)
            {
                rect.left = Math.Min(rect.left, point.X);
                rect.right = Math.Max(rect.right, point.X);
                rect.top = Math.Min(rect.top, point.Y);
                rect.bottom = Math.Max(rect.bottom, point.Y);
            }
            return rect;
        }

        /// <summary>
        /// Two sides of a rectangle drawn in one stroke: the steps (relativeAngles, folded into
        /// [0, π)) first run along one axis and then along the other, the angles seen from the start
        /// point (angle) stay on one side of it, and the ends lie on a diagonal.
        /// </summary>
        public static bool IsRectangle(List<double> angle, List<double> relativeAngles, IList<Point> track)
        {
            int count = relativeAngles.Count;
            if (count < MIN_RECTANGLE_STEPS || track.Count < 2)
            {
                return false;
            }
            // horizontalBefore[i]: horizontal steps among the first i.
            int[] horizontalBefore = new int[count + 1];
            int[] verticalBefore = new int[count + 1];
            for (int i = 0; i < count; i++)
            {
                double a = relativeAngles[i];
                bool horizontal = a < AXIS_TOLERANCE || Math.Abs(a - Math.PI) < AXIS_TOLERANCE;
                bool vertical = Math.Abs(a - Math.PI / 2) < AXIS_TOLERANCE;
                horizontalBefore[i + 1] = horizontalBefore[i] + (horizontal ? 1 : 0);
                verticalBefore[i + 1] = verticalBefore[i] + (vertical ? 1 : 0);
            }
            int fewestOffSide = count;
            for (int split = 1; split < count; split++)
            {
                int afterSplit = count - split;
                int horizontalThenVertical = (split - horizontalBefore[split]) + (afterSplit - (verticalBefore[count] - verticalBefore[split]));
                int verticalThenHorizontal = (split - verticalBefore[split]) + (afterSplit - (horizontalBefore[count] - horizontalBefore[split]));
                fewestOffSide = Math.Min(fewestOffSide, Math.Min(horizontalThenVertical, verticalThenHorizontal));
            }
            if (fewestOffSide > count * OFF_SIDE_SHARE)
            {
                return false;
            }

            bool hasPositive = false;
            bool hasNegative = false;
            foreach (double a in angle)
            {
                // Angles along an axis (the caller puts 1.57 for a vertical step) have no side.
                if (Math.Abs(a) > AXIS_TOLERANCE && Math.Abs(a) < Math.PI / 2 - AXIS_TOLERANCE)
                {
                    hasPositive |= a > 0;
                    hasNegative |= a < 0;
                }
            }
            if (hasPositive && hasNegative)
            {
                return false;
            }

            Vector diagonal = track[track.Count - 1] - track[0];
            double lean = Math.Atan2(Math.Abs(diagonal.Y), Math.Abs(diagonal.X));
            return lean > MIN_DIAGONAL && lean < Math.PI / 2 - MIN_DIAGONAL;
        }

        private static bool IsSegmentsCross(Point p1, Point p2, Point q1, Point q2)
        {
            double d1 = Vector.CrossProduct(p2 - p1, q1 - p1);
            double d2 = Vector.CrossProduct(p2 - p1, q2 - p1);
            double d3 = Vector.CrossProduct(q2 - q1, p1 - q1);
            double d4 = Vector.CrossProduct(q2 - q1, p2 - q1);
            return ((d1 > 0 && d2 < 0) || (d1 < 0 && d2 > 0)) && ((d3 > 0 && d4 < 0) || (d3 < 0 && d4 > 0));
        }
    }
}
