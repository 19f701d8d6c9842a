/*
 * Builds and starts WPF animations that show or hide a window and make cards appear, using eased
 * key frames or plain linear animations. The three public entry points each create a Storyboard,
 * fill it through the helper methods below, hook Completed to log and run the optional callback,
 * and then call Begin. The helpers only add a targeted animation to the storyboard they are given,
 * so nothing runs until the caller begins it. All times are in milliseconds.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using TransferStation.Models;

namespace DalleDex.Common
{
    internal class Animation
    {
        private const int NUM_TWO = 2;
        /// <summary>
        /// Animates the pPostion property, the window's clip rectangle and its opacity together;
        /// oTo == 0 selects the hide variant. Example with time = 200: when showing, the position
        /// runs 400 ms while clip and opacity take 100 ms; when hiding, the position takes 100 ms
        /// and clip and opacity take 400 ms. The clip animation is started directly on the geometry
        /// rather than inside the storyboard, so Completed, and with it loadCompleted, fires
        /// without waiting for the clip.
        /// </summary>
        public static void ShowHideAnimation(double time, double pFrom, double pTo, double oFrom, double oTo,
            Window window,
            PropertyPath pPostion, PropertyPath pOpacity, Action loadCompleted = null)
        {
            Logger.Debug($"ShowHideAnimation Start");
            Storyboard story = new Storyboard();
            double opacityTime = 2 * time;
            double geometryTime = time / 2.0;
            if (oTo == 0)
            {
                opacityTime = time / 2.0;
                geometryTime = time * 2;
            }
            // FillBehavior.Stop is requested, so once this animation ends the position goes back
            // to its non-animated value.
            DoubleKeyAnimation(story, window, pFrom, pTo, opacityTime, pPostion, true);
            // A rectangle at y = -Height lies wholly above the window and so hides it; animating
            // from there to (0,0) reveals the window from the top, and the hide case swaps the two
            // rectangles.
            Rect rect1 = new Rect(0, -window.Height, window.Width, window.Height);
            Rect rect2 = new Rect(0, 0, window.Width, window.Height);
            if (oTo == 0)
            {
                rect1 = new Rect(0, 0, window.Width, window.Height);
                rect2 = new Rect(0, -window.Height, window.Width, window.Height);
            }
            // The clip must be set before BeginAnimation below, because that call goes through
            // window.Clip.
            window.Clip = new RectangleGeometry { Rect = rect1 };
            RectAnimationUsingKeyFrames anim2 = RectKeyAnimation(rect1, rect2, geometryTime);
            DoubleAnimationByPropertyPath(story, geometryTime, oFrom, oTo, window, pOpacity);
            story.Completed += (s, a) =>
            {
                Logger.Debug("ShowHideAnimation is completed");
                loadCompleted?.Invoke();
            };
            window.Clip?.BeginAnimation(RectangleGeometry.RectProperty, anim2);
            story.Begin();
        }
        /// <summary>
        /// Grows the given property from 0 to `to`; because FillBehavior.Stop is used, the property
        /// goes back to its own value after the animation instead of holding `to`.
        /// </summary>
        public static void CardSizeShowAimation(double time, double to, UIElement element,
            PropertyPath propertyPath, Action loadCompleted = null)
        {
            Logger.Debug($"CardSizeShowAimation enter");
            Storyboard story = new Storyboard();
            DoubleAnimationByPropertyPath(story, time, 0, to, element, propertyPath, true);
            story.Completed += (s, a) =>
            {
                Logger.Debug("CardSizeShowAimation is completed");
                loadCompleted?.Invoke();
            };
            story.Begin();
        }
        /// <summary>
        /// Scales the element from half size to full size while fading its opacity from 0 to 1.
        /// Both animations share one storyboard, so they start together and report completion once.
        /// </summary>
        public static void CardShowAimation(double time, UIElement element, PropertyPath pOpacity, Action loadCompleted = null)
        {
            Logger.Debug($"CardShowAimation enter");
            Storyboard story = new Storyboard();
            ScaleAnimation(story, time, 0.5, 1, element);
            DoubleAnimationByPropertyPath(story, time, 0, 1, element, pOpacity);
            story.Completed += (s, a) =>
            {
                Logger.Debug("CardShowAimation is completed");
                loadCompleted?.Invoke();
            };
            story.Begin();
        }

        /// <summary>
        /// Returns an animation the caller must start itself. The second frame's KeySpline(0.2, 0,
        /// 0.2, 1) shapes the move from rect to rectAfter into a curve that starts slowly, speeds
        /// up and settles gently.
        /// </summary>
        public static RectAnimationUsingKeyFrames RectKeyAnimation(Rect rect, Rect rectAfter, double time)
        {
            Logger.Debug($"RectKeyAnimation enter");
            RectAnimationUsingKeyFrames anim = new RectAnimationUsingKeyFrames();
            SplineRectKeyFrame keyFrame1 = new SplineRectKeyFrame()
            {
                Value = rect,
                KeyTime = TimeSpan.FromMilliseconds(0),
                KeySpline = new KeySpline(0.2, 0, 0.2, 1)
            };
            SplineRectKeyFrame keyFrame2 = new SplineRectKeyFrame()
            {
                Value = rectAfter,
                KeyTime = TimeSpan.FromMilliseconds(time),
                KeySpline = new KeySpline(0.2, 0, 0.2, 1)
            };
            anim.KeyFrames.Add(keyFrame1);
            anim.KeyFrames.Add(keyFrame2);
            return anim;
        }

        /// <summary>
        /// Adds a two-frame eased animation from `from` at 0 ms to `to` at `time` ms, using the
        /// same spline as RectKeyAnimation. By default the final value is held after the end;
        /// isFillBehaviorStop lets it go back instead.
        /// </summary>
        public static void DoubleKeyAnimation(Storyboard story, UIElement element,
            double from, double to, double time, PropertyPath pPostion, bool isFillBehaviorStop = false)
        {
            Logger.Debug($"DoubleKeyAnimation from : {from} to : {to}");
            DoubleAnimationUsingKeyFrames anim1 = new DoubleAnimationUsingKeyFrames();
            SplineDoubleKeyFrame keyFrame1 = new SplineDoubleKeyFrame()
            {
                Value= from,
                KeyTime = TimeSpan.FromMilliseconds(0),
                KeySpline = new KeySpline(0.2, 0,0.2, 1)
            };
            SplineDoubleKeyFrame keyFrame2 = new SplineDoubleKeyFrame()
            {
                Value = to,
                KeyTime = TimeSpan.FromMilliseconds(time),
                KeySpline = new KeySpline(0.2, 0, 0.2, 1)
            };
            anim1.KeyFrames.Add(keyFrame1);
            anim1.KeyFrames.Add(keyFrame2);
            if (isFillBehaviorStop)
            {
                anim1.FillBehavior = FillBehavior.Stop;
            }
            Storyboard.SetTarget(anim1, element);
            Storyboard.SetTargetProperty(anim1, pPostion);
            story.Children.Add(anim1);
        }

        /// <summary>
        /// Replaces any existing RenderTransform with a ScaleTransform centred on the element, then
        /// adds separate ScaleX and ScaleY animations. These run linearly over the same duration.
        /// </summary>
        public static void ScaleAnimation(Storyboard story, double time, double from, double to, UIElement element)
        {
            DoubleAnimation anim1 = new DoubleAnimation(from, to, new Duration(TimeSpan.FromMilliseconds(time)));
            element.RenderTransform = new ScaleTransform();
            element.RenderTransformOrigin = new Point(0.5, 0.5);
            anim1.FillBehavior = FillBehavior.Stop;
            Storyboard.SetTarget(anim1, element);
            Storyboard.SetTargetProperty(anim1, new PropertyPath("RenderTransform.ScaleX"));
            story.Children.Add(anim1);

            DoubleAnimation anim2 = new DoubleAnimation(from, to, new Duration(TimeSpan.FromMilliseconds(time)));
            element.RenderTransform = new ScaleTransform();
            element.RenderTransformOrigin = new Point(0.5, 0.5);
            Storyboard.SetTarget(anim2, element);
            Storyboard.SetTargetProperty(anim2, new PropertyPath("RenderTransform.ScaleY"));
            story.Children.Add(anim2);
        }
        /// <summary>
        /// Linear counterpart of DoubleKeyAnimation: the value moves at a constant rate with no
        /// spline.
        /// </summary>
        public static void DoubleAnimationByPropertyPath(Storyboard story, double time, double from, double to,
            UIElement element, PropertyPath propertyPath, bool isFillBehaviorStop = false)
        {
            DoubleAnimation anim = new DoubleAnimation()
            {
                From = from,
                To = to,
                Duration = TimeSpan.FromMilliseconds(time)
            };
            if (isFillBehaviorStop)
            {
                anim.FillBehavior = FillBehavior.Stop;
            }
            Storyboard.SetTarget(anim, element);
            Storyboard.SetTargetProperty(anim, propertyPath);
            story.Children.Add(anim);
        }
        /// <summary>
        /// Animates a Thickness property such as Margin linearly from `from` to `to`.
        /// </summary>
        public static void MarginAnimation(Storyboard story, double time, Thickness from, Thickness to,
            UIElement element, PropertyPath propertyPath, bool isFillBehaviorStop = false)
        {
            ThicknessAnimation anim = new ThicknessAnimation();
            anim.From = from;
            anim.To = to;
            anim.Duration = TimeSpan.FromMilliseconds(time);
            if (isFillBehaviorStop)
            {
                anim.FillBehavior = FillBehavior.Stop;
            }
            Storyboard.SetTarget(anim, element);
            Storyboard.SetTargetProperty(anim, propertyPath);
            story.Children.Add(anim);
        }
        /// <summary>
        /// Eased version of MarginAnimation, using the same spline and two-frame layout as
        /// DoubleKeyAnimation.
        /// </summary>
        public static void MarginAnimationUsingKey(Storyboard story, double time, Thickness from, Thickness to,
            UIElement element, PropertyPath propertyPath, bool isFillBehaviorStop = false)
        {
            ThicknessAnimationUsingKeyFrames anim1 = new ThicknessAnimationUsingKeyFrames();
            SplineThicknessKeyFrame keyFrame1 = new SplineThicknessKeyFrame()
            {
                Value = from,
                KeyTime = TimeSpan.FromMilliseconds(0),
                KeySpline = new KeySpline(0.2, 0, 0.2, 1)
            };
            SplineThicknessKeyFrame keyFrame2 = new SplineThicknessKeyFrame()
            {
                Value = to,
                KeyTime = TimeSpan.FromMilliseconds(time),
                KeySpline = new KeySpline(0.2, 0, 0.2, 1)
            };
            anim1.KeyFrames.Add(keyFrame1);
            anim1.KeyFrames.Add(keyFrame2);
            if (isFillBehaviorStop)
            {
                anim1.FillBehavior = FillBehavior.Stop;
            }
            Storyboard.SetTarget(anim1, element);
            Storyboard.SetTargetProperty(anim1, propertyPath);
            story.Children.Add(anim1);
        }

        /// <summary>
        /// Replaces the element's RenderTransform with a RotateTransform around its centre and
        /// animates its Angle, in degrees, with easing. Any earlier transform on the element is
        /// discarded.
        /// </summary>
        public static void RotateAnimationUsingKey(Storyboard story, double time, double from, double to, UIElement element)
        {
            RotateTransform transform = new RotateTransform();
            element.RenderTransform = transform;
            element.RenderTransformOrigin = new Point(0.5, 0.5);
            DoubleKeyAnimation(story, element, from, to, time, new PropertyPath("RenderTransform.Angle"));
        }

        /// <summary>
        /// Same setup as RotateAnimationUsingKey, but the angle changes at a constant rate.
        /// </summary>
        public static void RotateAnimation(Storyboard story, double time, double from, double to, UIElement element)
        {
            RotateTransform transform = new RotateTransform();
            element.RenderTransform = transform;
            element.RenderTransformOrigin = new Point(0.5, 0.5);
            DoubleAnimation anim = new DoubleAnimation(from, to, new Duration(TimeSpan.FromMilliseconds(time)));
            Storyboard.SetTarget(anim, element);
            Storyboard.SetTargetProperty(anim, new PropertyPath("RenderTransform.Angle"));
            story.Children.Add(anim);
        }


    }
}
