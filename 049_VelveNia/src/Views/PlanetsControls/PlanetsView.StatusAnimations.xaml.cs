/*
 * Removes planet controls from the view and animates each planet as its device changes connection
 * or feature state. UpdateDevStatusToView is the entry point for state changes: it clears
 * StatusIsIng and sends each AnimationTrend to a small handler that sets the right-side text, then
 * calls a shared routine. Inward moves set Radius to COORDINATION_RADIUS and outward moves set it
 * back to trackRadius. The routines share the singleton planet list, planetsDragCollaboration,
 * ComputerLightEffect and connectWaitFeatureTimer. They usually stop all revolve animations before
 * moving one planet, and restart revolving from an animation's completion callback.
 */
using HwFrame.ClientW;
using HwMdcClientW;
using VelveNia.Core.Events;
using VelveNia.Modules.Devices.Models;
using VelveNia.Modules.SuperDevice;
using VelveNia.Modules.SuperDevice.ViewModel;
using VelveNia.Views.SuperDeviceControls;
using BelvaRel;
using BelvaRel.FormBorderlessUtil;
using BelvaRel.Util;
using Microsoft.Win32;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace VelveNia.Views.PlanetsControls
{
    /// <summary>
    /// Interaction logic for PlanetsView.xaml
    /// </summary>
    public partial class PlanetsView : Window
    {
        /// <summary>
        /// Removes a planet from LeftPanel and from the shared planetsDevList, then re-lays out the
        /// remaining planets. Every path that gets past the first null check calls
        /// SetWaitLostChanged(true), either at once or from the pursue animation's callback.
        /// </summary>
        private void DeletePlanetsFromView(PlanetVM planetVM)
        {
            // A null argument is logged but still releases the wait flag, so whatever waits on
            // SetWaitLostChanged is not left hanging.
            if (null == planetVM)
            {
                Logger.Error("PlanetsView AddPlanetsToView planetsVM is null", "DeletePlanetsFromView");
                PlanetsSetVM.GetInstance().SetWaitLostChanged(true);
                return;
            }
            // This is captured before the planet is removed, because CheckListCount is evaluated
            // on the list as it stands now. A false result means CheckLocationDev runs after the
            // re-layout.
            bool isCheckLocationFlag = false;
            if (!PlanetsSetVM.GetInstance().CheckListCount())
            {
                isCheckLocationFlag = true;
            }
            // Revolving is stopped before the list is sorted by PlantCurrentAngle, so the angles
            // used for ordering are not changing during the sort.
            StopAllRevolveAnimation(PlanetsSetVM.GetInstance().planetsDevList);
            //重新排列
            PlanetsSetVM.GetInstance().planetsDevList.Sort((a, b) => a.PlantCurrentAngle.CompareTo(b.PlantCurrentAngle));
            Logger.Debug("PlanetsView delete UI dev", "DeletePlanetsFromView");
            // Both background workers of the planet are stopped before its control leaves the
            // panel.
            planetVM.loadingBackWork.Stop();
            planetVM.unloadingBackWork.Stop();
            // Blocks the calling thread for 100 ms between stopping the workers and removing the
            // control.
            Thread.Sleep(100);
            LeftPanel.Children.Remove(planetVM);

            // The list entry is matched by DevId rather than by reference, so it may be a
            // different PlanetVM instance from the control that was just removed from the panel.
            PlanetVM deletePlant = PlanetsSetVM.GetInstance().planetsDevList.FirstOrDefault(p => p.superDevInfo.DevId == planetVM.superDevInfo.DevId);

            #region 特殊异常设备的移除的处理
            // If the device is not in the list, the control is already gone from the panel. The
            // remaining planets are still re-angled and animated so the layout closes up.
            if (null == deletePlant)
            {
                Logger.Error("PlanetsView deletePlant is null", "DeletePlanetsFromView");
                GetPlanetAngle(false);
                BeginPursueAnimation(PlanetsSetVM.GetInstance().planetsDevList, 1, () =>
                {
                    Logger.Debug("PlanetsView delete dev Begin to pursue animation", "DeletePlanetsFromView");
                    //最上面设备连接，删除下方设备时，其他设备无法展开，需加此方法
                    BeginRevolveAnimation(PlanetsSetVM.GetInstance().planetsDevList, 180);
                });
                // On this path the wait flag is released right away, not after the pursue
                // animation finishes as on the normal path.
                PlanetsSetVM.GetInstance().SetWaitLostChanged(true);
                return;
            }
            #endregion

            // If the planet being removed is the one being dragged, the centre planet is put back
            // before the drag target disappears.
            if (deletePlant.IsDragging)
            {
                Logger.Debug("PlanetsView current delete plant is dragging", "DeletePlanetsFromView");
                SetCenterPlantBack();
            }

            // The right-side text is updated while the planet is still in the list.
            UpdateDeletePlanetsRightText(deletePlant);
            PlanetsSetVM.GetInstance().planetsDevList.Remove(deletePlant);
            deletePlant = null;

            // The list is sorted again after the removal, so GetPlanetAngle(false) works on the
            // remaining planets in angle order.
            PlanetsSetVM.GetInstance().planetsDevList.Sort((a, b) => a.PlantCurrentAngle.CompareTo(b.PlantCurrentAngle));
            GetPlanetAngle(false);

            // On this path SetWaitLostChanged(true) fires only after the pursue animation
            // completes and revolving has restarted, so the wait flag stays set for the whole
            // re-layout.
            BeginPursueAnimation(PlanetsSetVM.GetInstance().planetsDevList, 1, () =>
            {
                Logger.Debug("PlanetsView delete dev Begin to pursue animation", "DeletePlanetsFromView");
                //最上面设备连接，删除下方设备时，其他设备无法展开，需加此方法
                BeginRevolveAnimation(PlanetsSetVM.GetInstance().planetsDevList, 180);
                PlanetsSetVM.GetInstance().SetWaitLostChanged(true);
            });

            // Runs after the removal animations have started, using the count check made before
            // anything was removed.
            if (isCheckLocationFlag)
            {
                Logger.Debug("PlanetsView CheckLocation need Check location", "DeletePlanetsFromView");
                CheckLocationDev();
            }
        }

        /// <summary>
        /// Picks the first planet in list order whose device is trusted but has Location false,
        /// sets Location to true and adds it to the view. For example, with planets A (trusted,
        /// located) and B (trusted, not located), only B is added. If no planet matches, the method
        /// logs an error and does nothing.
        /// </summary>
        private void CheckLocationDev()
        {
            PlanetVM planetVM = PlanetsSetVM.GetInstance().planetsDevList.FirstOrDefault(p => !p.superDevInfo.Location && p.superDevInfo.IsTrust);
            if (null == planetVM)
            {
                Logger.Error("PlanetsView CheckLocationDev is null", "CheckLocationDev");
                return;
            }
            Logger.Debug("PlanetsView CheckLocationDev dev id:" + planetVM.superDevInfo.DevId, "CheckLocationDev");
            planetVM.superDevInfo.Location = true;
            AddPlanetsToView(planetVM);
        }

        #region 更新行星状态动画  ERROR_CASE --暂无错误状态
        /// <summary>
        /// Dispatches a state transition to its animation handler. ERROR_CASE and a null planet are
        /// rejected before any state is touched.
        /// </summary>
        private void UpdateDevStatusToView(PlanetVM planetVM, AnimationTrend trend)
        {
            if (trend == AnimationTrend.ERROR_CASE || planetVM == null)
            {
                Logger.Error("PlanetsView UpdateDevStatusToView is ERROR", "UpdateDevStatusToView");
                return;
            }

            // StatusIsIng is cleared on every transition. Only DisConnectedToConnectingAnimation
            // and FeatureEnablingInside set it back to true, so it marks a planet that is in an
            // in-progress state.
            planetVM.StatusIsIng = false;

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
                // Any trend value not listed above is logged and otherwise ignored. StatusIsIng
                // has already been cleared at this point.
                default:
                    Logger.Error("PlanetsView Animation trend is ERROR", "UpdateDevStatusToView");
                    break;
            }
        }

        /// <summary>
        /// Returns false when the planet already sits on its trackRadius and is not being dragged.
        /// It applies the same test that DisableOutside and ResetInitRevolveStatus use to skip the
        /// outward animation.
        /// </summary>
        private bool CheckConnectBeginAnimation(PlanetVM planetVM)
        {
            bool isBeginAnimation = true;

            if ((planetVM.Radius == planetVM.trackRadius) && !planetVM.IsDragging)   //状态不匹配动画,开始移除操作 &&不在拖拽状态
            {
                Logger.Debug($"Planets current connect status is not match animation target connect status, abandon it." +
                    $"DeviceName:{planetVM.superDevInfo.DeviceName}:Radius={planetVM.Radius};trackRadius={planetVM.trackRadius}", "CheckConnectBeginAnimation");
                isBeginAnimation = false;
            }
            return isBeginAnimation;
        }

        /// <summary>
        /// Moves the planet in to COORDINATION_RADIUS and shows the preparing text with the device
        /// name.
        /// </summary>
        private void DisConnectedToConnectingAnimation(PlanetVM planetVM)
        {
            Logger.Debug($"PlanetsView DisConnectedToConnectingAnimation start:{planetVM.superDevInfo.ConnectStatus} devId:{planetVM.superDevInfo.DevId}", "DisConnectedToConnectingAnimation");

            ClearDragStatus(planetVM.superDevInfo.DevId);

            // The radius is recorded before it is overwritten, so the animation runs only if the
            // planet actually moves. A planet already at COORDINATION_RADIUS keeps its mouse
            // handler and nothing is stopped.
            double plantCurrentRadius = planetVM.Radius;

            planetVM.Radius = COORDINATION_RADIUS;
            Logger.Debug("PlanetsView planets after radius:" + planetVM.Radius, "DisConnectedToConnectingAnimation");

            UpdatetRightText(RightTextType.PREPAREING_TEXT, planetVM.superDevInfo.DeviceName);
            planetVM.StatusIsIng = true;
            Logger.Debug($"PlanetsView current connect DeviceName:{planetVM.superDevInfo.DeviceName}:Radius={planetVM.Radius};plantCurrentRadius={plantCurrentRadius}", "DisConnectedToConnectingAnimation");
            if (planetVM.Radius != plantCurrentRadius)
            {
                Logger.Debug($"PlanetsView planetVM Radius:{planetVM.Radius} plantCurrentRadius:{plantCurrentRadius}", "DisConnectedToConnectingAnimation");
                // The planet's mouse-down handler is removed while it moves inward. Revolving is
                // stopped and is not restarted here.
                RemoveMouseDownEvent(planetVM);
                StopAllRevolveAnimation(PlanetsSetVM.GetInstance().planetsDevList);
                BeginModifyPositionAnimation(planetVM, 1);
            }
        }

        /// <summary>
        /// Only the right-side text changes; the planet is not moved.
        /// </summary>
        private void DisConnectedToConnectedAnimation(PlanetVM planetVM)
        {
            Logger.Debug($"PlanetsView DisConnectedToConnectedAnimation start:{planetVM.superDevInfo.ConnectStatus} devId:{planetVM.superDevInfo.DevId}", "DisConnectedToConnectedAnimation");
            UpdatetRightText(RightTextType.DRAG_INIT_TEXT);
        }

        private void DisConnectedToEnabledAnimation(PlanetVM planetVM)          //(连接未动画--->特性启动动画)
        {
            Logger.Debug($"PlanetsView DisConnectedToEnabledAnimation start:{planetVM.superDevInfo.ConnectStatus} devId:{planetVM.superDevInfo.DevId}", "DisConnectedToEnabledAnimation");
            //鼓面运动
            FeatureEnabledAnimation(planetVM);
        }

        private void DisConnectedToEnablingAnimation(PlanetVM planetVM)
        {
            Logger.Debug($"PlanetsView DisConnectedToEnablingAnimation start:{planetVM.superDevInfo.ConnectStatus} devId:{planetVM.superDevInfo.DevId}", "DisConnectedToEnablingAnimation");
            FeatureEnablingInside(planetVM);
        }

        /// <summary>
        /// Resets the text, then returns the planet to its track. ResetInitRevolveStatus decides
        /// whether an outward animation is needed.
        /// </summary>
        private void DisConnectingToDisConnectedAnimation(PlanetVM planetVM)
        {
            Logger.Debug($"PlanetsView DisConnectingToDisConnected start:{planetVM.superDevInfo.ConnectStatus} devId:{planetVM.superDevInfo.DevId}", "DisConnectingToDisConnectedAnimation");

            UpdatetRightText(RightTextType.DRAG_INIT_TEXT);
            ResetInitRevolveStatus(planetVM);
        }

        /// <summary>
        /// Pulls the planet in to COORDINATION_RADIUS without animating it and arms a timer. The
        /// timer's Tick handler reads the device's ConnectStatus at the moment it fires, not at the
        /// moment the timer is armed.
        /// </summary>
        private void ConnectingToConnectedAnimation(PlanetVM planetVM)
        {
            Logger.Debug($"PlanetsView ConnectingToDisConnectedAnimation start:{planetVM.superDevInfo.ConnectStatus} devId:{planetVM.superDevInfo.DevId}", "ConnectingToConnectedAnimation");
            ClearDragStatus(planetVM.superDevInfo.DevId);
            planetVM.Radius = COORDINATION_RADIUS;

            //连接中直接连接上之后关闭"连接tv"连接未启动"特性"tv
            connectWaitFeatureTimer = new DispatcherTimer();
            if (null != connectWaitFeatureTimer)
            {
                connectWaitFeatureTimer.Tick += (s, a) => ConnectWaitFeatureTimerStatus(s, a, planetVM.superDevInfo.DevId, planetVM.superDevInfo.ConnectStatus);
                // The TimeSpan arguments are days, hours, minutes and seconds, giving a 5-second
                // interval.
                connectWaitFeatureTimer.Interval = new TimeSpan(0, 0, 0, 5);    //5秒后结束启动
                connectWaitFeatureTimer.Start();
                Logger.Debug("PlanetsView connectWaitFeatureTimer start success", "ConnectingToConnectedAnimation");
            }
        }

        /// <summary>
        /// Same steps as DisConnectingToDisConnectedAnimation: reset the text and return to the
        /// track.
        /// </summary>
        private void ConnectingToDisConnectedAnimation(PlanetVM planetVM)
        {
            Logger.Debug($"PlanetsView ConnectingToDisConnectedAnimation start:{planetVM.superDevInfo.ConnectStatus} devId:{planetVM.superDevInfo.DevId}", "ConnectingToDisConnectedAnimation");

            UpdatetRightText(RightTextType.DRAG_INIT_TEXT);
            ResetInitRevolveStatus(planetVM);
        }

        /// <summary>
        /// Same reset path as the other transitions that end in disconnected from a non-feature
        /// state.
        /// </summary>
        private void ConnectedToDisConnectedAnimation(PlanetVM planetVM)
        {
            Logger.Debug($"PlanetsView ConnectedToDisConnectedAnimation start:{planetVM.superDevInfo.ConnectStatus} devId:{planetVM.superDevInfo.DevId}", "ConnectedToDisConnectedAnimation");

            UpdatetRightText(RightTextType.DRAG_INIT_TEXT);
            ResetInitRevolveStatus(planetVM);
        }

        private void ConnectedToEnabledAnimation(PlanetVM planetVM)
        {
            Logger.Debug($"PlanetsView ConnectedToEnabledAnimation start:{planetVM.superDevInfo.ConnectStatus} devId:{planetVM.superDevInfo.DevId}", "ConnectedToEnabledAnimation");
            //鼓面运动
            FeatureEnabledAnimation(planetVM);
        }

        private void ConnectedToEnablingAnimation(PlanetVM planetVM)
        {
            Logger.Debug($"PlanetsView ConnectedToEnablingAnimation start:{planetVM.superDevInfo.ConnectStatus} devId:{planetVM.superDevInfo.DevId}", "ConnectedToEnablingAnimation");
            FeatureEnablingInside(planetVM);
        }

        /// <summary>
        /// Sends the planet back out to trackRadius with the disabling text. Its mouse-down handler
        /// is removed while it moves. Revolving is stopped and is not restarted by this handler.
        /// </summary>
        private void ConnectedToDisconnectingAnimation(PlanetVM planetVM)
        {
            Logger.Debug($"PlanetsView ConnectedToDisconnectingAnimation start:{planetVM.superDevInfo.ConnectStatus} devId:{planetVM.superDevInfo.DevId}", "ConnectedToDisconnectingAnimation");
            ClearDragStatus(planetVM.superDevInfo.DevId);
            planetVM.Radius = planetVM.trackRadius;

            UpdatetRightText(RightTextType.DISABLING_TEXT);
            RemoveMouseDownEvent(planetVM);
            StopAllRevolveAnimation(PlanetsSetVM.GetInstance().planetsDevList);

            BeginModifyPositionAnimation(planetVM, 1);
        }

        /// <summary>
        /// Leaving the enabling state goes through ResetFeatureOutside, whatever the target state
        /// is. Only the right-side text differs: the init text here, the disabling text for the
        /// disconnecting target.
        /// </summary>
        private void EnablingToDisconnectedAnimation(PlanetVM planetVM)
        {
            Logger.Debug($"PlanetsView EnablingToDisconnectedAnimation start:{planetVM.superDevInfo.ConnectStatus} devId:{planetVM.superDevInfo.DevId}", "EnablingToDisconnectedAnimation");
            UpdatetRightText(RightTextType.DRAG_INIT_TEXT);
            ResetFeatureOutside(planetVM);
        }

        private void EnablingToDisconnectingAnimation(PlanetVM planetVM)
        {
            Logger.Debug($"PlanetsView EnablingToDisconnectingAnimation start:{planetVM.superDevInfo.ConnectStatus} devId:{planetVM.superDevInfo.DevId}", "EnablingToDisconnectingAnimation");
            UpdatetRightText(RightTextType.DISABLING_TEXT);
            ResetFeatureOutside(planetVM);
        }

        private void EnablingToConnectedAnimation(PlanetVM planetVM)
        {
            Logger.Debug($"PlanetsView EnablingToConnectedAnimation start:{planetVM.superDevInfo.ConnectStatus} devId:{planetVM.superDevInfo.DevId}", "EnablingToConnectedAnimation");

            UpdatetRightText(RightTextType.DRAG_INIT_TEXT);
            ResetFeatureOutside(planetVM);
        }

        /// <summary>
        /// Reaching enabled from enabling runs the same inward animation as a direct jump to
        /// enabled.
        /// </summary>
        private void EnablingToEnabedAnimation(PlanetVM planetVM)
        {
            Logger.Debug($"PlanetsView EnablingToEnabedAnimation start:{planetVM.superDevInfo.ConnectStatus} devId:{planetVM.superDevInfo.DevId}", "EnablingToEnabedAnimation");
            FeatureEnabledAnimation(planetVM);
        }

        /// <summary>
        /// The enabled-to-disconnecting and enabled-to-disabling transitions use
        /// ResetFeatureOutside. The enabled-to-disconnected and enabled-to-connected transitions
        /// use FeatureOutsideCloseAnimation instead.
        /// </summary>
        private void EnabledToDisconnectingAnimation(PlanetVM planetVM)
        {
            Logger.Debug($"PlanetsView EnabledToDisconnectingAnimation start:{planetVM.superDevInfo.ConnectStatus} devId:{planetVM.superDevInfo.DevId}", "EnabledToDisconnectingAnimation");
            UpdatetRightText(RightTextType.DISABLING_TEXT);
            ResetFeatureOutside(planetVM);
        }

        private void EnabledToDisablingAnimation(PlanetVM planetVM)
        {
            Logger.Debug($"PlanetsView EnabledToDisablingAnimation start:{planetVM.superDevInfo.ConnectStatus} devId:{planetVM.superDevInfo.DevId}", "EnabledToDisablingAnimation");
            UpdatetRightText(RightTextType.DISABLING_TEXT);
            ResetFeatureOutside(planetVM);
        }

        private void EnabledToDisconnectedAnimation(PlanetVM planetVM)
        {
            Logger.Debug($"PlanetsView EnabledToDisablingAnimation start:{planetVM.superDevInfo.ConnectStatus} devId:{planetVM.superDevInfo.DevId}", "EnabledToDisconnectedAnimation");
            UpdatetRightText(RightTextType.DRAG_INIT_TEXT);
            FeatureOutsideCloseAnimation(planetVM);
        }

        private void EnabledToConnectedAnimation(PlanetVM planetVM)
        {
            Logger.Debug($"PlanetsView start:{planetVM.superDevInfo.ConnectStatus} devId:{planetVM.superDevInfo.DevId}", "EnabledToConnectedAnimation");
            UpdatetRightText(RightTextType.DRAG_INIT_TEXT);
            FeatureOutsideCloseAnimation(planetVM);
        }

        /// <summary>
        /// All three transitions out of disabling share DisableOutside. They differ only in which
        /// right-side text is shown.
        /// </summary>
        private void DisablingToDisconnectedAnimation(PlanetVM planetVM)
        {
            Logger.Debug($"PlanetsView DisablingToDisconnectedAnimation start:{planetVM.superDevInfo.ConnectStatus} devId:{planetVM.superDevInfo.DevId}", "DisablingToDisconnectedAnimation");
            UpdatetRightText(RightTextType.DRAG_INIT_TEXT);
            DisableOutside(planetVM);
        }

        private void DisablingToDisconnectingAnimation(PlanetVM planetVM)
        {
            Logger.Debug($"PlanetsView DisablingToDisconnectingAnimation start:{planetVM.superDevInfo.ConnectStatus} devId:{planetVM.superDevInfo.DevId}", "DisablingToDisconnectingAnimation");
            UpdatetRightText(RightTextType.DISABLING_TEXT);
            DisableOutside(planetVM);
        }

        private void DisablingToConnectedAnimation(PlanetVM planetVM)
        {
            Logger.Debug($"PlanetsView DisablingToConnectedAnimation start:{planetVM.superDevInfo.ConnectStatus} devId:{planetVM.superDevInfo.DevId}", "DisablingToConnectedAnimation");
            UpdatetRightText(RightTextType.DRAG_INIT_TEXT);
            DisableOutside(planetVM);
        }

        /// <summary>
        /// Plays the connection sound and returns the planet to trackRadius.
        /// </summary>
        private void DisableOutside(PlanetVM planetVM)  
        {
            PlayConnectedAudio(planetVM.superDevInfo.ConnectStatus);

            bool isBeginAnimation = true;
            // The decision is made before Radius is reset to trackRadius. For example, with Radius
            // equal to trackRadius and no drag in progress, the off-connect animation is skipped
            // and revolving simply resumes.
            if (planetVM.Radius == planetVM.trackRadius && !planetVM.IsDragging)   //状态不匹配动画,不开始动画 && 不在拖拽状态
            {
                isBeginAnimation = false;
            }
            Logger.Debug("PlanetsView DisablingToDisconnectedAnimation isBeginAnimation" + isBeginAnimation.ToString(), "DisableOutside");

            planetVM.Radius = planetVM.trackRadius;

            // During a drag collaboration the planet's connecting highlight and the computer light
            // are both turned off. Otherwise the light is hidden only when CheckPlantFeatureStatus
            // reports false.
            if(planetsDragCollaboration != DragSynergyStatus.NONE)
            {
                SetConnectingPlanetsLightBg(planetVM, false);
                ComputerLightEffect.Visibility = Visibility.Collapsed;
            }
            else if (!CheckPlantFeatureStatus())
            {
                ComputerLightEffect.Visibility = Visibility.Collapsed;
            }
            // Drag preemption survives this reset. Any other collaboration state returns to NONE.
            if(planetsDragCollaboration != DragSynergyStatus.DRAG_PREEMPTION)
            {
                planetsDragCollaboration = DragSynergyStatus.NONE;
            }

            if (isBeginAnimation)
            {
                // The mouse-down handler is restored before the outward animation, and revolving
                // restarts only from its completion callback.
                AddMouseDownEvent(planetVM);
                StopAllRevolveAnimation(PlanetsSetVM.GetInstance().planetsDevList);
                BeginOffConnectAnimation(planetVM, 1, () =>
                {
                    //特性结束后开始交给ling内部去切换公转半径
                    BeginRevolveAnimation(PlanetsSetVM.GetInstance().planetsDevList, 180);
                });
            }
            else
            {
                BeginRevolveAnimation(PlanetsSetVM.GetInstance().planetsDevList, 180);
            }
        }

        /// <summary>
        /// Plays the sound, clears the drag state, pulls the planet in to COORDINATION_RADIUS and
        /// shows the feature-enabled text with the device name.
        /// </summary>
        private void FeatureEnabledAnimation(PlanetVM planetVM)
        {
            PlayConnectedAudio(planetVM.superDevInfo.ConnectStatus);
            ClearDragStatus(planetVM.superDevInfo.DevId);
            planetVM.Radius = COORDINATION_RADIUS;
            UpdatetRightText(RightTextType.FEATURE_ENABLED_TEXT, planetVM.superDevInfo.DeviceName);

            // A pending drag collaboration is resolved by focus preemption and then cleared to
            // NONE. This differs from the outward routines, which keep DRAG_PREEMPTION.
            if (planetsDragCollaboration != DragSynergyStatus.NONE)
            {
                PlanetsFocusPreemption();
                planetsDragCollaboration = DragSynergyStatus.NONE;
            }

            BeginInnerLineFeaturedAnimation();

            // Unlike the enabling path, the mouse-down handler is added here. Revolving restarts
            // once the position animation completes.
            AddMouseDownEvent(planetVM);
            StopAllRevolveAnimation(PlanetsSetVM.GetInstance().planetsDevList);
            BeginModifyPositionAnimation(planetVM, 1, () =>
            {
                BeginRevolveAnimation(PlanetsSetVM.GetInstance().planetsDevList, 180);
            });
        }

        /// <summary>
        /// Animates only when the planet starts on its trackRadius. For example, a planet already
        /// pulled in by ConnectingToConnectedAnimation keeps its position and is not animated
        /// again.
        /// </summary>
        private void FeatureEnablingInside(PlanetVM planetVM)
        {
            bool isBeingAnimation = true;
            if (planetVM.Radius != planetVM.trackRadius)
            {
                Logger.Debug("PlanetsView Enabling isBeginingAnimation :" + isBeingAnimation.ToString(), "FeatureEnablingInside");
                isBeingAnimation = false;
            }
            PlayConnectedAudio(planetVM.superDevInfo.ConnectStatus);

            ClearDragStatus(planetVM.superDevInfo.DevId);
            planetVM.Radius = COORDINATION_RADIUS;
            UpdatetRightText(RightTextType.FEATUREING_TEXT, planetVM.superDevInfo.DeviceName);
            // Stopping the shared timer keeps the connecting-to-connected tick from firing after
            // enabling has begun.
            if (null != connectWaitFeatureTimer)
            {
                connectWaitFeatureTimer.Stop();
            }

            // StatusIsIng is set again here because UpdateDevStatusToView cleared it before
            // dispatch.
            planetVM.StatusIsIng = true;

            // The mouse-down handler is removed and revolving is stopped without a restart
            // callback. A later transition has to restart revolving.
            if (isBeingAnimation)
            {
                RemoveMouseDownEvent(planetVM);
                StopAllRevolveAnimation(PlanetsSetVM.GetInstance().planetsDevList);
                BeginModifyPositionAnimation(planetVM, 1);
            }
        }

        /// <summary>
        /// Shared first half of the outward routines. It resets the radius, the lights and the
        /// collaboration state exactly as DisableOutside does, and restores the mouse handler. It
        /// leaves all revolve animations stopped, so the caller must start an animation that ends
        /// by restarting them.
        /// </summary>
        private void FeatureOutsideChangeRadius(PlanetVM planetVM)
        {
            ClearDragStatus(planetVM.superDevInfo.DevId);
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
            StopAllRevolveAnimation(PlanetsSetVM.GetInstance().planetsDevList);
        }

        /// <summary>
        /// Chains three animations, each starting from the previous one's callback: off-connect for
        /// this planet, then a pursue across the whole list, then revolving.
        /// </summary>
        private void ResetFeatureOutside(PlanetVM planetVM)
        {
            FeatureOutsideChangeRadius(planetVM);
            BeginOffConnectAnimation(planetVM, 1, () =>
            {
                //特性结束后开始交给ling内部去切换公转半径
                BeginPursueAnimation(PlanetsSetVM.GetInstance().planetsDevList, 1, () =>
                {
                    Logger.Debug("PlanetsView Begin to pursue animation", "ResetFeatureOutside");
                    //最上面设备连接，删除下方设备时，其他设备无法展开，需加此方法
                    BeginRevolveAnimation(PlanetsSetVM.GetInstance().planetsDevList, 180);
                });
            });
        }

        /// <summary>
        /// ChangePlanetAnimation(true, false) is applied before the outward move. The flags are set
        /// again when the move completes.
        /// </summary>
        private void FeatureOutsideCloseAnimation(PlanetVM planetVM)
        {
            planetVM.ChangePlanetAnimation(true, false);
            FeatureOutsideChangeRadius(planetVM);
            BeginOffConnectAnimation(planetVM, 1, () =>
            {
                Logger.Debug("finish Begin off Connect Animation", "FeatureOutsideCloseAnimation");
                // Radius was set to trackRadius before the animation. So the COORDINATION_RADIUS
                // test holds only if a later transition moved the planet back in meanwhile, or if
                // the two radii are equal.
                if (planetVM.superDevInfo.ConnectStatus == DeviceStateW.Disconnected || planetVM.Radius == COORDINATION_RADIUS)
                {
                    planetVM.ChangePlanetAnimation(false, false);
                }
                else
                {
                    planetVM.ChangePlanetAnimation(false, true);
                    // The device name is made visible again when it was hidden, on the branch that
                    // calls ChangePlanetAnimation(false, true).
                    if (planetVM.DevNameText.Visibility == Visibility.Hidden)
                    {
                        planetVM.DevNameText.Visibility = Visibility.Visible;
                    }
                }

                Logger.Debug("PlanetsView Begin to pursue animation", "FeatureOutsideCloseAnimation");
                //最上面设备连接，删除下方设备时，其他设备无法展开，需加此方法
                BeginRevolveAnimation(PlanetsSetVM.GetInstance().planetsDevList, 180);
            });
        }

        /// <summary>
        /// Returns the planet to trackRadius and resets the lights and the collaboration state the
        /// same way DisableOutside does. The choice of animation is left to ResetRevolveAnimation.
        /// </summary>
        private void ResetInitRevolveStatus(PlanetVM planetVM)
        {
            bool isBeginAnimation = true;

            // The test runs before Radius is overwritten, since afterwards it would always find
            // Radius equal to trackRadius.
            if ((planetVM.Radius == planetVM.trackRadius) && !planetVM.IsDragging)   //状态不匹配动画,开始移除操作 &&不在拖拽状态
            {
                Logger.Debug($"Planets current connect status is not match animation target connect status, abandon it." +
                    $"DeviceName:{planetVM.superDevInfo.DeviceName}:Radius={planetVM.Radius};trackRadius={planetVM.trackRadius}", "ResetInitRevolveStatus");
                isBeginAnimation = false;
            }

            Logger.Debug("PlanetsView ResetInitRevolveStatus isBeginAnimation" + isBeginAnimation.ToString(), "ResetInitRevolveStatus");

            ClearDragStatus(planetVM.superDevInfo.DevId);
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

            ResetRevolveAnimation(isBeginAnimation, planetVM);
        }

        #endregion
    }
}
