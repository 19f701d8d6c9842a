/*
 * Adds and removes planet controls on the orbit and plays the animation for each device status
 * transition. All of it works on the planetsDevList held by the PlanetsSetVM singleton, which is
 * re-sorted by PlantCurrentAngle before positions or angles are recomputed. Adding and removing
 * share the isPlanetsNumChangeAnimationRunning flag: a removal waits for the previous one to
 * finish, raises the flag, and lowers it in the pursue animation's completion callback. Status
 * changes enter through UpdateDevStatusToView, which dispatches on the AnimationTrend. A typical
 * handler halts every revolve animation, changes the planet's Radius, runs a move animation, and
 * may restart revolving at 180. The drag-collaboration state and the connect-wait timer are shared
 * across these handlers.
 */
using BelvaRel.Util;
using EltaVel.Common;
using EltaVel.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace EltaVel.Views
{
    /// <summary>
    /// PlanetsView.xaml 的交互逻辑
    /// </summary>
    public partial class PlanetsView : Window
    {
        /// <summary>
        /// 添加星球
        /// </summary>
        /// <param name="planetVM"></param>
        private void AddPlanetsToView(PlanetVM planetVM)
        {
            if (planetVM == null)
            {
                Logger.Error("PlanetsView AddPlanetsToView planetsVM is null", "AddPlanetsToView");
                return;
            }
            // Only trusted planets whose Location is already true are added here. A trusted planet
            // with Location false stays in planetsDevList until CheckLocationDev sets Location and
            // calls back into this method.
            if (planetVM.superDevInfo.IsTrust == false || planetVM.superDevInfo.Location == false)
            {
                Logger.Debug("PlanetsView AddPlanetsView isTrust or Location is false", "AddPlanetsToView");
                return;
            }
            Logger.Debug("Add Planet viewModel Id:" + planetVM.superDevInfo.DevId, "AddPlanetsToView");
            // Revolving is halted for every planet before the list is reordered and positions are
            // reset. Nothing in this method restarts it.
            StopAllRevolveAnimation(PlanetsSetVM.GetInstance().planetsDevList);
            // Sorting orders the list by ascending PlantCurrentAngle. For example, angles 270, 90
            // and 180 become 90, 180 and 270, so neighbours in the list are neighbours on the
            // orbit.
            PlanetsSetVM.GetInstance().planetsDevList.Sort((a, b) => a.PlantCurrentAngle.CompareTo(b.PlantCurrentAngle));
            AddPlanetsToTrack(planetVM, false);
            // The list is sorted again after AddPlanetsToTrack, so whatever that call changed,
            // SetLocation receives the list in angle order.
            PlanetsSetVM.GetInstance().planetsDevList.Sort((a, b) => a.PlantCurrentAngle.CompareTo(b.PlantCurrentAngle));
            SetLocation(PlanetsSetVM.GetInstance().planetsDevList);
            // The add animation starts only after every planet, the new one included, has had its
            // location set.
            BeginAddDevAnimation(planetVM);
        }

        /// <summary>
        /// Removes the list entry with the same DevId as planetVM, not planetVM itself. The view
        /// removal runs first and the list removal second, so the planet is still in planetsDevList
        /// during the sort and angle steps of DeletePlanetsFromView. If no entry matches, nothing
        /// is removed and the lost-device wait is released.
        /// </summary>
        private void DeleteDev(PlanetVM planetVM, [CallerMemberName] string method = "")
        {
            // The null path still calls SetWaitLostChanged(true), so whoever waits on the
            // lost-device change is not left blocked. The success path makes the same call later,
            // inside DeletePlanetsFromView's pursue completion callback.
            if (planetVM == null)
            {
                Logger.Error("PlanetsView AddPlanetsToView planetsVM is null", "DeleteDev");
                PlanetsSetVM.GetInstance().SetWaitLostChanged(true);
                return;
            }

            // Matching is by DevId, so a different PlanetVM instance describing the same device
            // still finds the entry in the list. With duplicate DevIds, only the first match is
            // handled.
            PlanetVM deletePlant =
                PlanetsSetVM.GetInstance().planetsDevList.FirstOrDefault(p => p.superDevInfo.DevId == planetVM.superDevInfo.DevId);
            if (deletePlant == null)
            {
                Logger.Error("PlanetsView deletePlant is null", "DeleteDev");
                PlanetsSetVM.GetInstance().SetWaitLostChanged(true);
                return;
            }

            DeletePlanetsFromView(deletePlant);
            Logger.Debug("remove planet from planetsDevList, devId : " + deletePlant.superDevInfo.DevId + ", [" + method + "]", nameof(DeleteDev));
            // List removal is by reference, so only the found entry goes, and only its first
            // occurrence. Clearing deletePlant afterwards affects just this local variable.
            PlanetsSetVM.GetInstance().planetsDevList.Remove(deletePlant);
            deletePlant = null;
        }

        /// <summary>
        /// Blocks the calling thread while another add or delete animation is marked as running. It
        /// polls the flag up to maxWaiteTimes times and sleeps waiteChangeAnimationCompletedTime
        /// between checks. When the limit is reached it returns even if the flag is still 1, so
        /// callers go on regardless.
        /// </summary>
        private void WaitePlanetsNumChangeAnimationEnd()
        {
            int count = 0;
            // Interlocked.Read is used because the flag is a 64-bit field that the animation
            // completion callback writes with Interlocked.Exchange.
            while (Interlocked.Read(ref isPlanetsNumChangeAnimationRunning) == 1 && count < maxWaiteTimes)
            {
                Logger.Debug("it is running add or delete planet animation now,"
                             + string.Format(" waite 100ms, times : {0}", count + 1),
                             nameof(WaitePlanetsNumChangeAnimationEnd));
                Thread.Sleep(waiteChangeAnimationCompletedTime);
                // When called on the UI thread, an empty Invoke at Background priority gives
                // queued dispatcher work of higher priority a chance to run between checks while
                // this thread is otherwise sleeping.
                if (Dispatcher.CheckAccess()) Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => { }));
                ++count;
            }
            Logger.Debug(string.Format("not running animation now, waite times : {0}", count),
                             nameof(WaitePlanetsNumChangeAnimationEnd));
        }

        /// <summary>
        /// 删除星球
        /// </summary>
        /// <param name="planetVM">被删除的设备</param>
        private void DeletePlanetsFromView(PlanetVM planetVM)
        {
            if (planetVM == null)
            {
                Logger.Error("PlanetsView AddPlanetsToView planetsVM is null", "DeletePlanetsFromView");
                PlanetsSetVM.GetInstance().SetWaitLostChanged(true);
                return;
            }

            // CheckListCount is evaluated before the planet leaves the view or the list. A false
            // result marks that, once removal is under way, a trusted but not yet located planet
            // should be promoted.
            bool isCheckLocation = false;
            if (!PlanetsSetVM.GetInstance().CheckListCount())
            {
                isCheckLocation = true;
            }

            // This method waits for the previous add or delete animation before raising the flag
            // itself. The flag stays at 1 until the pursue completion callback below resets it to
            // 0.
            WaitePlanetsNumChangeAnimationEnd();
            Interlocked.Exchange(ref isPlanetsNumChangeAnimationRunning, 1);
            Logger.Debug("shoud change AnimationRunningStatus to 1."
                         + string.Format(" real value : {0}", isPlanetsNumChangeAnimationRunning),
                         nameof(DeletePlanetsFromView));
            // Revolving is stopped and the list sorted by angle before the planet is taken out.
            // The remaining planets restart revolving only in the pursue callback.
            StopAllRevolveAnimation(PlanetsSetVM.GetInstance().planetsDevList);
            PlanetsSetVM.GetInstance().planetsDevList.Sort((a, b) => a.PlantCurrentAngle.CompareTo(b.PlantCurrentAngle));
            Logger.Debug("PlanetsView delete UI dev", "DeletePlanetsFromView");
            // Both background workers of the removed planet are stopped, and a short pause
            // follows, before the control is detached from the panel.
            planetVM.loadingBackWork.Stop();
            planetVM.unloadingBackWork.Stop();
            Thread.Sleep(100);
            // The planet is removed from LeftPanel here, which means PlanetVM is itself a
            // UIElement. Its removal from planetsDevList is left to the caller.
            LeftPanel.Children.Remove(planetVM);
            // When the removed planet was being dragged, SetCenterPlantBack runs after removal, so
            // the center drag visuals are not left pointing at a planet that is gone.
            if (planetVM.IsDragging)
            {
                Logger.Debug("PlanetsView current delete plant is dragging", "DeletePlanetsFromView");
                SetCenterPlantBack();
            }

            UpdateDeletePlanetsRightText(planetVM);
            // The list is re-sorted before GetPlanetAngle, so the angles are computed over the
            // current list in angle order.
            PlanetsSetVM.GetInstance().planetsDevList.Sort((a, b) => a.PlantCurrentAngle.CompareTo(b.PlantCurrentAngle));
            GetPlanetAngle(false, null);
            // The pursue animation runs over the whole list. Its completion callback restarts
            // revolving at 180, lowers the running flag, and releases the lost-device wait, in
            // that order.
            BeginPursueAnimation(PlanetsSetVM.GetInstance().planetsDevList, 1, () =>
            {
                Logger.Debug("PlanetsView delete dev Begin to pursue animation", "DeletePlanetsFromView");
                BeginRevolveAnimation(PlanetsSetVM.GetInstance().planetsDevList, 180);
                Interlocked.Exchange(ref isPlanetsNumChangeAnimationRunning, 0);
                Logger.Debug("shoud change AnimationRunningStatus to 0."
                             + string.Format(" real value : {0}", isPlanetsNumChangeAnimationRunning),
                             nameof(DeletePlanetsFromView));
                PlanetsSetVM.GetInstance().SetWaitLostChanged(true);
            });
            // CheckLocationDev runs right after the pursue animation is started, not from its
            // callback. It therefore starts while the flag is still 1.
            if (isCheckLocation)
            {
                Logger.Debug("PlanetsView CheckLocation need Check location", "DeletePlanetsFromView");
                CheckLocationDev();
            }
        }

        private void CheckLocationDev()
        {
            // Picks the first trusted planet in list order whose Location is false. Only one
            // planet is promoted per call, and if none qualifies the method only logs.
            PlanetVM planetVM = PlanetsSetVM.GetInstance().planetsDevList.FirstOrDefault(p => ((!p.superDevInfo.Location) && p.superDevInfo.IsTrust));
            if (planetVM == null)
            {
                Logger.Error("PlanetsView CheckLocationDev is null", "CheckLocationDev");
                return;
            }

            Logger.Debug("PlanetsView CheckLocationDev dev id:" + planetVM.superDevInfo.DevId, "CheckLocationDev");
            // Location must be set before AddPlanetsToView is called, because AddPlanetsToView
            // returns early for any planet with Location false.
            planetVM.superDevInfo.Location = true;
            AddPlanetsToView(planetVM);
        }
        /// <summary>
        /// 星球状态变化动画
        /// </summary>
        /// <param name="planetVM"></param>
        /// <param name="trend"></param>
        private void UpdateDevStatusToView(PlanetVM planetVM, AnimationTrend trend)
        {
            // INIT is not a transition, so it is rejected together with a null planet, and nothing
            // is animated.
            if (trend == AnimationTrend.INIT || planetVM == null)
            {
                Logger.Error("PlanetsView UpdateDevStatusToView is ERROR", "UpdateDevStatusToView");
                return;
            }

            // StatusIsIng is cleared for every dispatched transition. It is set back to true only
            // by DisConnectedToConnectingAnimation and FeatureEnablingInside, the latter reached
            // from the DISCONNECTED_TO_ENABLING and CONNECTED_TO_ENABLING transitions. For
            // example, CONNECTED_TO_DISCONNECTING leaves it false.
            planetVM.StatusIsIng = false;
            Logger.Debug(string.Format("change StatusIsIng to {0}, devName : {1}", planetVM.StatusIsIng, planetVM.superDevInfo.DeviceName), "UpdateDevStatusToView");
            switch (trend)
            {
                case AnimationTrend.DISCONNECTED_TO_CONNECTING:
                    DisConnectedToConnectingAnimation(planetVM);
                    break;
                case AnimationTrend.DISCONNECTED_TO_CONNCETED:
                    DisConnectedToConnectedAnimation(planetVM);
                    break;
                case AnimationTrend.DISCONNECTED_TO_ENABLED:
                    DisConnectedToEnabledAnimation(planetVM);
                    break;
                case AnimationTrend.DISCONNECTED_TO_ENABLING:
                    DisConnectedToEnablingAnimation(planetVM);
                    break;
                case AnimationTrend.DISCONNECTING_TO_DISCONNECTED:
                    DisConnectingToDisConnectedAnimation(planetVM);
                    break;
                case AnimationTrend.CONNECTING_TO_CONNECTED:
                    ConnectingToConnectedAnimation(planetVM);
                    break;
                case AnimationTrend.CONNECTING_TO_DISCONNECTED:
                    ConnectingToDisConnectedAnimation(planetVM);
                    break;
                case AnimationTrend.CONNECTED_TO_DISCONNECTED:
                    ConnectedToDisConnectedAnimation(planetVM);
                    break;
                case AnimationTrend.CONNECTED_TO_ENABLED:
                    ConnectedToEnabledAnimation(planetVM);
                    break;
                case AnimationTrend.CONNECTED_TO_ENABLING:
                    ConnectedToEnablingAnimation(planetVM);
                    break;
                case AnimationTrend.CONNECTED_TO_DISCONNECTING:
                    ConnectedToDisconnectingAnimation(planetVM);
                    break;
                case AnimationTrend.ENABLING_TO_DISCONNECTED:
                    EnablingToDisconnectedAnimation(planetVM);
                    break;
                case AnimationTrend.ENABLING_TO_DISCONNECTING:
                    EnablingToDisconnectingAnimation(planetVM);
                    break;
                case AnimationTrend.ENABLING_TO_CONNECTED:
                    EnablingToConnectedAnimation(planetVM);
                    break;
                case AnimationTrend.ENABLING_TO_ENABLED:
                    EnablingToEnabedAnimation(planetVM);
                    break;
                case AnimationTrend.ENABLED_TO_DISCONNECTING:
                    EnabledToDisconnectingAnimation(planetVM);
                    break;
                case AnimationTrend.ENABLED_TO_DISABLING:
                    EnabledToDisablingAnimation(planetVM);
                    break;
                case AnimationTrend.ENABLED_TO_DISCONNECTED:
                    EnabledToDisconnectedAnimation(planetVM);
                    break;
                case AnimationTrend.ENABLED_TO_CONNECTED:
                    EnabledToConnectedAnimation(planetVM);
                    break;
                case AnimationTrend.DISABLING_TO_DISCONNECTED:
                    DisablingToDisconnectedAnimation(planetVM);
                    break;
                case AnimationTrend.DISABLING_TO_DISCONNECTING:
                    DisablingToDisconnectingAnimation(planetVM);
                    break;
                case AnimationTrend.DISABLING_TO_CONNECTED:
                    DisablingToConnectedAnimation(planetVM);
                    break;
                // Any trend without a case here is logged as an error and leaves the view
                // unchanged, apart from the StatusIsIng reset above.
                default:
                    Logger.Error("PlanetsView Animation trend is ERROR", "UpdateDevStatusToView");
                    break;
            }
        }
        /// <summary>
        /// 检查是否满足发起开始连接动画的条件
        /// </summary>
        /// <param name="planetVM"></param>
        /// <returns></returns>
        private bool CheckConnectBeginAnimation(PlanetVM planetVM)
        {
            bool isCheck = true;
            // Returns false only when the planet already sits on its track radius and is not being
            // dragged, which means there is no inward move to animate. In any other case it
            // returns true.
            if (planetVM.Radius == planetVM.trackRadius && !planetVM.IsDragging)
            {
                Logger.Debug("Planets current connect status is not match animation target connect status, abandon it." + "DeviceName:" + planetVM.superDevInfo.DeviceName + ":Radius=" + planetVM.Radius + ";trackRadius=" + planetVM.trackRadius, "CheckConnectBeginAnimation");
                isCheck = false;
            }
            return isCheck;
        }
        /// <summary>
        /// 未连接到发起连接动画
        /// </summary>
        /// <param name="planetVM"></param>
        private void DisConnectedToConnectingAnimation(PlanetVM planetVM)
        {
            Logger.Debug("PlanetsView DisConnectedToConnectingAnimation start:" + planetVM.superDevInfo.ConnectStatus + " devId:" + planetVM.superDevInfo.DevId, "DisConnectedToConnectingAnimation");
            ClearDragStatus(planetVM.superDevInfo.DevId);
            // The radius is captured before it is forced to COORDINATION_RADIUS, so the code can
            // tell whether the planet actually has to move.
            var plantCurrentRadius = planetVM.Radius;
            planetVM.Radius = COORDINATION_RADIUS;
            Logger.Debug("PlanetsView planets after radius:" + planetVM.Radius, "DisConnectedToConnectingAnimation");
            UpdatetRightText(RightTextType.PREPAREING_TEXT, planetVM.superDevInfo.DeviceName);
            planetVM.StatusIsIng = true;
            Logger.Debug(string.Format("change StatusIsIng to {0}, devName : {1}", planetVM.StatusIsIng, planetVM.superDevInfo.DeviceName), "DisConnectedToConnectingAnimation");
            Logger.Debug("PlanetsView current connect DeviceName:" + planetVM.superDevInfo.DeviceName + ":Radius=" + planetVM.Radius + ";plantCurrentRadius=" + plantCurrentRadius, "DisConnectedToConnectingAnimation");
            // The move animation runs only when the radius changed. For example, a planet that was
            // already at COORDINATION_RADIUS skips it, and revolving is left running.
            if (planetVM.Radius != plantCurrentRadius)
            {
                Logger.Debug("PlanetsView planetVM Radius:" + planetVM.Radius + " plantCurrentRadius:" + plantCurrentRadius, "DisConnectedToConnectingAnimation");
                RemoveMouseDownEvent(planetVM);
                StopAllRevolveAnimation(PlanetsSetVM.GetInstance().planetsDevList);
                // Mouse-down handling is removed and revolving stopped before the move. The null
                // callback means nothing is restored when the move completes.
                BeginModifyPositionAnimation(planetVM, 1, null);
            }
        }
        /// <summary>
        /// 未连接到已连接设备接入动画
        /// </summary>
        /// <param name="planetVM"></param>
        private void DisConnectedToConnectedAnimation(PlanetVM planetVM)
        {
            Logger.Debug("PlanetsView DisConnectedToConnectedAnimation start:" + planetVM.superDevInfo.ConnectStatus + " devId:" + planetVM.superDevInfo.DevId, "DisConnectedToConnectedAnimation");
            // This transition only resets the right-hand text. The radius and animations stay as
            // they are.
            UpdatetRightText(RightTextType.DRAG_INIT_TEXT);

        }
        /// <summary>
        /// 未连接到已连接特性启用中动画
        /// </summary>
        /// <param name="planetVM"></param>
        private void DisConnectedToEnabledAnimation(PlanetVM planetVM)
        {
            Logger.Debug("PlanetsView DisConnectedToEnabledAnimation start:" + planetVM.superDevInfo.ConnectStatus + " devId:" + planetVM.superDevInfo.DevId, "DisConnectedToEnabledAnimation");
            // Shares FeatureEnabledAnimation with the connected-to-enabled and enabling-to-enabled
            // transitions.
            FeatureEnabledAnimation(planetVM);
        }
        /// <summary>
        /// 未连接到特性启动中动画
        /// </summary>
        /// <param name="planetVM"></param>
        private void DisConnectedToEnablingAnimation(PlanetVM planetVM)
        {
            Logger.Debug("PlanetsView DisConnectedToEnablingAnimation start:" + planetVM.superDevInfo.ConnectStatus + " devId:" + planetVM.superDevInfo.DevId, "DisConnectedToEnablingAnimation");
            // Shares FeatureEnablingInside with the connected-to-enabling transition.
            FeatureEnablingInside(planetVM);
        }
        /// <summary>
        /// 断连到未连接动画
        /// </summary>
        /// <param name="planetVM"></param>
        private void DisConnectingToDisConnectedAnimation(PlanetVM planetVM)
        {
            Logger.Debug("PlanetsView DisConnectingToDisConnected start:" + planetVM.superDevInfo.ConnectStatus + " devId:" + planetVM.superDevInfo.DevId, "DisConnectingToDisConnectedAnimation");
            UpdatetRightText(RightTextType.DRAG_INIT_TEXT);
            // The same text reset and ResetInitRevolveStatus call are shared with the
            // connecting-to-disconnected and connected-to-disconnected transitions.
            ResetInitRevolveStatus(planetVM);
        }
        /// <summary>
        /// 发起连接到已连接动画
        /// </summary>
        /// <param name="planetVM"></param>
        private void ConnectingToConnectedAnimation(PlanetVM planetVM)
        {
            Logger.Debug("PlanetsView ConnectingToDisConnectedAnimation start:" + planetVM.superDevInfo.ConnectStatus + " devId:" + planetVM.superDevInfo.DevId, "ConnectingToConnectedAnimation");
            ClearDragStatus(planetVM.superDevInfo.DevId);
            // The radius is set directly, with no move animation; the planet is expected to be at
            // COORDINATION_RADIUS already from the connecting step.
            planetVM.Radius = COORDINATION_RADIUS;
            // A new DispatcherTimer is assigned to the shared field on each call. Later
            // transitions stop whichever timer the field currently holds:
            // connected-to-disconnected, connected-to-enabled, connected-to-disconnecting and
            // FeatureEnablingInside.
            this.connectWaitFeatureTimer = new DispatcherTimer();
            if (this.connectWaitFeatureTimer != null)
            {
                // The lambda captures planetVM itself, so DevId and ConnectStatus are read again
                // at every tick, not copied when the timer is created.
                this.connectWaitFeatureTimer.Tick += (s, a) => this.ConnectWaitFeatureTimerStatus(s, a, planetVM.superDevInfo.DevId, planetVM.superDevInfo.ConnectStatus);
                // TimeSpan(0, 0, 0, 5) is 0 days, 0 hours, 0 minutes and 5 seconds. A
                // DispatcherTimer keeps firing at this interval until Stop is called.
                this.connectWaitFeatureTimer.Interval = new TimeSpan(0, 0, 0, 5);
                this.connectWaitFeatureTimer.Start();
                Logger.Debug("PlanetsView connectWaitFeatureTimer start success", "ConnectingToConnectedAnimation");
            }
        }
        /// <summary>
        /// 发起连接到未连接动画
        /// </summary>
        /// <param name="planetVM"></param>
        private void ConnectingToDisConnectedAnimation(PlanetVM planetVM)
        {
            Logger.Debug("PlanetsView ConnectingToDisConnectedAnimation start:" + planetVM.superDevInfo.ConnectStatus + " devId:" + planetVM.superDevInfo.DevId, "ConnectingToDisConnectedAnimation");
            // The planet's own animation is changed first, before the text reset and the revolve
            // reset.
            planetVM.ChangePlanetAnimation(true, false);
            UpdatetRightText(RightTextType.DRAG_INIT_TEXT);
            ResetInitRevolveStatus(planetVM);
        }
        /// <summary>
        /// 已连接到未连接动画
        /// </summary>
        /// <param name="planetVM"></param>
        private void ConnectedToDisConnectedAnimation(PlanetVM planetVM)
        {
            Logger.Debug("PlanetsView ConnectedToDisConnectedAnimation start:" + planetVM.superDevInfo.ConnectStatus + " devId:" + planetVM.superDevInfo.DevId, "ConnectedToDisConnectedAnimation");
            // The connect-wait timer is stopped so its tick no longer fires once the device has
            // dropped back to disconnected.
            if (this.connectWaitFeatureTimer != null)
            {
                this.connectWaitFeatureTimer.Stop();
            }
            UpdatetRightText(RightTextType.DRAG_INIT_TEXT);
            ResetInitRevolveStatus(planetVM);

        }
        /// <summary>
        /// 已连接到已连接特性启用中动画
        /// </summary>
        /// <param name="planetVM"></param>
        private void ConnectedToEnabledAnimation(PlanetVM planetVM)
        {
            Logger.Debug("PlanetsView ConnectedToEnabledAnimation start:" + planetVM.superDevInfo.ConnectStatus + " devId:" + planetVM.superDevInfo.DevId, "ConnectedToEnabledAnimation");
            if (this.connectWaitFeatureTimer != null)
            {
                this.connectWaitFeatureTimer.Stop();
            }
            FeatureEnabledAnimation(planetVM);
        }
        /// <summary>
        /// 已连接到发动启动中动画
        /// </summary>
        /// <param name="planetVM"></param>
        private void ConnectedToEnablingAnimation(PlanetVM planetVM)
        {
            Logger.Debug("PlanetsView ConnectedToEnablingAnimation start:" + planetVM.superDevInfo.ConnectStatus + " devId:" + planetVM.superDevInfo.DevId, "ConnectedToEnablingAnimation");
            FeatureEnablingInside(planetVM);
        }
        /// <summary>
        /// 已连接到断连动画
        /// </summary>
        /// <param name="planetVM"></param>
        private void ConnectedToDisconnectingAnimation(PlanetVM planetVM)
        {
            if (this.connectWaitFeatureTimer != null)
            {
                this.connectWaitFeatureTimer.Stop();
            }
            Logger.Debug("PlanetsView ConnectedToDisconnectingAnimation start:" + planetVM.superDevInfo.ConnectStatus + " devId:" + planetVM.superDevInfo.DevId, "ConnectedToDisconnectingAnimation");
            ClearDragStatus(planetVM.superDevInfo.DevId);
            // The planet is sent back to its track radius, the reverse of the inward move made
            // when connecting.
            planetVM.Radius = planetVM.trackRadius;
            UpdatetRightText(RightTextType.DISABLING_TEXT);
            RemoveMouseDownEvent(planetVM);
            StopAllRevolveAnimation(PlanetsSetVM.GetInstance().planetsDevList);
            // Mouse-down handling is removed and all revolving stopped before the outward move.
            // With a null callback, revolving is not restarted here.
            BeginModifyPositionAnimation(planetVM, 1, null);
        }
        /// <summary>
        /// 特性启动中到未连接动画
        /// </summary>
        /// <param name="planetVM"></param>
        private void EnablingToDisconnectedAnimation(PlanetVM planetVM)
        {
            Logger.Debug("PlanetsView EnablingToDisconnectedAnimation start:" + planetVM.superDevInfo.ConnectStatus + " devId:" + planetVM.superDevInfo.DevId, "EnablingToDisconnectedAnimation");
            UpdatetRightText(RightTextType.DRAG_INIT_TEXT);
            // The enabling-to-connected and both enabled-to-disconnected and enabled-to-connected
            // transitions also end in FeatureOutsideCloseAnimation, each after resetting the text
            // to DRAG_INIT_TEXT.
            FeatureOutsideCloseAnimation(planetVM);
        }
        /// <summary>
        /// 特性启动中到断连动画
        /// </summary>
        /// <param name="planetVM"></param>
        private void EnablingToDisconnectingAnimation(PlanetVM planetVM)
        {
            Logger.Debug("PlanetsView EnablingToDisconnectingAnimation start:" + planetVM.superDevInfo.ConnectStatus + " devId:" + planetVM.superDevInfo.DevId, "EnablingToDisconnectingAnimation");
            UpdatetRightText(RightTextType.DISABLING_TEXT);
            // The enabled-to-disconnecting and enabled-to-disabling transitions also go through
            // ResetFeatureOutside, each with DISABLING_TEXT.
            ResetFeatureOutside(planetVM);
        }
        /// <summary>
        /// 特性启动中到已连接动画
        /// </summary>
        /// <param name="planetVM"></param>
        private void EnablingToConnectedAnimation(PlanetVM planetVM)
        {
            Logger.Debug("PlanetsView EnablingToConnectedAnimation start:" + planetVM.superDevInfo.ConnectStatus + " devId:" + planetVM.superDevInfo.DevId, "EnablingToConnectedAnimation");
            UpdatetRightText(RightTextType.DRAG_INIT_TEXT);
            FeatureOutsideCloseAnimation(planetVM);
        }
        /// <summary>
        /// 特性启动中到特性已启用动画
        /// </summary>
        /// <param name="planetVM"></param>
        private void EnablingToEnabedAnimation(PlanetVM planetVM)
        {
            Logger.Debug("PlanetsView EnablingToEnabedAnimation start:" + planetVM.superDevInfo.ConnectStatus + " devId:" + planetVM.superDevInfo.DevId, "EnablingToEnabedAnimation");
            FeatureEnabledAnimation(planetVM);
        }
        /// <summary>
        /// 特性已启用到断连动画
        /// </summary>
        /// <param name="planetVM"></param>
        private void EnabledToDisconnectingAnimation(PlanetVM planetVM)
        {
            Logger.Debug("PlanetsView EnabledToDisconnectingAnimation start:" + planetVM.superDevInfo.ConnectStatus + " devId:" + planetVM.superDevInfo.DevId, "EnabledToDisconnectingAnimation");
            UpdatetRightText(RightTextType.DISABLING_TEXT);
            ResetFeatureOutside(planetVM);
        }
        /// <summary>
        /// 特性已启用到特性关闭中动画
        /// </summary>
        /// <param name="planetVM"></param>
        private void EnabledToDisablingAnimation(PlanetVM planetVM)
        {
            Logger.Debug("PlanetsView EnabledToDisablingAnimation start:" + planetVM.superDevInfo.ConnectStatus + " devId:" + planetVM.superDevInfo.DevId, "EnabledToDisablingAnimation");
            UpdatetRightText(RightTextType.DISABLING_TEXT);
            ResetFeatureOutside(planetVM);
        }
        /// <summary>
        /// 特性已启用到未连接动画
        /// </summary>
        /// <param name="planetVM"></param>
        private void EnabledToDisconnectedAnimation(PlanetVM planetVM)
        {
            Logger.Debug("PlanetsView EnabledToDisablingAnimation start:" + planetVM.superDevInfo.ConnectStatus + " devId:" + planetVM.superDevInfo.DevId, "EnabledToDisconnectedAnimation");
            UpdatetRightText(RightTextType.DRAG_INIT_TEXT);
            FeatureOutsideCloseAnimation(planetVM);
        }
        /// <summary>
        /// 特性已启用到已连接动画
        /// </summary>
        /// <param name="planetVM"></param>
        private void EnabledToConnectedAnimation(PlanetVM planetVM)
        {
            Logger.Debug("PlanetsView start:" + planetVM.superDevInfo.ConnectStatus + " devId:" + planetVM.superDevInfo.DevId, "EnabledToConnectedAnimation");
            UpdatetRightText(RightTextType.DRAG_INIT_TEXT);
            FeatureOutsideCloseAnimation(planetVM);
        }
        /// <summary>
        /// 断开连接中到未连接动画
        /// </summary>
        /// <param name="planetVM"></param>
        private void DisablingToDisconnectedAnimation(PlanetVM planetVM)
        {
            Logger.Debug("PlanetsView DisablingToDisconnectedAnimation start:" + planetVM.superDevInfo.ConnectStatus + " devId:" + planetVM.superDevInfo.DevId, "DisablingToDisconnectedAnimation");
            UpdatetRightText(RightTextType.DRAG_INIT_TEXT);
            DisableOutside(planetVM);
        }
        /// <summary>
        /// 断开连接中到断连动画
        /// </summary>
        /// <param name="planetVM"></param>
        private void DisablingToDisconnectingAnimation(PlanetVM planetVM)
        {
            Logger.Debug("PlanetsView DisablingToDisconnectingAnimation start:" + planetVM.superDevInfo.ConnectStatus + " devId:" + planetVM.superDevInfo.DevId, "DisablingToDisconnectingAnimation");
            UpdatetRightText(RightTextType.DISABLING_TEXT);
            DisableOutside(planetVM);
        }

        /// <summary>
        /// 断开连接中到已连接动画
        /// </summary>
        /// <param name="planetVM"></param>
        private void DisablingToConnectedAnimation(PlanetVM planetVM)
        {
            Logger.Debug("PlanetsView DisablingToConnectedAnimation start:" + planetVM.superDevInfo.ConnectStatus + " devId:" + planetVM.superDevInfo.DevId, "DisablingToConnectedAnimation");
            UpdatetRightText(RightTextType.DRAG_INIT_TEXT);
            DisableOutside(planetVM);
        }
        /// <summary>
        /// 断开连接过程到连接状态动画
        /// </summary>
        /// <param name="planetVM"></param>
        private void DisableOutside(PlanetVM planetVM)
        {
            // Shared by all three transitions that leave the disabling state. Only the text set by
            // the caller differs.
            PlayConnectedAudio(planetVM.superDevInfo.ConnectStatus);
            bool isBeginAnimation = true;
            // The decision is taken before Radius is overwritten. A planet that is already on its
            // track radius and not being dragged gets no outward animation. This is the same
            // condition CheckConnectBeginAnimation tests.
            if (planetVM.Radius == planetVM.trackRadius && !planetVM.IsDragging)
            {
                isBeginAnimation = false;
            }
            Logger.Debug("PlanetsView DisablingToDisconnectedAnimation isBeginAnimation" + isBeginAnimation.ToString(), "DisableOutside");
            planetVM.Radius = planetVM.trackRadius;
            // Under any drag-collaboration state, the connecting light background is cleared and
            // the computer light effect hidden. With no collaboration, the effect is hidden only
            // when CheckPlantFeatureStatus returns false.
            if (planetsDragCollaboration != DragSynergyStatus.NONE)
            {
                SetConnectingPlanetsLightBg(planetVM, false);
                ComputerLightEffect.Visibility = Visibility.Collapsed;
            }
            else if (!CheckPlantFeatureStatus())
            {
                ComputerLightEffect.Visibility = Visibility.Collapsed;
            }
            // The collaboration state returns to NONE unless it is DRAG_PREEMPTION, which is kept.
            if (planetsDragCollaboration != DragSynergyStatus.DRAG_PREEMPTION)
            {
                planetsDragCollaboration = DragSynergyStatus.NONE;
            }
            // Both branches restart revolving at 180. With animation, the restart waits for the
            // off-connect animation to complete. Without it, revolving restarts at once.
            if (isBeginAnimation)
            {
                AddMouseDownEvent(planetVM);
                StopAllRevolveAnimation(PlanetsSetVM.GetInstance().planetsDevList);
                BeginOffConnectAnimation(planetVM, 1, () => { BeginRevolveAnimation(PlanetsSetVM.GetInstance().planetsDevList, 180); });
            }
            else
            {
                BeginRevolveAnimation(PlanetsSetVM.GetInstance().planetsDevList, 180);
            }
        }
        /// <summary>
        /// 开启特性动画
        /// </summary>
        /// <param name="planetVM"></param>
        private void FeatureEnabledAnimation(PlanetVM planetVM)
        {
            PlayConnectedAudio(planetVM.superDevInfo.ConnectStatus);
            ClearDragStatus(planetVM.superDevInfo.DevId);
            // The planet is forced to COORDINATION_RADIUS whatever its current radius, and the
            // move animation below runs in every case.
            planetVM.Radius = COORDINATION_RADIUS;
            UpdatetRightText(RightTextType.FEATURE_ENABLED_TEXT, planetVM.superDevInfo.DeviceName);
            // Unlike DisableOutside, any non-NONE collaboration state, DRAG_PREEMPTION included,
            // triggers PlanetsFocusPreemption and is then reset to NONE.
            if (planetsDragCollaboration != DragSynergyStatus.NONE)
            {
                PlanetsFocusPreemption();
                planetsDragCollaboration = DragSynergyStatus.NONE;
            }
            BeginInnerLineFeaturedAnimation(null);
            AddMouseDownEvent(planetVM);
            StopAllRevolveAnimation(PlanetsSetVM.GetInstance().planetsDevList);
            // Mouse-down handling is restored before the move, and revolving at 180 restarts in
            // the move's completion callback.
            BeginModifyPositionAnimation(planetVM, 1, () => { BeginRevolveAnimation(PlanetsSetVM.GetInstance().planetsDevList, 180); });

        }

        private void FeatureEnablingInside(PlanetVM planetVM)
        {
            bool isBeginingAnimation = true;
            // Animating is decided from the radius before it changes. Only a planet still on its
            // track radius moves in. For example, one already at COORDINATION_RADIUS after
            // connecting does not. Unlike DisableOutside, IsDragging is not considered.
            if (planetVM.Radius != planetVM.trackRadius)
            {
                Logger.Debug("PlanetsView Enabling isBeginingAnimation :" + isBeginingAnimation.ToString(), "FeatureEnablingInside");
                isBeginingAnimation = false;
            }
            PlayConnectedAudio(planetVM.superDevInfo.ConnectStatus);
            ClearDragStatus(planetVM.superDevInfo.DevId);
            planetVM.Radius = COORDINATION_RADIUS;
            UpdatetRightText(RightTextType.FEATUREING_TEXT, planetVM.superDevInfo.DeviceName);
            if (this.connectWaitFeatureTimer != null)
            {
                this.connectWaitFeatureTimer.Stop();
            }
            planetVM.StatusIsIng = true;
            Logger.Debug(string.Format("change StatusIsIng to {0}, devName : {1}", planetVM.StatusIsIng, planetVM.superDevInfo.DeviceName), "FeatureEnablingInside");
            // When the move runs, mouse-down handling is removed and revolving stopped, and the
            // null callback leaves both that way.
            if (isBeginingAnimation)
            {
                RemoveMouseDownEvent(planetVM);
                StopAllRevolveAnimation(PlanetsSetVM.GetInstance().planetsDevList);
                BeginModifyPositionAnimation(planetVM, 1, null);
            }
        }
        /// <summary>
        /// 恢复特性接入的基础状态
        /// </summary>
        /// <param name="planetVM"></param>
        private void FeatureOutsideChangeRadius(PlanetVM planetVM)
        {
            ClearDragStatus(planetVM.superDevInfo.DevId);
            // Returns the planet to its track radius and applies the same drag-collaboration and
            // light-effect handling as DisableOutside, but plays no audio and starts no animation.
            planetVM.Radius = planetVM.trackRadius;
            if (planetsDragCollaboration != DragSynergyStatus.NONE)
            {
                SetConnectingPlanetsLightBg(planetVM, false);
                ComputerLightEffect.Visibility = Visibility.Collapsed;
            }
            else if (!CheckPlantFeatureStatus())
            {
                ComputerLightEffect.Visibility = Visibility.Collapsed;
            }
            if (planetsDragCollaboration != DragSynergyStatus.DRAG_PREEMPTION)
            {
                planetsDragCollaboration = DragSynergyStatus.NONE;
            }
            AddMouseDownEvent(planetVM);
            // Revolving is stopped here and not restarted, which leaves any restart to the caller.
            StopAllRevolveAnimation(PlanetsSetVM.GetInstance().planetsDevList);
        }
        /// <summary>
        /// 特性接入关闭动画
        /// </summary>
        /// <param name="planetVM"></param>
        private void ResetFeatureOutside(PlanetVM planetVM)
        {
            FeatureOutsideChangeRadius(planetVM);
            // The completion callback only logs, so on this path the revolve animations stopped by
            // FeatureOutsideChangeRadius are not restarted by this code.
            BeginOffConnectAnimation(planetVM, 1, () =>
            {
                Logger.Debug("PlanetsView Begin to pursue animation", "ResetFeatureOutside");
            });
        }
    }
}
