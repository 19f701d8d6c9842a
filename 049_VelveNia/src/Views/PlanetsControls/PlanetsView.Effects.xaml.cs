/*
 * Builds and runs the WPF storyboard animations of PlanetsView: the load scale-and-fade and
 * fade-out removal of each PlanetVM placed on a Canvas, a pulse of ellipse3, and a rotation of
 * ComputerLightEffect, plus layout helpers for text direction and label height. The load animation
 * and its completion handler both call ResetPlantRenderTrans, which moves any render-transform
 * offset into Canvas.Left/Top and then clears the transform, so a planet ends with no transform.
 * Callers pass completion callbacks that run when a storyboard finishes, because Begin returns at
 * once. CheckAnimationLegal and GetParentObject are helpers for callers to check or find a planet
 * before animating it.
 */
using System;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Interop;

using System.Windows.Media;
using SolvaZaClientW;
using BelvaRel.Controls;
using VelveNia.Common;
using VelveNia.Common.Util;
using VelveNia.CSFramework;
using VelveNia.Modules.SuperDevice.ViewModel;
using VelveNia.Common.ExternalInterface;
using VelveNia.Common.Native;
using VelveNia.Common.Enum;
using BelvaRel.Util;
using BelvaRel;
using VelveNia.Commonlibrary.Native;
using BelvaRel.ExternInterface;
using VelveNia.Modules.SuperDevice.Native;
using BelvaRel.Common;

namespace VelveNia.Views.PlanetsControls
{
    /// <summary>
    /// PlanetsView.xaml 的交互逻辑
    /// </summary>
    public partial class PlanetsView
    {
        /// <summary>
        /// These lock objects are static, so one instance of each is shared by every PlanetsView.
        /// </summary>
        private static object updateStatus = new object();

        private static readonly object pursueAniLocker = new object();

        private static object listObj = new object();

        /// <summary>
        /// Rotates the light effect from 0 to the negated angle in one second; for endAngle 90 it
        /// turns to -90. Every call starts again from 0, not from the current angle.
        /// </summary>
        private void BeginLightRotateAnimation(double endAngle)
        {
            ComputerLightEffect.Visibility = System.Windows.Visibility.Visible;
            ComputerLightEffect.Opacity = 1;

            var rotateAnimation = new DoubleAnimation { From = 0, To = 0 - endAngle, Duration = TimeSpan.FromSeconds(1) };
            Storyboard.SetTarget(rotateAnimation, ComputerLightEffect);
            // The path needs ComputerLightEffect.RenderTransform to be a TransformGroup whose
            // third child is a RotateTransform; otherwise the storyboard cannot resolve its target
            // when Begin runs.
            Storyboard.SetTargetProperty(rotateAnimation, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[2].(RotateTransform.Angle)"));

            //讲动画添加到一个故事板
            var mainStoryboard = new Storyboard();
            mainStoryboard.Children.Add(rotateAnimation);

            //播放动画
            mainStoryboard.Begin();
        }

        /// <summary>
        /// Rejects NaN, both infinities and exactly double.MaxValue or double.MinValue; any other
        /// value passes, including 0 and negative numbers.
        /// </summary>
        private bool CheckParamIsLegal(double param)
        {
            if (Double.IsNaN(param) || param == Double.NegativeInfinity || param == Double.PositiveInfinity
                    || param == Double.MaxValue || param == Double.MinValue)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Runs the checks in order and stops at the first failure, logging it; a null planet is
        /// logged as an error and the other failures as debug.
        /// </summary>
        private bool CheckAnimationLegal(PlanetVM planet)
        {
            if (planet == null)
            {
                Logger.Error("Planets is null", "CheckAnimationLegal");
                return false;
            }
            if (!CheckParamIsLegal(planet.PlantCurrentAngle))
            {
                Logger.Debug("PlanetsView current angle is illegal", "CheckAnimationLegal");
                return false;
            }
            // Canvas.Left defaults to NaN in WPF, so a planet with no Left set fails here; the
            // same holds for Top below.
            if (!CheckParamIsLegal(Canvas.GetLeft(planet)))
            {
                Logger.Debug("PlanetsView GetLeft is illegal", "CheckAnimationLegal");
                return false;
            }
            if (!CheckParamIsLegal(Canvas.GetTop(planet)))
            {
                Logger.Debug("PlanetsView GetTop is illegal", "CheckAnimationLegal");
                return false;
            }
            if (!CheckParamIsLegal(planet.Radius))
            {
                Logger.Debug("PlanetsView Radius is illegal", "CheckAnimationLegal");
                return false;
            }
            return true;
        }


        /// <summary>
        /// Walks up the visual tree from the parent of obj, so obj itself is never tested. It
        /// returns the first PlanetVM whose Name equals name, or the nearest PlanetVM of any name
        /// when name is null or empty, and null once it passes the root.
        /// </summary>
        public PlanetVM GetParentObject(DependencyObject obj, string name)
        {
            obj = VisualTreeHelper.GetParent(obj);
            while (obj != null)
            {
                if (obj is PlanetVM && (((PlanetVM)obj).Name == name || String.IsNullOrEmpty(name)))
                    return (PlanetVM)obj;

                obj = VisualTreeHelper.GetParent(obj);
            }

            return null;
        }


        /// <summary>
        /// Grows the planet from SCALE_MID to full size in two 250 ms key-frame stages on ScaleX
        /// and ScaleY while fading it in from 0 to 1 over the same 500 ms, then runs loadCompleted.
        /// </summary>
        private void BeginPlantLoadAnimation(PlanetVM planet, Action loadCompleted = null)
        {
            Logger.Debug("PlanetsView Enter BeginPlantLoadAnimation", "BeginPlantLoadAnimation");

            // Moving any earlier transform offset into Canvas.Left/Top first keeps the planet
            // where it was shown before the fresh ScaleTransform below replaces that transform.
            ResetPlantRenderTrans(planet);

            planet.RenderTransform = new ScaleTransform();
            // An origin of 0.5, 0.5 scales about the element's centre, so its Canvas position does
            // not seem to move while it scales.
            planet.RenderTransformOrigin = new Point(0.5, 0.5);

            DoubleAnimationUsingKeyFrames scaleAnimationX = GetKeyFrame(planet, true, true);
            DoubleAnimationUsingKeyFrames scaleAnimationY = GetKeyFrame(planet, false, true);
            DoubleAnimationUsingKeyFrames scaleAnimationX2 = GetKeyFrame(planet, true, false);
            DoubleAnimationUsingKeyFrames scaleAnimationY2 = GetKeyFrame(planet, false, false);

            // 透明度变为1
            var opaqueAnimation = new DoubleAnimation
            {
                From = 0,
                To = 1,
                Duration = TimeSpan.FromSeconds(0.5)
            };
            Storyboard.SetTarget(opaqueAnimation, planet);
            Storyboard.SetTargetProperty(opaqueAnimation, new PropertyPath(OpacityProperty));

            var mainStoryboard = new Storyboard();
            mainStoryboard.Children.Add(scaleAnimationX);
            mainStoryboard.Children.Add(scaleAnimationY);
            mainStoryboard.Children.Add(scaleAnimationX2);
            mainStoryboard.Children.Add(scaleAnimationY2);
            mainStoryboard.Children.Add(opaqueAnimation);


            mainStoryboard.Completed += (sender, e) =>
            {
                Logger.Debug("Planets BeginPlantLoadAnimation is completed", "BeginPlantLoadAnimation");
                // The transform is cleared only when the planet is neither off-connecting nor
                // modifying. A ScaleTransform at scale 1 has a zero offset, so the Canvas position
                // stays the same. loadCompleted runs in both cases.
                if (!planet.IsOffConnecting && !planet.IsModifying)
                {
                    ResetPlantRenderTrans(planet);
                }
                loadCompleted?.Invoke();
            };

            mainStoryboard.Begin();
        }


        /// <summary>
        /// Builds one scale key-frame animation with two spline frames, SCALE_MID then 1. With
        /// isFirst true the frames fall at 0 ms and 250 ms; with isFirst false they fall at 250 ms
        /// and 500 ms, so between 0 and 250 ms the value moves from its base value toward
        /// SCALE_MID.
        /// </summary>
        private DoubleAnimationUsingKeyFrames GetKeyFrame(PlanetVM planet, bool isScaleX = true, bool isFirst = true)
        {
            Logger.Debug("PlanetsView Enter GetKeyFrame", "GetKeyFrame");
            DoubleAnimationUsingKeyFrames scaleAnimation = new DoubleAnimationUsingKeyFrames();

            int timeBetween = isFirst == true ? 0 : 250;
            // This evaluates to 500; the second stage ends 250 ms after the first one.
            int timeNext = isFirst == true ? 250 : Convert.ToInt32(250 + 250);

            //操作动画，通过关键帧
            SplineDoubleKeyFrame scaleKeyNoFoundButton1 = new SplineDoubleKeyFrame
            {
                Value = SCALE_MID,
                KeyTime = TimeSpan.FromMilliseconds(timeBetween),
                KeySpline = new KeySpline(0.20, 0.00, 0.20, 1.00)
            };

            SplineDoubleKeyFrame scaleKey2 = new SplineDoubleKeyFrame
            {
                Value = 1,
                KeyTime = TimeSpan.FromMilliseconds(timeNext),
                KeySpline = new KeySpline(0.20, 0.00, 0.20, 1.00)
            };

            scaleAnimation.KeyFrames.Add(scaleKeyNoFoundButton1);
            scaleAnimation.KeyFrames.Add(scaleKey2);

            // The target path needs planet.RenderTransform to be a ScaleTransform, which
            // BeginPlantLoadAnimation sets before calling this.
            Storyboard.SetTarget(scaleAnimation, planet);
            //设置动画的路径
            string path = isScaleX == true ? "RenderTransform.ScaleX" : "RenderTransform.ScaleY";
            //操作动画，使用属性格式：”[ 操作类型 ]. [ 操作属性 ]“,其中"[ 操作类型 ]"可省略，对元素的方法执行操作来创建的动画。
            Storyboard.SetTargetProperty(scaleAnimation, new PropertyPath(path));

            return scaleAnimation;
        }

        /// <summary>
        /// Fades the planet from opacity 1 to 0 over one second and then runs removeCompleted. By
        /// default the storyboard holds its end value, so the element stays transparent until
        /// something clears the animation or removes the element.
        /// </summary>
        private void BeginPlantRemoveAnimation(PlanetVM planet, Action removeCompleted = null)
        {
            Logger.Debug("PlanetsView enter BeginPlantRemoveAnimation ", "BeginPlantRemoveAnimation");

            var animationChildObject = new DoubleAnimation
            {
                From = 1,
                To = 0,
                Duration = TimeSpan.FromSeconds(1)
            };

            Storyboard.SetTarget(animationChildObject, planet);
            Storyboard.SetTargetProperty(animationChildObject, new PropertyPath(OpacityProperty));

            var mainStoryboard = new Storyboard();
            mainStoryboard.Children.Add(animationChildObject);

            mainStoryboard.Completed += (sender, e) =>
            {
                Logger.Debug("PlanetsView BeginPlantRemoveAnimation completed", "BeginPlantRemoveAnimation");
                removeCompleted?.Invoke();
            };
            mainStoryboard.Begin();

            // This is logged right after Begin returns, while the fade is still running.
            Logger.Debug("PlanetsView begin BeginPlantRemoveAnimation ", "BeginPlantRemoveAnimation");
        }

        /// <summary>
        /// Pulses ellipse3 about its centre from scale 1 up to FEATURE_SCALE over the first 500 ms
        /// and back to 1 by 1000 ms. The "in" animations cover 0 to 500 ms and the "out" animations
        /// cover 500 to 1000 ms on the same ScaleX and ScaleY.
        /// </summary>
        private void BeginInnerLineFeaturedAnimation(Action featuredCompleted = null)
        {
            try
            {
                ellipse3.RenderTransform = new ScaleTransform();
                ellipse3.RenderTransformOrigin = new Point(0.5, 0.5);

                DoubleAnimationUsingKeyFrames scaleXAnimationIn = new DoubleAnimationUsingKeyFrames();

                SplineDoubleKeyFrame scaleXFrame1In = new SplineDoubleKeyFrame
                {
                    Value = 1,
                    KeyTime = TimeSpan.FromMilliseconds(0),
                    KeySpline = new KeySpline(0.20, 0.00, 0.20, 1.00)
                };

                SplineDoubleKeyFrame scaleXFrame2In = new SplineDoubleKeyFrame
                {
                    Value = FEATURE_SCALE,
                    KeyTime = TimeSpan.FromMilliseconds(500),
                    KeySpline = new KeySpline(0.20, 0.00, 0.20, 1.00)
                };

                scaleXAnimationIn.KeyFrames.Add(scaleXFrame1In);
                scaleXAnimationIn.KeyFrames.Add(scaleXFrame2In);

                Storyboard.SetTarget(scaleXAnimationIn, ellipse3);
                Storyboard.SetTargetProperty(scaleXAnimationIn, new PropertyPath("RenderTransform.ScaleX"));

                DoubleAnimationUsingKeyFrames scaleYAnimationIn = new DoubleAnimationUsingKeyFrames();

                SplineDoubleKeyFrame scaleYFrame1In = new SplineDoubleKeyFrame
                {
                    Value = 1,
                    KeyTime = TimeSpan.FromMilliseconds(0),
                    KeySpline = new KeySpline(0.20, 0.00, 0.20, 1.00)
                };

                SplineDoubleKeyFrame scaleYFrame2In = new SplineDoubleKeyFrame
                {
                    Value = FEATURE_SCALE,
                    KeyTime = TimeSpan.FromMilliseconds(500),
                    KeySpline = new KeySpline(0.20, 0.00, 0.20, 1.00)
                };

                scaleYAnimationIn.KeyFrames.Add(scaleYFrame1In);
                scaleYAnimationIn.KeyFrames.Add(scaleYFrame2In);

                Storyboard.SetTarget(scaleYAnimationIn, ellipse3);
                Storyboard.SetTargetProperty(scaleYAnimationIn, new PropertyPath("RenderTransform.ScaleY"));

                // ------------------------ out ------------------------
                DoubleAnimationUsingKeyFrames scaleXAnimationOut = new DoubleAnimationUsingKeyFrames();

                // The "out" stage starts at FEATURE_SCALE at 500 ms, the value where the "in"
                // stage ends, so the pulse has no jump in the middle.
                SplineDoubleKeyFrame scaleXFrame1Out = new SplineDoubleKeyFrame
                {
                    Value = FEATURE_SCALE,
                    KeyTime = TimeSpan.FromMilliseconds(500),
                    KeySpline = new KeySpline(0.20, 0.00, 0.20, 1.00)
                };

                SplineDoubleKeyFrame scaleXFrame2Out = new SplineDoubleKeyFrame
                {
                    Value = 1,
                    KeyTime = TimeSpan.FromMilliseconds(1000),
                    KeySpline = new KeySpline(0.20, 0.00, 0.20, 1.00)
                };

                scaleXAnimationOut.KeyFrames.Add(scaleXFrame1Out);
                scaleXAnimationOut.KeyFrames.Add(scaleXFrame2Out);

                Storyboard.SetTarget(scaleXAnimationOut, ellipse3);
                Storyboard.SetTargetProperty(scaleXAnimationOut, new PropertyPath("RenderTransform.ScaleX"));

                DoubleAnimationUsingKeyFrames scaleYAnimationOut = new DoubleAnimationUsingKeyFrames();

                SplineDoubleKeyFrame scaleYFrame1Out = new SplineDoubleKeyFrame
                {
                    Value = FEATURE_SCALE,
                    KeyTime = TimeSpan.FromMilliseconds(500),
                    KeySpline = new KeySpline(0.20, 0.00, 0.20, 1.00)
                };

                SplineDoubleKeyFrame scaleYFrame2Out = new SplineDoubleKeyFrame
                {
                    Value = 1,
                    KeyTime = TimeSpan.FromMilliseconds(1000),
                    KeySpline = new KeySpline(0.20, 0.00, 0.20, 1.00)
                };

                scaleYAnimationOut.KeyFrames.Add(scaleYFrame1Out);
                scaleYAnimationOut.KeyFrames.Add(scaleYFrame2Out);

                Storyboard.SetTarget(scaleYAnimationOut, ellipse3);
                Storyboard.SetTargetProperty(scaleYAnimationOut, new PropertyPath("RenderTransform.ScaleY"));

                //讲动画添加到一个故事板
                var mainStoryboard = new Storyboard();
                mainStoryboard.Children.Add(scaleXAnimationIn);
                mainStoryboard.Children.Add(scaleYAnimationIn);
                mainStoryboard.Children.Add(scaleXAnimationOut);
                mainStoryboard.Children.Add(scaleYAnimationOut);

                mainStoryboard.Completed += (sender, e) =>
                {
                    // The callback runs while ellipse3 still has its animated transform; the
                    // transform is cleared afterwards, which drops the held end value.
                    featuredCompleted?.Invoke();
                    ellipse3.RenderTransform = null;
                };

                mainStoryboard.Begin();
            }
            catch (Exception ex)
            {
                // Any exception while the storyboard is built or started is logged and swallowed,
                // and featuredCompleted is then never run.
                Logger.Error("exception:ex.Message=[" + ex.Message + "], ex.StackTrace=[" + ex.StackTrace + "]",
                    "BeginInnerLineFeaturedAnimation");
            }
        }

        /// <summary>
        /// Folds the translation part of an element's render transform into its Canvas position and
        /// removes the transform. For example, Left 100 with a transform OffsetX of 20 becomes Left
        /// 120 with no transform. Scale or rotation in that transform is dropped and not carried
        /// over. renderCount goes up on every call, including calls that return early.
        /// </summary>
        private void ResetPlantRenderTrans(FrameworkElement element)
        {
            this.renderCount++;
            Logger.Debug("Plants enter ResetPlantRenderTrans", "ResetPlantRenderTrans");
            if (element == null)
            {
                Logger.Debug(String.Format("Plants element is null,renderCount=[{0}]", renderCount), "ResetPlantRenderTrans");
                return;
            }

            Transform transform = element.RenderTransform;
            if (transform == null)
            {
                Logger.Debug(String.Format("Plants element\'s RenderTransform is null,renderCount=[{0}]", renderCount), "ResetPlantRenderTrans");
                return;
            }

            // If Left or Top was never set they are NaN, and the sums below stay NaN.
            double elementX = Canvas.GetLeft(element);
            double elementY = Canvas.GetTop(element);

            // transform.Value is the combined matrix, so OffsetX/OffsetY also hold the translation
            // of a TransformGroup.
            double transformX = transform.Value.OffsetX;
            double transformY = transform.Value.OffsetY;

            Logger.Debug(String.Format("elementX=[{0}],elementY=[{1}],OffsetX=[{2}],OffsetY=[{3}]", elementX,
                elementY, transformX, transformY), "ResetPlantRenderTrans");

            element.RenderTransform = null;

            Canvas.SetLeft(element, elementX + transformX);
            Canvas.SetTop(element, elementY + transformY);
            Logger.Debug(String.Format("renderCount=[{0}]", renderCount), "ResetPlantRenderTrans");
        }


        //刷新UI界面左右切换
        public void RefreshUiDirection()
        {
            // The language code is turned into a culture name by replacing underscores with
            // hyphens, so "ar_SA" becomes "ar-SA". An unknown name makes the CultureInfo
            // constructor throw, and that exception is not caught here.
            string lang = CommonTools.GetCurrentLanguage().Replace('_', '-');
            System.Globalization.CultureInfo myCulture = new System.Globalization.CultureInfo(lang, false);
            if (myCulture.TextInfo.IsRightToLeft)
                this.FlowDirection = System.Windows.FlowDirection.RightToLeft;
            else
                this.FlowDirection = System.Windows.FlowDirection.LeftToRight;
        }


        /// <summary>
        /// Picks the height of underContentControl from the rendered height of ExplainLabel, so a
        /// taller label gets a shorter control: up to 20 gives 116, above 20 and below 50 gives 96,
        /// and 50 or more gives 76. For example, a label 35 high gives 96.
        /// </summary>
        private void ExplainLabelSizeChanged(object sender, EventArgs e)
        {
            Logger.Debug("PlanetsView ExplainLabelSizeChanged height:" + ExplainLabel.ActualHeight,
                "ExplainLabelSizeChanged");
            Logger.Debug("PlanetsView underContentControl height:" + this.underContentControl.Height,
                "ExplainLabelSizeChanged");
            if (ExplainLabel.ActualHeight > 20 && ExplainLabel.ActualHeight < 50)
                this.underContentControl.Height = 96;
            else if (ExplainLabel.ActualHeight >= 50)
                this.underContentControl.Height = 76;
            else if (ExplainLabel.ActualHeight <= 20)
                this.underContentControl.Height = 116;
        }
    }
}
