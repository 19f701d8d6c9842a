/*
 * Animates and decorates the planet elements of the PlanetsConnect window: it moves them with
 * TranslateTransforms, pops and fades them with scale and opacity animations, rotates and fades
 * the light effects, and plays the collide and connected sounds. The two movement methods here
 * share one pattern. ResetPlantRenderTrans first folds any transform offset into Canvas.Left/Top,
 * and then a fresh TranslateTransform is assigned. GetDoubleAnimation builds eased X/Y animations
 * that run from 0 to the remaining distance, and the Completed handler bakes the result again
 * before calling the caller's callback. CheckAnimationLegal guards these methods, which call their
 * callback at once when an input is unusable, so chained callers keep going. Shared state includes
 * Center, CenterPlant, per-plant flags such as IsOutSiding and IsBackCentering, and the
 * isFeatureEnable flag that gates the connected sound.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using EvveLinW;
using VelveNia.Customization;
using VelveNia.Utils;
using VelveNia.Views;
using VelveNia.Views.PlanetsControls;
using Point = System.Windows.Point;

namespace VelveNia.Views.PlanetsControls
{
    /// <summary>
    /// PlanetsConnect.xaml 的交互逻辑
    /// </summary>
    public partial class PlanetsConnect : Window
    {
        /// <summary>
        /// 离开流转状态
        /// </summary>
        /// <param name="connectedPlants"></param>
        private void OffConnectedPlants(List<PlantsInfo> connectedPlants)
        {
            Logger.Debug("Planets Enter OffConnected Plants", "OffConnectedPlants");
            // Each plant is handled in turn: its radius goes back to trackRadius, its offsets are
            // baked, and then the off-connect animation starts from that settled position. An
            // empty list does nothing.
            foreach (var plant in connectedPlants)
            {
                plant.Radius = plant.trackRadius;
                // Baking must come before BeginOffConnectAnimation so the new animation starts
                // from where the plant is now drawn, not from a stale Canvas position.
                ResetPlantRenderTrans(plant.PlantObject);
                plant.PlantObject.ChangePlantAnimation(true);
                this.BeginOffConnectAnimation(plant, 1, null);
                plant.PlantObject.SetConnectingPlanetsLightBg(false);
            }
        }

        /// <summary>
        /// 开始回到中心
        /// </summary>
        /// <param name="plant"></param>
        /// <param name="plantEnd"></param>
        /// <param name="time"></param>
        private void BeginBackCenterAnimation(PlantsInfo plant, Point plantEnd, double time, Action backCompleted)
        {
            try
            {
                Logger.Debug("Planets enter Begin Back Center Animation", "BeginBackCenterAnimation");
                // On bad input the callback still runs, so a chain of animations driven by
                // callbacks keeps going. The exception path below only logs and does not call
                // backCompleted.
                if (!CheckAnimationLegal(plant))
                {
                    Logger.Error("Planets param is illegal", "BeginBackCenterAnimation");
                    backCompleted?.Invoke();
                    return;
                }
                // The 37 is added to Canvas.Left/Top wherever this file needs the point that is
                // compared with Center and plantEnd. The translate target is the distance from
                // that point to the destination, because the animation runs from 0 relative to the
                // current Left/Top.
                // Bakes any pending offsets before new TranslateTransforms replace them. Otherwise
                // an unfinished move would snap back, and the target offsets computed below would
                // be wrong.
                this.ResetPlantRenderTrans(plant.PlantObject);
                this.ResetPlantRenderTrans(this.CenterPlant);
                // Worked example: plantEnd (300,200) with Left 250 and Top 150 gives targetX =
                // 300-287 = 13 and targetY = 200-187 = 13. The center plant's pair is worked out
                // the same way against Center.
                var targetX = plantEnd.X - (Canvas.GetLeft(plant.PlantObject) + 37);
                var targetY = plantEnd.Y - (Canvas.GetTop(plant.PlantObject) + 37);
                var posX = this.Center.X - (Canvas.GetLeft(this.CenterPlant) + 37);
                var posY = this.Center.Y - (Canvas.GetTop(this.CenterPlant) + 37);
                plant.PlantObject.RenderTransform = new TranslateTransform();
                this.CenterPlant.RenderTransform = new TranslateTransform();
                var plantXAni = this.GetDoubleAnimation(plant.PlantObject, targetX, true, time);
                var plantYAni = this.GetDoubleAnimation(plant.PlantObject, targetY, false, time);
                var centerXAni = this.GetDoubleAnimation(this.CenterPlant, posX, true, time);
                var centerYAni = this.GetDoubleAnimation(this.CenterPlant, posY, false, time);
                // All four animations share one storyboard and one duration, so the plant and the
                // center plant move together and finish together. Completed fires once, after both
                // have arrived.
                var storyboard = new Storyboard();
                storyboard.Children.Add(plantXAni);
                storyboard.Children.Add(plantYAni);
                storyboard.Children.Add(centerXAni);
                storyboard.Children.Add(centerYAni);
                storyboard.Completed += (sender, ex) =>
                {
                    // Baking folds the held end offsets into Canvas.Left/Top and drops the
                    // transforms. The elements stay where the animation left them, and the next
                    // animation starts from offset 0.
                    this.ResetPlantRenderTrans(plant.PlantObject);
                    this.ResetPlantRenderTrans(this.CenterPlant);
                    Logger.Debug("Planets BeginBackCenterAnimation is completed", "BeginBackCenterAnimation");
                    backCompleted?.Invoke();
                };
                storyboard.Begin();
                // IsBackCentering is only set here and is not cleared in this method or its
                // Completed handler.
                plant.IsBackCentering = true;
                Logger.Debug("Planets enter Begin Back Center Animation", "BeginBackCenterAnimation");
            }
            catch (Exception ex)
            {
                Logger.Error($"exception:ex.Message=[{ex.Message}], ex.StackTrace=[{ex.StackTrace}]","BeginBackCenterAnimation");
            }
        }

        /// <summary>
        /// 获取动画实例
        /// </summary>
        /// <param name="element"></param>
        /// <param name="toValue"></param>
        /// <param name="isX"></param>
        /// <param name="time"></param>
        /// <returns></returns>
        private DoubleAnimation GetDoubleAnimation(FrameworkElement element, double toValue, bool isX, double time)
        {
            Logger.Debug("Planets enter GetDoubleAnimation", "GetDoubleAnimation");
            // From is fixed at 0 because every caller assigns a new TranslateTransform just
            // before, and To is the remaining distance. A cubic ease-out (Power 3) moves fast at
            // first and slows into the target.
            var animation = new DoubleAnimation();
            animation.From = 0;
            animation.To = toValue;
            animation.EasingFunction = new PowerEase() { Power = 3, EasingMode = EasingMode.EaseOut };
            animation.Duration = TimeSpan.FromSeconds(time);
            Storyboard.SetTarget(animation, element);
            // The path is resolved against the element's RenderTransform when the storyboard
            // begins, so that transform must already be a TranslateTransform at that point.
            var path = isX ? "RenderTransform.X" : "RenderTransform.Y";
            Storyboard.SetTargetProperty(animation, new PropertyPath(path));
            return animation;
        }

        /// <summary>
        /// 外露出动画回退
        /// </summary>
        /// <param name="plant"></param>
        private void BeginOutBackAnimation(PlantsInfo plant, double time, Action outBackCompleted)
        {
            try
            {
                Logger.Debug("Planets enter BeginOutBackAnimation", "BeginOutBackAnimation");
                if (!CheckAnimationLegal(plant))
                {
                    outBackCompleted?.Invoke();
                    Logger.Warn("Planets param is illegal", "BeginOutBackAnimation");
                    return;
                }
                // While a previous out-back move is still running the call is skipped, but the
                // callback still runs so the caller is not left waiting.
                if (plant.IsOutSiding)
                {
                    outBackCompleted?.Invoke();
                    Logger.Warn($"Planets.IsOutSiding=[{plant.IsOutSiding}]", "BeginOutBackAnimation");
                    return;
                }
                ResetPlantRenderTrans(plant.PlantObject);
                // The start point is the plant's current Canvas position plus the same 37 offset
                // used in BeginBackCenterAnimation, taken after any pending offset has been baked.
                double startX = Canvas.GetLeft(plant.PlantObject) + 37;
                double startY = Canvas.GetTop(plant.PlantObject) + 37;
                // The end point is on the plant's orbit circle. X uses +cos and Y uses -sin
                // because screen Y grows downward, so larger angles turn counterclockwise on
                // screen. Example: angle 90 and radius 100 give (Center.X, Center.Y - 100),
                // straight above the center.
                double endX = this.Center.X + plant.Radius * Math.Cos(plant.PlantCurrentAngle * Math.PI / 180);
                double endY = this.Center.Y - plant.Radius * Math.Sin(plant.PlantCurrentAngle * Math.PI / 180);
                var delt = new Point(endX, endY) - new Point(startX, startY);
                // A distance of half a pixel or less is treated as already in place. No storyboard
                // is started, the flag is cleared and the callback runs at once.
                if (delt.Length <= 0.5)
                {
                    Logger.Warn($"Planets delt.Length=[{delt.Length}]", "BeginOutBackAnimation");
                    plant.IsOutSiding = false;
                    outBackCompleted?.Invoke();
                    return;
                }
                plant.PlantObject.RenderTransform = new TranslateTransform();
                DoubleAnimation animationX = GetDoubleAnimation(plant.PlantObject, endX - startX, true, time);
                DoubleAnimation animationY = GetDoubleAnimation(plant.PlantObject, endY - startY, false, time);
                Logger.Debug($"Planets BeginOutBackAnimation=>plant.DeviceName=[{plant.DeviceName}],"
                    + $"startX=[{startX}],startY=[{startY}],endX=[{endX}],endY=[{endY}]", "BeginOutBackAnimation");
                Storyboard storyboardPlant = new Storyboard();
                storyboardPlant.Children.Add(animationX);
                storyboardPlant.Children.Add(animationY);
                storyboardPlant.Completed += (sender, ex) =>
                {
                    // Clearing IsOutSiding here is what lets the next BeginOutBackAnimation call
                    // run. The bake then fixes the final offset into Canvas.Left/Top.
                    plant.IsOutSiding = false;
                    ResetPlantRenderTrans(plant.PlantObject);
                    Logger.Debug("Planets BeginOutBackAnimation is completed", "BeginOutBackAnimation");
                    outBackCompleted?.Invoke();
                };
                storyboardPlant.Begin();
                // The flag is raised after Begin and stays true until the Completed handler clears
                // it, which blocks overlapping out-back moves of the same plant.
                plant.IsOutSiding = true;
            }
            catch (Exception ex)
            {
                Logger.Error($"exception:ex.Message=[{ex.Message}], ex.StackTrace=[{ex.StackTrace}]","BeginOutBackAnimation");
            }
        }

        /// <summary>
        /// 播放碰撞音效
        /// </summary>
        private void PlayCollideAudio()
        {
            Logger.Debug("Planets Enter PlayCollideAudio", "PlayCollideAudio");
            // Stop comes first so the sound starts again from the beginning even if a previous
            // clip is still playing. A SiteOfOrigin pack URI loads the file from the application's
            // launch location, not from embedded resources.
            Media.Stop();
            Media.Source = new Uri(@"pack://SiteOfOrigin:,,,/res/audio/sound_collide.wav");
            Media.Play();
            Logger.Debug("Planets collided, play audio", "PlayCollideAudio");

        }

        /// <summary>
        /// 播放连接音效
        /// </summary>
        private void PlayConnectedAudio(FeatureStateW featureStateW)
        {
            Logger.Debug("Planets Enter Play Connect Audio", "PlayConnectedAudio");
            // isFeatureEnable records whether the connected sound has already been played for the
            // current enabled state. Any other state resets it, so the sound plays once each time
            // the state becomes FEATURE_ENABLE.
            if (featureStateW != FeatureStateW.FEATURE_ENABLE)
            {
                isFeatureEnable = false;
                Logger.Warn($"Planets The feature status is : {featureStateW} not need play audio is feature status is not FEATURE_ENABLE ", "PlayConnectedAudio");
                return;
            }
            // A second FEATURE_ENABLE report in a row is ignored, so the sound does not restart.
            if (isFeatureEnable)
            {
                Logger.Error("Planets one audio is play", "PlayConnectedAudio");
                return;
            }
            isFeatureEnable = true;
            Media.Stop();
            Media.Source = new Uri(@"pack://SiteOfOrigin:,,,/res/audio/sound_connected.wav");
            Media.Play();
            Logger.Debug("Planets device connected, play audio", "PlayConnectedAudio");
        }

        /// <summary>
        /// 是否显示盒子光效
        /// </summary>
        /// <param name="showLightEffect"></param>
        private void SetConnectingPlanetsLightBg(EquipmentPlanet equipment, bool showLightEffect = false)
        {
            // The window-level draw effect and the equipment's own light background are switched
            // together. With the default argument both are hidden, and a null equipment only
            // affects the window effect.
            ComputerDrawEffect.Visibility = showLightEffect ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            equipment?.SetConnectingPlanetsLightBg(showLightEffect);
        }

        /// <summary>
        /// 设置光效不透明度
        /// </summary>
        /// <param name="distance"></param>
        private void SetPlanetLightBgOpacity(EquipmentPlanet equipment, double distance, bool feature = false)
        {
            // Only distances from INSTANCE-22 up to INSTANCE change anything. Outside that band
            // the method returns and both opacities keep their last value.
            var delt = INSTANCE - distance;
            if (delt > 22 || delt < 0)
            {
                return;
            }
            // The opacity grows as the distance shrinks, from 0.2 at delt 0 up to 1.2 at delt 22.
            // Example: a distance 11 below INSTANCE gives 11/22 + 0.2 = 0.7.
            double value = delt / 22;
            value += 0.2;
            // feature picks which window effect takes the value, the light effect or the draw
            // effect. The equipment gets the same value either way.
            if (feature)
            {
                this.ComputerLightEffect.Opacity = value;
            }
            else
            {
                this.ComputerDrawEffect.Opacity = value;
            }
            equipment?.SetPlanetLightBgOpacity(value);
        }

        /// <summary>
        /// 当前盒子与pan点角度
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        private double GetSphereVectorAngle(Point point)
        {
            // The angle is measured from the center plant's current Canvas position plus the 37
            // offset, not from the Center field, so it follows the center plant while that plant
            // is being moved.
            var start = new System.Windows.Point(Canvas.GetLeft(this.CenterPlant) + 37, Canvas.GetTop(this.CenterPlant) + 37);
            // Atan2 of the vector from point to the center gives a result in (-180, 180] degrees
            // once converted. Atan2(0, 1) is 0. Example: a point straight left of the center gives
            // 0, and a point straight above it gives 90 because screen Y grows downward.
            double a = System.Math.Atan2(start.Y - point.Y, start.X - point.X) - System.Math.Atan2(0, 1);// 极坐标转换
            a = a * 180 / System.Math.PI; // 弧度转换角度
            // Adding 360 before the modulo turns negative results into their positive equivalents,
            // for example -90 becomes 270.
            a = (a + 360) % 360;// 标准化到 [0, 360)
            Logger.Debug("GetSphereVectorAngle : " + a + "", "GetSphereVectorAngle");
            return a;
        }

        /// <summary>
        /// 设置当前拖动的阴影角度
        /// </summary>
        /// <param name="point"></param>
        private void SetCurrrntLightShodaw(Point point, EquipmentPlanet planet, bool feature = false)
        {
            //设置外层盒子发光角度与PAN同一条线 外层角度与PAN角度同向
            var planetAngle = GetSphereVectorAngle(point);
            if (feature)
            {
                // The window effect's rotate gets the angle plus 90, while the planet gets the raw
                // angle. Example: an angle of 0 sets the rotate to 90.
                this.ComputerLightRotate.Angle = planetAngle + 90;
            }
            else
            {
                this.ComputerDrawRotate.Angle = planetAngle + 90;
            }
            planet.SetPlanrtLightAngle(planetAngle);
        }

        /// <summary>
        /// 开始光效旋转
        /// </summary>
        private void SetBeginLightRotate(double angle)
        {
            // The light effect is made visible and fully opaque before the resource checks, so it
            // shows even when the rotation storyboard cannot be found.
            this.ComputerLightEffect.Visibility = Visibility.Visible;
            this.ComputerLightEffect.Opacity = 1;
            // The rotation storyboard comes from the window's resources, and its first child must
            // be a DoubleAnimation. If either is missing the method quietly returns with no
            // rotation.
            if (!(Resources["storyboradPlanetsLightRotate"] is Storyboard story))
            {
                return;
            }
            if (!(story.Children[0] is DoubleAnimation anPlanetRotate))
            {
                return;
            }
            Logger.Debug("Planets BeginBackCenterAnimation is completed" + angle + "", "SetBeginLightRotate");
            // From and To are rewritten on each call, so the turn starts at the given angle and
            // runs down by CIRCLE_ANGLE over 180 seconds, turning in the decreasing-angle
            // direction.
            anPlanetRotate.From = angle;
            anPlanetRotate.To = anPlanetRotate.From - CIRCLE_ANGLE;
            anPlanetRotate.Duration = TimeSpan.FromSeconds(180);
            story.Begin();
        }

        /// <summary>
        /// 从大到小减淡
        /// </summary>
        private void SetEndLightRotate(EquipmentPlanet planet)
        {
            // This halts the shared rotation storyboard that SetBeginLightRotate started. The
            // planet's own light rotation is then ended through its own method.
            if (this.Resources["storyboradPlanetsLightRotate"] is Storyboard story)
            {
                story.Stop();
            }
            planet.SetEndLightRotate();
        }

        /// <summary>
        /// 旋转动画
        /// </summary>
        /// <param name="endAngle"></param>
        private void BeginLightRotateAnimation(double endAngle)
        {
            this.ComputerLightEffect.Visibility = Visibility.Visible;
            this.ComputerLightEffect.Opacity = 1;
            var animationRotate = new DoubleAnimation();
            animationRotate.From = 0;
            // The rotation always starts at 0, not at the current angle, and turns to -endAngle
            // within one second. Example: endAngle 90 gives a rotation from 0 to -90.
            animationRotate.To = animationRotate.From - endAngle;
            animationRotate.Duration = TimeSpan.FromSeconds(1);
            Storyboard.SetTarget(animationRotate, this.ComputerLightEffect);
            // This path only resolves when ComputerLightEffect's RenderTransform is a
            // TransformGroup with a RotateTransform at index 2. It targets a different transform
            // from ComputerLightRotate.
            Storyboard.SetTargetProperty(animationRotate, new PropertyPath("(UIElement.RenderTransform).(TransformGroup.Children)[2].(RotateTransform.Angle)"));
            var storyPlanetRotate = new Storyboard();
            storyPlanetRotate.Children.Add(animationRotate);
            storyPlanetRotate.Begin();
        }

        /// <summary>
        /// 判断动画参数是否正常
        /// </summary>
        /// <param name="param"></param>
        /// <returns>true-参数正常，false-参数不正常</returns>
        private bool CheckParamIsLegal(double param)
        {
            // Besides NaN and the infinities, the exact MaxValue and MinValue are rejected as
            // well. Canvas.GetLeft/GetTop return NaN for an element whose position was never set,
            // so such an element fails this check.
            if (double.IsNaN(param) || param == double.NegativeInfinity
                || param == double.PositiveInfinity || param == double.MaxValue
                || param == double.MinValue)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 动画之前检查planet参数，是否合法
        /// </summary>
        /// <param name="plant"></param>
        /// <returns></returns>
        private bool CheckAnimationLegal(PlantsInfo plant)
        {
            // The checks cover each input the movement methods use: the angle and radius that
            // place the end point, and the Canvas Left/Top they start from. The first failure
            // returns false.
            if (plant == null)
            {
                Logger.Error("Planets is null", "CheckAnimationLegal");
                return false;
            }
            if (!CheckParamIsLegal(plant.PlantCurrentAngle))
            {
                Logger.Debug("Planets current angle is illegal", "CheckAnimationLegal");
                return false;
            }
            if (!CheckParamIsLegal(Canvas.GetLeft(plant.PlantObject)))
            {
                Logger.Debug("Planets GetLeft is illegal", "CheckAnimationLegal");
                return false;
            }
            if (!CheckParamIsLegal(Canvas.GetTop(plant.PlantObject)))
            {
                Logger.Debug("Planets GetTop is illegal", "CheckAnimationLegal");
                return false;
            }
            if (!CheckParamIsLegal(plant.Radius))
            {
                Logger.Debug("Planets Radius is illegal", "CheckAnimationLegal");
                return false;
            }
            return true;
        }

        /// <summary>
        /// 查找元素的父亲列表是否存在指定名称的元素
        /// </summary>
        /// <param name="obj">查找的元素</param>
        /// <param name="name">指定的元素名称</param>
        /// <returns></returns>
        public EquipmentPlanet GetParentObject(DependencyObject obj, string name)
        {
            // The search starts at the visual parent, so obj itself is never returned even if it
            // is an EquipmentPlanet.
            DependencyObject parent = VisualTreeHelper.GetParent(obj);
            while (parent != null)
            {
                // Because | binds tighter than &&, this reads as "is an EquipmentPlanet, and
                // either its Name matches or name is null or empty". An empty name therefore
                // returns the nearest EquipmentPlanet ancestor, and reaching the root gives null.
                if ((parent is EquipmentPlanet) && ((EquipmentPlanet)parent).Name == name | string.IsNullOrEmpty(name))
                {
                    return ((EquipmentPlanet)parent);
                }
                else
                {
                    parent = VisualTreeHelper.GetParent(parent);
                }
            }
            return null;
        }

        /// <summary>
        /// 启动外层planet动画
        /// </summary>
        /// <param name="plant"></param>
        private void BeginPlantLoadAnimation(PlantsInfo plant, Action loadCompleted = null)
        {
            Logger.Debug("Planets Enter BeginPlantLoadAnimation", "BeginPlantLoadAnimation");
            // Any pending translate offset is baked first, because the ScaleTransform assigned
            // next replaces it. The center origin (0.5, 0.5) makes the scale grow and shrink
            // around the middle of the plant.
            ResetPlantRenderTrans(plant.PlantObject);
            plant.PlantObject.RenderTransform = new ScaleTransform();
            plant.PlantObject.RenderTransformOrigin = new Point(0.5, 0.5);
            // The four key-frame tracks target ScaleX and ScaleY on the same ScaleTransform. The
            // first pair covers 0-250 ms and the second pair covers 250-500 ms.
            var firstAnimationScaleX = this.GetKeyFrame(plant, isScaleX: true, isFirst: true);
            var firstAnimationScaleY = this.GetKeyFrame(plant, isScaleX: false, isFirst: true);
            var secondAnimationScaleX = this.GetKeyFrame(plant, isScaleX: true, isFirst: false);
            var secondAnimationScaleY = this.GetKeyFrame(plant, isScaleX: false, isFirst: false);
            //绑定到展开动画
            var animationOpacity = new DoubleAnimation
            {
                From = 0,
                To = 1,
                Duration = TimeSpan.FromSeconds(0.5)
            };
            Storyboard.SetTarget(animationOpacity, plant.PlantObject);
            Storyboard.SetTargetProperty(animationOpacity, new PropertyPath(OpacityProperty));

            Storyboard storyPlanetLoad = new Storyboard();
            storyPlanetLoad.Children.Add(firstAnimationScaleX);
            storyPlanetLoad.Children.Add(firstAnimationScaleY);
            storyPlanetLoad.Children.Add(secondAnimationScaleX);
            storyPlanetLoad.Children.Add(secondAnimationScaleY);
            storyPlanetLoad.Children.Add(animationOpacity);
            storyPlanetLoad.Completed += (sender, e) =>
            {
                Logger.Debug("Planets BeginPlantLoadAnimation is completed", "BeginPlantLoadAnimation");
                // While the plant is off-connecting or modifying, its transform is left as it is.
                // Otherwise the scale transform is cleared, which has no translate offset and so
                // leaves the Canvas position unchanged.
                if (!plant.IsOffConnecting && !plant.IsModifying)
                {
                    ResetPlantRenderTrans(plant.PlantObject);
                }
                loadCompleted?.Invoke();
            };
            storyPlanetLoad.Begin();
        }

        /// <summary>
        /// 获取缩放的动画
        /// </summary>
        /// <param name="plant"></param>
        /// <param name="isScaleX"></param>
        /// <param name="isFirst"></param>
        /// <returns></returns>
        private DoubleAnimationUsingKeyFrames GetKeyFrame(PlantsInfo plant, bool isScaleX = true, bool isFirst = true)
        {
            Logger.Debug("Planets Enter GetKeyFrame", "GetKeyFrame");
            var keyFrame = new DoubleAnimationUsingKeyFrames();
            //定义1.1倍缩放动画的时刻参数
            var begin = isFirst ? 0 : 250;
            var end = isFirst ? 250 : 500;
            var SCALE_11 = new SplineDoubleKeyFrame
            {
                Value = SCALE_MID,
                KeyTime = TimeSpan.FromMilliseconds(begin),
                KeySpline = new KeySpline(0.2, 0, 0.2, 1)
            };
            var SCALE_10 = new SplineDoubleKeyFrame
            {
                Value = 1,
                KeyTime = TimeSpan.FromMilliseconds(end),
                KeySpline = new KeySpline(0.2, 0, 0.2, 1)
            };
            keyFrame.KeyFrames.Add(SCALE_11);
            keyFrame.KeyFrames.Add(SCALE_10);
            Storyboard.SetTarget(keyFrame, plant.PlantObject);
            string propertyName = isScaleX ? "RenderTransform.ScaleX" : "RenderTransform.ScaleY";
            Storyboard.SetTargetProperty(keyFrame, new PropertyPath(propertyName));
            return keyFrame;
        }

        /// <summary>
        /// 淡出动画
        /// </summary>
        /// <param name="plant"></param>
        private void BeginPlantRemoveAnimation(PlantsInfo plant, Action removeCompleted = null)
        {
            Logger.Debug("Planets enter BeginPlantRemoveAnimation ", "BeginPlantRemoveAnimation");
            // The fade runs from 1 to 0 over one second and leaves the element in place. Any
            // removal is left to the caller's removeCompleted callback.
            var animationOpacity = new DoubleAnimation()
            {
                From = 1,
                To = 0,
                Duration = TimeSpan.FromSeconds(1)
            };
            Storyboard.SetTarget(animationOpacity, plant.PlantObject);
            Storyboard.SetTargetProperty(animationOpacity, new PropertyPath(OpacityProperty));
            var storyboard = new Storyboard();
            storyboard.Children.Add(animationOpacity);
            storyboard.Completed += (sender, e) =>
            {
                Logger.Debug("Planets BeginPlantRemoveAnimation completed", "BeginPlantRemoveAnimation");
                removeCompleted?.Invoke();
            };
            storyboard.Begin();
            Logger.Debug("Planets begin BeginPlantRemoveAnimation ", "BeginPlantRemoveAnimation");

        }

        /// <summary>
        /// 内圆环oval放大动画
        /// </summary>
        private void BeginInnerLineFeaturedAnimation(Action featuredCompleted = null)
        {
            try
            {
                // A fresh ScaleTransform centred on ellipse3 is assigned each time, so a scale
                // left over from an earlier run cannot be the starting value.
                this.ellipse3.RenderTransform = new ScaleTransform();
                this.ellipse3.RenderTransformOrigin = new Point(0.5, 0.5);
                // The first pair grows ellipse3 from 1 to FEATURE_SCALE during 0-500 ms. The
                // second pair, further down, brings it back from FEATURE_SCALE to 1 during
                // 500-1000 ms, all with the same easing spline.
                var FirstAnimationScaleX = new DoubleAnimationUsingKeyFrames();
                var SCALE_11 = new SplineDoubleKeyFrame
                {
                    Value = 1,
                    KeyTime = TimeSpan.FromMilliseconds(0),
                    KeySpline = new KeySpline(0.2, 0, 0.2, 1)
                };
                var SCALE_10 = new SplineDoubleKeyFrame
                {
                    Value = FEATURE_SCALE,
                    KeyTime = TimeSpan.FromMilliseconds(500),
                    KeySpline = new KeySpline(0.2, 0, 0.2, 1)
                };
                FirstAnimationScaleX.KeyFrames.Add(SCALE_11);
                FirstAnimationScaleX.KeyFrames.Add(SCALE_10);
                Storyboard.SetTarget(FirstAnimationScaleX, this.ellipse3);
                Storyboard.SetTargetProperty(FirstAnimationScaleX,
                    new PropertyPath("RenderTransform.ScaleX"));
                var FirstAnimationScaleY = new DoubleAnimationUsingKeyFrames();
                var SCAL_21 = new SplineDoubleKeyFrame
                {
                    Value = 1,
                    KeyTime = TimeSpan.FromMilliseconds(0),
                    KeySpline = new KeySpline(0.2, 0, 0.2, 1)
                };
                var SCALE_20 = new SplineDoubleKeyFrame
                {
                    Value = FEATURE_SCALE,
                    KeyTime = TimeSpan.FromMilliseconds(500),
                    KeySpline = new KeySpline(0.2, 0, 0.2, 1)
                };
                FirstAnimationScaleY.KeyFrames.Add(SCAL_21);
                FirstAnimationScaleY.KeyFrames.Add(SCALE_20);
                Storyboard.SetTarget(FirstAnimationScaleY, this.ellipse3);
                Storyboard.SetTargetProperty(FirstAnimationScaleY,
                    new PropertyPath("RenderTransform.ScaleY"));
                var SecondAnimationScaleX = new DoubleAnimationUsingKeyFrames();
                var SCALE_210 = new SplineDoubleKeyFrame
                {
                    Value = FEATURE_SCALE,
                    KeyTime = TimeSpan.FromMilliseconds(500),
                    KeySpline = new KeySpline(0.2, 0, 0.2, 1)
                };
                var SCALE_111 = new SplineDoubleKeyFrame
                {
                    Value = 1,
                    KeyTime = TimeSpan.FromMilliseconds(1000),
                    KeySpline = new KeySpline(0.2, 0, 0.2, 1)
                };
                SecondAnimationScaleX.KeyFrames.Add(SCALE_210);
                SecondAnimationScaleX.KeyFrames.Add(SCALE_111);
                Storyboard.SetTarget(SecondAnimationScaleX, this.ellipse3);
                Storyboard.SetTargetProperty(SecondAnimationScaleX,
                    new PropertyPath("RenderTransform.ScaleX"));
                var SecondAnimationScaleY = new DoubleAnimationUsingKeyFrames();
                var SCALE_22 = new SplineDoubleKeyFrame
                {
                    Value = FEATURE_SCALE,
                    KeyTime = TimeSpan.FromMilliseconds(500),
                    KeySpline = new KeySpline(0.2, 0, 0.2, 1)
                };
                var SCALE__11 = new SplineDoubleKeyFrame
                {
                    Value = 1,
                    KeyTime = TimeSpan.FromMilliseconds(1000),
                    KeySpline = new KeySpline(0.2, 0, 0.2, 1)
                };
                SecondAnimationScaleY.KeyFrames.Add(SCALE_22);
                SecondAnimationScaleY.KeyFrames.Add(SCALE__11);
                Storyboard.SetTarget(SecondAnimationScaleY, this.ellipse3);
                Storyboard.SetTargetProperty(SecondAnimationScaleY,
                    new PropertyPath("RenderTransform.ScaleY"));

                var storyPlanetLoad = new Storyboard();
                storyPlanetLoad.Children.Add(FirstAnimationScaleX);
                storyPlanetLoad.Children.Add(FirstAnimationScaleY);
                storyPlanetLoad.Children.Add(SecondAnimationScaleX);
                storyPlanetLoad.Children.Add(SecondAnimationScaleY);
                // The callback runs first. The transform is then set to null, which drops the
                // scale the animations hold and leaves ellipse3 at its normal size.
                storyPlanetLoad.Completed += (sender, e) =>
                {
                    featuredCompleted?.Invoke();
                    this.ellipse3.RenderTransform = null;
                };
                storyPlanetLoad.Begin();
            }
            catch (Exception ex)
            {
                // When an exception is thrown, featuredCompleted is not called.
                Logger.Error($"exception:ex.Message=[{ex.Message}], ex.StackTrace=[{ex.StackTrace}]","BeginInnerLineFeaturedAnimation");
            }
        }

        /// <summary>
        /// 重置动画位置
        /// </summary>
        private void ResetPlantRenderTrans(FrameworkElement element)
        {
            // renderCount counts every call, including those that return early for a null element
            // or transform, and it is written to each debug log line for tracing.
            this.renderCount++;
            Logger.Debug("Plants enter ResetPlantRenderTrans", "ResetPlantRenderTrans");
            if (element == null)
            {
                Logger.Debug($"Plants element is null,renderCount=[{this.renderCount}]", "ResetPlantRenderTrans");
                return;
            }
            var renderTrans = element.RenderTransform;
            if (renderTrans == null)
            {
                Logger.Debug($"Plants element's RenderTransform is null,renderCount=[{this.renderCount}]", "ResetPlantRenderTrans");
                return;
            }
            double elementX = Canvas.GetLeft(element);
            double elementY = Canvas.GetTop(element);
            // The transform's matrix offsets are its translation. For a TranslateTransform these
            // are its X and Y, and for a default-centred ScaleTransform they are 0, so the
            // position does not change.
            double transX = renderTrans.Value.OffsetX;
            double transY = renderTrans.Value.OffsetY;
            Logger.Debug($"elementX=[{elementX}],elementY=[{elementY}],OffsetX=[{transX}],OffsetY=[{transY}]", "ResetPlantRenderTrans");
            // Dropping the transform and adding its offsets to Canvas.Left/Top keeps the element
            // where it is drawn. Example: Left 100 with an offset X of 20 becomes Left 120 and no
            // transform. Setting null also discards any animation still holding the old
            // transform's values.
            element.RenderTransform = null;
            Canvas.SetLeft(element, elementX + transX);
            Canvas.SetTop(element, elementY + transY);
            Logger.Debug($"renderCount=[{this.renderCount}]", "ResetPlantRenderTrans");
        }
    }
}
