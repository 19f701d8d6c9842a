/*
 * Handles what happens when the pointer is released on a dragged planet in this window, plus the
 * animation, sound and light-effect helpers that this response uses. A release near the center
 * goes one of two ways: MouseUpInStance first animates the planet onto the coordination circle,
 * while MultiDeviceMouseUpInStance acts at once; either then starts a connection, unless the
 * device is already FEATURE_ENABLE, in which case it runs BeginModifyPositionAnimation and
 * restarts the revolve. A release farther out, handled by MouseUpOutStance, animates the planet
 * back to its orbit point. The status checks read the shared PlanetsSetVM planetsDevList to decide
 * whether the revolve animation of all planets may restart. Movement uses Storyboards that animate
 * a fresh TranslateTransform from 0, so each one is an offset from the element's current Canvas
 * position, and completion callbacks carry the follow-up work.
 */
using EventMgrWrapper;
using HwMdcClientW;
using VelveNia.Common;
using VelveNia.Core;
using VelveNia.Modules.SuperDevice.ViewModel;
using BelvaRel;
using BelvaRel.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace VelveNia.Views.PlanetsControls
{
    /// <summary>
    /// PlanetsView.xaml 的交互逻辑
    /// </summary>
    public partial class PlanetsView : Window
    {
        #region 是否回正动作

        /// <summary>
        /// Adds, but does not start, four animations to the caller's storyboard. They move the
        /// planet onto the coordination circle along its current direction from Center and move
        /// CenterPlant back onto Center. The caller owns the storyboard and must begin it.
        /// </summary>
        private void CorrectCenterPlantBack(System.Windows.Media.Animation.Storyboard story, double delt, PlanetVM planet)
        {
            // Scales the vector from Center to the planet's offset position by COORDINATION_RADIUS
            // / delt. For example, with Center (300,300), planet left 363 (offset x 400), delt 100
            // and COORDINATION_RADIUS 150, pointLeft is 300 + 1.5 * 100 = 450. delt must be
            // nonzero, because a zero delt yields infinite or NaN targets.
            double pointLeft = Center.X + COORDINATION_RADIUS / delt * (Canvas.GetLeft(planet) + 37 - Center.X);

            double pointTop = Center.Y + COORDINATION_RADIUS / delt * (Canvas.GetTop(planet) + 37 - Center.Y);

            // pointLeft and pointTop are in the same "Canvas position + 37" coordinates as Center,
            // so the 37 is taken off again to get the distance the transform must travel.
            double moveLeft = pointLeft - Canvas.GetLeft(planet) - 37;
            double moveTop = pointTop - Canvas.GetTop(planet) - 37;

            // CenterPlant is moved by whatever offset puts its "+37" position back exactly on
            // Center.
            double centerPlantMoveLeft = Center.X - Canvas.GetLeft(CenterPlant) - 37;
            double centerPlantMoveTop = Center.Y - Canvas.GetTop(CenterPlant) - 37;

            // Fresh TranslateTransforms are required because GetDoubleAnimation targets
            // RenderTransform.X/Y and always starts from 0.
            CenterPlant.RenderTransform = new TranslateTransform();
            planet.RenderTransform = new TranslateTransform();

            var planetAnimationX = GetDoubleAnimation(planet, moveLeft, true, CENTER_PLANET_BACK_TIME);
            var planetAnimationY = GetDoubleAnimation(planet, moveTop, false, CENTER_PLANET_BACK_TIME);

            var centerAnimationX = GetDoubleAnimation(CenterPlant, centerPlantMoveLeft, true, CENTER_PLANET_BACK_TIME);
            var centerAnimationY = GetDoubleAnimation(CenterPlant, centerPlantMoveTop, false, CENTER_PLANET_BACK_TIME);

            story.Children.Add(planetAnimationX);
            story.Children.Add(planetAnimationY);
            story.Children.Add(centerAnimationX);
            story.Children.Add(centerAnimationY);
            // Set as soon as the animations are queued, not when they finish.
            planet.IsBackCentering = true;
        }

        #endregion

        #region 检查星球状态

        /// <summary>
        /// Returns true when at least one planet other than the given one is busy, meaning it is
        /// featuring, disabling a feature, connecting, disconnecting, or flagged StatusIsIng. A
        /// null planet means no planet is excluded. An empty list gives false.
        /// </summary>
        private bool CheckStatus(List<PlanetVM> plants, PlanetVM planet = null)
        {
            Logger.Debug("PlanetsView Enter check plants status", nameof(CheckStatus));
            // The query is deferred, so Count() and the foreach below each re-run the filter over
            // the current statuses.
            var temPlants = plants.Where(a => a != planet && (a.superDevInfo.ConnectStatus == DeviceStateW.FEATURING ||
                                                      a.superDevInfo.ConnectStatus == DeviceStateW.FEATURE_DISABLING ||
                                                      a.superDevInfo.ConnectStatus == DeviceStateW.CONNECTING ||
                                                      a.superDevInfo.ConnectStatus == DeviceStateW.DISCONNECTING ||
                                                      a.StatusIsIng));
            Logger.Debug("PlanetsView Current doing Feature or connect numbers is : " + temPlants.Count(), nameof(CheckStatus));
            int doingFeatureCounts = temPlants.Count();
            foreach (var item in temPlants)
            {
                Logger.Debug($"Planets status doing Connecting or Featuring superDevInfo.DeviceName=[{item.superDevInfo.DeviceName}],"
                    + $"Connecting status = [{item.superDevInfo.ConnectStatus}]", nameof(CheckStatus));

                // A planet can only be here through StatusIsIng, so these decrements discount
                // planets whose flag is set but whose status is already settled. For example, A is
                // CONNECTING and B is FEATURE_ENABLE with StatusIsIng; the count goes from 2 to 1,
                // so the result is still true.
                if (item.superDevInfo.ConnectStatus == DeviceStateW.FEATURE_ENABLE)
                {
                    doingFeatureCounts--;
                }
                else if (item.superDevInfo.ConnectStatus == DeviceStateW.CONNECTED)
                {
                    doingFeatureCounts--;
                }
            }

            Logger.Debug("PlanetsView Judge over Current doing Feature or connect numbers is : " + doingFeatureCounts, nameof(CheckStatus));
            return doingFeatureCounts > 0;
        }

        /// <summary>
        /// True as soon as any planet in the shared list is FEATURE_ENABLE or FEATURING; an empty
        /// list gives false.
        /// </summary>
        private bool CheckPlantFeatureStatus()
        {
            for (int i = 0; i < PlanetsSetVM.GetInstance().planetsDevList.Count; i++)
            {
                PlanetVM planet = PlanetsSetVM.GetInstance().planetsDevList[i];
                Logger.Debug($"Plants enter {nameof(CheckPlantFeatureStatus)}", nameof(CheckPlantFeatureStatus));
                Logger.Debug($"planet.FeatureStatus=[{planet.superDevInfo.ConnectStatus}]", nameof(CheckPlantFeatureStatus));
                if (planet.superDevInfo.ConnectStatus == DeviceStateW.FEATURE_ENABLE ||
                    planet.superDevInfo.ConnectStatus == DeviceStateW.FEATURING)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Narrower than CheckStatus: only the feature transitions and StatusIsIng count, not
        /// CONNECTING or DISCONNECTING.
        /// </summary>
        private bool CheckPlantDoingStatus(PlanetVM planet)
        {
            Logger.Debug($"Plants enter {nameof(CheckPlantDoingStatus)}", nameof(CheckPlantDoingStatus));
            Logger.Debug($"planet.FeatureStatus=[{planet.superDevInfo.ConnectStatus}],"
                        + $"planet.StatusIsIng=[{planet.StatusIsIng}]", nameof(CheckPlantDoingStatus));
            return planet.superDevInfo.ConnectStatus == DeviceStateW.FEATURING ||
                   planet.superDevInfo.ConnectStatus == DeviceStateW.FEATURE_DISABLING ||
                   planet.StatusIsIng;
        }

        #endregion

        #region 多个设备拖拽手指抬起

        /// <summary>
        /// Same decision as the completion callback of MouseUpInStance, but applied at once without
        /// the back-to-center animation. This is used when several devices are being dragged.
        /// </summary>
        private void MultiDeviceMouseUpInStance(PlanetVM planet, double delt)
        {
            Logger.Debug("PlanetsView  Multi drag planet is : " + planet.superDevInfo.DeviceName + " Whice location in instance when left mouse up", nameof(MultiDeviceMouseUpInStance));
            TranslateTransform translateTransform = CenterPlant.RenderTransform as TranslateTransform;
            // The handler is re-added first and removed again only in the connect branch, so a
            // planet that is already FEATURE_ENABLE stays clickable.
            AddMouseDownEvent(planet);
            if (planet.superDevInfo.ConnectStatus != DeviceStateW.FEATURE_ENABLE)
            {
                RemoveMouseDownEvent(planet); // 设备在pending中不可连
                DealSelection(planet);
                // planetsDragPreemption is a one-shot flag: it is read into
                // planetsDragCollaboration here and then cleared.
                if (planetsDragPreemption)
                {
                    planetsDragCollaboration = DragSynergyStatus.DRAG_PREEMPTION;
                }
                else
                {
                    planetsDragCollaboration = DragSynergyStatus.DRAG_NORMAL;
                }
                planetsDragPreemption = false;
                planet.ChangePlanetAnimation(true, true);
                // MouseUpSingleClick compares Radius with COORDINATION_RADIUS to tell a docked
                // planet from one on its own orbit.
                planet.Radius = COORDINATION_RADIUS;  // 解决公转円偏移问题
                planet.StatusIsIng = true;
                // A set playCollideAudio suppresses exactly one collide sound and is then cleared.
                if (playCollideAudio)
                {
                    playCollideAudio = false;
                }
                else
                {
                    PlayCollideAudio();//播放连接音频
                }
                planet.IsBackCentering = false;
                return;
            }
            // Only a planet that is already FEATURE_ENABLE reaches this point. It is repositioned
            // over 1 second, and then the revolve of the whole list is restarted with 180.
            planet.IsBackCentering = false;
            //回到星系系统
            this.BeginModifyPositionAnimation(planet, 1.0, () =>
            {
                StopAllRevolveAnimation(PlanetsSetVM.GetInstance().planetsDevList);
                //循环星系系统公转
                BeginRevolveAnimation(PlanetsSetVM.GetInstance().planetsDevList, 180);
            });
        }
        #endregion

        #region 拖拽手指抬起设备未移出邻近距离
        /// <summary>
        /// Handles a release within range of the center. It records whether another trusted,
        /// located device is already FEATURE_ENABLE, animates the planet onto the coordination
        /// circle over 0.5 s, and then decides between connecting and returning in the completion
        /// callback.
        /// </summary>
        private void MouseUpInStance(PlanetVM planet, double delt)
        {
            Logger.Debug("PlanetsView The planet is : " + planet.superDevInfo.DeviceName + " Whice location in instance when left mouse up", nameof(MouseUpInStance));
            TranslateTransform translateTransform = CenterPlant.RenderTransform as TranslateTransform;

            ResetPlantRenderTrans(CenterPlant);
            ResetPlantRenderTrans(planet);

            //判断是否有Pending中的设备
            var connectingDev = PlanetsSetVM.GetInstance().planetsDevList.FindAll(p =>
                    p.superDevInfo.ConnectStatus == DeviceStateW.FEATURE_ENABLE && p != planet &&
                    p.superDevInfo.IsTrust == true && p.superDevInfo.Location == true);
            planetsDragPreemption = false;
            if (connectingDev.Count > 0)
            {
                planetsDragPreemption = true;
            }


            // Same projection onto the coordination circle as in CorrectCenterPlantBack; plantEnd
            // is in "+37" coordinates, as BeginBackCenterAnimation expects.
            double pointLeft = Center.X + COORDINATION_RADIUS / delt * (Canvas.GetLeft(planet) + 37 - Center.X);


            double pointTop = Center.Y + COORDINATION_RADIUS / delt * (Canvas.GetTop(planet) + 37 - Center.Y);


            Point plantEnd = new Point(pointLeft, pointTop);

            this.BeginBackCenterAnimation(planet, plantEnd, 0.5, () =>
            {
                // IsDragging stays true until the animation completes, or until
                // BeginBackCenterAnimation calls back early on illegal input.
                planet.IsDragging = false;
                AddMouseDownEvent(planet);
                if (planet.superDevInfo.ConnectStatus != DeviceStateW.FEATURE_ENABLE)
                {
                    RemoveMouseDownEvent(planet); // 设备在pending中不可连
                    DealSelection(planet);
                    if (planetsDragPreemption)
                    {
                        planetsDragCollaboration = DragSynergyStatus.DRAG_PREEMPTION;
                    }
                    else
                    {
                        planetsDragCollaboration = DragSynergyStatus.DRAG_NORMAL;
                    }
                    planetsDragPreemption = false;
                    planet.ChangePlanetAnimation(true, true);
                    planet.Radius = COORDINATION_RADIUS;  // 解决公转円偏移问题
                    planet.StatusIsIng = true;
                    if (playCollideAudio)
                    {
                        playCollideAudio = false;
                    }
                    else
                    {
                        PlayCollideAudio();//播放连接音频
                    }
                    planet.IsBackCentering = false;
                    return;
                }
                planet.IsBackCentering = false;
                //回到星系系统
                this.BeginModifyPositionAnimation(planet, 1.0, () =>
                {
                    StopAllRevolveAnimation(PlanetsSetVM.GetInstance().planetsDevList);
                    //循环星系系统公转
                    BeginRevolveAnimation(PlanetsSetVM.GetInstance().planetsDevList, 180);
                });
            });

        }
        #endregion

        #region 拖拽手指抬起设备移出邻近距离
        /// <summary>
        /// Handles a release outside the center range. It restores the name label and the center
        /// planet, clears the connecting light, animates the planet back to its orbit point, and
        /// then either keeps it in its busy state or re-arms it and may restart the revolve.
        /// </summary>
        private void MouseUpOutStance(PlanetVM planet, TranslateTransform trans, Point plantPoint)
        {
            planet.ChangeDevNameText(Visibility.Visible);
            SetCenterPlantBack();
            //执行设备回到复位位置动画
            Logger.Debug($"{nameof(PlanetsView)} not to connect set it to origin position origin angle is : {planet.PlantCurrentAngle}", nameof(MouseUpOutStance));
            ResetPlantRenderTrans(planet);

            //单个星球弹回后取消连接中效果
            planet.SetConnectingPlanetsLightBg();
            // The mouse-down handler is removed for the duration of the return animation; only the
            // not-busy branch of the callback adds it back.
            RemoveMouseDownEvent(planet);
            //拖拽出去修改星球动画
            if (CheckPlantDoingStatus(planet) || planet.superDevInfo.ConnectStatus == DeviceStateW.FEATURE_ENABLE)
            {
                Logger.Debug($"MouseUpOutStance=>planet.ConnectStatus=[{planet.superDevInfo.ConnectStatus}]", nameof(MouseUpOutStance));
                planet.StatusIsIng = true;
                planet.ChangePlanetAnimation(true, false);
                planet.Radius = planet.trackRadius;
            }

            this.BeginOutBackAnimation(planet, 0.5, () =>
            {
                planet.IsDragging = false;
                // Evaluated again after the animation; because StatusIsIng was set above when the
                // first check passed, such a planet takes this branch unless StatusIsIng is
                // cleared meanwhile.
                if (CheckPlantDoingStatus(planet) || planet.superDevInfo.ConnectStatus == DeviceStateW.FEATURE_ENABLE)
                {
                    Logger.Debug("Plants DealSelection...", nameof(MouseUpOutStance));
                    DealSelection(planet);
                }
                else
                {
                    AddMouseDownEvent(planet);
                    // The revolve is restarted only if no other planet is busy; the released
                    // planet itself is excluded from the check.
                    if (!CheckStatus(PlanetsSetVM.GetInstance().planetsDevList, planet))//除了拖走的设备，其他设备都没有状态
                    {
                        StopAllRevolveAnimation(PlanetsSetVM.GetInstance().planetsDevList);
                        //循环星系系统公转
                        BeginRevolveAnimation(PlanetsSetVM.GetInstance().planetsDevList, 180);
                    }
                }
            });
        }
        #endregion

        #region 手机识别问题
        /// <summary>
        /// Opens the connection FAQ for the "PlanetConnectFaq" key with "CN" and reports the click.
        /// This happens only when ClientMgr.GetInstance is non-null and IsChinaPC returns true;
        /// otherwise it logs and does nothing.
        /// </summary>
        private void NotFindPhoneClick(object sender, RoutedEventArgs e)
        {
            Logger.Debug($"{nameof(NotFindPhoneClick)}...", nameof(NotFindPhoneClick));
            if (null == ClientMgr.GetInstance)
            {
                Logger.Error("ClientMgr is null", nameof(NotFindPhoneClick));
                return;
            }
            if (!ClientMgr.GetInstance.IsChinaPC())
            {
                Logger.Warn("[PlanetsView] Not China PC", nameof(NotFindPhoneClick));
                return;
            }
            ClientMgr.GetInstance.OpenUrl("PlanetConnectFaq", "CN");
            DataReporter.ClickFaq();
        }
        #endregion

        #region 单击大星球隐藏设备名称

        /// <summary>
        /// Handles a click without a drag. The name label is shown again unless the planet sits on
        /// the coordination circle, the drag flag is cleared, and the revolve of all planets is
        /// restarted.
        /// </summary>
        private void MouseUpSingleClick(PlanetVM planet)
        {
            Logger.Debug("Plants enter MouseUpSingleClick", nameof(MouseUpSingleClick));
            if (planet.Radius != COORDINATION_RADIUS) // 避免理解漏判断内部拖拽或外部拖拽
            {
                planet.ChangeDevNameText(Visibility.Visible);
            }
            planet.IsDragging = false;
            // Stop comes before Begin so the revolve restarts cleanly from the current state
            // rather than stacking a second animation.
            StopAllRevolveAnimation(PlanetsSetVM.GetInstance().planetsDevList);

            BeginRevolveAnimation(PlanetsSetVM.GetInstance().planetsDevList, 180);
        }

        #endregion

        #region 小星球复位

        /// <summary>
        /// 设备脱离连接状态-- 小星球复位
        /// </summary>
        /// <param name="connectedPlants">已连接上的设备集合</param>
        /// <param name="currentPlanet">当前操作的设备</param>
        private List<PlanetVM> OffConnectedPlants(List<PlanetVM> connectedPlants, PlanetVM currentPlanet)
        {
            // An empty input returns null rather than an empty list, so callers must handle both.
            if (connectedPlants.Count <= 0)
            {
                return null;
            }

            Logger.Debug($"{nameof(PlanetsView)} Enter OffConnected Plants", nameof(OffConnectedPlants));
            Logger.Debug($"{nameof(PlanetsView)} Start featureId:{ currentPlanet.superDevInfo.FeatureId}", nameof(OffConnectedPlants));
            List<PlanetVM> tempConnectedPlanets = new List<PlanetVM>();
            List<PlanetVM> connetecPlanet = new List<PlanetVM>();
            // Splits the connected planets by Bluetooth against non-Bluetooth, relative to the
            // current planet's feature. The group in conflict is animated off, and the other group
            // is returned as still connected.
            switch (currentPlanet.superDevInfo.FeatureId)
            {
                case DevFeatureW.DEV_FEATURE_DEF://配对状态
                    tempConnectedPlanets = connectedPlants.FindAll(p => p.superDevInfo.FeatureId != DevFeatureW.DEV_FEATURE_BLUETOOTH).ToList();
                    connetecPlanet = connectedPlants.FindAll(p => p.superDevInfo.FeatureId == DevFeatureW.DEV_FEATURE_BLUETOOTH).ToList();
                    break;
                case DevFeatureW.DEV_FEATURE_WIDI:
                    tempConnectedPlanets = connectedPlants.FindAll(p => p.superDevInfo.FeatureId != DevFeatureW.DEV_FEATURE_BLUETOOTH).ToList();
                    connetecPlanet = connectedPlants.FindAll(p => p.superDevInfo.FeatureId == DevFeatureW.DEV_FEATURE_BLUETOOTH).ToList();
                    break;
                case DevFeatureW.DEV_FEATURE_WLAN:
                    tempConnectedPlanets = connectedPlants.FindAll(p => p.superDevInfo.FeatureId != DevFeatureW.DEV_FEATURE_BLUETOOTH).ToList();
                    connetecPlanet = connectedPlants.FindAll(p => p.superDevInfo.FeatureId == DevFeatureW.DEV_FEATURE_BLUETOOTH).ToList();
                    break;
                // For a Bluetooth current planet the groups swap. For example, with connected = [X
                // WLAN, Y BLUETOOTH], Y is animated off and [X] is returned.
                case DevFeatureW.DEV_FEATURE_BLUETOOTH:
                    tempConnectedPlanets = connectedPlants.FindAll(p => p.superDevInfo.FeatureId == DevFeatureW.DEV_FEATURE_BLUETOOTH).ToList();
                    connetecPlanet = connectedPlants.FindAll(p => p.superDevInfo.FeatureId != DevFeatureW.DEV_FEATURE_BLUETOOTH).ToList();
                    break;
                // For Ethernet, TNC and any other feature both lists stay empty, so nothing is
                // animated off and an empty list is returned.
                case DevFeatureW.DEV_FEATURE_ETHERNET:
                    break;
                case DevFeatureW.DEV_FEATURE_TNC:
                    break;
                default:
                    break;
            }

            OffConnectPlanetsAnimation(tempConnectedPlanets);
            return connetecPlanet;
        }

        /// <summary>
        /// Sends each planet back to its own orbit: it restores the track radius, switches its
        /// animation, runs a 1-second off-connect animation and resets its connecting light.
        /// </summary>
        private void OffConnectPlanetsAnimation(List<PlanetVM> disConnectList)
        {
            Logger.Debug($"off connect dev count:{disConnectList.Count}", nameof(OffConnectPlanetsAnimation));
            for (int i = 0; i < disConnectList.Count; i++)
            {
                disConnectList[i].Radius = disConnectList[i].trackRadius;
                disConnectList[i].ChangePlanetAnimation(true, false);
                this.BeginOffConnectAnimation(disConnectList[i], 1);
                disConnectList[i].SetConnectingPlanetsLightBg();
            }
        }
        #endregion

        #region Private Method

        /// <summary>
        /// 创建设备回到星系中心动画
        /// </summary>
        /// <param name="planet"></param>
        /// <param name="plantEnd"></param>
        /// <param name="time"></param>
        /// <param name="backCompleted"></param>
        private void BeginBackCenterAnimation(PlanetVM planet, Point plantEnd, double time, Action backCompleted)
        {
            // Animates the planet to plantEnd and CenterPlant to Center together. After the
            // Storyboard completes, backCompleted is invoked.
            try
            {
                Logger.Debug($"{nameof(PlanetsView)} enter Begin Back Center Animation", nameof(BeginBackCenterAnimation));
                // Callers put their follow-up logic in backCompleted, so it still runs when the
                // animation is skipped.
                if (!CheckAnimationLegal(planet))
                {
                    Logger.Error($"{nameof(PlanetsView)} param is illegal", nameof(BeginBackCenterAnimation));
                    backCompleted?.Invoke();
                    return;
                }

                // plantEnd uses "+37" coordinates like Center, so 37 is subtracted to get the
                // translate distance from the Canvas position.
                double moveLeft = plantEnd.X - Canvas.GetLeft(planet) - 37;
                double moveTop = plantEnd.Y - Canvas.GetTop(planet) - 37;

                double centerPlantMoveLeft = Center.X - Canvas.GetLeft(CenterPlant) - 37;
                double centerPlantMoveTop = Center.Y - Canvas.GetTop(CenterPlant) - 37;

                // Reset first and then attach new transforms, so the From = 0 of each animation
                // matches where the elements are now.
                ResetPlantRenderTrans(planet);
                ResetPlantRenderTrans(CenterPlant);

                planet.RenderTransform = new TranslateTransform();
                CenterPlant.RenderTransform = new TranslateTransform();

                var planetAnimationX = GetDoubleAnimation(planet, moveLeft, true, time);
                var planetAnimationY = GetDoubleAnimation(planet, moveTop, false, time);

                var centerAnimationX = GetDoubleAnimation(CenterPlant, centerPlantMoveLeft, true, time);
                var centerAnimationY = GetDoubleAnimation(CenterPlant, centerPlantMoveTop, false, time);

                var sb = new System.Windows.Media.Animation.Storyboard();
                sb.Children.Add(planetAnimationX);
                sb.Children.Add(planetAnimationY);
                sb.Children.Add(centerAnimationX);
                sb.Children.Add(centerAnimationY);

                // Transforms are reset before the callback runs, so the callback sees both
                // elements without leftover translation.
                sb.Completed += (sender, ex) =>
                {
                    ResetPlantRenderTrans(planet);
                    ResetPlantRenderTrans(CenterPlant);
                    Logger.Debug($"{nameof(PlanetsView)} BeginBackCenterAnimation is completed", nameof(BeginBackCenterAnimation));
                    backCompleted?.Invoke();
                };

                sb.Begin();
                // IsBackCentering becomes true only after Begin succeeds; this method never clears
                // it.
                planet.IsBackCentering = true;
                Logger.Debug($"{nameof(PlanetsView)} enter Begin Back Center Animation", nameof(BeginBackCenterAnimation));
            }
            catch (Exception ex)
            {
                // On an exception backCompleted is not invoked, so IsDragging and the handler
                // changes in the caller's callback do not happen.
                Logger.Error($"exception:ex.Message=[{ex.Message}], ex.StackTrace=[{ex.StackTrace}]", nameof(BeginBackCenterAnimation));
            }
        }

        /// <summary>
        /// Builds a relative move: from 0 to toValue on RenderTransform.X or RenderTransform.Y of
        /// the element over time seconds. The element must have a TranslateTransform as its
        /// RenderTransform for the property path to resolve.
        /// </summary>
        private System.Windows.Media.Animation.DoubleAnimation GetDoubleAnimation(FrameworkElement element, double toValue, bool isX, double time)
        {
            Logger.Debug($"{nameof(PlanetsView)} enter Begin Back Center Animation", nameof(GetDoubleAnimation));
            var animation = new System.Windows.Media.Animation.DoubleAnimation();
            animation.From = 0.0;
            animation.To = toValue;
            // A cubic ease-out starts fast and slows down near the target.
            animation.EasingFunction = new System.Windows.Media.Animation.PowerEase()
            {
                Power = 3,
                EasingMode = System.Windows.Media.Animation.EasingMode.EaseOut
            };
            animation.Duration = TimeSpan.FromSeconds(time);
            System.Windows.Media.Animation.Storyboard.SetTarget(animation, element);
            string latentFix = isX ? "RenderTransform.X" : "RenderTransform.Y";
            System.Windows.Media.Animation.Storyboard.SetTargetProperty(animation, new PropertyPath(latentFix));

            return animation;
        }
        /// <summary>
        /// 创建设备回到初始状态动画
        /// </summary>
        /// <param name="planet"></param>
        /// <param name="time"></param>
        /// <param name="outBackCompleted"></param>
        private void BeginOutBackAnimation(PlanetVM planet, double time, Action outBackCompleted)
        {
            // Animates the planet from its current "+37" position back to the point on its orbit
            // given by Radius and PlantCurrentAngle. While that runs, IsOutSiding is true, and
            // outBackCompleted is invoked afterwards.
            try
            {
                Logger.Debug($"{nameof(PlanetsView)} enter {nameof(BeginOutBackAnimation)}", nameof(BeginOutBackAnimation));
                if (!CheckAnimationLegal(planet))
                {
                    outBackCompleted?.Invoke();
                    Logger.Warn("Planets param is illegal", nameof(BeginOutBackAnimation));
                    return;
                }
                // If a return animation is already running, no second one is started; the callback
                // runs at once instead.
                if (planet.IsOutSiding)
                {
                    outBackCompleted?.Invoke();
                    Logger.Warn($"Planets.IsOutSiding=[{planet.IsOutSiding}]", nameof(BeginOutBackAnimation));
                    return;
                }

                ResetPlantRenderTrans(planet);

                double startX = Canvas.GetLeft(planet) + 37;
                double startY = Canvas.GetTop(planet) + 37;

                // Polar to screen coordinates, with y subtracted because screen y grows downward.
                // For example, with Radius 100 and angle 90, endX = Center.X and endY = Center.Y -
                // 100, directly above the center.
                double endX = Center.X + planet.Radius * Math.Cos(planet.PlantCurrentAngle * Math.PI / 180);
                double endY = Center.Y - planet.Radius * Math.Sin(planet.PlantCurrentAngle * Math.PI / 180);

                Vector delt = new Point(endX, endY) - new Point(startX, startY);
                // If the planet is already within 0.5 of its target, nothing is animated and the
                // callback runs immediately.
                if (delt.Length <= 0.5)
                {
                    Logger.Warn($"Planets delt.Length=[{delt.Length}]", nameof(BeginOutBackAnimation));
                    planet.IsOutSiding = false;
                    outBackCompleted?.Invoke();
                    return;
                }

                planet.RenderTransform = new TranslateTransform();

                var planetAnimationX = GetDoubleAnimation(planet, endX - startX, true, time);
                var planetAnimationY = GetDoubleAnimation(planet, endY - startY, false, time);

                Logger.Debug($"Planets {nameof(BeginOutBackAnimation)}=>planet.superDevInfo.DeviceName=[{planet.superDevInfo.DeviceName}]," +
                      $"startX=[{startX}],startY=[{startY}],endX=[{endX}],endY=[{endY}]", nameof(BeginOutBackAnimation));

                var sb = new System.Windows.Media.Animation.Storyboard();
                sb.Children.Add(planetAnimationX);
                sb.Children.Add(planetAnimationY);

                sb.Completed += (sender, ex) =>
                {
                    planet.IsOutSiding = false;
                    ResetPlantRenderTrans(planet);
                    Logger.Debug($"Planets {nameof(BeginOutBackAnimation)} is completed", nameof(BeginOutBackAnimation));
                    outBackCompleted?.Invoke();
                };
                sb.Begin();
                // Set after Begin and cleared in Completed, so the guard above covers the whole
                // run of the animation.
                planet.IsOutSiding = true;
            }
            catch (Exception ex)
            {
                Logger.Error($"exception:ex.Message=[{ex.Message}], ex.StackTrace=[{ex.StackTrace}]", nameof(BeginOutBackAnimation));
            }
        }

        /// <summary>
        /// 拖拽撞击声音效果
        /// </summary>
        private void PlayCollideAudio()
        {
            Logger.Debug($"{nameof(PlanetsView)} Enter {nameof(PlayCollideAudio)}", nameof(PlayCollideAudio));
            // Stopping first makes a repeated collision restart the sound from the beginning. The
            // WAV file is loaded from the application's site of origin.
            Media.Stop();
            Media.Source = new Uri("pack://SiteOfOrigin:,,,/res/audio/sound_collide.wav");
            Media.Play();
            Logger.Debug($"{nameof(PlanetsView)} collided, play audio", nameof(PlayCollideAudio));
        }

        /// <summary>
        /// 设备连接成功后的音频效果
        /// </summary>
        /// <param name="deviceStateW">设备连接状态</param>
        private void PlayConnectedAudio(DeviceStateW deviceStateW)
        {
            // isFeatureEnable works as a latch. Any state other than FEATURE_ENABLE clears it, and
            // only the first FEATURE_ENABLE after that plays the sound. For example, FEATURING,
            // then FEATURE_ENABLE (plays), then FEATURE_ENABLE (silent), then DISCONNECTING, then
            // FEATURE_ENABLE (plays).
            Logger.Debug($"{nameof(PlanetsView)} Enter Play Connect Audio", nameof(PlayConnectedAudio));
            //非WIDIU_FEATURE_ENABLE状态直接返回
            if (deviceStateW != DeviceStateW.FEATURE_ENABLE)
            {
                isFeatureEnable = false;
                Logger.Debug($"Planets The status is : {deviceStateW} not need play audio is feature status is not {nameof(DeviceStateW.FEATURE_ENABLE)} ", nameof(PlayConnectedAudio));
                return;
            }
            //状态判断,处理播放音频
            if (isFeatureEnable)//已播放过不再播放
            {
                Logger.Error("Planets one audio is play", nameof(PlayConnectedAudio));
            }
            else
            {
                isFeatureEnable = true;
                Media.Stop();
                Media.Source = new Uri("pack://SiteOfOrigin:,,,/res/audio/sound_connected.wav");
                Media.Play();
                Logger.Debug($"{nameof(PlanetsView)} device connected, play audio", nameof(PlayConnectedAudio));
            }
        }


        /// <summary>
        /// 设置连接中星球背景
        /// </summary>
        /// <param name="equipment"></param>
        /// <param name="showLightEffect"></param>
        private void SetConnectingPlanetsLightBg(PlanetVM equipment, bool showLightEffect = false)
        {
            // The default false hides ComputerDrawEffect and passes the same flag to the planet,
            // if there is one.
            ComputerDrawEffect.Visibility = showLightEffect ? Visibility.Visible : Visibility.Collapsed;
            equipment?.SetConnectingPlanetsLightBg(showLightEffect);
        }

        /// <summary>
        /// 星球和光线透明度变更
        /// </summary>
        /// <param name="distance">实际两星球间距半径</param>
        /// <param name="feature">区分特性，默认为连接中，
        /// Feature透明度跟设备不同码</param>
        private void SetPlanetLightBgOpacity(PlanetVM equipment, double distance, bool feature = false)
        {
            // Only a gap between 0 and 22 changes the opacity; outside that range nothing is
            // updated. For example, with INSTANCE - distance = 11, alpha = 11 / 22 + 0.2 = 0.7.
            double actualPlanetSpace = INSTANCE - distance;
            if (actualPlanetSpace > 22 || actualPlanetSpace < 0)
            {
                return;
            }
            // alpha ranges from 0.2 at gap 0 to 1.2 at gap 22. feature chooses ComputerLightEffect
            // or ComputerDrawEffect.
            double alpha = actualPlanetSpace / 22;
            alpha += 0.2;
            if (feature)
            {
                ComputerLightEffect.Opacity = alpha;
            }
            else
            {
                ComputerDrawEffect.Opacity = alpha;
            }
            equipment?.SetPlanetLightBgOpacity(alpha);
        }

        /// <summary>
        /// 根据向量坐标求角度值
        /// </summary>
        /// <param name="point"></param>
        private double GetSphereVectorAngle(Point point)
        {
            //星球中心坐标
            Point planetCenter = new Point(Canvas.GetLeft(CenterPlant) + 37, Canvas.GetTop(CenterPlant) + 37);
            // Direction in degrees of the vector from point to the center planet's "+37" position.
            // Atan2(0, 1) is 0, so the subtraction changes nothing. With screen y pointing down, a
            // point left of the center gives 0, a point right of it gives 180, and a point below
            // it gives -90, normalised to 270.
            double alpha = Math.Atan2(planetCenter.Y - point.Y, planetCenter.X - point.X) - Math.Atan2(0, 1);
            alpha = alpha * 180 / Math.PI;
            // Adding 360 before the modulo keeps negative Atan2 results in the range 0 to 360.
            alpha = (alpha + 360) % 360;
            Logger.Debug($"{nameof(GetSphereVectorAngle)} : {alpha}", nameof(GetSphereVectorAngle));
            return alpha;
        }

        /// <summary>
        /// 设置星球与绘制区光影
        /// </summary>
        /// <param name="point"></param>
        /// <param name="feature"></param>
        private void SetCurrrntLightShodaw(Point point, PlanetVM planet, bool feature = false)
        {
            // The window's light rotates by the angle plus 90, while the planet receives the raw
            // angle.
            double planetAngle = GetSphereVectorAngle(point);

            //区分feature,非feature状态
            if (feature)
            {
                ComputerLightRotate.Angle = planetAngle + 90;
            }
            else
            {
                ComputerDrawRotate.Angle = planetAngle + 90;
            }
            planet.SetPlanrtLightAngle(planetAngle);
        }

        /// <summary>
        /// 开始星球光影旋转
        /// </summary>
        /// <param name="angle"></param>
        private void SetBeginLightRotate(double angle)
        {
            // The effect is made visible at full opacity before the storyboard lookup, so it stays
            // visible even if the lookup fails.
            ComputerLightEffect.Visibility = Visibility.Visible;
            ComputerLightEffect.Opacity = 1;

            // If the resource is missing or its first child is not a DoubleAnimation, the method
            // returns without rotating anything.
            if (!(Resources["storyboradPlanetsLightRotate"] is System.Windows.Media.Animation.Storyboard storyboard))
            {
                return;
            }
            if (!(storyboard.Children[0] is System.Windows.Media.Animation.DoubleAnimation daX))
            {
                return;
            }
            Logger.Debug($"{nameof(PlanetsView)} BeginBackCenterAnimation is completed{angle}", nameof(SetBeginLightRotate));
            // This edits the shared resource animation in place: it runs from angle down to angle
            // - CIRCLE_ANGLE, one turn in the decreasing direction over 180 seconds.
            daX.From = angle;
            daX.To = daX.From - CIRCLE_ANGLE;
            daX.Duration = TimeSpan.FromSeconds(180);
            storyboard.Begin();
        }

        /// <summary>
        /// 停止星球光影旋转
        /// </summary>
        private void SetEndLightRotate(PlanetVM planet)
        {
            // Stops the shared rotation storyboard if the resource exists, then always stops the
            // planet's own light rotation.
            if (Resources["storyboradPlanetsLightRotate"] is System.Windows.Media.Animation.Storyboard storyboard)
            {
                storyboard.Stop();
            }

            planet.SetEndLightRotate();
        }
        #endregion
    }
}
