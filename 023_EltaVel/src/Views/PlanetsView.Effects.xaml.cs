/*
 * Drives the visual and audio effects of the planets window in WPF. Storyboards glide a planet
 * back to its point on its orbit, scale and fade planets in and out, pulse the inner ellipse, and
 * rotate or fade the light overlays around the central planet. Every planet animation works
 * through the planet's RenderTransform: a Translate or Scale transform is installed first, and
 * ResetPlantRenderTrans later folds its offset into Canvas.Left/Top and clears it. Shared flags
 * such as IsOutSiding and isFeatureEnable keep animations and sounds from overlapping, and
 * completion callbacks tell callers when each effect has finished.
 */
using Prism.Events;
using System;
using System.Windows;
using BelvaRel.Util;
using System.Windows.Media;
using Prism.Regions;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Input;
using HwMdcClientW;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using System.Diagnostics;
using System.Globalization;
using System.Windows.Threading;

namespace EltaVel.Views
{
    public partial class PlanetsView : Window
    {
        /// <summary>
        /// Builds a cubic ease-out animation that runs from 0 to toValue over time seconds on the X
        /// or Y of the element's RenderTransform. The element must already hold a
        /// TranslateTransform before the storyboard starts. For example, toValue 40 with time 0.5
        /// moves the offset 0→40, fast at first and slowing near the end.
        /// </summary>
        private DoubleAnimation GetDoubleAnimation(FrameworkElement element, double toValue,
            bool isX, double time)
        {
            Logger.Debug("PlanetsView enter Begin Back Center Animation", "GetDoubleAnimation");
            DoubleAnimation animation = new DoubleAnimation
            {
                From = 0,
                To = toValue,
            };
            animation.EasingFunction = new PowerEase { Power = 3, EasingMode = EasingMode.EaseOut };
            animation.Duration = TimeSpan.FromSeconds(time);
            Storyboard.SetTarget(animation, element);
            var path = isX ? "RenderTransform.X" : "RenderTransform.Y";
            Storyboard.SetTargetProperty(animation, new PropertyPath(path));
            return animation;
        }

        /// <summary>
        /// Moves a planet from where it is now drawn to its point on its orbit, taken from
        /// PlantCurrentAngle and Radius around Center. outBackCompleted is called on each early
        /// return and when the storyboard completes. If an exception is caught, it is only logged
        /// and the callback is not called.
        /// </summary>
        private void BeginOutBackAnimation(PlanetVM planet, double time, Action outBackCompleted)
        {
            try
            {
                Logger.Debug("PlanetsView enter BeginOutBackAnimation", "BeginOutBackAnimation");

                // An unpositioned or non-finite planet cannot be animated, so the caller is
                // released at once.
                if (!CheckAnimationLegal(planet))
                {
                    outBackCompleted?.Invoke();
                    Logger.Warn("Planets param is illegal", "BeginOutBackAnimation");
                    return;
                }

                // IsOutSiding is set once a back animation starts and cleared in its Completed
                // handler, so a second request while one is running finishes at once and does not
                // stack a second storyboard.
                if (planet.IsOutSiding)
                {
                    outBackCompleted?.Invoke();
                    Logger.Warn(string.Format("Planets.IsOutSiding=[{0}]", planet.IsOutSiding), "BeginOutBackAnimation");
                    return;
                }

                // Folds any leftover transform offset into Canvas.Left/Top first, so the start
                // point below is where the planet actually appears.
                ResetPlantRenderTrans(planet);

                // Canvas.Left/Top give the control's top-left corner; adding the radius gives its
                // center, which is compared with the orbit point.
                double startX = Canvas.GetLeft(planet) + PLANTS_CONTROL_RADIUS;
                double startY = Canvas.GetTop(planet) + PLANTS_CONTROL_RADIUS;

                // The angle is in degrees and is converted to radians. Y is subtracted because
                // screen Y grows downward. Example: Center (300,300), Radius 100, angle 90 gives
                // an end point of about (300,200), straight above the center.
                double endX = Center.X + planet.Radius * Math.Cos(planet.PlantCurrentAngle * Math.PI / 180);
                double endY = Center.Y - planet.Radius * Math.Sin(planet.PlantCurrentAngle * Math.PI / 180);

                Vector delt = new Point(endX, endY) - new Point(startX, startY);
                // Planets already within half a pixel of their target skip the storyboard, but the
                // flag is cleared and the callback still runs.
                if (delt.Length <= 0.5)
                {
                    Logger.Warn(string.Format("Planets delt.Length=[{0}]", delt.Length), "BeginOutBackAnimation");
                    planet.IsOutSiding = false;
                    outBackCompleted?.Invoke();
                    return;
                }

                // A fresh TranslateTransform starts at zero offset, matching the From = 0 of both
                // animations. The reset above removed the old transform.
                planet.RenderTransform = new TranslateTransform();
                DoubleAnimation xdAnimation = GetDoubleAnimation(planet, endX - startX, true, time);
                DoubleAnimation ydAnimation = GetDoubleAnimation(planet, endY - startY, false, time);
                var debugMessage = "planet.superDevInfo.DeviceName=[" + planet.superDevInfo.DeviceName + "],"
                    + string.Format("startX=[{0}],startY=[{1}],endX=[{2}],endY=[{3}]", startX, startY, endX, endY);
                Logger.Debug("Planets BeginOutBackAnimation=>" + debugMessage, "BeginOutBackAnimation");
                var sbBackCenter = new Storyboard
                {
                    Children = { xdAnimation, ydAnimation },
                };
                // On completion the final translation is folded into Canvas.Left/Top, so the
                // planet stays at its end point with no transform left on it.
                sbBackCenter.Completed += (sender, ex) =>
                {
                    planet.IsOutSiding = false;
                    ResetPlantRenderTrans(planet);
                    Logger.Debug("Planets BeginOutBackAnimation is completed", "BeginOutBackAnimation");
                    outBackCompleted?.Invoke();
                };
                sbBackCenter.Begin();
                planet.IsOutSiding = true;
            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("exception:ex.result=[{0}]", ex.HResult), "BeginOutBackAnimation");
                Logger.Debug("exception:ex.Message=[" + ex.Message + "], ex.StackTrace=[" + ex.StackTrace + "]", "BeginOutBackAnimation");
            }
        }

        /// <summary>
        /// Stopping before changing the source makes the collide sound restart from the beginning
        /// even if a sound is already playing. The pack URI loads a file relative to the
        /// application's site of origin.
        /// </summary>
        private void PlayCollideAudio()
        {
            Logger.Debug("PlanetsView Enter PlayCollideAudio", "PlayCollideAudio");
            Media.Stop();
            Media.Source = new Uri(@"pack://SiteOfOrigin:,,,/res/audio/sound_collide.wav");
            Media.Play();
            Logger.Debug("PlanetsView collided, play audio", "PlayCollideAudio");
        }

        /// <summary>
        /// isFeatureEnable works as a latch. Any state other than connected clears it, the first
        /// connected state plays the sound and sets it, and later connected states stay silent.
        /// Example: connected, connected, disconnected, connected plays the sound twice.
        /// </summary>
        private void PlayConnectedAudio(DeviceStateW deviceStateW)
        {
            Logger.Debug("PlanetsView Enter Play Connect Audio", "PlayConnectedAudio");
            if(deviceStateW != DeviceStateW.DEVSTATE_CONNECTED)
            {
                isFeatureEnable = false;
                Logger.Debug("Planets The status is : " + deviceStateW +" not need play audio is feature status is not FEATURE_ENABLE ", "PlayConnectedAudio");
                return;
            }
            if (isFeatureEnable)
            {
                Logger.Error("Planets one audio is play", "PlayConnectedAudio");
                return;   
            }
            isFeatureEnable = true;
            Media.Stop();
            Media.Source = new Uri(@"pack://SiteOfOrigin:,,,/res/audio/sound_connected.wav");
            Media.Play();
            Logger.Debug("PlanetsView device connected, play audio", "PlayConnectedAudio");
        }

        /// <summary>
        /// The view's draw effect is shown or hidden even when equipment is null; only the
        /// planet-side light background needs a planet.
        /// </summary>
        private void SetConnectingPlanetsLightBg(PlanetVM equipment, bool showLightEffect = false)
        {
            ComputerDrawEffect.Visibility = showLightEffect ? Visibility.Visible : Visibility.Collapsed;
            if (equipment != null)
            {
                equipment.SetConnectingPlanetsLightBg(showLightEffect);
            }
        }

        /// <summary>
        /// Fades the light in as distance nears INSTANCE. disDelt must lie in 0..22, otherwise
        /// nothing changes. Opacity is then disDelt/22 + 0.2, which runs from 0.2 to 1.2. Example:
        /// distance = INSTANCE − 11 gives disDelt 11 and opacity 0.7. feature chooses the light
        /// effect over the draw effect.
        /// </summary>
        private void SetPlanetLightBgOpacity(PlanetVM equipment, double distance, bool feature = false)
        {
            double disDelt = INSTANCE - distance;
            if (disDelt > 22 || disDelt < 0)
            {
                return;
            }
            var op = disDelt / 22;
            op += 0.2;
            if (feature)
            {
                ComputerLightEffect.Opacity = op;
            }
            else
            {
                ComputerDrawEffect.Opacity = op;
            }
            if (equipment != null)
            {
                equipment.SetPlanetLightBgOpacity(op);
            }
        }

        /// <summary>
        /// Returns, in degrees in [0,360), the direction of the vector from point to the center of
        /// CenterPlant. AngleC is Atan2(0,1) = 0, so subtracting it changes nothing. Example: a
        /// point left of the center at the same height gives 0, one to the right gives 180, and one
        /// straight below gives Atan2(negative,0) = −90, which becomes 270.
        /// </summary>
        private double GetSphereVectorAngle(Point point)
        {
            var centerPoint = new Point(Canvas.GetLeft(CenterPlant) + CENTER_RADIUS, Canvas.GetTop(CenterPlant) + CENTER_RADIUS);
            var AngleAB = Math.Atan2(centerPoint.Y - point.Y, centerPoint.X - point.X);
            var AngleC = Math.Atan2(0, 1);
            var angle = AngleAB - AngleC;
            angle = angle * 180 / Math.PI;
            // Adding 360 before the modulo maps Atan2's negative half to 180..360: −90 → 270,
            // while 45 → 405 → 45.
            angle = (angle + 360) % 360;
            Logger.Debug("GetSphereVectorAngle : " + angle, "GetSphereVectorAngle");
            return angle;
        }

        /// <summary>
        /// The view's overlay is turned by angle + 90, while the planet receives the raw angle; the
        /// 90 is applied only to the view's overlay.
        /// </summary>
        private void SetCurrrntLightShodaw(Point point, PlanetVM planet, bool feature = false)
        {
            var angle = GetSphereVectorAngle(point);
            if (feature)
            {
                ComputerLightRotate.Angle = angle + 90;
            }
            else
            {
                ComputerDrawRotate.Angle = angle + 90;
            }
            planet.SetPlanrtLightAngle(angle);
        }

        /// <summary>
        /// Visibility and opacity are set before the resource checks, so the overlay is shown even
        /// when the storyboard is missing or its first child is not a DoubleAnimation; in those
        /// cases nothing rotates. Otherwise the first child turns from angle down to angle −
        /// CIRCLE_ANGLE over 180 seconds.
        /// </summary>
        private void SetBeginLightRotate(double angle)
        {
            ComputerLightEffect.Visibility = Visibility.Visible;
            ComputerLightEffect.Opacity = 1;
            if (!(this.Resources["storyboradPlanetsLightRotate"] is Storyboard storyboard))
            {
                return;
            }
            if (!(storyboard.Children[0] is DoubleAnimation da))
            {
                return;
            }
            Logger.Debug("PlanetsView BeginBackCenterAnimation is completed" + angle, "SetBeginLightRotate");
            da.From = angle;
            da.To = da.From - CIRCLE_ANGLE;
            da.Duration = TimeSpan.FromSeconds(180);
            storyboard.Begin();
        }

        /// <summary>
        /// The planet is told to end its rotation even when the storyboard resource is not found.
        /// </summary>
        private void SetEndLightRotate(PlanetVM planet)
        {
            if (this.Resources["storyboradPlanetsLightRotate"] is Storyboard storyboard)
            {
                storyboard.Stop();
            }

            planet.SetEndLightRotate();
        }

        /// <summary>
        /// Rotates the light overlay over one second from 0 to −endAngle. For example, endAngle 90
        /// turns it 0→−90. The property path needs ComputerLightEffect.RenderTransform to be a
        /// TransformGroup whose third child (index 2) is a RotateTransform.
        /// </summary>
        private void BeginLightRotateAnimation(double endAngle)
        {
            ComputerLightEffect.Visibility = Visibility.Visible;
            ComputerLightEffect.Opacity = 1;
            DoubleAnimation rotateAnimation = new DoubleAnimation();
            rotateAnimation.From = 0;
            rotateAnimation.To = rotateAnimation.From - endAngle;
            rotateAnimation.Duration = TimeSpan.FromSeconds(1);
            Storyboard.SetTarget(rotateAnimation, ComputerLightEffect);
            Storyboard.SetTargetProperty(rotateAnimation, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[2].(RotateTransform.Angle)"));
            var rotateStoryBoard = new Storyboard { Children = { rotateAnimation } };
            rotateStoryBoard.Begin();
        }

        /// <summary>
        /// Rejects NaN, both infinities and the exact values double.MaxValue and double.MinValue.
        /// Zero, negatives and every other finite value pass.
        /// </summary>
        private bool CheckParamIsLegal(double param)
        {
            if (double.IsNaN(param) ||
                param == double.NegativeInfinity ||
                param == double.PositiveInfinity ||
                param == double.MaxValue ||
                param == double.MinValue)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The checks run in order and only the first failure is logged. Canvas.GetLeft/GetTop
        /// return NaN when no position was ever set, so an unplaced planet fails here.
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
        /// Walks up the visual tree starting at obj's parent, so obj itself is never tested. It
        /// returns the first PlanetVM ancestor whose Name equals name, or the nearest PlanetVM of
        /// any name when name is null or empty, and null if none is found.
        /// </summary>
        public PlanetVM GetParentObject(DependencyObject obj, string name)
        {
            DependencyObject o = VisualTreeHelper.GetParent(obj);
            while (o != null)
            {
                if ((o as PlanetVM) != null && (((o as PlanetVM).Name == name) | string.IsNullOrEmpty(name)))
                {
                    return o as PlanetVM;
                }
                o = VisualTreeHelper.GetParent(o);
            }
            return null;
        }

        /// <summary>
        /// Pops a planet in: the planet fades from 0 to 1 in 0.5 s while it scales around its
        /// center. Per GetKeyFrame, the first scale pair spans 0–250 ms and the second 250–500 ms,
        /// both settling at 1.
        /// </summary>
        private void BeginPlantLoadAnimation(PlanetVM planet, Action loadCompleted = null)
        {
            Logger.Debug("PlanetsView Enter BeginPlantLoadAnimation", "BeginPlantLoadAnimation");
            ResetPlantRenderTrans(planet);
            // The scale animations target RenderTransform.ScaleX/Y, so a ScaleTransform must be in
            // place before Begin. The origin 0.5,0.5 keeps the growth centered on the planet.
            planet.RenderTransform = new ScaleTransform();
            planet.RenderTransformOrigin = new Point(0.5, 0.5);
            DoubleAnimationUsingKeyFrames ScaleX_Animation_First = GetKeyFrame(planet);
            DoubleAnimationUsingKeyFrames ScaleY_Animation_First = GetKeyFrame(planet, false);
            DoubleAnimationUsingKeyFrames ScaleX_Animation_Second = GetKeyFrame(planet, true, false);
            DoubleAnimationUsingKeyFrames ScaleY_Animation_Second = GetKeyFrame(planet, false, false);
            DoubleAnimation opacityAnimation = new DoubleAnimation
            {
                From = 0,
                To = 1,
                Duration = TimeSpan.FromSeconds(0.5)
            };
            Storyboard.SetTarget(opacityAnimation, planet);
            Storyboard.SetTargetProperty(opacityAnimation, new PropertyPath(OpacityProperty));
            var sb = new Storyboard
            {
                Children = { ScaleX_Animation_First, ScaleY_Animation_First, ScaleX_Animation_Second, ScaleY_Animation_Second, opacityAnimation }
            };
            // A planet that is disconnecting or being modified keeps its transform, because other
            // code may still be animating it. Otherwise the reset drops the ScaleTransform. Its
            // default center gives a zero offset, so Canvas.Left/Top stay unchanged.
            sb.Completed += (sender, e) =>
            {
                Logger.Debug("Planets BeginPlantLoadAnimation is completed", "BeginPlantLoadAnimation");
                if (!planet.IsOffConnecting && !planet.IsModifying)
                {
                    ResetPlantRenderTrans(planet);
                }
                loadCompleted?.Invoke();
            };
            sb.Begin();
        }

        /// <summary>
        /// Makes a two-frame spline animation on ScaleX or ScaleY: 1.05 at the first key time, then
        /// 1 at the second. The first call runs 0→250 ms and the second 250→500 ms, so the pair
        /// together overshoots and settles.
        /// </summary>
        private DoubleAnimationUsingKeyFrames GetKeyFrame(PlanetVM planet, bool isScaleX = true, bool isFirst = true)
        {
            Logger.Debug("PlanetsView Enter GetKeyFrame", "GetKeyFrame");
            DoubleAnimationUsingKeyFrames animation = new DoubleAnimationUsingKeyFrames();
            var time1 = isFirst ? 0 : 250;
            var time2 = isFirst ? 250 : 500;
            SplineDoubleKeyFrame first = new SplineDoubleKeyFrame
            {
                Value = 1.05,
                KeyTime = TimeSpan.FromMilliseconds(time1),
                KeySpline = new KeySpline(0.2, 0.0, 0.2, 1.0)
            };
            SplineDoubleKeyFrame second = new SplineDoubleKeyFrame
            {
                Value = 1,
                KeyTime = TimeSpan.FromMilliseconds(time2),
                KeySpline = new KeySpline(0.2, 0.0, 0.2, 1.0)
            };
            animation.KeyFrames.Add(first);
            animation.KeyFrames.Add(second);
            Storyboard.SetTarget(animation, planet);
            string path = isScaleX ? "RenderTransform.ScaleX" : "RenderTransform.ScaleY";
            Storyboard.SetTargetProperty(animation, new PropertyPath(path));
            return animation;
        }

        /// <summary>
        /// Fades the planet from 1 to 0 over one second. It neither removes nor hides the element;
        /// callers do that in removeCompleted.
        /// </summary>
        private void BeginPlantRemoveAnimation(PlanetVM planet, Action removeCompleted = null)
        {
            Logger.Debug("PlanetsView enter BeginPlantRemoveAnimation ", "BeginPlantRemoveAnimation");
            DoubleAnimation opacityAnimation = new DoubleAnimation
            {
                From = 1,
                To = 0,
                Duration = TimeSpan.FromSeconds(1)
            };
            Storyboard.SetTarget(opacityAnimation, planet);
            Storyboard.SetTargetProperty(opacityAnimation, new PropertyPath(OpacityProperty));
            var sb = new Storyboard
            {
                Children = { opacityAnimation }
            };
            sb.Completed += (sender, e) =>
            {
                Logger.Debug("PlanetsView BeginPlantRemoveAnimation completed", "BeginPlantRemoveAnimation");
                removeCompleted?.Invoke();
            };
            sb.Begin();
            Logger.Debug("PlanetsView begin BeginPlantRemoveAnimation ", "BeginPlantRemoveAnimation");
        }

        /// <summary>
        /// Pulses ellipse3 on both axes from 1 up to FEATURE_SCALE at 500 ms and back to 1 at 1000
        /// ms, using the same spline easing as the planet load animation.
        /// </summary>
        private void BeginInnerLineFeaturedAnimation(Action featuredCompleted = null)
        {
            try
            {
                ellipse3.RenderTransform = new ScaleTransform();
                ellipse3.RenderTransformOrigin = new Point(0.5, 0.5);

                DoubleAnimationUsingKeyFrames ScaleX_Animation_First = new DoubleAnimationUsingKeyFrames();
                SplineDoubleKeyFrame SG01 = new SplineDoubleKeyFrame
                {
                    Value = 1,
                    KeyTime = TimeSpan.FromMilliseconds(0),
                    KeySpline = new KeySpline(0.2, 0.0, 0.2, 1.0)
                };
                SplineDoubleKeyFrame SG02 = new SplineDoubleKeyFrame
                {
                    Value = FEATURE_SCALE,
                    KeyTime = TimeSpan.FromMilliseconds(500),
                    KeySpline = new KeySpline(0.2, 0.0, 0.2, 1.0)
                };
                ScaleX_Animation_First.KeyFrames.Add(SG01);
                ScaleX_Animation_First.KeyFrames.Add(SG02);
                Storyboard.SetTarget(ScaleX_Animation_First, ellipse3);
                string path = "RenderTransform.ScaleX";
                Storyboard.SetTargetProperty(ScaleX_Animation_First, new PropertyPath(path));


                DoubleAnimationUsingKeyFrames ScaleY_Animation_First = new DoubleAnimationUsingKeyFrames();
                SplineDoubleKeyFrame SH01 = new SplineDoubleKeyFrame
                {
                    Value = 1,
                    KeyTime = TimeSpan.FromMilliseconds(0),
                    KeySpline = new KeySpline(0.2, 0.0, 0.2, 1.0)
                };
                SplineDoubleKeyFrame SH02 = new SplineDoubleKeyFrame
                {
                    Value = FEATURE_SCALE,
                    KeyTime = TimeSpan.FromMilliseconds(500),
                    KeySpline = new KeySpline(0.2, 0.0, 0.2, 1.0)
                };
                ScaleY_Animation_First.KeyFrames.Add(SH01);
                ScaleY_Animation_First.KeyFrames.Add(SH02);
                Storyboard.SetTarget(ScaleY_Animation_First, ellipse3);
                string path2 = "RenderTransform.ScaleY";
                Storyboard.SetTargetProperty(ScaleY_Animation_First, new PropertyPath(path2));

                DoubleAnimationUsingKeyFrames ScaleX_Animation_Second = new DoubleAnimationUsingKeyFrames();
                SplineDoubleKeyFrame SI01 = new SplineDoubleKeyFrame
                {
                    Value = FEATURE_SCALE,
                    KeyTime = TimeSpan.FromMilliseconds(500),
                    KeySpline = new KeySpline(0.2, 0.0, 0.2, 1.0)
                };
                SplineDoubleKeyFrame SI02 = new SplineDoubleKeyFrame
                {
                    Value = 1,
                    KeyTime = TimeSpan.FromMilliseconds(1000),
                    KeySpline = new KeySpline(0.2, 0.0, 0.2, 1.0)
                };
                ScaleX_Animation_Second.KeyFrames.Add(SI01);
                ScaleX_Animation_Second.KeyFrames.Add(SI02);
                Storyboard.SetTarget(ScaleX_Animation_Second, ellipse3);
                string path3 = "RenderTransform.ScaleX";
                Storyboard.SetTargetProperty(ScaleX_Animation_Second, new PropertyPath(path3));


                DoubleAnimationUsingKeyFrames ScaleY_Animation_Second = new DoubleAnimationUsingKeyFrames();
                SplineDoubleKeyFrame SJ01 = new SplineDoubleKeyFrame
                {
                    Value = FEATURE_SCALE,
                    KeyTime = TimeSpan.FromMilliseconds(500),
                    KeySpline = new KeySpline(0.2, 0.0, 0.2, 1.0)
                };
                SplineDoubleKeyFrame SJ02 = new SplineDoubleKeyFrame
                {
                    Value = 1,
                    KeyTime = TimeSpan.FromMilliseconds(1000),
                    KeySpline = new KeySpline(0.2, 0.0, 0.2, 1.0)
                };
                ScaleY_Animation_Second.KeyFrames.Add(SJ01);
                ScaleY_Animation_Second.KeyFrames.Add(SJ02);
                Storyboard.SetTarget(ScaleY_Animation_Second, ellipse3);
                string path4 = "RenderTransform.ScaleY";
                Storyboard.SetTargetProperty(ScaleY_Animation_Second, new PropertyPath(path4));

                var sb = new Storyboard
                {
                    Children = { ScaleX_Animation_First, ScaleY_Animation_First, ScaleX_Animation_Second, ScaleY_Animation_Second }
                };
                // featuredCompleted runs before the ScaleTransform is removed, so the callback
                // still sees the transform in place.
                sb.Completed += (sender, e) =>
                {
                    featuredCompleted?.Invoke();
                    ellipse3.RenderTransform = null;
                };
                sb.Begin();

            }
            catch (Exception ex)
            {
                Logger.Error(string.Format("exception:ex.result=[{0}]", ex.HResult), "BeginInnerLineFeaturedAnimation");
                Logger.Debug("exception:ex.Message=[" + ex.Message + "], ex.StackTrace=[" + ex.StackTrace + "]", "BeginInnerLineFeaturedAnimation");
            }
        }

        /// <summary>
        /// Makes a transform's offset permanent. The offset of the current RenderTransform is added
        /// to Canvas.Left/Top, and then the transform is cleared. Example: Left 100 with a
        /// translate X of 40 becomes Left 140 with no transform, so the element does not jump.
        /// renderCount grows on every call, including the early returns.
        /// </summary>
        private void ResetPlantRenderTrans(FrameworkElement element)
        {
            renderCount += 1;
            Logger.Debug("Plants enter ResetPlantRenderTrans", "ResetPlantRenderTrans");

            if (element == null)
            {
                Logger.Debug(string.Format("Plants element is null,renderCount=[{0}]", renderCount), "ResetPlantRenderTrans");
                return;
            }
            var transform = element.RenderTransform;
            if (transform == null)
            {
                Logger.Debug(string.Format("Plants element's RenderTransform is null,renderCount=[{0}]", renderCount), "ResetPlantRenderTrans");
                return;
            }
            var elementX = Canvas.GetLeft(element);
            var elementY = Canvas.GetTop(element);

            var x = transform.Value.OffsetX;
            var y = transform.Value.OffsetY;

            Logger.Debug(string.Format("elementX=[{0}],elementY=[{1}],OffsetX=[{2}],OffsetY=[{3}]", elementX, elementY, x, y), "ResetPlantRenderTrans");
            element.RenderTransform = null;
            Canvas.SetLeft(element, elementX + x);
            Canvas.SetTop(element, elementY + y);
            Logger.Debug(string.Format("renderCount=[{0}]", renderCount), "ResetPlantRenderTrans");
        }

        public void RefreshUiDirection()
        {
            // The stored language uses underscores, which are turned into the hyphenated culture
            // name CultureInfo expects; for example ar_SA becomes ar-SA, a right-to-left culture.
            // A name CultureInfo does not recognise makes the constructor throw. false ignores
            // user overrides of the culture settings.
            var culture = new CultureInfo(CommonTools.GetCurrentLanguage().Replace('_', '-'), false);
            var isRightToLeft = culture.TextInfo.IsRightToLeft;
            if (isRightToLeft)
            {
                this.FlowDirection = System.Windows.FlowDirection.RightToLeft;
            }
            else
            {
                this.FlowDirection = System.Windows.FlowDirection.LeftToRight;
            }
        }

        /// <summary>
        /// Picks the lower content height from the label's rendered height in three bands: up to 20
        /// gives 116, between 20 and 50 gives 96, and 50 or more gives 76. A taller label leaves
        /// less room below it, so a label 35 high gives a height of 96.
        /// </summary>
        private void ExplainLabelSizeChanged(object sender, EventArgs e)
        {
            Logger.Debug("PlanetsView ExplainLabelSizeChanged height:" + ExplainLabel.ActualHeight, "ExplainLabelSizeChanged");
            Logger.Debug("PlanetsView underContentControl height:" + underContentControl.Height, "ExplainLabelSizeChanged");
            if (ExplainLabel.ActualHeight > 20 && ExplainLabel.ActualHeight < 50)
            {
                underContentControl.Height = 96;
            }
            else if(ExplainLabel.ActualHeight >= 50)
            {
                underContentControl.Height = 76;
            }
            else if (ExplainLabel.ActualHeight <= 20)
            {
                underContentControl.Height = 116;
            }
        }
    }
}
