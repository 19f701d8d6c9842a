/*
 * Drives part of the planets window: resetting planet animations after drags, connection timeouts
 * and failures, spawning random water-droplet storyboards, turning a window close into a delayed
 * hide, and keeping the right-side text in step with device states. Text requests flow through
 * UpdatetRightText. It asks ControlRightText whether the request may replace the current text,
 * builds an UpdateRightTextInfo from the device list, and renders it either directly through
 * UpdateRightText or, for error kinds, through PeerChangeRightText. viewRightTextType,
 * controlTipChangeTime and rightTextTipTimer are shared by these methods: PeerChangeRightText
 * starts a countdown, StartRightTextStatus ends it by restoring the initial text, and every direct
 * render cancels it. The four droplet completion flags are set by storyboard completion handlers
 * and cleared when AnimationWaterDrop restarts a storyboard.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Collections.Generic;
using System.Reflection;
using BelvaRel.Util;
using HwMdcClientW;
using BelvaRel;
using System.Windows.Threading;
using System.Linq;
using EltaVel.Common;
using VelveNia.Core;
using Microsoft.Win32;
using EltaVel.ViewModels;
using System.Threading.Tasks;

namespace EltaVel.Views
{
    /// <summary>
    /// PlanetsView.xaml 的交互逻辑
    /// </summary>
    public partial class PlanetsView : Window
    {
        /// <summary>
        /// Puts the planet's animation into the (true, false) state and changes its radius, then
        /// plays the off-connect animation once. The final animation state and the revolve restart
        /// are chosen only in the completion callback, so the revolve restarts after the
        /// off-connect animation rather than during it.
        /// </summary>
        private void FeatureOutsideCloseAnimation(PlanetVM planetVM)
        {
            planetVM.ChangePlanetAnimation(true, false);
            //future to 61 radius
            FeatureOutsideChangeRadius(planetVM);
            //cloud animation
            BeginOffConnectAnimation(planetVM, 1, () =>
            {
                Logger.Debug("finish Begin off Connect Animation", "FeatureOutsideCloseAnimation");
                // A planet that is connected or sits at COORDINATION_RADIUS gets the (false,
                // false) state. Any other planet gets (false, true), and its name label is made
                // visible again if it was hidden.
                if (planetVM.superDevInfo.ConnectStatus == DeviceStateW.DEVICE_CONNECT_STATUS_CONNECTED || planetVM.Radius == COORDINATION_RADIUS)
                {
                    planetVM.ChangePlanetAnimation(false, false);
                }
                else
                {
                    planetVM.ChangePlanetAnimation(false, true);
                    if (planetVM.DevNameText.Visibility == Visibility.Hidden)
                        planetVM.DevNameText.Visibility = Visibility.Visible;
                }
                //revolve animation
                Logger.Debug("PlanetsView Begin to pursue animation", "FeatureOutsideCloseAnimation");
                // The revolve is restarted for the whole device list, not just this planet.
                BeginRevolveAnimation(PlanetsSetVM.GetInstance().planetsDevList, 180);
            });
        }

        /// <summary>
        /// Puts a planet back on its track after a drag or an abandoned action, clears drag state
        /// and light effects, then hands off to ResetRevolveAnimation.
        /// </summary>
        private void ResetInitRevolveStatus(PlanetVM planetVM)
        {
            bool isBeginAnimation = true;
            // This is tested before Radius is reassigned below, because after that assignment the
            // two values are always equal. Example: Radius 120, trackRadius 120 and not dragging
            // gives isBeginAnimation false; Radius 90 with trackRadius 120 gives true.
            if (planetVM.Radius == planetVM.trackRadius && !planetVM.IsDragging)
            {
                Logger.Debug($"Planets current connect status is not match animation target connect status, " +
                    $"abandon it.DeviceName:{planetVM.superDevInfo.DeviceName}:" +
                    $"Radius={planetVM.Radius};trackRadius={planetVM.trackRadius}", "ResetInitRevolveStatus");
                isBeginAnimation = false;
            }
            Logger.Debug("PlanetsView ResetInitRevolveStatus isBeginAnimation" + isBeginAnimation, "ResetInitRevolveStatus");
            // Drag state for this device id is cleared before the radius snaps back to
            // trackRadius.
            ClearDragStatus(planetVM.superDevInfo.DevId);
            planetVM.Radius = planetVM.trackRadius;
            // While any drag collaboration state is active, the planet's connecting light
            // background is cleared and the computer light hidden. With no drag state, the light
            // is hidden only when CheckPlantFeatureStatus returns false.
            if (planetsDragCollaboration != DragSynergyStatus.NONE)
            {
                SetConnectingPlanetsLightBg(planetVM, false);
                ComputerLightEffect.Visibility = Visibility.Collapsed;
            }
            else if (!CheckPlantFeatureStatus())
            {
                ComputerLightEffect.Visibility = Visibility.Collapsed;
            }
            // DRAG_PREEMPTION survives this reset; every other drag state returns to NONE.
            if (planetsDragCollaboration != DragSynergyStatus.DRAG_PREEMPTION)
            {
                planetsDragCollaboration = DragSynergyStatus.NONE;
            }
            ResetRevolveAnimation(isBeginAnimation, planetVM);            
        }
        /// <summary>
        /// Both branches stop every planet's revolve, play the off-connect animation on this planet
        /// and, on completion, set the (false, true) state and restart the revolve for all planets.
        /// Only the begin branch first reattaches the planet's mouse-down handling through
        /// AddMouseDownEvent.
        /// </summary>
        private void ResetRevolveAnimation(bool isBeginAnimation, PlanetVM planetVM)
        {
            Logger.Warn("PlanetsView ResetRevolveAnimation isBeginAnimation" + isBeginAnimation, "ResetRevolveAnimation");
            // A null planet is logged and ignored, after the entry log has already been written.
            if (planetVM == null)
            {
                Logger.Error("PlanetsView ResetRevolveAnimation planetVM is null", "ResetRevolveAnimation");
                return;
            }
            if (!isBeginAnimation)
            {
                //remove pursue motion
                StopAllRevolveAnimation(PlanetsSetVM.GetInstance().planetsDevList);
                BeginOffConnectAnimation(planetVM, 1, () =>
                {
                    planetVM.ChangePlanetAnimation(false, true);
                    BeginRevolveAnimation(PlanetsSetVM.GetInstance().planetsDevList, 180);
                });
                return;
            }
            AddMouseDownEvent(planetVM);
            Logger.Debug("PlanetsView reBegin revolve animation", "ResetRevolveAnimation");
            StopAllRevolveAnimation(PlanetsSetVM.GetInstance().planetsDevList);
            BeginOffConnectAnimation(planetVM, 1, () =>
            {
                planetVM.ChangePlanetAnimation(false, true);
                Logger.Debug("PlanetsView Set Pursue to false", "ResetRevolveAnimation");
                BeginRevolveAnimation(PlanetsSetVM.GetInstance().planetsDevList, 180);
            });
        }

        /// <summary>
        /// Queued asynchronously on the window's dispatcher, so a caller on another thread returns
        /// at once. Only connect and feature failures map to a text; any other FailType is logged
        /// and dropped.
        /// </summary>
        private void UpdateRightTextToView(FailType failType)
        {
            Dispatcher.InvokeAsync(() =>
            {
                Logger.Error("PlanetsView failType is " + (int)failType, "UpdateRightTextToView");
                switch (failType)
                {
                    case FailType.CONNECT_FAIL:
                        UpdatetRightText(RightTextType.CONNECT_FAIL_TEXT, "", "");
                        break;
                    case FailType.FEATURE_FAIL:
                        UpdatetRightText(RightTextType.FEATURE_FAIL_TEXT, "", "");
                        break;
                }
            });
        }

        /// <summary>
        /// Dispatches an animation request for one planet. CLOSE_ANIMATION changes no animation and
        /// only requests the initial text for an untrusted device. The three OPEN kinds set the
        /// planet's animation state, and OPEN_CONNECTING also runs the disconnected-to-connecting
        /// transition. Other values do nothing.
        /// </summary>
        private void UpdateAnimationToView(PlanetVM planetVM, AnimationType animationType)
        {
            if (planetVM == null)
            {
                Logger.Error("PlanetsView planetVM is null", "UpdateAnimationToView");
                return;
            }
            Logger.Debug("PlanetsView devId:" + planetVM.superDevInfo.DevId + "animationType:" + animationType, "UpdateAnimationToView");
            switch (animationType)
            {
                case AnimationType.CLOSE_ANIMATION:
                    Logger.Debug("PlanetsView Receive Close Animation:" + planetVM.superDevInfo.ConnectStatus, "UpdateAnimationToView");
                    if (planetVM.superDevInfo.ConnectStatus == DeviceStateW.DEVICE_CONNECT_STATUS_UNTRUSTED)
                    {
                        UpdatetRightText(RightTextType.DRAG_INIT_TEXT, "", "");
                    }
                    break;
                case AnimationType.OPEN_DISABLING_ANIMATION:
                    planetVM.ChangePlanetAnimation(true, false);
                    break;
                case AnimationType.OPEN_ENABLING_ANIMATION:
                    planetVM.ChangePlanetAnimation(true, true);
                    break;
                case AnimationType.OPEN_CONNECTING_ANIMATION:
                    planetVM.ChangePlanetAnimation(true, true);
                    DisConnectedToConnectingAnimation(planetVM);
                    break;
            }
        }

        /// <summary>
        /// Clears StatusIsIng and shows the failure text that matches failType; ERROR_CODE_FAIL
        /// shows tipText itself as the text. No radius is changed here. A null planet returns
        /// without a log, and failure types beyond the three listed only clear the flag.
        /// </summary>
        public void ErrorUpdatePlanetTrackRadius(PlanetVM planetVM, FailType failType, string tipText = "")
        {
            if (planetVM == null)
            {
                return;
            }
            planetVM.StatusIsIng = false;
            Logger.Debug($"change StatusIsIng to {planetVM.StatusIsIng}, devName : {planetVM.superDevInfo.DeviceName}", "ErrorUpdatePlanetTrackRadius");
            Logger.Debug("PlanetsView Start change track radius type:" + failType, "ErrorUpdatePlanetTrackRadius");
            if (failType == FailType.CONNECT_FAIL)
            {
                UpdatetRightText(RightTextType.CONNECT_FAIL_TEXT, "", "");
            }
            else if (failType == FailType.FEATURE_FAIL)
            {
                UpdatetRightText(RightTextType.FEATURE_FAIL_TEXT, "", "");
            }
            else if (failType == FailType.ERROR_CODE_FAIL)
            {
                UpdatetRightText(RightTextType.OHTER_ERROR_TEXT, "", tipText);
            }
        }

        /// <summary>
        /// 水滴动画实现
        /// </summary>
        private void WaterDropCompleted(object sender, EventArgs e)
        {
            // Each completion handler marks its storyboard as finished.
            // ChooseChangeReStartAnimation clears the same flag when AnimationWaterDrop starts
            // that storyboard again.
            controlFinishWaterDropFirst = true;
        }

        private void WaterDropTwoCompleted(object sender, EventArgs e)
        {
            controlFinishWaterDropSecond = true;
        }

        private void WaterDropThreeCompleted(object sender, EventArgs e)
        {
            controlFinishWaterDropThird = true;
        }

        private void WaterDropFourCompleted(object sender, EventArgs e)
        {
            controlFinishWaterDropFour = true;
        }

        /// <summary>
        /// Records the clock's progress, from 0 to 1, into waterAnimaTimeLine, which
        /// AnimationWaterDrop reads to decide whether a drop may start. A clock without a progress
        /// value counts as 0.
        /// </summary>
        private void WaterState(object sender, EventArgs e)
        {
            Clock clock = (Clock)sender;
            if (!clock.CurrentProgress.HasValue)
            {
                waterAnimaTimeLine = 0;
            }
            else
            {
                waterAnimaTimeLine = (double)clock.CurrentProgress;
            }
        }

        /// <summary>
        /// All four droplet storyboards are tried on each call. Each attempt is gated independently
        /// in AnimationWaterDrop, so anywhere from none to four may start.
        /// </summary>
        private void StartWaterDropletsAnimation(object sender, EventArgs e)
        {
            AnimationWaterDrop("waterDropletsStoryboardOne");
            AnimationWaterDrop("waterDropletsStoryboardTwo");
            AnimationWaterDrop("waterDropletsStoryboardThree");
            AnimationWaterDrop("waterDropletsStoryboardFour");
        }

        private void AnimationWaterDrop(string name)
        {
            if (string.IsNullOrEmpty(name)) return;

            // The progress is read once into a local. Drops start only while it lies between
            // RENDER_ACCURACY and 0.3 inclusive, so a progress of 0.5 returns at once.
            double curTimeLine = waterAnimaTimeLine;
            if (curTimeLine < RENDER_ACCURACY || curTimeLine > 0.3)
            {
                return;
            }
            // Both generators are seeded from fresh GUID hashes, so calls made in quick succession
            // get different seeds.
            Random ra = new Random(Guid.NewGuid().GetHashCode());
            int left = 0, top = 0;
            Random ranCircle = new Random(Guid.NewGuid().GetHashCode());
            // A coin flip picks the branch. Both branches draw left from 390 to 729 and top from
            // 70 to 399, since Next excludes its upper bound. The first branch shifts the droplet
            // element up and left, the second left and down: left 500 and top 100 give margin
            // (-500,-100,0,0) versus (-500,100,0,0).
            if (ranCircle.Next(0, 2) == 0)
            {
                left = ra.Next(390, 730); //自小而大(即X坐标增大的方向),左下角
                top = ra.Next(70, 400); //自上而下(即Y坐标增大的方向)
                int randomNumber = ranCircle.Next(0, 2);
                // A second flip lets only about half of the eligible attempts start. The start
                // also requires controlFinishWaterDropFirst, and it clears the flag for this
                // storyboard name before Begin.
                if (controlFinishWaterDropFirst && randomNumber > 0)
                {
                    waterDroplets.Margin = new Thickness(0 - left, 0 - top, 0, 0);
                    ChooseChangeReStartAnimation(name);
                    (Resources[name] as Storyboard).Begin();
                }
            }
            else
            {
                left = ra.Next(390, 730);
                top = ra.Next(70, 400);
                int randomNumber = ranCircle.Next(0, 2);
                if (controlFinishWaterDropFirst && randomNumber > 0)
                {
                    waterDroplets.Margin = new Thickness(0 - left, top, 0, 0);
                    ChooseChangeReStartAnimation(name);
                    (Resources[name] as Storyboard).Begin();
                }
            }
        }

        /// <summary>
        /// Marks the named storyboard as running by clearing its completion flag; an unrecognised
        /// name changes nothing.
        /// </summary>
        private void ChooseChangeReStartAnimation(string name)
        {
            switch (name)
            {
                case "waterDropletsStoryboardOne":
                    controlFinishWaterDropFirst = false;
                    break;
                case "waterDropletsStoryboardTwo":
                    controlFinishWaterDropSecond = false;
                    break;
                case "waterDropletsStoryboardThree":
                    controlFinishWaterDropThird = false;
                    break;
                case "waterDropletsStoryboardFour":
                    controlFinishWaterDropFour = false;
                    break;
            }
        }


       
        /// <summary>
        /// Only lock and unlock are handled; every other session switch reason is ignored.
        /// </summary>
        private void SystemEvents_SessionSwitch(object sender, SessionSwitchEventArgs e)
        {
            switch (e.Reason)
            {
                case SessionSwitchReason.SessionLock:
                    Logger.Debug("PlanetsView windows locked", "SystemEvents_SessionSwitch");
                    break;
                case SessionSwitchReason.SessionUnlock:
                    Logger.Debug("PlanetsView windows unlocked", "SystemEvents_SessionSwitch");
                    // The property is set to true and immediately back to false, so after unlock
                    // the window passes through a change of ShowInTaskbar and ends with it off.
                    ShowInTaskbar = true;
                    ShowInTaskbar = false;
                    break;
            }
        }


        /// <summary>
        /// Making the window topmost while it activates brings it in front; resetting Topmost
        /// afterwards keeps it from staying above other windows permanently.
        /// </summary>
        private void PlanetsFocusPreemption()
        {
            Topmost = true;
            Activate();
            Topmost = false;
        }


        private void CloseBtnClick(object sender, RoutedEventArgs e)
        {
            Logger.Debug("PlanetsView CloseBtnClick close", "CloseBtnClick");
            this.Close();
        }

 
        /// <summary>
        /// 关闭星球事件
        /// </summary>
        private void ClosingPlanetsEvent(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // This flag is cleared on every close attempt, including the early return below.
            IsPlanetViewShowed = false;
            //开始兼容历史逻辑
            if (!checkPlanetsActived)
            {
                // Returning here leaves e.Cancel false, so the window really closes instead of
                // being hidden.
                return;
            }
            // Cleared so that the teardown below runs only once until the flag is set again.
            checkPlanetsActived = false;
            //结束兼容历史逻辑

            Logger.Debug("PlanetsView close planets delete dev find ref", "ClosingPlanetsEvent");
            DevFindManager.GetInstance().ResetDeputyTimer();
            DevFindManager.GetInstance().ControlPlanetsOpen = false;
            // Tells subscribers that the "Planet" feature card is no longer visible.
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<FeatureCardVisibleEvent>().Publish(new FeatureCardVisibleEventStruct
            {
                featureId = "Planet",
                isVisible = false
            });

            //删除没残留水滴动画效果 
            if (waterDropletsTimer != null)
            {
                waterDropletsTimer.Stop();
            }

            // A nonzero counter means the error-tip countdown is running. The timer is stopped and
            // DRAG_INIT_TEXT is requested.
            if (controlTipChangeTime != 0)
            {
                rightTextTipTimer.Stop();
                rightTextTipTimer.IsEnabled = false;
                UpdatetRightText(RightTextType.DRAG_INIT_TEXT, "", "");
            }

            if (stopDevFindStackPanel != null)
            {
                stopDevFindStackPanel.Visibility = Visibility.Hidden;
            }

            // Hiding and recentring are deferred by about 100 ms on a worker thread, then run on
            // the application dispatcher, after this handler has returned with the close
            // cancelled.
            Task.Run(() =>
            {
                System.Threading.Thread.Sleep(100);
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    Visibility = Visibility.Hidden;
                    this.Hide();
                    float scale = PrimaryScreen.ScaleX;
                    // The scale multiplies and then divides out, leaving half the work-area width
                    // minus half the window width. A work area 1920 wide and a window 800 wide
                    // give Left 560; Top is computed the same way from the heights.
                    this.Left = ((SystemParameters.WorkArea.Width * scale) / 2) / scale - (this.ActualWidth * scale) / 2 / scale;
                    this.Top = ((SystemParameters.WorkArea.Height * scale) / 2) / scale - (this.ActualHeight * scale) / 2 / scale;
                });
            });
            // Cancelling keeps this window instance alive; the deferred task above hides it
            // instead.
            e.Cancel = true;

            Storyboard story;
            // The load light storyboard is stopped only if the resource exists and is a
            // Storyboard.
            if ((story = Resources["LoadedLightStory"] as Storyboard) != null)
            {
                story.Stop();
            }
        }

        /// <summary>
        /// 设置父窗口
        /// </summary>
        /// <param name="window">父窗口</param>
        public void SetParentWindow(Window window)
        {
            mainWindow = window;
        }

        /// <summary>
        /// Tick handler for the error-tip countdown. Counts 0 to 4 only increment, so the initial
        /// text returns on the sixth tick after PeerChangeRightText zeroes the counter.
        /// </summary>
        private void StartRightTextStatus(object sender, EventArgs e)
        {
            if (controlTipChangeTime >= 5)
            {
                Logger.Debug("PlanetsView StartRightTextStatus", "StartRightTextStatus");
                rightTextTipTimer.Stop();
                rightTextTipTimer.IsEnabled = false;

                controlTipChangeTime = 0;
                // The type is set before UpdatetRightText runs, because ControlRightText refuses
                // DRAG_INIT_TEXT while the stored type is still OHTER_ERROR_TEXT.
                viewRightTextType = RightTextType.DRAG_INIT_TEXT;
                UpdatetRightText(RightTextType.DRAG_INIT_TEXT, "", "");
            }
            controlTipChangeTime++;
        }

        /// <summary>
        /// 等待设备特性结果计时器
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <param name="devId"></param>
        /// <param name="deviceState"></param>
        private void ConnectWaitFeatureTimerStatus(object sender, EventArgs e, string devId, DeviceStateW deviceState)
        {
            // Timeout handler for waiting on a device's feature result. The timer is stopped
            // first, so the handler fires once per start.
            Logger.Debug("connectWaitFeatureTimer step", "ConnectWaitFeatureTimerStatus");
            if (connectWaitFeatureTimer != null)
            {
                connectWaitFeatureTimer.Stop();
            }
            // The planet is looked up by DevId, and the first match is used.
            PlanetVM operationPlanet = PlanetsSetVM.GetInstance().planetsDevList.FirstOrDefault(p => p.superDevInfo.DevId == devId);
            if (operationPlanet == null)
            {
                Logger.Error("Planets ConnectWaitFeatureTimerStatus dev is null.", "ConnectWaitFeatureTimerStatus");
                return;
            }
            Logger.Debug("PlanetsView ConnectWaitFeatureTimerStatus out time", "ConnectWaitFeatureTimerStatus");
            // An ENABLING state leaves the planet and the text untouched; any other state abandons
            // the wait.
            if (deviceState == DeviceStateW.DEVICE_CONNECT_STATUS_ENABLING)
            {
                Logger.Debug("Planets ConnectWaitFeatureTimerStatus deviceState start:" + deviceState, "ConnectWaitFeatureTimerStatus");
                return;
            }
            operationPlanet.ChangePlanetAnimation(false, true);
            // Loading is disabled before the text update, so CheckDevFeaturingName no longer
            // counts this planet when InitRightTextInfo builds the text.
            operationPlanet.loadingBackWork.IsEnabled = false;
            UpdatetRightText(RightTextType.DRAG_INIT_TEXT, "", "");//DRAG text
            // Both branches restart the revolve for this planet; the connected-device count only
            // changes the log.
            if (Singleton<SuperDevDataExchange>.GetInstance.CurConnDevList.Count == 0)
            {
                Logger.Debug("PlanetsView CurConnDevList Count is 0", "ConnectWaitFeatureTimerStatus");
                BeginRevolveAnimationByAction(operationPlanet);
            }
            else
            {
                BeginRevolveAnimationByAction(operationPlanet);
            }
        }


        /// <summary>
        /// 拼接设备
        /// </summary>
        /// <returns></returns>
        private List<string> SplicingDeviceName()
        {
            // Returns the names of planets that are connected, trusted and have Location set, in
            // list order. The count picks a text key and the names become format arguments.
            List<PlanetVM> enabledDevList = PlanetsSetVM.GetInstance().planetsDevList.FindAll(p => p.superDevInfo.ConnectStatus == DeviceStateW.DEVICE_CONNECT_STATUS_CONNECTED
                && p.superDevInfo.IsTrust && p.superDevInfo.Location);
            Logger.Debug("enabledDevList size:" + enabledDevList.Count, "SplicingDeviceName");
            List<string> deviceNameList = new List<string>();
            for (int i = 0; i < enabledDevList.Count; i++)
            {
                deviceNameList.Add(enabledDevList[i].superDevInfo.DeviceName);
            }
            return deviceNameList;
        }
        
        private List<string> CheckDevFeaturingName()
        {
            // Returns the names of trusted planets with Location set whose loading worker is
            // enabled. Any entry here makes InitRightTextInfo choose the loading path.
            List<PlanetVM> loadingDevList = PlanetsSetVM.GetInstance().planetsDevList.FindAll(p => p.loadingBackWork.IsEnabled==true 
                && p.superDevInfo.IsTrust && p.superDevInfo.Location);
            Logger.Debug("loadingDevList count: " + loadingDevList.Count, "CheckDevFeaturingName");
            List<string> loadingDevNameList = new List<string>();
            for (int i = 0; i < loadingDevList.Count; i++)
            {
                loadingDevNameList.Add(loadingDevList[i].superDevInfo.DeviceName);
            }
            return loadingDevNameList;
        }

        private List<string> GetCurrentDisablingDevName()
        {
            // Returns the names of trusted planets with Location set that are in the DISABLING
            // state, in list order.
            List<PlanetVM> enablingDevList = PlanetsSetVM.GetInstance().planetsDevList.FindAll(p => p.superDevInfo.ConnectStatus == DeviceStateW.DEVICE_CONNECT_STATUS_DISABLING
                && p.superDevInfo.IsTrust && p.superDevInfo.Location);
            List<string> disablingNameList = new List<string>();
            for (int i = 0; i < enablingDevList.Count; i++)
            {
                disablingNameList.Add(enablingDevList[i].superDevInfo.DeviceName);
            }
            return disablingNameList;
        }

        /// <summary>
        /// 如果原右侧文案为其他错误文案，不再接收失败文案及初始文案。
        /// </summary>
        /// <param name="currentType"></param>
        /// <returns></returns>
        private bool ControlRightText(RightTextType currentType)
        {
            // PeerChangeRightText stores OHTER_ERROR_TEXT for every error kind. While such a tip
            // is shown, failure and initial texts are refused until StartRightTextStatus resets
            // the type, but loading, enabled, disabling, preparing and new other-error texts still
            // pass.
            if (viewRightTextType == RightTextType.OHTER_ERROR_TEXT)
            {
                if (currentType == RightTextType.FEATURE_FAIL_TEXT || currentType == RightTextType.CONNECT_FAIL_TEXT || currentType == RightTextType.DRAG_INIT_TEXT)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// 更新右侧文案显示
        /// </summary>
        /// <param name="currentType"></param>
        /// <param name="devName"></param>
        /// <param name="errorText"></param>
        public void UpdatetRightText(RightTextType currentType, string devName = "", string errorText = "")
        {
            // A refused request is only logged; the current text and countdown stay as they are.
            if (!ControlRightText(currentType))
            {
                Logger.Debug("PlanetsView  Repeat RightText is:" + currentType, "UpdatetRightText");
                return;
            }
            string text = "";
            UpdateRightTextInfo updateRightTextInfo = null;
            // DRAG_INIT_TEXT and FEATURE_ENABLED_TEXT both go through InitRightTextInfo, which
            // picks the actual type from device states, so the stored type can differ from the
            // requested one.
            switch (currentType)
            {
                case RightTextType.DRAG_INIT_TEXT:
                    updateRightTextInfo = InitRightTextInfo(devName);
                    break;
                // Called without a loading list, InitLoadingRightTextInfo skips its preparing
                // branch and returns the loading text for devName.
                case RightTextType.FEATUREING_TEXT:
                    updateRightTextInfo = InitLoadingRightTextInfo(devName);
                    break;
                case RightTextType.FEATURE_ENABLED_TEXT:
                    updateRightTextInfo = InitRightTextInfo(devName);
                    break;
                case RightTextType.DISABLING_TEXT:
                    updateRightTextInfo = DisablingTextInfo();
                    break;
                case RightTextType.OHTER_ERROR_TEXT:
                    text = errorText;
                    updateRightTextInfo = new UpdateRightTextInfo(RightTextType.OHTER_ERROR_TEXT, errorText, null, "");
                    break;
                case RightTextType.FEATURE_FAIL_TEXT:
                    text = LanguageHelper.GetNodeName(dllName, "IDS_MCU_MDC_TIPS_COLLABORATE_FAIL");
                    updateRightTextInfo = new UpdateRightTextInfo(RightTextType.FEATURE_FAIL_TEXT, text, null, "");
                    break;
                case RightTextType.CONNECT_FAIL_TEXT:
                    text = LanguageHelper.GetNodeName(dllName, "IDS_MCU_MDC_TIPS_CONNECT_FAIL");
                    updateRightTextInfo = new UpdateRightTextInfo(RightTextType.CONNECT_FAIL_TEXT, text, null, "");
                    break;
                case RightTextType.PREPAREING_TEXT:
                    text = LanguageHelper.GetNodeName(dllName, "IDS_MCU_MDC_PREPAREING");
                    updateRightTextInfo = new UpdateRightTextInfo(RightTextType.PREPAREING_TEXT, text, null, "");
                    break;
            }
            // Null comes from a type with no case above, or from InitLoadingRightTextInfo after it
            // has already shown the preparing text through a nested call.
            if (updateRightTextInfo == null)
            {
                Logger.Error("PlanetsView UpdatetRightText updateRightTextInfo is null", "UpdatetRightText");
                return;
            }

            // Leaving an error text stops the countdown, so a later tick cannot overwrite the new
            // text.
            if (viewRightTextType == RightTextType.OHTER_ERROR_TEXT || viewRightTextType == RightTextType.FEATURE_FAIL_TEXT || viewRightTextType == RightTextType.CONNECT_FAIL_TEXT)
            {
                if (rightTextTipTimer != null)
                {
                    rightTextTipTimer.Stop();
                    rightTextTipTimer.IsEnabled = false;
                }
            }
            // The stored type is the one the info carries, not necessarily currentType.
            viewRightTextType = updateRightTextInfo.rightType;

            Logger.Debug("PlanetsView updateRightTextInfo rightType:" + viewRightTextType, "UpdatetRightText");
            // Error kinds go through PeerChangeRightText, which starts the revert countdown. For
            // OHTER_ERROR_TEXT, text holds the caller's errorText.
            if (currentType == RightTextType.OHTER_ERROR_TEXT || currentType == RightTextType.FEATURE_FAIL_TEXT || currentType == RightTextType.CONNECT_FAIL_TEXT)
            {
                Logger.Error("PlanetsView UpdatetRightText currentType is ERROR" , "UpdatetRightText");
                PeerChangeRightText(currentType, text);
            }
            else
            {
                UpdateRightText(updateRightTextInfo);
            }
        }

        /// <summary>
        /// 更新右侧文案
        /// </summary>
        /// <param name="updateRightTextInfo"></param>
        public void UpdateRightText(UpdateRightTextInfo updateRightTextInfo)
        {
            // Renders an UpdateRightTextInfo into RightLabelText synchronously on the UI thread.
            // The format arguments are chosen by type and by the number of names in
            // otherCenterDevList.
            Logger.Debug("PlanetsView Enter to UpdateStatus Right Text", "UpdateRightText");
            if (updateRightTextInfo == null)
            {
                Logger.Error("Planets ConnectRightTextSetting updateRightTextInfo is null", "UpdateRightText");
                return;
            }
            Logger.Debug("PlanetsView rightType is : " + updateRightTextInfo.rightType, "UpdateRightText");
            this.Dispatcher.Invoke(() =>
            {
                // Any direct render cancels the error-tip countdown and zeroes its counter, which
                // is why PeerChangeRightText restarts the timer only after calling this method.
                controlTipChangeTime = 0;
                rightTextTipTimer.Stop();
                rightTextTipTimer.IsEnabled = false;
                TextBlock rightLabel = (TextBlock)ExplainLabel.FindName("RightLabelText");
                if (rightLabel == null)
                {
                    return;
                }
                List<string> otherDevList = updateRightTextInfo.otherCenterDevList;
                // Without a name list, the text is formatted with curDevName as its only argument.
                // Error and preparing texts carry an empty name, so a {0} placeholder renders
                // empty, and any higher placeholder index would make string.Format throw.
                if (otherDevList == null)
                {
                    rightLabel.Text = string.Format(updateRightTextInfo.translateText, updateRightTextInfo.curDevName);
                    return;
                }
                // For loading text with a name list: an empty list shows the raw text; the dual
                // count uses the first name and the current device; the tri count uses the first
                // two names and the current device. Any other count leaves the label unchanged.
                if (updateRightTextInfo.rightType == RightTextType.FEATUREING_TEXT)
                {
                    if (otherDevList.Count <= 0)
                    {
                        rightLabel.Text = updateRightTextInfo.translateText;
                    }
                    else if (otherDevList.Count == DUAL_DEVICE_FEATURE_NUM)
                    {
                        rightLabel.Text = string.Format(updateRightTextInfo.translateText, otherDevList[0], updateRightTextInfo.curDevName);
                    }
                    else if (otherDevList.Count == TRI_FEATURE_DEVICE_NUM)
                    {
                        rightLabel.Text = string.Format(updateRightTextInfo.translateText, otherDevList[0], otherDevList[1], updateRightTextInfo.curDevName);
                    }
                    Logger.Debug("PlanetsView FEATUREING_TEXT text:" + rightLabel.Text, "UpdateRightText");
                    return;
                }
                string text = updateRightTextInfo.translateText;
                Logger.Debug("PlanetsView DISABLING_TEXT text:" + text, "UpdateRightText");
                // For disabling text, the dual count shows the raw text and the tri count uses the
                // second name and the current device. Other counts fall through to the general
                // formatting below.
                if (updateRightTextInfo.rightType == RightTextType.DISABLING_TEXT)
                {
                    if (otherDevList.Count == DUAL_DEVICE_FEATURE_NUM)
                    {
                        rightLabel.Text = text;
                        Logger.Debug("PlanetsView DISABLING_TEXT DUAL_DEVICE_FEATURE_NUM text:" + rightLabel.Text, "UpdateRightText");
                        return;
                    }
                    if (otherDevList.Count == TRI_FEATURE_DEVICE_NUM)
                    {
                        rightLabel.Text = string.Format(text, otherDevList[1], updateRightTextInfo.curDevName);
                        Logger.Debug("PlanetsView DISABLING_TEXT TRI_FEATURE_DEVICE_NUM text:" + rightLabel.Text, "UpdateRightText");
                        return;
                    }
                }
                Logger.Debug("otherCenterDevList.Count:" + otherDevList.Count + "text:" + text, "UpdateRightText");
                // The names become format arguments in list order, so names A and B with text "{0}
                // and {1}" give "A and B". An empty list leaves the text unformatted.
                if (otherDevList.Count > 0)
                {
                    string[] devNames = new string[otherDevList.Count];
                    for (int i = 0; i < otherDevList.Count; i++)
                    {
                        Logger.Debug("ohterList:" + i + "name:" + otherDevList[i], "UpdateRightText");
                        devNames[i] = otherDevList[i];
                    }
                    object[] formatArgs = devNames;
                    text = string.Format(text, formatArgs);
                }
                Logger.Debug("PlanetsView otherCenterDevList text:" + text, "UpdateRightText");
                rightLabel.Text = text;
            });
        }

        /// <summary>
        /// 错误文案及提示通知文案
        /// </summary>
        public void PeerChangeRightText(RightTextType rightTextType, string plantesPeerStatus)
        {
            // Shows an error or notice text and starts the countdown that StartRightTextStatus
            // uses to revert it. Nothing happens when rightTextTipTimer is null.
            Logger.Debug("PlanetsView PeerChangeRightText start plantesPeerStatus:" + plantesPeerStatus, "PeerChangeRightText");
            this.Dispatcher.Invoke(() =>
            {
                if (rightTextTipTimer != null)
                {
                    Logger.Debug("PlanetsView PeerChangeRightText rightTextTipTimer start", "PeerChangeRightText");
                    // Every kind is stored as OHTER_ERROR_TEXT whatever rightTextType is, which
                    // overrides the type UpdatetRightText just stored and makes ControlRightText
                    // block failure and initial texts for the whole countdown.
                    viewRightTextType = RightTextType.OHTER_ERROR_TEXT;
                    UpdateRightTextInfo updateRightTextInfo = new UpdateRightTextInfo(rightTextType, plantesPeerStatus, null, "");
                    UpdateRightText(updateRightTextInfo);
                    // Stop followed by Start restarts the countdown from zero, so a newer tip gets
                    // its full display time.
                    rightTextTipTimer.Stop();
                    controlTipChangeTime = 0;
                    rightTextTipTimer.Start();
                    rightTextTipTimer.IsEnabled = true;
                }
            });
        }

        /// <summary>
        /// Priority order: any loading device leads to the loading or preparing path; otherwise
        /// connected devices give the enabled text; otherwise the plain description is used.
        /// </summary>
        private UpdateRightTextInfo InitRightTextInfo(string devName)
        {
            string text = BelvaRel.LanguageHelper.GetNodeName(dllName, "IDS_MCU_MDC_HYPER_TERMINAL_DESCRIPTION");
            List<string> deviceNameList = SplicingDeviceName();
            List<string> featuringNameList = CheckDevFeaturingName();
            Logger.Debug($"deviceNameList.Count: {deviceNameList.Count} checkLoadingDev：{featuringNameList.Count}", "InitRightTextInfo");
            if (deviceNameList.Count > 0 && featuringNameList.Count <= 0)
            {
                // The text key is chosen by the number of connected devices, so three names use
                // the entry for 3. A missing count leaves text null, replacing the description
                // key.
                enabledRightTextDictionary.TryGetValue(deviceNameList.Count, out text);
                text = BelvaRel.LanguageHelper.GetNodeName(dllName, text);
                return new UpdateRightTextInfo(RightTextType.FEATURE_ENABLED_TEXT, text, deviceNameList, "");
            }

            // If any device is loading, its name fills an empty devName, so
            // InitLoadingRightTextInfo normally takes its preparing branch and returns null.
            if (featuringNameList.Count > 0)
            {
                return InitLoadingRightTextInfo(devName, featuringNameList);
            }

            // With no connected and no loading devices, the plain description is returned with no
            // name list.
            return new UpdateRightTextInfo(RightTextType.DRAG_INIT_TEXT, text, null, "");

        }

        /// <summary>
        /// 加载中文案
        /// </summary>
        /// <param name="devName"></param>
        /// <param name="featuringNameList">在加载设备的列表</param>
        /// <returns></returns>
        private UpdateRightTextInfo InitLoadingRightTextInfo(string devName, List<string> featuringNameList = null)
        {
            // An empty devName is replaced by the first loading device's name whenever a loading
            // list is given.
            if (devName == "" && featuringNameList != null && featuringNameList.Count > 0)
            {
                Logger.Debug("featuringNameList Count:" + featuringNameList.Count, "InitLoadingRightTextInfo");
                devName = featuringNameList[0];
            }
            var loadString = "";
            List<string> deviceNameList = new List<string>();
            deviceNameList = SplicingDeviceName();
            // With a loading list and a non-empty name, the preparing text is shown through a
            // nested UpdatetRightText call and null is returned. That call does not recurse,
            // because PREPAREING_TEXT builds its info directly.
            if (devName != "" && featuringNameList != null)
            {
                UpdatetRightText(RightTextType.PREPAREING_TEXT, "", "");
                return null;
            }
            // The loading key is chosen by the number of connected devices. Their names become the
            // name list, and devName becomes the current device in the format.
            enablingRighTexttDictionary.TryGetValue(deviceNameList.Count, out loadString);
            loadString = BelvaRel.LanguageHelper.GetNodeName(dllName, loadString);
            return new UpdateRightTextInfo(RightTextType.FEATUREING_TEXT, loadString, deviceNameList, devName);
        }
    }
}
