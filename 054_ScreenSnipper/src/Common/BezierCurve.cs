/*
 * Samples interior points of a quadratic Bezier curve set by three WPF points and returns them as
 * a PointCollection ordered from near the end point back toward the start.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace ScreenSnipper.Common
{
    public class BezierCurve
    {
        private Point startPoint;
        private Point controlPoint;
        private Point endPoint;
        public BezierCurve(Point start, Point control,Point end)
        {
            this.startPoint = start;
            this.controlPoint = control;
            this.endPoint = end;
        }
        private Point CalculateBezierPointForQuadratic(float ratio)
        {
            Point p;
            p = new Point();
            // This is the standard quadratic form (1-t)^2·P0 + 2t(1-t)·P1 + t^2·P2, with ratio as
            // t and the local t holding 1-t, so ratio 0 gives the start and 1 the end.
            float t = 1 - ratio;
            p.X = t * t * startPoint.X + 2 * ratio * t * controlPoint.X + ratio * ratio * endPoint.X;
            p.Y = t * t * startPoint.Y + 2 * ratio * t * controlPoint.Y + ratio * ratio * endPoint.Y;
            return p;
        }

        public PointCollection GetBezierCurve()
        {

            // There is one sample per 20 units of Manhattan distance, truncated. Start (0,0) and
            // end (100,0) give 5 points at ratios 5/6 down to 1/6, so both endpoints are left out.
            // Distances under 20 give an empty collection.
            int count = (int)(Math.Abs(startPoint.X - endPoint.X) + Math.Abs(startPoint.Y - endPoint.Y))/20;

            PointCollection mPointCollection = new PointCollection(count);
           
            for (float i = count; i >= 1; i--)
            {
                Point p = CalculateBezierPointForQuadratic(i / (count + 1));
                mPointCollection.Add(p);
            }
            return mPointCollection;
        }
    }
}
