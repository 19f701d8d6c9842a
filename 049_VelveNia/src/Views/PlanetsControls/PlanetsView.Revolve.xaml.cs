/*
 * Places device planets on a circular track in a WPF window and animates them, keeping a shared
 * list in the PlanetsSetVM singleton sorted by PlantCurrentAngle. Adding a planet first stops
 * every revolve, takes each planet's live angle, and gives the newcomer a free slot. The other
 * planets get pursue angles that space them evenly. The planet is then positioned on the canvas,
 * and a chain of animations runs: a load animation, a one-shot pursue arc for each planet that
 * must move, then a repeating revolve along an ellipse path. Per-planet flags (IsRevolving,
 * IsPursuing, IsDragging, IsOffConnecting, IsModifying, IsBackCentering, StatusIsIng) decide which
 * planets each step touches. Angles are in degrees and are converted to radians, and the y offset
 * is subtracted from the center, so growing angles move counterclockwise on screen. Selecting a
 * planet publishes a device-click event through the shared event aggregator.
 */
using SolvaZaClientW;
using VelveNia.Config;
using VelveNia.Core;
using VelveNia.Modules.SuperDevice.Common;
using VelveNia.Modules.SuperDevice.Events;
using VelveNia.Modules.SuperDevice.ViewModel;
using VelveNia.ViewModel;
using BelvaRel.Resx;
using BelvaRel.Util;
using Prism.Ioc;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace VelveNia.Views.PlanetsControls
{
    /// <summary>
    /// 创建行星动效
    /// </summary>
    public partial class PlanetsView : Window
    {
        /// <summary>
        /// 处理选中
        /// </summary>
        /// <param name="planetVM"></param>
        private void DealSelection(PlanetVM planetVM)
        {
            // A null planet is only logged; nothing is reported and no event is published.
            if (planetVM == null)
            {
                Logger.Error("PlanetsView DealSelection planetVM is null", nameof(DealSelection));
                return;
            }

            // The report always sends CONN_IN_PROGRESS and FEATURE_ABILITY_NOT_SUPPORT as fixed
            // values; only the device type comes from the planet.
            DataReporter.PlanetConnectDevice(planetVM.superDevInfo.DeviceType.ToString(), DevTrustStateW.CONN_IN_PROGRESS.ToString(), VersionCapabilityInfoW.FEATURE_ABILITY_NOT_SUPPORT.ToString());

            Logger.Debug("PlanetsView Notify Super divce first-class cabin one planet is doing coordination", nameof(DealSelection));
            // The event is a snapshot of superDevInfo at click time: id, connect status, feature
            // id and support flag.
            DevBaseEvent eventArgs = new DevBaseEvent
            {
                type = DevEventType.SUPER_DEVICE_DEV_CLICK,
                devId = planetVM.superDevInfo.DevId,
                devState = planetVM.superDevInfo.ConnectStatus,
                devFeatureId = planetVM.superDevInfo.FeatureId,
                isSupportFeature = planetVM.superDevInfo.IsSupportFeature
            };
            Logger.Debug("PlanetsView devFeatureData dev Name:" + planetVM.superDevInfo.DeviceName +
                              "devState:" + planetVM.superDevInfo.ConnectStatus, nameof(DealSelection));
            // Published through the singleton aggregator; this method does not wait for or read
            // any handler result.
            EventAggregatorRepository.GetInstance.eventAggregator.GetEvent<DevNotifyEvent>().Publish(eventArgs);
        }


        /// <summary>
        /// 添加行星到页面
        /// </summary>
        /// <param name="planet"></param>
        /// <param name="isOldPlanet"></param>
        public void AddPlanetToViews(PlanetVM planet, bool isOldPlanet)
        {
            // Revolving is stopped first so each revolving planet's PlantCurrentAngle is refreshed
            // from GetCurrentAngle before the list is sorted and re-spaced; spacing would
            // otherwise start from stale angles.
            StopAllRevolveAnimation(PlanetsSetVM.GetInstance().planetsDevList);
            // Sorting by angle makes the lowest-angle trusted, located planet the first entry,
            // which GetPlanetAngle uses as the fixed base of the spacing.
            PlanetsSetVM.GetInstance().planetsDevList.Sort((PlanetVM a, PlanetVM b) => { return a.PlantCurrentAngle.CompareTo(b.PlantCurrentAngle); });

            Logger.Debug("PlanetsView UpdatePlanetsView Add Into DevCurrentList, DevName is : " + planet.superDevInfo.DeviceName, nameof(AddPlanetToViews));
            // Radius is reset to trackRadius so the planet sits on the track and not at any other
            // radius it may have been given.
            planet.Radius = planet.trackRadius;
            // Runs while a new planet is not yet in the list, so GetPlanetAngle(true) counts it as
            // count + 1 when it divides the circle.
            AddPlanetsToTrack(planet);

            // A planet that is already in the list is not added again; adding it would give it a
            // duplicate entry that every loop would process twice.
            if (!isOldPlanet)
            {
                PlanetsSetVM.GetInstance().planetsDevList.Add(planet);
            }

            // Sorted again because the planet just received its new PlantCurrentAngle.
            PlanetsSetVM.GetInstance().planetsDevList.Sort((PlanetVM a, PlanetVM b) => { return a.PlantCurrentAngle.CompareTo(b.PlantCurrentAngle); });

            // Planets are placed at their current angles only; pending pursue angles are applied
            // later by the pursue animation, not here.
            SetLocation(PlanetsSetVM.GetInstance().planetsDevList);

            // Starts the load, pursue and revolve chain for the new planet.
            BeginAddDevAnimation(planet);
        }


        /// <summary>
        /// 将行星加载到轨道环中
        /// </summary>
        /// <param name="basePlanets"></param>
        private void AddPlanetsToTrack(PlanetVM basePlanets)
        {
            Logger.Debug("PlanetsView Enter Add plants to track", nameof(AddPlanetsToTrack));

            if (basePlanets == null)
            {
                Logger.Error("Planets basePlanets is null return from AddPlantsToTrack", nameof(AddPlanetsToTrack));
                return;
            }

            // The new planet takes the slot returned by GetPlanetAngle, which also writes pursue
            // angles into the planets already on the track.
            basePlanets.PlantCurrentAngle = GetPlanetAngle(true);
            Logger.Debug("PlanetsView Enter Add plants PlantCurrentAngle:" + basePlanets.PlantCurrentAngle, nameof(AddPlanetsToTrack));
            // A zero pursue angle keeps the newcomer out of BeginPursueAnimation, whose filter
            // needs a nonzero value; it is already at its slot.
            basePlanets.PlantPursueAngle = 0;
            // The mouse handler is attached before the planet joins LeftPanel.
            AddMouseDownEvent(basePlanets);
            LeftPanel.Children.Add(basePlanets);
        }

        /// <summary>
        /// 开始展示设备动画
        /// </summary>
        /// <param name="planetVM">展示的设备行星</param>
        private void BeginAddDevAnimation(PlanetVM planetVM)
        {
            Logger.Debug("PlanetsView Update planets end device current planetVM devNmae:" + planetVM.superDevInfo.DeviceName, nameof(BeginAddDevAnimation));
            // Order matters: the pursue runs only after the load animation completes, and the
            // revolve only after every pursue finishes, so planets do not start circling while
            // still catching up. The pursue lasts 1 second and the revolve is given 180 seconds
            // per pass.
            BeginPlantLoadAnimation(planetVM, new Action(() =>
            {
                BeginPursueAnimation(PlanetsSetVM.GetInstance().planetsDevList, 1d, new Action(() =>
                {
                    Logger.Debug("PlanetsView Begin to pursue animation PlanetVM DevName:" + planetVM.superDevInfo.DeviceName, nameof(BeginAddDevAnimation));
                    // BeginRevolveAnimation restarts any planet whose IsRevolving is set and which
                    // has a stored story. Clearing the flag makes it build a fresh transform and
                    // path for this planet.
                    planetVM.IsRevolving = false;

                    BeginRevolveAnimation(PlanetsSetVM.GetInstance().planetsDevList, 180d);
                    // The wait-process flag is set only once the revolve has started, at the end
                    // of the chain.
                    PlanetsSetVM.GetInstance().SetWaitProcess(true);
                }));
            }));
        }

        /// <summary>
        /// 追赶动画
        /// </summary>
        /// <param name="infos">planets集合</param>
        /// <param name="time">时间</param>
        /// <param name="pursueCompleted">所有完成后回调</param>
        public void BeginPursueAnimation(List<PlanetVM> infos, double time, Action pursueCompleted)
        {
            try
            {
                Logger.Debug("PlanetsView Enter Begin PursueAnimation", nameof(BeginPursueAnimation));
                // Only trusted, located planets with a pending nonzero pursue angle take part;
                // count is compared against this filtered list and not against infos.
                List<PlanetVM> lists = infos.FindAll(p => p.PlantPursueAngle != 0.0 && p.superDevInfo.IsTrust && p.superDevInfo.Location);
                Logger.Debug("PlanetsView PursueAnimation purse lists count:" + lists.Count, nameof(BeginPursueAnimation));

                // With nothing to pursue, the callback runs once here. The loop below then has no
                // items, so the method ends without a second call.
                if (lists.Count < 1 || infos.Count < 1)
                {
                    Logger.Debug("PlanetsView PursueAnimation purse lists is less", nameof(BeginPursueAnimation));
                    pursueCompleted?.Invoke();
                }


                // count tallies planets that are finished or skipped; the callback fires when it
                // reaches lists.Count. pannetPursing records that a storyboard has started, after
                // which skipped planets stop firing the callback and leave it to the story's
                // Completed handler.
                int count = 0;
                bool pannetPursing = false;

                // pursueAniLocker serializes concurrent calls, so two pursues cannot both start
                // storyboards for the same planets.
                lock (pursueAniLocker)
                {
                    foreach (var info in lists)
                    {
                        // A planet already pursuing is counted as done. If it is the last one and
                        // no story has started, the callback fires and the method returns.
                        // Otherwise the planet keeps its pending pursue angle.
                        if (info.IsPursuing)
                        {
                            Logger.Debug("PlanetsView Current Animation is begin do not action agin", nameof(BeginPursueAnimation));
                            if (!pannetPursing && ++count == lists.Count())
                            {
                                Logger.Debug("IsPursuing is true", nameof(BeginPursueAnimation));
                                info.IsPursuing = false;
                                pursueCompleted?.Invoke();
                                return;
                            }

                            continue;
                        }

                        // A planet that fails CheckAnimationLegal is counted and skipped the same
                        // way, also keeping its pending pursue angle.
                        if (!CheckAnimationLegal(info))
                        {
                            Logger.Error("Planets param is illegal", nameof(BeginPursueAnimation));
                            if (!pannetPursing && ++count == lists.Count())
                            {
                                info.IsPursuing = false;
                                pursueCompleted?.Invoke();
                                return;
                            }

                            continue;
                        }

                        // A dragged planet is not animated; its pursue angle is folded into
                        // PlantCurrentAngle so the target stands when the drag ends. If it is the
                        // last item and no story has started, the method returns before that fold.
                        if (info.IsDragging)
                        {
                            Logger.Debug("PlanetsView Current Animation is begin do not action agin", nameof(BeginPursueAnimation));
                            if (!pannetPursing && ++count == lists.Count())
                            {
                                info.IsPursuing = false;
                                pursueCompleted?.Invoke();
                                return;
                            }

                            info.PlantCurrentAngle += info.PlantPursueAngle;
                            info.PlantPursueAngle = 0;

                            continue;
                        }

                        //正在处于协同过程中，不作处理
                        if (info.superDevInfo.ConnectStatus == DeviceStateW.CONNECTING || info.superDevInfo.ConnectStatus == DeviceStateW.CONNECTION_FEATURING
                            || info.superDevInfo.ConnectStatus == DeviceStateW.SU_DEVICE_FEATURING_NOT_SUPPORT || info.superDevInfo.ConnectStatus == DeviceStateW.SU_DEVICE_FEATURING_NOT_PUSH_ABILITY)
                        {
                            // Planets in a connecting or featuring state jump to their target
                            // angle without animation. Unlike the other skips, this path does not
                            // return after the callback, so the angle is still folded and
                            // IsPursuing is cleared.
                            Logger.Debug("Planets The planet is : [" + info.superDevInfo.DeviceName + "], Have any planet is doing connecting or featuring ", nameof(BeginPursueAnimation));

                            if (!pannetPursing && ++count == lists.Count())
                            {
                                pursueCompleted?.Invoke();
                            }
                            info.PlantCurrentAngle += info.PlantPursueAngle;
                            info.PlantPursueAngle = 0;
                            info.IsPursuing = false;
                            continue;
                        }
                        // An off-connecting planet that has a transform but is not revolving is
                        // first snapped into place with SetPlantLocation, then animated like the
                        // others.
                        if (info.IsOffConnecting)
                        {
                            Logger.Debug("Planets The planet is offConnecting superDevInfo.DeviceName: [" + info.superDevInfo.DeviceName + "]", nameof(BeginPursueAnimation));
                            if (info.RenderTransform != null && !info.IsRevolving)
                            {
                                SetPlantLocation(info);
                            }
                        }

                        // From here a storyboard is expected for this planet, so later skips of
                        // other planets no longer trigger the completion callback.
                        pannetPursing = true;
                        //这一步Sleep是为了等待窗口本该的动画
                        Thread.Sleep(100);

                        // BuildStoryboard returns null when the start and end points fall on the
                        // same whole-pixel position, for example a pursue of a full circle or one
                        // too small to move a pixel.
                        Storyboard story = BuildStoryboard(info, time);
                        if (story == null)
                        {
                            Logger.Debug("PlanetsView Pursue story is null", nameof(BeginPursueAnimation));
                            // This check does not look at pannetPursing, so a null story on the
                            // last item fires the callback even if other stories are still
                            // running.
                            if (++count == lists.Count())
                            {
                                info.IsPursuing = false;
                                pursueCompleted?.Invoke();
                                return;
                            }

                            info.PlantCurrentAngle += info.PlantPursueAngle;
                            info.PlantPursueAngle = 0;
                            continue;
                        }

                        // The handler shares count with the loop, so planets skipped earlier still
                        // count toward completion. The last story to finish runs the callback;
                        // every earlier one raises onWaitStoryFinish(true).
                        story.Completed += delegate
                        {
                            count++;
                            Logger.Debug("PlanetsView BeginPursueAnimation is completed", nameof(BeginPursueAnimation));
                            info.IsPursuing = false;
                            if (count == lists.Count)
                            {
                                pursueCompleted?.Invoke();
                            }
                            else
                            {
                                onWaitStoryFinish?.Invoke(true);
                            }
                        };

                        // The target angle is committed before the story begins; BuildStoryboard
                        // has already taken its start and end points from the old values.
                        info.PlantCurrentAngle += info.PlantPursueAngle;
                        info.PlantPursueAngle = 0;

                        Logger.Debug("PursueAnimation PlanetCurrentAngle is" + info.PlantCurrentAngle, nameof(BeginPursueAnimation));
                        // Begun as controllable with the planet as owner, so the storyboard can
                        // later be stopped or removed for this planet.
                        story.Begin(info, true);
                        // IsPursuing is set after Begin, so a later call treats this planet as
                        // busy until its Completed handler clears the flag.
                        info.IsPursuing = true;
                        Logger.Debug("PlanetsView BeginPursueAnimation is begin", nameof(BeginPursueAnimation));
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error("exception:ex.Message=[" + ex.Message + "], ex.StackTrace=[" + ex.StackTrace + "]", nameof(BeginPursueAnimation));
            }
        }

        /// <summary>
        /// Raised with true each time a pursue story finishes that is not the last of its batch.
        /// </summary>
        public event Action<bool> onWaitStoryFinish;


        /// <summary>
        /// 根据行星数量排布行星角度
        /// </summary>
        /// <param name="isAdd"></param>
        private double GetPlanetAngle(bool isAdd)
        {
            Logger.Debug("PlanetsView Enter GetPlantAngle isAdd:" + isAdd, nameof(GetPlanetAngle));
            // Only trusted, located planets share the circle, taken in list order, which callers
            // keep sorted by angle.
            List<PlanetVM> planetVMs = PlanetsSetVM.GetInstance().planetsDevList.FindAll(p => (p.superDevInfo.Location && p.superDevInfo.IsTrust && p != null));

            // With no planet on the track, a new planet is placed at angle 0.
            if (planetVMs.Count() == 0)
            {
                Logger.Debug("Current device list is null", nameof(GetPlanetAngle));
                return 0;
            }

            int count = planetVMs.Count();
            Logger.Debug("PlanetsView Current planet list total count is : " + count, nameof(GetPlanetAngle));
            // center is the spacing between slots. With isAdd the newcomer is counted, so three
            // planets plus one new planet split the circle into four.
            double center = (double)CIRCLE_ANGLE / (isAdd ? (count + 1) : count);
            Logger.Debug("PlanetsView Each planet Included Angle is : " + center, nameof(GetPlanetAngle));
            // The first planet is the anchor: it keeps its live angle and loses any pending
            // pursue. When adding, the others are moved to slots 2, 3 and onward, leaving slot 1
            // (base + center) free for the new planet.
            double baseAngle = GetCurrentAngle(planetVMs[0]);
            Logger.Debug("PlanetsView Base planet is : " + planetVMs[0].superDevInfo.DeviceName + " current angle is : " + planetVMs[0].PlantCurrentAngle + " base planet first angle is : " + baseAngle, nameof(GetPlanetAngle));
            planetVMs[0].PlantCurrentAngle = baseAngle;
            planetVMs[0].PlantPursueAngle = 0;
            for (int count1 = 1; count1 < count; count1++)
            {
                // Any pending pursue is added to the live angle first, so an unfinished move
                // counts as done before the new target is measured. The result is taken modulo
                // CIRCLE_ANGLE, and C# % keeps the dividend's sign, so a negative pursue moves
                // toward lower angles. Example with CIRCLE_ANGLE 360, planets at 30 and 100, and
                // isAdd: center is 120, and the second planet targets 30 + 240 = 270, a pursue of
                // 170.
                planetVMs[count1].PlantCurrentAngle = GetCurrentAngle(planetVMs[count1]) + planetVMs[count1].PlantPursueAngle;
                planetVMs[count1].PlantPursueAngle = (baseAngle + center * (isAdd ? count1 + 1 : count1) - planetVMs[count1].PlantCurrentAngle) % CIRCLE_ANGLE;
                Logger.Debug("PlanetsView current planet name is : " + planetVMs[count1].superDevInfo.DeviceName + " current planet angle is : " + planetVMs[count1].PlantCurrentAngle + " current planet pursue angle is : " + planetVMs[count1].PlantPursueAngle, nameof(GetPlanetAngle));
            }

            Logger.Debug("PlanetsView target angle is : " + (baseAngle + center) % CIRCLE_ANGLE, nameof(GetPlanetAngle));

            // This is the free slot for the new planet; in the example above it is (30 + 120) %
            // 360 = 150.
            return (baseAngle + center) % CIRCLE_ANGLE;
        }


        /// <summary>
        /// 点击同步联系，播放行星背景动效
        /// </summary>
        private void ClickSyncConnectAnimation(string devId, bool isSupportFeature)
        {
            if (devId == null || devId == string.Empty)
            {
                Logger.Error("Planets ClickSyncConnectAnimation devId is null", nameof(ClickSyncConnectAnimation));
                return;
            }
        }

        /// <summary>
        /// 清除拖动状态
        /// </summary>
        private void ClearDragStatus(string devId)
        {
            // Only trusted, located planets are visited, and every one of them ends with
            // IsDragging false. Other planets still being dragged are released through
            // LeftButtonUp. The planet matching devId, if it was dragging, has the center planet
            // restored and its transform reset instead.
            for (int count = 0; count < PlanetsSetVM.GetInstance().planetsDevList.Count; count++)
            {
                if (PlanetsSetVM.GetInstance().planetsDevList[count].superDevInfo.IsTrust == true && PlanetsSetVM.GetInstance().planetsDevList[count].superDevInfo.Location == true)
                {
                    if (PlanetsSetVM.GetInstance().planetsDevList[count].superDevInfo.DevId != devId && PlanetsSetVM.GetInstance().planetsDevList[count].IsDragging == true)
                    {
                        Logger.Debug("PlanetsView ClearDragStatus name is :" + PlanetsSetVM.GetInstance().planetsDevList[count].superDevInfo.DeviceName, nameof(ClearDragStatus));
                        // The flag is cleared before LeftButtonUp runs for that planet.
                        PlanetsSetVM.GetInstance().planetsDevList[count].IsDragging = false;
                        LeftButtonUp(PlanetsSetVM.GetInstance().planetsDevList[count]);
                        continue;
                    }

                    if (PlanetsSetVM.GetInstance().planetsDevList[count].superDevInfo.DevId == devId && PlanetsSetVM.GetInstance().planetsDevList[count].IsDragging == true)
                    {
                        PlanetsSetVM.GetInstance().planetsDevList[count].IsBackCentering = false;
                        SetCenterPlantBack();
                        ResetPlantRenderTrans(PlanetsSetVM.GetInstance().planetsDevList[count]);
                    }
                    PlanetsSetVM.GetInstance().planetsDevList[count].IsDragging = false;
                }
            }
        }


        /// <summary>
        /// 点击行星协同触发旋转动画
        /// </summary>
        /// <param name="planet"></param>
        private void BeginRevolveAnimationByAction(PlanetVM planet)
        {
            Logger.Debug("PlanetsView BeginRevolveAnimationByAction is start", nameof(BeginRevolveAnimationByAction));
            planet.Radius = planet.trackRadius;

            bool isEnable = true;
            // A connection still in progress turns the planet's animation off through
            // ChangePlanetAnimation; every other status leaves it enabled.
            if (planet.superDevInfo.ConnectStatus == DeviceStateW.CONN_IN_PROGRESS)
            {
                isEnable = false;
            }

            Logger.Debug("PlanetsView BeginRevolveAnimationByAction isEnable:" + isEnable, nameof(BeginRevolveAnimationByAction));
            planet.ChangePlanetAnimation(false, isEnable);
            // The revolve for all planets is started only after the 1-second off-connect animation
            // finishes.
            BeginOffConnectAnimation(planet, 1d, new Action(() =>
            {
                BeginRevolveAnimation(PlanetsSetVM.GetInstance().planetsDevList, 180d);
            }));
        }

        /// <summary>
        /// 开始自转
        /// </summary>
        /// <param name="infos">待开始自转的行星列表</param>
        /// <param name="time"></param>
        public void BeginRevolveAnimation(List<PlanetVM> infos, double time)
        {
            try
            {
                Logger.Debug("PlanetsView Enter to Begin RevolveAnimation", nameof(BeginRevolveAnimation));
                // One dragged planet blocks the revolve for every planet, not just for itself.
                if (infos.Any(p => p.IsDragging))
                {
                    Logger.Debug("PlanetsView some planet is dragging now ,not allow BeginRevolveAnimation", nameof(BeginRevolveAnimation));
                    return;
                }

                if (CheckStatus(infos, null))
                {
                    Logger.Error("PlanetsView BeginRevolveAnimation checkStatus is true", nameof(BeginRevolveAnimation));
                    return;
                }

                // Any planet in StatusIsIng or back-centering also blocks the whole revolve.
                if (infos.Any(a => a.StatusIsIng || a.IsBackCentering))
                {
                    return;
                }

                foreach (PlanetVM info in infos)
                {
                    // Flags are reset for each eligible planet before the legality check, so even
                    // a planet skipped as illegal leaves with its flags cleared.
                    if (info.superDevInfo.IsTrust && info.superDevInfo.Location)
                    {
                        AddMouseDownEvent(info);
                        info.StatusIsIng = false;
                        info.IsModifying = false;
                        info.IsOffConnecting = false;
                        info.IsOutSiding = false;
                        info.IsBackCentering = false;

                        if (CheckAnimationLegal(info) == false)
                        {
                            Logger.Error("Planets param is illegal", nameof(BeginRevolveAnimation));
                            continue;
                        }

                        // A planet already revolving is restarted from the start of its existing
                        // path instead of being rebuilt, so its start angle stays the one used
                        // when the story was created.
                        if (info.IsRevolving && info.CurrentRevolveStory != null)
                        {
                            Logger.Debug("PlanetsView current planet is revolving now :" + info.superDevInfo.DeviceName, nameof(BeginRevolveAnimation));
                            info.CurrentRevolveStory.Stop(info);
                            info.CurrentRevolveStory.Begin(info, true);
                            continue;
                        }

                        // The previous transform is cleared before a new one replaces it.
                        ResetPlantRenderTrans(info);

                        // Left and Top are zeroed because the matrix path animation supplies the
                        // whole position; any leftover canvas offset would be added on top of it.
                        info.SetValue(Canvas.LeftProperty, 0d);
                        info.SetValue(Canvas.TopProperty, 0d);
                        MatrixTransform transform = new MatrixTransform();
                        info.RenderTransform = transform;
                        // The transform gets its own name scope and a unique GUID name registered
                        // on the planet. This lets Storyboard.SetTargetName resolve to this
                        // transform when the story begins on the planet.
                        NameScope.SetNameScope(transform, new NameScope());
                        string transName = "T" + Guid.NewGuid().ToString("N");
                        info.RegisterName(transName, transform);
                        Logger.Debug("PlanetsView Revolve Animation trans name is : " + transName, nameof(BeginRevolveAnimation));
                        MatrixAnimationUsingPath animation = new MatrixAnimationUsingPath();
                        // For example, with Center at (200, 200), a radius of 100 and an angle of
                        // 90, the start point is (200, 100), straight above the center, because y
                        // is subtracted.
                        double x = Center.X + info.Radius * Math.Cos(GetArcAngle(info.PlantCurrentAngle));
                        double y = Center.Y - info.Radius * Math.Sin(GetArcAngle(info.PlantCurrentAngle));
                        Point startPoint = new Point(x, y);
                        Logger.Debug("PlanetsView Revolve animation planet name is : " + info.superDevInfo.DeviceName + "Revolve animation planet current angle is : " + info.PlantCurrentAngle + "Revolve animation planet pursue angle is : " + info.PlantPursueAngle + "Revolve animation planet radius is : " + info.Radius, nameof(BeginRevolveAnimation));
                        // Planets within COORDINATION_RADIUS have their light rotation aligned to
                        // the angle of their start point; planets outside it have the connecting
                        // light background turned off.
                        if (info.Radius <= COORDINATION_RADIUS)
                        {
                            double vectorAngle = GetSphereVectorAngle(startPoint);
                            ComputerLightRotate.Angle = vectorAngle + 90;
                            info.SetPlanrtLightAngle(vectorAngle);
                            SetBeginLightRotate(info.PlantPursueAngle);
                            info.SetBeginLightRotate(vectorAngle);
                            Logger.Debug("planets start begin rotate story: " + transName, nameof(BeginRevolveAnimation));
                        }
                        else
                        {
                            info.SetConnectingPlanetsLightBg(false);
                        }

                        // The ellipse path begins at the planet's current point, so the revolve
                        // starts with no jump.
                        animation.PathGeometry = GetEllipsePath(startPoint, info.Radius);

                        Logger.Debug(string.Format("GetEllipsePath=[{0}]", animation.PathGeometry), nameof(BeginRevolveAnimation));

                        // Each pass along the path lasts time seconds and repeats without end, so
                        // the story never raises Completed.
                        animation.RepeatBehavior = RepeatBehavior.Forever;
                        animation.Duration = TimeSpan.FromSeconds(time);
                        Storyboard.SetTargetName(animation, transName);
                        Storyboard.SetTargetProperty(animation, new PropertyPath(MatrixTransform.MatrixProperty));
                        // The story is stored so StopAllRevolveAnimation can remove it and a later
                        // call can restart it.
                        info.CurrentRevolveStory = new Storyboard();
                        info.CurrentRevolveStory.Children.Add(animation);
                        info.CurrentRevolveStory.Begin(info, true);
                        info.IsRevolving = true;
                        Logger.Debug("PlanetsView One planet matrix transform is ready", nameof(BeginRevolveAnimation));
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error("ex.Message=[" + ex.Message + "],ex.StackTrace=[" + ex.StackTrace + "]", nameof(BeginRevolveAnimation));
            }
        }

        private double GetArcAngle(double angle)
        {
            Logger.Debug("PlanetsView Enter angle is : " + angle, " return arc is : " + angle * Math.PI / 180d);
            // Converts degrees to radians; for example, 90 becomes π/2.
            return angle * Math.PI / 180d;
        }

        /// <summary>
        /// 初始化所有行星的位置
        /// </summary>
        /// <param name="infos"></param>
        public void SetLocation(List<PlanetVM> infos)
        {
            foreach (PlanetVM info in infos)
            {
                // Planets that are not shown, or that are being dragged, off-connecting or
                // modifying, keep their current canvas position.
                if (!info.superDevInfo.IsTrust || !info.superDevInfo.Location)
                {
                    Logger.Debug("PlanetsView current planetVM is cannot DisPlay", nameof(SetLocation));
                    continue;
                }

                if (info.IsDragging)
                {
                    Logger.Debug("PlanetsView current planet is dragging,do not setLocation", nameof(SetLocation));
                    continue;
                }

                if (info.IsOffConnecting)
                {
                    Logger.Debug("PlanetsView current planet is offConnecting,do not setLocation", nameof(SetLocation));
                    continue;
                }

                if (info.IsModifying)
                {
                    Logger.Debug("PlanetsView current planet is modifying,do not setLocation", nameof(SetLocation));
                    continue;
                }

                // Same track formula as the animations, but Left and Top are both shifted by 37
                // because here Canvas.SetLeft and SetTop place the element directly.
                double radian = info.PlantCurrentAngle * Math.PI / 180d;
                Logger.Debug("PlanetsView current planet radianAngle is : " + radian, nameof(SetLocation));
                double x = Center.X + info.Radius * Math.Cos(radian) - 37d;
                double y = Center.Y - info.Radius * Math.Sin(radian) - 37d;
                Canvas.SetLeft(info, x);
                Canvas.SetTop(info, y);
                Logger.Debug("PlanetsView Current planet name is : " + info.superDevInfo.DeviceName + " Current planet radius is : " + info.Radius + " Current planet angle is : " + info.PlantCurrentAngle + " Current planet Pursue angle is : " + info.PlantPursueAngle, nameof(SetLocation));
            }
        }

        /// <summary>
        /// 停止所有自转
        /// </summary>
        /// <param name="infos"></param>
        public void StopAllRevolveAnimation(List<PlanetVM> infos)
        {
            Logger.Debug($"Planets Enter stop all revolve animation,infos.Count=[{infos.Count}]", nameof(StopAllRevolveAnimation));
            foreach (PlanetVM info in infos)
            {
                if (info == null)
                {
                    Logger.Debug("info is null", nameof(StopAllRevolveAnimation));
                    continue;
                }
                // A planet without a transform is only marked not revolving; nothing else about it
                // changes.
                if (info.RenderTransform == null)
                {
                    Logger.Debug("Planets info is error, cannot stop all revolveAnimation,name=[" + info.superDevInfo.DeviceName + "]", nameof(StopAllRevolveAnimation));
                    info.IsRevolving = false;
                    continue;
                }

                if (!info.superDevInfo.IsTrust || !info.superDevInfo.Location)
                {
                    Logger.Debug("PlanetsView current planetVM is cannot DisPlay", nameof(StopAllRevolveAnimation));
                    continue;
                }

                // Planets that are not revolving keep their story and angle untouched.
                if (!CheckStopValid(info))
                {
                    Logger.Error("Planets CheckStopValid is false", nameof(StopAllRevolveAnimation));
                    continue;
                }

                ResetPlantRenderTrans(info);
                Logger.Debug("PlanetsView current planet name is : " + info.superDevInfo.DeviceName + " info Plant Current Angle is : " + info.PlantCurrentAngle, nameof(StopAllRevolveAnimation));
                // The story is removed with the planet because it was begun as controllable with
                // that planet as its owner.
                info.CurrentRevolveStory?.Remove(info);
                info.CurrentRevolveStory = null;

                // The angle is refreshed from GetCurrentAngle after the story is gone;
                // AddPlanetToViews sorts on this value right after.
                info.PlantCurrentAngle = GetCurrentAngle(info);
                Logger.Debug("PlanetsView begin GetCurrentAngle info Plant Current Angle is : " + info.PlantCurrentAngle, nameof(StopAllRevolveAnimation));
                info.IsRevolving = false;
            }
        }

        /// <summary>
        /// 检查停止是否有效
        /// </summary>
        /// <param name="planet"></param>
        /// <returns></returns>
        private bool CheckStopValid(PlanetVM planet)
        {
            Logger.Debug("PlanetsView enter CheckStopValid", nameof(CheckStopValid));
            // IsRevolving is the only check; a revolving planet with no stored story still passes.
            if (planet.IsRevolving == false)
            {
                Logger.Debug("PlanetsView is not Revolving,name=[" + planet.superDevInfo.DeviceName + "]", nameof(CheckStopValid));
                return false;
            }
            return true;
        }

        /// <summary>
        /// 生成一个搞定的故事版
        /// </summary>
        /// <param name="info"></param>
        /// <param name="time"></param>
        /// <returns></returns>
        private Storyboard BuildStoryboard(PlanetVM info, double time)
        {
            double start = info.PlantCurrentAngle * Math.PI / 180d;
            // The end angle is the current angle plus the pending pursue. Points are compared
            // after truncation to whole pixels, so a pursue of 0 or of a full circle gives no
            // story.
            double end = (info.PlantCurrentAngle + info.PlantPursueAngle) * Math.PI / 180d;
            Point startPoint = new Point(Center.X + info.Radius * Math.Cos(start), Center.Y - info.Radius * Math.Sin(start));
            Point endPoint = new Point(Center.X + info.Radius * Math.Cos(end), Center.Y - info.Radius * Math.Sin(end));
            if ((int)startPoint.X == (int)endPoint.X && (int)startPoint.Y == (int)endPoint.Y)
            {
                Logger.Error($"start=[{startPoint}],end=[{endPoint}]", nameof(BuildStoryboard));
                return null;
            }

            // Transform setup matches BeginRevolveAnimation: zeroed canvas offsets, a fresh
            // MatrixTransform, and a unique registered name in its own scope.
            ResetPlantRenderTrans(info);

            info.SetValue(Canvas.LeftProperty, 0d);
            info.SetValue(Canvas.TopProperty, 0d);
            MatrixTransform transform = new MatrixTransform();
            info.RenderTransform = transform;
            NameScope.SetNameScope(transform, new NameScope());
            string transName = "T" + Guid.NewGuid().ToString("N");
            info.RegisterName(transName, transform);
            MatrixAnimationUsingPath animation = new MatrixAnimationUsingPath();

            bool changeRotate = false;
            // GetArcPath builds the arc from the start point to the end point.
            animation.PathGeometry = GetArcPath(startPoint, endPoint, ref changeRotate);
            // No RepeatBehavior is set, so the story plays once and raises Completed, which
            // BeginPursueAnimation counts on.
            animation.Duration = TimeSpan.FromSeconds(time);
            Storyboard.SetTargetName(animation, transName);
            Storyboard.SetTargetProperty(animation, new PropertyPath(MatrixTransform.MatrixProperty));
            Storyboard story = new Storyboard();
            story.Children.Add(animation);
            // The story is returned without being started, so the caller can attach its Completed
            // handler before calling Begin.
            return story;
        }
    }
}
