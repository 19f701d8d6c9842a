/*
 * Lays trusted, located devices out as planets circling a common centre, and keeps their angles,
 * radii and animations in step as planets are added, dragged or change connection state.
 * AddPlanetToViews is the main path: it stops the orbits and sorts the shared planetsDevList by
 * angle. It then has GetPlanetAngle pick a slot for the new planet and give every other planet a
 * pursue angle. Finally it chains a load animation, BeginPursueAnimation and
 * BeginRevolveAnimation. The isPlanetsNumChangeAnimationRunning flag is set to 1 when an add
 * starts and back to 0 in the last callback of that chain. DisablingTextInfo and DealSelection
 * read the same list to build the right-hand text and to publish a drag-selection event.
 */
using HwMdcClientW;
using EltaVel.Common;
using EltaVel.ViewModels;
using VelveNia.Core;
using BelvaRel;
using BelvaRel.Util;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;

namespace EltaVel.Views
{
    /// <summary>
    /// Interaction logic for PlanetsView.xaml
    /// </summary>
    public partial class PlanetsView : Window
    {
        /// <summary>
        /// Animation is complete process event, Execution of the next step depends on this viarbal.
        /// </summary>
        public event Action<bool> onWaitStoryFinish;
        /// <summary>
        /// This method will update the right text
        /// </summary>
        /// <returns></returns>
        private UpdateRightTextInfo DisablingTextInfo()
        {
            // Only trusted, located planets count here; RejectByPeer and Connecting both count as
            // disabling, so two connecting devices and one rejected device give a list of three.
            List<PlanetVM> disablingDevList = PlanetsSetVM.GetInstance().planetsDevList.FindAll(p => ((p.superDevInfo.ConnectStatus == DeviceStateW.RejectByPeer) ||
                (p.superDevInfo.ConnectStatus == DeviceStateW.Connecting)) && p.superDevInfo.IsTrust && p.superDevInfo.Location);
            Logger.Debug("[PlanetsView]Init disablingDevList count:" + disablingDevList.Count());

            List<PlanetVM> enabledDevList = PlanetsSetVM.GetInstance().planetsDevList.FindAll(p => p.superDevInfo.ConnectStatus
                == DeviceStateW.Connected && p.superDevInfo.IsTrust && p.superDevInfo.Location);
            Logger.Debug("[PlanetsView] enabledDevList count:" + enabledDevList.Count());

            // The first planet whose unloading background work is enabled is the one going off; a
            // null result is only logged, because it just decides the merge and the preparing case
            // below.
            PlanetVM offConnectingDev = PlanetsSetVM.GetInstance().planetsDevList.FirstOrDefault(t => t.unloadingBackWork.IsEnabled
            && t.superDevInfo.IsTrust && t.superDevInfo.Location);
            if (offConnectingDev == null)
            {
                Logger.Warn("[PlanetsView]this offConnectingDev is null");
            }
            // The first planet whose loading background work is enabled; combined with
            // offConnectingDev it detects a device going off while another is coming on.
            PlanetVM statusIsIngDev = PlanetsSetVM.GetInstance().planetsDevList.FirstOrDefault(t => t.loadingBackWork.IsEnabled
            && t.superDevInfo.IsTrust && t.superDevInfo.Location);
            if (statusIsIngDev == null)
            {
                Logger.Warn("[PlanetsView]this statusIsIngDev is null");
            }
            //Merge two LST
            if (enabledDevList.Count > 0 && offConnectingDev != null)
            {
                // When something is going off and at least one device is connected, the first
                // connected device is put at the front. For example, two connecting devices and
                // one connected device give a count of three, and the names start with the
                // connected one.
                disablingDevList.Insert(0, enabledDevList.FirstOrDefault());
            }
            Logger.Debug("[PlanetsView]Changed disablingDevList count:" + disablingDevList.Count());
            List<string> nameList = new List<string>();
            for (int i = 0; i < disablingDevList.Count; i++)
            {
                nameList.Add(disablingDevList[i].superDevInfo.DeviceName);
            }
            string disablingText = "";
            // The text key is the number of listed devices; if the dictionary has no entry for
            // that count, TryGetValue leaves disablingText as null before it is passed to the
            // language lookup.
            disablingRightTextDictionary.TryGetValue(disablingDevList.Count, out disablingText);
            disablingText = BelvaRel.LanguageHelper.GetNodeName(dllName,disablingText);
            //The device is connecting or offConnecting
            if (offConnectingDev!=null && statusIsIngDev!=null)
            {
                Logger.Debug("[PlanetsView] Occupy scene offConnectingDev DeviceName:"+ offConnectingDev.superDevInfo.DeviceName
                    + ",statusIsIngDev DeviceName:"+ statusIsIngDev.superDevInfo.DeviceName);
                // When one device is leaving and another is loading, the preparing text is shown
                // directly and null is returned, so callers must be ready for a null result
                // instead of disabling text.
                UpdatetRightText(RightTextType.PREPAREING_TEXT, "", "");
                return null;
            }
            // The names list has the same order as disablingDevList, so a connected device
            // inserted above comes first.
            return new UpdateRightTextInfo(RightTextType.DISABLING_TEXT,disablingText, nameList, "");
        }
        /// <summary>
        /// Allow the user to drag the device to initiate synchronization
        /// </summary>
        /// <param name="planetVM"></param>
        private void DealSelection(PlanetVM planetVM)
        {
            if (planetVM == null)
            {
                Logger.Error("PlanetsView DealSelection planetVM is null");
                return;
            }
            // A null planet is rejected before this point because every field of the event below
            // is read from planetVM.superDevInfo.
            DataReporter.PlanetConnectDevice(planetVM.superDevInfo.DeviceType.ToString(),
                DevTrustStateW.SELECTED.ToString(), VersionCapabilityInfoW.SUPPORTCAST.ToString());  
            Logger.Debug("PlanetsView Notify Super divce first-class cabin one planet is doing coordination");
            DevBaseEvent devFeatureData = new DevBaseEvent();
            devFeatureData.type = DevEventType.CHANGE_DEV_STATE;
            devFeatureData.devId = planetVM.superDevInfo.DevId;
            devFeatureData.devState = planetVM.superDevInfo.ConnectStatus;
            devFeatureData.devFeatureId = planetVM.superDevInfo.FeatureId;
            devFeatureData.isSupportFeature = planetVM.superDevInfo.IsSupportFeature;
            // UI_DRAG marks the state change as started by dragging a planet rather than by
            // another trigger.
            devFeatureData.enableTriggerType = EnableTriggerType.UI_DRAG;
            Logger.Debug("PlanetsView devFeatureData dev Name:" + planetVM.superDevInfo.DeviceName+ "devState:"+planetVM.superDevInfo.ConnectStatus);
            // Subscribers to DevNotifyEvent on the shared Prism event aggregator receive the
            // request; this method does not change any planet state itself.
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<DevNotifyEvent>().Publish(devFeatureData);
        }
        /// <summary>
        /// Update planetsView
        /// </summary>
        public void AddPlanetToViews(PlanetVM planet, bool isOldPlanet, [CallerMemberName] string method = "")
        {
            // Untrusted or unlocated devices never get a planet, which matches the filter every
            // other method here applies to planetsDevList.
            if (!planet.superDevInfo.IsTrust || !planet.superDevInfo.Location)
            {
                Logger.Debug("PlanetsView AddPlanetsView " + "isTrust or Location is false");
                return;
            }
            WaitePlanetsNumChangeAnimationEnd();
            // The running flag is set only after WaitePlanetsNumChangeAnimationEnd returns, and
            // Interlocked makes the write visible to other threads. BeginAddDevAnimation resets it
            // to 0 once the revolve animation restarts.
            Interlocked.Exchange(ref isPlanetsNumChangeAnimationRunning, 1L);
            Logger.Debug("shoud change AnimationRunningStatus to 1." + string.Format(" real value : {0}", isPlanetsNumChangeAnimationRunning));

            StopAllRevolveAnimation(PlanetsSetVM.GetInstance().planetsDevList);
            // Sorting by angle before AddPlanetsToTrack makes element 0, which GetPlanetAngle uses
            // as the base, the planet with the smallest current angle.
            PlanetsSetVM.GetInstance().planetsDevList.Sort((PlanetVM a, PlanetVM b) =>
            {
                return a.PlantCurrentAngle.CompareTo(b.PlantCurrentAngle);
            });
            Logger.Debug(string.Format("PlanetsView UpdatePlanetsView Add Into DevCurrentList, DevName is : {0}, isOld : {1}",
                planet.superDevInfo.DeviceName, isOldPlanet));
            // The radius is reset to the track radius first, so only the old, connected branch
            // below can move the planet to the coordination radius.
            planet.Radius = planet.trackRadius;
            AddPlanetsToTrack(planet, isOldPlanet);
            // A new planet is added to the list only after its angle is computed, which is why
            // GetPlanetAngle leaves one extra slot when isAdd is true; an old planet is already in
            // the list and is excluded there instead.
            if (!isOldPlanet)
            {
                Logger.Debug("add planet to planetDevList, devId : " + planet.superDevInfo.DevId + ", method : [" + method + "]");
                PlanetsSetVM.GetInstance().planetsDevList.Add(planet);
            }
            else  //Use count init
            {
                if (planet.superDevInfo.ConnectStatus == DeviceStateW.Connected) //正接入中
                {
                    planet.Radius = COORDINATION_RADIUS;
                }
            }
            // The list is sorted again because the new planet was appended at the end and the
            // pursue targets changed the angles.
            PlanetsSetVM.GetInstance().planetsDevList.Sort((PlanetVM a, PlanetVM b) =>
            {
                return a.PlantCurrentAngle.CompareTo(b.PlantCurrentAngle);
            });
            // After the list is sorted, every planet's position is set from its radius and current
            // angle; the add animation then starts from those positions.
            SetLocation(PlanetsSetVM.GetInstance().planetsDevList); //Update radius PlantCurrentAngle
            BeginAddDevAnimation(planet);
        }
        /// <summary>
        /// AddPlanetsToTrack
        /// </summary>
        /// <param name="basePlanets">basePlanets</param>
        private void AddPlanetsToTrack(PlanetVM basePlanets, bool isOld = false)
        {
            Logger.Debug("PlanetsView Enter Add plants to track");
            if (basePlanets == null)
            {
                Logger.Error("Planets basePlanets is null return from AddPlantsToTrack");
                return;
            }
            // An old planet is passed to GetPlanetAngle so that it is not counted as one of the
            // planets already on the track when its slot is worked out.
            if (isOld)
            {
                basePlanets.PlantCurrentAngle = GetPlanetAngle(true, basePlanets);
            }
            else
            {
                basePlanets.PlantCurrentAngle = GetPlanetAngle(true);
            }
            Logger.Debug("PlanetsView Enter Add plants PlantCurrentAngle:" + basePlanets.PlantCurrentAngle);
            // The planet already sits at its target angle, so it has nothing to pursue; this also
            // keeps it out of BeginPursueAnimation, which only takes planets with a non-zero
            // pursue angle.
            basePlanets.PlantPursueAngle = 0;
            AddMouseDownEvent(basePlanets);
            // The planet is added to LeftPanel only after its angle and mouse handler are set.
            LeftPanel.Children.Add(basePlanets);
        }
        /// <summary>
        /// BeginAddDevAnimation
        /// </summary>
        private void BeginAddDevAnimation(PlanetVM planetVM)
        {
            Logger.Debug("PlanetsView Update planets end device current planetVM devNmae:" + planetVM.superDevInfo.DeviceName);
            // Steps run strictly in order: the load animation finishes, then every planet pursues
            // its new slot, and only then do the orbits restart.
            BeginPlantLoadAnimation(planetVM, () =>
            {
                BeginPursueAnimation(PlanetsSetVM.GetInstance().planetsDevList, 1, () =>
                {
                    Logger.Debug("PlanetsView Begin to pursue animation PlanetVM DevName:" + planetVM.superDevInfo.DeviceName);
                    planetVM.IsRevolving = false;

                    // 180 is the number of seconds for one full orbit, because
                    // BeginRevolveAnimation uses it as the storyboard duration.
                    BeginRevolveAnimation(PlanetsSetVM.GetInstance().planetsDevList, 180);
                    // This ends the add sequence that AddPlanetToViews began by setting the flag
                    // to 1; SetWaitProcess(true) is called after the flag is cleared.
                    Interlocked.Exchange(ref isPlanetsNumChangeAnimationRunning, 0L);
                    Logger.Debug("shoud change AnimationRunningStatus to 0." + string.Format(" real value : {0}", isPlanetsNumChangeAnimationRunning));
                    PlanetsSetVM.GetInstance().SetWaitProcess(true);
                });
            });
        }
        #region StartRender
        /// <summary>
        /// StartRender
        /// </summary>
        /// <param name="infos">infos</param>
        /// <param name="time">time</param>
        /// <param name="pursueCompleted">pursueCompleted</param>
        /// <returns></returns>
        public void BeginPursueAnimation(List<PlanetVM> infos, double time, Action pursueCompleted)
        {
            try
            {
                Logger.Debug("PlanetsView Enter Begin PursueAnimation");
                // Only planets with a non-zero pursue angle move, which is exactly the set that
                // GetPlanetAngle gave a new target.
                List<PlanetVM> lists = infos.FindAll(p => (p.PlantPursueAngle != 0) && p.superDevInfo.IsTrust && p.superDevInfo.Location);
                Logger.Debug("PlanetsView PursueAnimation purse lists count:" + lists.Count);
                // With nothing to pursue, completion is reported at once; the loop below then has
                // no items, so the callback is not called a second time.
                if (lists.Count < 1 || infos.Count < 1)
                {
                    Logger.Debug("PlanetsView PursueAnimation purse lists is less");
                    pursueCompleted?.Invoke();
                }
                // currentIndex counts planets that have finished or been skipped, and the
                // completion callback fires when it reaches lists.Count. It is captured by the
                // Completed handlers, so storyboards started later add to the same count.
                int currentIndex = 0;
                // Once any storyboard has started, skipped planets no longer fire completion
                // themselves; the last storyboard's Completed handler does it instead.
                bool planeAniIsBeginFlag = false;
                // The whole pass runs under pursueAniLocker, including the 100 ms sleep for each
                // animated planet.
                lock (pursueAniLocker)
                {
                    foreach (PlanetVM info in lists)
                    {
                        //Add this logic to fix the bug of begin fast
                        if (info.IsPursuing)
                        {
                            Logger.Debug("PlanetsView Current Animation is begin do not action agin");
                            //Case : ClickSyncConnect Action reset the radius and current angle and isPursuing. 
                            //All planets start pursue Action, however current planet has no start.
                            //the Animation begin be modified, wait next time start 
                            currentIndex++;
                            // Completion fires from this branch only if no storyboard started and
                            // this planet is the last one; otherwise its pursue angle is left as
                            // it is.
                            if (!planeAniIsBeginFlag && currentIndex == lists.Count())
                            {
                                Logger.Debug("IsPursuing is true");
                                info.IsPursuing = false;
                                pursueCompleted?.Invoke();
                                return;
                            }
                            continue;
                        }
                        // A planet that fails CheckAnimationLegal is counted as done without
                        // moving; its pursue angle is not folded into its current angle.
                        if (!CheckAnimationLegal(info))
                        {
                            Logger.Error("Planets param is illegal");
                            currentIndex++;
                            if (planeAniIsBeginFlag || currentIndex != lists.Count())
                            {
                                continue;
                            }
                            info.IsPursuing = false;
                            pursueCompleted?.Invoke();
                            return;
                        }
                        if (info.IsDragging)
                        {
                            Logger.Debug("PlanetsView Current Animation is begin do not action agin");
                            //Case : First   point Connect 
                            //Then  Second point Connect Manipulation
                            //Lt、IsDragging is True
                            //The Pursue animation perform 100ms delay, The Pursue animation will complete late.
                            currentIndex++;
                            if (!planeAniIsBeginFlag && currentIndex == lists.Count())
                            {
                                info.IsPursuing = false;
                                pursueCompleted?.Invoke();
                                return;
                            }
                            // A planet being dragged does not animate, but its target is committed
                            // straight to its current angle so that the next layout starts from
                            // the slot it was given.
                            info.PlantCurrentAngle+=info.PlantPursueAngle;
                            info.PlantPursueAngle = 0;
                            continue;
                        }
                        //Magic method 
                        if (info.superDevInfo.ConnectStatus == DeviceStateW.Discovered || info.superDevInfo.ConnectStatus
                            == DeviceStateW.Connecting || info.superDevInfo.ConnectStatus ==DeviceStateW.RejectByPeer 
                            || info.superDevInfo.ConnectStatus == DeviceStateW.Disconnecting)
                        {
                            // Planets in a transitional connection state jump to their target
                            // angle without animating and are marked as not pursuing.
                            Logger.Debug("Planets The planet is : ["+ 
                                info.superDevInfo.DeviceName+"], Have any planet is doing connecting or featuring ");
                            currentIndex++;
                            if (!planeAniIsBeginFlag && currentIndex == lists.Count())
                            {
                                pursueCompleted?.Invoke();
                            }
                            info.PlantCurrentAngle += info.PlantPursueAngle;
                            info.PlantPursueAngle = 0;
                            info.IsPursuing = false;
                            continue;
                        }
                        if (info.IsOffConnecting)
                        {
                            Logger.Debug("Planets The planet is offConnecting superDevInfo.DeviceName: [" + info.superDevInfo.DeviceName + "]");
                            // A planet going off that has a transform but no running orbit is
                            // placed at its location first, so the pursue storyboard starts from
                            // where the planet is drawn.
                            if (info.RenderTransform != null && !info.IsRevolving)
                            {
                                SetPlantLocation(info);
                            }
                        }
                        planeAniIsBeginFlag =true;
                        // Each animated planet starts 100 ms after the one before, and the calling
                        // thread is blocked for that time.
                        Thread.Sleep(100);
                        Storyboard item = BuildStoryboard(info, time);
                        // With no storyboard, the angle is committed unless this planet is the
                        // last; in that case completion fires even if earlier storyboards are
                        // still running.
                        if (item == null)
                        {
                            Logger.Debug("PlanetsView Pursue story is null");
                            currentIndex++;
                            if (currentIndex == lists.Count())
                            {
                                info.IsPursuing = false;
                                pursueCompleted?.Invoke();
                                return;
                            }
                            info.PlantCurrentAngle += info.PlantPursueAngle;
                            info.PlantPursueAngle = 0;
                            continue;
                        }
                        // The handler runs when this planet's storyboard ends; whichever
                        // storyboard pushes currentIndex up to lists.Count fires the completion
                        // callback.
                        item.Completed += (object sender, EventArgs e) =>
                        {
                            currentIndex++;
                            Logger.Debug("PlanetsView BeginPursueAnimation is completed"); //4->3 -> 2 -> 0 => 6
                            //!!!can not set PlantCurrentAngle!!!
                            info.IsPursuing = false;
                            if (currentIndex == lists.Count)
                            {
                                pursueCompleted?.Invoke();
                                return;
                            }
                            //Make sure IsOffConnecting animation behind the connectStatus planet[Magic method]
                            if (onWaitStoryFinish != null)
                            {
                                // When a storyboard finishes and others are still pending,
                                // onWaitStoryFinish(true) is raised.
                                onWaitStoryFinish(true);
                            }
                        };
                        // The target angle is moved into PlantCurrentAngle before the storyboard
                        // starts, so the model already holds the final angle while the planet is
                        // still moving on screen.
                        info.PlantCurrentAngle += info.PlantPursueAngle;
                        info.PlantPursueAngle = 0;
                        Logger.Debug("PursueAnimation PlanetCurrentAngle is" + info.PlantCurrentAngle);
                        // Starting the storyboard as controllable lets later code stop or replace
                        // it for this planet.
                        item.Begin(info, true);
                        info.IsPursuing =true;
                        Logger.Debug("PlanetsView BeginPursueAnimation is begin");
                    }
                }
            }
            catch (Exception ex)
            {

                // An exception is only logged, and pursueCompleted is not called from here, so a
                // chain waiting on it does not go on.
                Logger.Error(string.Format("exception:ex.result=[{0}]", ex.HResult));
                Logger.Debug($"exception:ex.Message=[{ex.Message}], ex.StackTrace=[{ex.StackTrace}]");
            }
        }
        /// <summary>
        /// All 360 angles
        /// </summary>
        /// <param name="isAdd">isAdd</param>
        /// <returns></returns>
        private double GetPlanetAngle(bool isAdd, PlanetVM oldPlanet = null)
        {
            Logger.Debug("PlanetsView Enter GetPlantAngle isAdd:" + isAdd.ToString());
            // The planet given as oldPlanet is left out, so it gets a fresh slot instead of
            // counting itself as already placed.
            List<PlanetVM> currentDevList = PlanetsSetVM.GetInstance().planetsDevList.FindAll(p => p.superDevInfo.Location
            && p.superDevInfo.IsTrust && p != null && p != oldPlanet);

            // With no other planets on the track, the new planet goes at angle 0 and no pursue
            // targets are set.
            if (currentDevList.Count() == 0)
            {
                Logger.Debug("Current device list is null");
                return 0;
            }
            //3
            int total = currentDevList.Count();
            Logger.Debug("PlanetsView Current planet list total count is : " + total);
            //4
            double includedAngle = (double)CIRCLE_ANGLE / (isAdd ? total + 1 : total);
            Logger.Debug("PlanetsView Each planet Included Angle is : " + includedAngle);
            //45
            double baseAngle = GetCurrentAngle(currentDevList[0]);
            Logger.Debug("PlanetsView Base planet is : " + currentDevList[0].superDevInfo.DeviceName
                + " current angle is : " + currentDevList[0].PlantCurrentAngle + " base planet first angle is : " + baseAngle);
            // The first planet in the sorted list is the anchor: it keeps its angle and gets no
            // pursue, and the other slots are measured from it.
            currentDevList[0].PlantCurrentAngle = baseAngle;
            currentDevList[0].PlantPursueAngle = 0;
            for (int i = 1; i < total; i++)
            {
                //Attation pursue animation angle the purse current angle
                currentDevList[i].PlantCurrentAngle = GetCurrentAngle(currentDevList[i]) + currentDevList[i].PlantPursueAngle;
                // Planet i is aimed at base + step × (i + 1) when adding, which leaves slot 1 for
                // the new planet. With base 45 and step 90, planets 1 and 2 aim at 225 and 315.
                // The difference from the current angle keeps its sign, because C# % takes the
                // sign of the left operand, so 225 − 300 gives −75.
                currentDevList[i].PlantPursueAngle = (baseAngle + includedAngle * (isAdd ? i + 1 : i) - currentDevList[i].PlantCurrentAngle) % 360;
                Logger.Debug("PlanetsView current planet name is : " + currentDevList[i].superDevInfo.DeviceName + " current planet angle is : " 
                    + currentDevList[i].PlantCurrentAngle + " current planet pursue angle is : " + currentDevList[i].PlantPursueAngle);
            }
            // The returned angle is the slot right after the base; in the example it is (45 + 90)
            // % 360 = 135.
            Logger.Debug("PlanetsView target angle is : " + (baseAngle + includedAngle) % 360);
            //45 + 360/4
            return (baseAngle + includedAngle) % 360;
        }
        /// <summary>
        /// SyncConnect Animation
        /// </summary>
        /// <param name="devId">devId</param>
        private void ClickSyncConnectAnimation(string devId, bool isSupportFeature)
        {
            if(devId == null || devId == string.Empty)
            {
                Logger.Error("Planets ClickSyncConnectAnimation devId is null");
                return;
            }
        }
        /// <summary>
        /// Clear Drag Status
        /// </summary>
        private void ClearDragStatus(string devId)
        {
            // Every trusted, located planet ends this loop with IsDragging false, whichever branch
            // it takes.
            for (int i = 0; i < PlanetsSetVM.GetInstance().planetsDevList.Count; i++)
            {
                if (PlanetsSetVM.GetInstance().planetsDevList[i].superDevInfo.IsTrust
                    && PlanetsSetVM.GetInstance().planetsDevList[i].superDevInfo.Location)
                {
                    // Another planet that was still marked as dragging is released through
                    // LeftButtonUp.
                    if (PlanetsSetVM.GetInstance().planetsDevList[i].superDevInfo.DevId != devId
                    && PlanetsSetVM.GetInstance().planetsDevList[i].IsDragging)
                    {
                        Logger.Debug("PlanetsView ClearDragStatus name is :" + PlanetsSetVM.GetInstance().planetsDevList[i].superDevInfo.DeviceName);
                        PlanetsSetVM.GetInstance().planetsDevList[i].IsDragging = false;
                        //这个方法是在滑动别的星球的时候让其他星球回到中心点
                        LeftButtonUp(PlanetsSetVM.GetInstance().planetsDevList[i]);
                    }
                    else
                    {
                        // If the planet named by devId was itself being dragged, the centre planet
                        // is sent back and this planet's transform is reset.
                        if (PlanetsSetVM.GetInstance().planetsDevList[i].superDevInfo.DevId == devId
                        && PlanetsSetVM.GetInstance().planetsDevList[i].IsDragging)
                        {
                            /*当点击到本设备镜像 星球回到公转轨道的方法*/
                            PlanetsSetVM.GetInstance().planetsDevList[i].IsBackCentering = false;
                            SetCenterPlantBack();
                            ResetPlantRenderTrans(PlanetsSetVM.GetInstance().planetsDevList[i]);
                        }
                        PlanetsSetVM.GetInstance().planetsDevList[i].IsDragging = false;
                    }
                }
            }
        }
        /// <summary>
        /// 公转动画
        /// </summary>
        /// <returns></returns>
        private void BeginRevolveAnimationByAction(PlanetVM planet)
        {
            Logger.Debug("PlanetsView BeginRevolveAnimationByAction is start");
            planet.Radius = planet.trackRadius;
            bool isEnable = true;
            // Only a connected planet gets false as the second ChangePlanetAnimation argument; any
            // other state gets true.
            if (planet.superDevInfo.ConnectStatus == DeviceStateW.Connected)
            {
                isEnable = false;
            }
            Logger.Debug("PlanetsView BeginRevolveAnimationByAction isEnable:" + isEnable.ToString());
            planet.ChangePlanetAnimation(false, isEnable);
            // The orbits of every planet restart only after the off-connect animation for this
            // planet completes.
            BeginOffConnectAnimation(planet, 1, () =>
            {
                BeginRevolveAnimation(PlanetsSetVM.GetInstance().planetsDevList, 180);
            });
        }
        /// <summary>
        /// CheckRenderTransform
        /// </summary>
        /// <param name="info"></param>
        private void CheckRenderTransform(PlanetVM info)
        {
            if (info == null)
            {
                Logger.Error("Check RenderTransform info is null");
                return;
            }
            // IsRevolving is cleared when the planet has no transform, so BeginRevolveAnimation
            // builds a new orbit instead of restarting a stored storyboard that has nothing to act
            // on.
            if (info.RenderTransform == null)
            {
                Logger.Warn("info renderTransForm is null And isRevlving:"+ info.IsRevolving.ToString());
                info.IsRevolving = false;
            }
        }
        /// <summary>
        /// 公转动画
        /// </summary>
        /// <returns></returns>
        public void BeginRevolveAnimation(List<PlanetVM> infos, double time)
        {
            try
            {
                Logger.Debug("PlanetsView Enter to Begin RevolveAnimation");
                // This check covers every planet in infos, not just trusted ones: if any planet is
                // being dragged, no orbit starts.
                if (infos.Any(p => p.IsDragging))
                {
                    Logger.Debug("PlanetsView some planet is dragging now ,not allow BeginRevolveAnimation");
                    return;
                }
                // If CheckStatus reports true, no orbit is started or rebuilt.
                if (CheckStatus(infos))
                {
                    Logger.Error("PlanetsView BeginRevolveAnimation checkStatus is true");
                    return;
                }
                /*isOutSiding 加了之后发起PlanetDocking状态会不准*/
                if (!infos.Where(planet => planet.superDevInfo.IsTrust && planet.superDevInfo.Location).Any(a => a.StatusIsIng || a.IsBackCentering))
                {
                    // This loop runs only when no trusted, located planet is in a loading or
                    // back-centring state; each planet then has its transient flags cleared and
                    // gets its mouse handler again.
                    foreach (PlanetVM d in infos)
                    {
                        if (d.superDevInfo.IsTrust && d.superDevInfo.Location)
                        {
                            AddMouseDownEvent(d);
                            d.StatusIsIng = false;
                            Logger.Debug($"change StatusIsIng to {d.StatusIsIng}, devName : {d.superDevInfo.DeviceName}");
                            d.IsModifying = false;
                            d.IsOffConnecting = false;
                            //add isOutSiding 这个为退出桌面时的状态变化
                            d.IsOutSiding = false;
                            d.IsBackCentering = false;
                            if (!CheckAnimationLegal(d))
                            {
                                Logger.Error("Planets param is illegal");
                                continue;
                            }
                            CheckRenderTransform(d);
                            // A planet that is already orbiting keeps its stored path and only
                            // restarts its storyboard, so its radius and angle are not worked out
                            // again.
                            if (d.IsRevolving && d.CurrentRevolveStory != null && d.RenderTransform!=null)
                            {
                                Logger.Debug("PlanetsView current planet is revolving now :"+ d.superDevInfo.DeviceName);
                                d.CurrentRevolveStory.Stop(d);
                                d.CurrentRevolveStory.Begin(d, true);
                                continue;
                            }
                            
                            ResetPlantRenderTrans(d);
                            // Canvas.Left and Canvas.Top are set to zero so that the matrix from
                            // the path alone decides where the planet is drawn.
                            d.SetValue(Canvas.LeftProperty, 0.0);
                            d.SetValue(Canvas.TopProperty, 0.0);
                            MatrixTransform planetTransform = new MatrixTransform();
                            d.RenderTransform = planetTransform;
                            NameScope.SetNameScope(planetTransform, new NameScope());
                            // Each build registers a new transform under a unique name, so this
                            // storyboard targets only this planet's transform and does not clash
                            // with names registered by earlier builds.
                            string text = "T" + Guid.NewGuid().ToString("N");
                            d.RegisterName(text, planetTransform);
                            Logger.Debug("PlanetsView Revolve Animation trans name is : " + text);
                            MatrixAnimationUsingPath matrixAnimation = new MatrixAnimationUsingPath();
                            // The start point is on the circle of radius d.Radius; y is subtracted
                            // because WPF's y axis points down. At 90 degrees and radius 100 the
                            // point is (Center.X, Center.Y − 100), straight above the centre.
                            double x = Center.X + d.Radius * Math.Cos(GetArcAngle(d.PlantCurrentAngle));
                            double y = Center.Y - d.Radius * Math.Sin(GetArcAngle(d.PlantCurrentAngle));
                            Point point = new Point(x, y);
                            Logger.Debug("PlanetsView Revolve animation planet name is : " + d.superDevInfo.DeviceName
                                + "Revolve animation planet current angle is : " + d.PlantCurrentAngle + "Revolve animation planet pursue angle is : "
                                + d.PlantPursueAngle + "Revolve animation planet radius is : " + d.Radius);
                            // Planets at or inside the coordination radius have their light
                            // rotation aimed at their start point; planets outside it have the
                            // connecting light background turned off.
                            if (d.Radius <= COORDINATION_RADIUS)
                            {
                                var angle = GetSphereVectorAngle(point);
                                ComputerLightRotate.Angle = angle+ 90;
                                d.SetPlanrtLightAngle(angle);
                                SetBeginLightRotate(d.PlantPursueAngle);
                                d.SetBeginLightRotate(angle);
                                Logger.Debug("planets start begin rotate story: " + text);
                            }
                            else
                            {
                                d.SetConnectingPlanetsLightBg(false);
                            }
                            // The circular path goes through the start point, so the orbit starts
                            // where the planet was placed.
                            matrixAnimation.PathGeometry = GetEllipsePath(point, d.Radius);
                            Logger.Debug($"GetEllipsePath=[{matrixAnimation.PathGeometry}]");
                            matrixAnimation.RepeatBehavior = RepeatBehavior.Forever;
                            // time is the number of seconds for one full circuit, and
                            // RepeatBehavior.Forever repeats it until the storyboard is stopped.
                            matrixAnimation.Duration = TimeSpan.FromSeconds(time);
                            Storyboard.SetTargetName(matrixAnimation, text);
                            Storyboard.SetTargetProperty(matrixAnimation, new PropertyPath(MatrixTransform.MatrixProperty));
                            d.CurrentRevolveStory = new Storyboard();
                            d.CurrentRevolveStory.Children.Add(matrixAnimation);
                            // The storyboard is kept in CurrentRevolveStory and started as
                            // controllable, which lets the restart branch above stop it and begin
                            // it again later.
                            d.CurrentRevolveStory.Begin(d, true);
                            d.IsRevolving = true;
                            Logger.Debug("PlanetsView One planet matrix transform is ready");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error(string.Format("exception:ex.result=[{0}]", e.HResult));
                Logger.Debug($"exception:ex.Message=[{e.Message}], ex.StackTrace=[{e.StackTrace}]");
            }
        }
        /// <summary>
        /// 角度转化方法
        /// </summary>
        /// <param name="angle"></param>
        /// <returns></returns>
        private double GetArcAngle(double angle)
        {
            Logger.Debug("PlanetsView Enter angle is : " + angle, " return arc is : " + (angle * Math.PI / 180));
            // This converts degrees to radians for Math.Cos and Math.Sin; for example, 180 degrees
            // becomes π.
            return angle * Math.PI / 180;
        }
        #endregion
    }
}
