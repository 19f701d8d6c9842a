/*
 * Drives the text panel on the right of the planets window, plus its ripple, revolve and focus
 * behaviour, as one part of the PlanetsView window. Status changes arrive through
 * UpdateRightTextToView, UpdateAnimationToView, ErrorUpdatePlanetTrackRadius and the connect
 * timeout handler. In this code every text change goes through UpdatetRightText. It builds an
 * UpdateRightTextInfo from the devices in PlanetsSetVM and passes it to UpdateRightText, or to
 * PeerChangeRightText for failures. The shared field viewRightTextType records the shown text;
 * while it is OHTER_ERROR_TEXT the default and failure texts are refused until rightTextTipTimer,
 * ticking StartRightTextStatus, switches back to DRAG_INIT_TEXT. While the window is marked
 * active, closing it is turned into hiding and recentring.
 */
using HwMdcClientW;
using VelveNia.Core;
using VelveNia.Modules.SuperDevice;
using VelveNia.Modules.SuperDevice.Model;
using VelveNia.Modules.SuperDevice.ViewModel;
using VelveNia.SuperDev;
using BelvaRel;
using BelvaRel.Util;
using BelvaRel.Widget;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace VelveNia.Views.PlanetsControls
{
    // <summary>
    // 星球界面右侧文案类型
    // </summary>
    public enum RightTextType
    {
        /// <summary>
        /// Default text. UpdatetRightText does not show it as is: InitRightTextInfo may turn it
        /// into FEATURE_ENABLED_TEXT, FEATUREING_TEXT or PREPAREING_TEXT, depending on which
        /// trusted, located devices are ready or loading.
        /// </summary>
        DRAG_INIT_TEXT = 0,

        // <summary>
        // 准备中...
        // </summary>
        PREPAREING_TEXT = 1,

        /// <summary>
        /// Text naming the devices in Ready state. The template is picked from
        /// enabledRightTextDictionary by how many such devices there are.
        /// </summary>
        FEATURE_ENABLED_TEXT = 2,

        /// <summary>
        /// Text used while devices are disconnecting. DisablingTextInfo builds it and picks the
        /// template by the size of its device list.
        /// </summary>
        DISABLING_TEXT = 3,

        /// <summary>
        /// Loading text. The template is picked by the number of ready devices, and the current
        /// device name is the last format argument.
        /// </summary>
        FEATUREING_TEXT = 4,

        /// <summary>
        /// Carries caller-supplied text as is. PeerChangeRightText also stores it in
        /// viewRightTextType after any of the three failure texts, which makes ControlRightText
        /// refuse default and failure texts until the tip timer resets.
        /// </summary>
        OHTER_ERROR_TEXT = 5,

        // <summary>
        // 建立协同失败
        // </summary>
        FEATURE_FAIL_TEXT = 6,

        // <summary>
        // 连接失败
        // </summary>
        CONNECT_FAIL_TEXT = 7
    }

    // <summary>
    // Interaction logic for PlanetsView.xaml
    // </summary>
    public partial class PlanetsView : Window
    {
        /// <summary>
        ///  Restart animation,In order to synchronize the author of rotating
        /// </summary>
        /// <param name="isBeginAnimation"></param>
        private void ResetRevolveAnimation(bool isBeginAnimation, PlanetVM planetVM)
        {
            // Both branches stop every revolve animation and play the off-connect animation on
            // planetVM. Its callback then resets the planet's own animation and restarts revolving
            // for the whole device list, so the revolve restarts only after the off-connect
            // animation finishes. The begin branch also attaches the mouse-down handler first.
            Logger.Warn("PlanetsView ResetRevolveAnimation isBeginAnimation" + isBeginAnimation, "ResetRevolveAnimation");
            // A null planetVM leaves all animations untouched, including the ones already
            // revolving.
            if (planetVM == null)
            {
                Logger.Error("PlanetsView ResetRevolveAnimation planetVM is null", "ResetRevolveAnimation");
                return;
            }

            if (!isBeginAnimation)
            {
                StopAllRevolveAnimation(PlanetsSetVM.GetInstance().planetsDevList);
                BeginOffConnectAnimation(planetVM, 1, () =>
                    {
                        planetVM.ChangePlanetAnimation(false, true);
                        BeginRevolveAnimation(PlanetsSetVM.GetInstance().planetsDevList, 180);
                    });
            }
            else
            {
                AddMouseDownEvent(planetVM);
                StopAllRevolveAnimation(PlanetsSetVM.GetInstance().planetsDevList);
                BeginOffConnectAnimation(planetVM, 1, () =>
                 {
                     planetVM.ChangePlanetAnimation(false, true);
                     Logger.Debug($"PlanetsView Set Pursue to false", "ResetRevolveAnimation");
                     BeginRevolveAnimation(PlanetsSetVM.GetInstance().planetsDevList, 180);
                 });
            }
        }

        /// <summary>
        /// 接收发送右侧文本信息
        /// </summary>
        /// <param name="failType"></param>
        private void UpdateRightTextToView(FailType failType)
        {
            // Queued asynchronously on this window's dispatcher, so callers on other threads
            // return at once and the text changes on the UI thread.
            this.Dispatcher.InvokeAsync(() =>
            {
                Logger.Error($"PlanetsView failType is {(int)failType}", "UpdateRightTextToView");
                // Only connection and feature failures map to a text; every other FailType is
                // logged and ignored here.
                switch (failType)
                {
                    case FailType.CONNECT_FAIL:
                        {
                            UpdatetRightText(RightTextType.CONNECT_FAIL_TEXT, "", "");
                            break;
                        }

                    case FailType.FEATURE_FAIL:
                        {
                            UpdatetRightText(RightTextType.FEATURE_FAIL_TEXT, "", "");
                            break;
                        }

                    default:
                        break;
                }
            });
        }

        /// <summary>
        /// 接受发送connect和disconnect状态到view层
        /// </summary>
        /// <param name="planetVM">当前设备对象</param>
        /// <param name="animationType">动画类型</param>
        private void UpdateAnimationToView(PlanetVM planetVM, AnimationType animationType)
        {
            // Without a device object there is no status to read, so the request is dropped after
            // logging.
            if (planetVM == null)
            {
                Logger.Error("PlanetsView planetVM is null", "UpdateAnimationToView");
                return;
            }

            Logger.Debug($"PlanetsView devId:{planetVM.superDevInfo.DevId}" +
                $"animationType:{animationType}",
                "UpdateAnimationToView");
            switch (animationType)
            {
                // On close, the default text is restored only when the device still reports
                // Connected; other states keep whatever text is shown.
                case AnimationType.CLOSE_ANIMATION:
                    Logger.Debug("PlanetsView Receive Close Animation:" + planetVM.superDevInfo.ConnectStatus,
                        "UpdateAnimationToView");
                    if (planetVM.superDevInfo.ConnectStatus == DeviceStateW.Connected)
                    {
                        UpdatetRightText(RightTextType.DRAG_INIT_TEXT, "", "");
                    }

                    break;
                case AnimationType.OPEN_DISABLING_ANIMATION:
                    // The two flags passed to ChangePlanetAnimation tell disabling apart from
                    // enabling: disabling passes (true, false), enabling and connecting pass
                    // (true, true).
                    planetVM.ChangePlanetAnimation(true, false);
                    break;
                case AnimationType.OPEN_ENABLING_ANIMATION:
                    planetVM.ChangePlanetAnimation(true, true);
                    break;
                case AnimationType.OPEN_CONNECTING_ANIMATION:
                    planetVM.ChangePlanetAnimation(true, true);
                    // Connecting also starts the disconnected-to-connecting transition on top of
                    // the planet animation.
                    DisConnectedToConnectingAnimation(planetVM);
                    break;
            }
        }

        /// <summary>
        /// 点击错误回退过程中右侧文本轨迹
        /// </summary>
        /// <param name="planetVM">当前设备对象",</param>
        /// <param name="failType">目前界面错误的态</param>
        /// <param name="tipText"></param>
        public void ErrorUpdatePlanetTrackRadius(
            PlanetVM planetVM,
            FailType failType,
            string tipText = "")
        {
            // A null device returns before StatusIsIng is cleared, so nothing changes.
            if (planetVM == null)
            {
                return;
            }

            // Cleared first, so the device is no longer in an in-progress state whichever failure
            // text follows.
            planetVM.StatusIsIng = false;
            Logger.Debug($"PlanetsView Start change track radius type:{failType}",
                "ErrorUpdatePlanetTrackRadius");
            // CONNECT_FAIL and FEATURE_FAIL show fixed resource texts, and ERROR_CODE_FAIL shows
            // tipText itself. Any other failType only clears StatusIsIng.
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
        /// 波纹动态motion第一次渲染完毕
        /// </summary>
        /// <param name="sender">发送对象</param>
        /// <param name="e">传递参数</param>
        private void WaterDropCompleted(object sender, EventArgs e)
        {
            // Each ripple storyboard's completion flag turns true here and goes back to false in
            // ChooseChangeReStartAnimation just before that storyboard is restarted, so a flag is
            // true only between a finish and the next start.
            controlFinishWaterDropFirst = true;
        }

        /// <summary>
        /// 波纹动态motion第二次渲染完毕
        /// </summary>
        /// <param name="sender">发送对象</param>
        /// <param name="e">传递参数</param>
        private void WaterDropTwoCompleted(object sender, EventArgs e)
        {
            controlFinishWaterDropSecond = true;
        }

        /// <summary>
        /// 波纹动态motion第三次渲染完毕
        /// </summary>
        /// <param name="sender">发送对象</param>
        /// <param name="e">传递参数</param>
        private void WaterDropThreeCompleted(object sender, EventArgs e)
        {
            controlFinishWaterDropThird = true;
        }

        /// <summary>
        /// 波纹动态motion第四次渲染完毕
        /// </summary>
        /// <param name="sender">发送对象</param>
        /// <param name="e">传递参数</param>
        private void WaterDropFourCompleted(object sender, EventArgs e)
        {
            controlFinishWaterDropFour = true;
        }

        /// <summary>
        /// 获取波纹动画当前进度
        /// </summary>
        /// <param name="sender">发送组件</param>
        /// <param name="e">传递参数</param>
        private void WaterState(object sender, EventArgs e)
        {
            // The sender is the animation clock. Its CurrentProgress runs from 0 to 1 and has no
            // value when the clock is not active, which is stored as 0.
            Clock clock = (Clock)sender;
            if (!clock.CurrentProgress.HasValue)
            {
                waterAnimaTimeLine = 0;
                return;
            }

            // AnimationWaterDrop reads this value to decide whether a ripple may start.
            waterAnimaTimeLine = (double)clock.CurrentProgress.Value;
        }

        /// <summary>
        /// 开始星球设备中波动动态效果
        /// </summary>
        /// <param name="sender">发送组件</param>
        /// <param name="e">传递参数</param>
        private void StartWaterDropletsAnimation(object sender, EventArgs e)
        {
            // The same tick attempts all four storyboards, and each attempt makes its own random
            // decisions, so several ripples may start together or none at all.
            AnimationWaterDrop("waterDropletsStoryboardOne");
            AnimationWaterDrop("waterDropletsStoryboardTwo");
            AnimationWaterDrop("waterDropletsStoryboardThree");
            AnimationWaterDrop("waterDropletsStoryboardFour");
        }

        /// <summary>
        /// 波浪效果安排制定函数
        /// </summary>
        /// <param name="name">波浪名字</param>
        private void AnimationWaterDrop(string name)
        {
            // A null or empty name cannot pick a storyboard from Resources.
            if (name == null || name == string.Empty)
            {
                return;
            }

            double waterState = waterAnimaTimeLine;
            // Ripples only start early in the main animation's cycle, with progress between
            // RENDER_ACCURACY and 0.3. A stopped clock stores 0, which is below RENDER_ACCURACY
            // whenever that constant is positive, and then nothing starts.
            if (waterState < RENDER_ACCURACY || waterState > 0.3)
            {
                return;
            }

            // Two Random instances, each seeded from a fresh Guid hash, keep instances created in
            // the same tick from sharing a time-based seed. One instance picks the offsets, the
            // other the branch and the start chance.
            int tempRandSeed = Guid.NewGuid().GetHashCode();
            Random ranTime = new Random(tempRandSeed);
            int randomWidthChangePosition = 0;
            int randomHeightChangePosition = 0;
            int tempRandSeedThree = Guid.NewGuid().GetHashCode();
            Random randTimeThree = new Random(tempRandSeedThree);
            // Next(0, 2) returns 0 or 1. Branch 0 puts the ripple above the origin (negative top
            // margin) and branch 1 below it (positive top margin).
            int userRandom = randTimeThree.Next(0, 2);
            if (userRandom == 0)
            {
                // Upper bounds are exclusive: the horizontal shift is 390–729 and the vertical
                // shift 70–399. For example, 500 and 100 give Thickness(-500, -100, 0, 0) in this
                // branch and Thickness(-500, 100, 0, 0) in the other.
                randomWidthChangePosition = ranTime.Next(390, 730);
                randomHeightChangePosition = ranTime.Next(70, 400);
                int tempNextThree = randTimeThree.Next(0, 2);
                // Another coin flip gives about a one-in-two chance to start. The gate checks
                // controlFinishWaterDropFirst for every storyboard name.
                if (controlFinishWaterDropFirst && tempNextThree > 0)
                {
                    // The single waterDroplets element is moved before the named storyboard
                    // begins, so the last started ripple decides its position.
                    waterDroplets.Margin = new Thickness(0 - randomWidthChangePosition, 0 - randomHeightChangePosition, 0, 0);
                    ChooseChangeReStartAnimation(name);
                    (Resources[name] as Storyboard).Begin();
                }
            }
            else
            {
                // Same offset ranges as the other branch; only the sign of the top margin differs.
                randomWidthChangePosition = ranTime.Next(390, 730);
                randomHeightChangePosition = ranTime.Next(70, 400);
                int tempNext = randTimeThree.Next(0, 2);
                if (controlFinishWaterDropFirst && tempNext > 0)
                {
                    // A positive top margin places the ripple below the origin, unlike the
                    // negative one in the first branch.
                    waterDroplets.Margin = new Thickness(0 - randomWidthChangePosition, randomHeightChangePosition, 0, 0);
                    ChooseChangeReStartAnimation(name);
                    (Resources[name] as Storyboard).Begin();
                }
            }
        }

        /// <summary>
        /// 确认当前控制波纹效果动态
        /// </summary>
        /// <param name="name">当前动态对应结点名称</param>
        private void ChooseChangeReStartAnimation(string name)
        {
            // Names outside these four literals change no flag.
            if (name is "waterDropletsStoryboardOne")
            {
                controlFinishWaterDropFirst = false;
            }
            else if (name is "waterDropletsStoryboardTwo")
            {
                controlFinishWaterDropSecond = false;
            }
            else if (name is "waterDropletsStoryboardThree")
            {
                controlFinishWaterDropThird = false;
            }
            else if (name is "waterDropletsStoryboardFour")
            {
                controlFinishWaterDropFour = false;
            }
        }

        /// <summary>
        /// 监听Windows锁屏事件并对锁屏前和解锁后的界面做出处理
        /// </summary>
        /// <param name="sender">发消息组件</param>
        /// <param name="e">发送传递消息对象</param>
        private void SystemEvents_SessionSwitch(object sender, Microsoft.Win32.SessionSwitchEventArgs e)
        {
            // Locking is only logged; unlocking also toggles ShowInTaskbar on and then off,
            // leaving it false once both assignments run.
            switch (e.Reason)
            {
                case Microsoft.Win32.SessionSwitchReason.SessionLock:
                    Logger.Debug("PlanetsView windows locked", "SystemEvents_SessionSwitch");
                    break;
                case Microsoft.Win32.SessionSwitchReason.SessionUnlock:
                    Logger.Debug("PlanetsView windows unlocked", "SystemEvents_SessionSwitch");
                    ShowInTaskbar = true;
                    ShowInTaskbar = false;
                    break;
            }
        }

        /// <summary>
        /// 置顶当前星球效果界面
        /// </summary>
        private void PlanetsFocusPreemption()
        {
            // Briefly setting Topmost and activating brings the window in front of others and
            // gives it focus. Resetting Topmost afterwards keeps it from staying pinned above
            // other windows.
            Topmost = true;
            Activate();
            Topmost = false;
        }

        /// <summary>
        /// 按下星球界面关闭按钮，控制星球界面关闭和超级终端图标出现
        /// </summary>
        /// <param name="sender">点击按钮的组件</param>
        /// <param name="e">传递的数据类型</param>
        private void CloseBtnClick(object sender, RoutedEventArgs e)
        {
            Logger.Debug("PlanetsView CloseBtnClick close", "CloseBtnClick");
            // Close raises Closing, handled by ClosingPlanetsEvent, which cancels the close and
            // hides the window if it is marked active.
            Close();
        }

        /// <summary>
        /// 目前关闭星球界面触发事件，控制UI效果器展示情况
        /// </summary>
        /// <param name="sender">发送的组件</param>
        /// <param name="e">传递的数据类型</param>
        private void ClosingPlanetsEvent(object sender, CancelEventArgs e)
        {
            // When the window is not marked active, the handler returns without setting e.Cancel,
            // so the close goes ahead.
            if (!checkPlanetsActived)
            {
                return;
            }

            // Cleared at once, so a second Closing before the window is shown again skips all the
            // cleanup below.
            checkPlanetsActived = false;
            Logger.Debug("PlanetsView close planets delete dev find ref", "ClosingPlanetsEvent");
            DevFindManager.GetInstance().ResetDeputyTimer();
            DevFindManager.GetInstance().ControlPlanetsOpen = false;
            FeatureCardVisibleEventStruct eventObj = new FeatureCardVisibleEventStruct
            {
                featureId = "Planet",
                isVisible = false,
            };
            // Tells subscribers of FeatureCardVisibleEvent that the feature card with id "Planet"
            // is no longer visible.
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<FeatureCardVisibleEvent>().Publish(eventObj);
            if (waterDropletsTimer != null)
            {
                waterDropletsTimer.Stop();
            }

            // A nonzero counter means the error-tip timer may be running. It is stopped and the
            // default text is requested, so a failure message does not survive the hide.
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

            // Hiding and repositioning run after a 100 ms pause on a pool thread, marshalled back
            // to the UI thread, so they happen after this handler has returned with the close
            // cancelled.
            System.Threading.Tasks.Task.Run(() =>
            {
                System.Threading.Thread.Sleep(100);
                Application.Current.Dispatcher.Invoke(() =>
                {
                    Visibility = Visibility.Hidden;
                    Hide();
                    var scaleX = PrimaryScreen.ScaleX;
                    // Centres the window in the work area. The scale factor cancels out, so Left =
                    // WorkArea.Width/2 − ActualWidth/2; a 1920-wide work area and an 800-wide
                    // window give 560.
                    Left = (SystemParameters.WorkArea.Width * scaleX / 2 - ActualWidth * scaleX / 2) / scaleX;
                    Top = (SystemParameters.WorkArea.Height * scaleX / 2 - ActualHeight * scaleX / 2) / scaleX;
                });
            });
            // Cancelling keeps the window object alive, so it can be shown again instead of being
            // recreated.
            e.Cancel = true;
        }

        /// <summary>
        /// 获取星球当前父界面窗口
        /// </summary>
        /// <param name="window">传递窗口入参</param>
        public void SetParentWindow(Window window)
        {
            // Only stores the reference in mainWindow.
            mainWindow = window;
        }

        /// <summary>
        /// 星球界面中右侧文案定时器，用于控制右侧文案切换效果
        /// </summary>
        /// <param name="sender">发送的组件</param>
        /// <param name="e">传递的数据类型</param>
        private void StartRightTextStatus(object sender, EventArgs e)
        {
            // Each tick increments the counter after this check. PeerChangeRightText starts from
            // 0, so ticks one to five raise it to 5 and the sixth tick performs the reset.
            if (controlTipChangeTime >= 5)
            {
                Logger.Debug("PlanetsView StartRightTextStatus", "StartRightTextStatus");
                rightTextTipTimer.Stop();
                rightTextTipTimer.IsEnabled = false;
                controlTipChangeTime = 0;
                // Setting viewRightTextType away from OHTER_ERROR_TEXT before the call lifts
                // ControlRightText's block. Otherwise the request for DRAG_INIT_TEXT would be
                // refused.
                viewRightTextType = RightTextType.DRAG_INIT_TEXT;
                UpdatetRightText(RightTextType.DRAG_INIT_TEXT, "", "");
            }

            controlTipChangeTime++;
        }

        /// <summary>
        /// 点击星球界面非关闭按钮，检查超时
        /// </summary>
        /// <param name="sender">发送的组件</param>
        /// <param name="e">传递的数据类型</param>
        private void ConnectWaitFeatureTimerStatus(object sender, EventArgs e, string devId, DeviceStateW deviceState)
        {
            // Stopped first so the timeout handling runs once per timer start, even when it
            // returns early below.
            connectWaitFeatureTimer.Stop();
            // The device is found by id in the live list; if it has gone, nothing is reset.
            PlanetVM planetVM = PlanetsSetVM.GetInstance().planetsDevList.FirstOrDefault(p => p.superDevInfo.DevId == devId);
            if (planetVM == null)
            {
                return;
            }

            Logger.Debug("PlanetsView ConnectWaitFeatureTimerStatus out time", "ConnectWaitFeatureTimerStatus");
            // A device still disabling keeps its animation and text, since the disabling flow owns
            // them.
            if (deviceState == DeviceStateW.Disabling)
            {
                Logger.Debug("Planets ConnectWaitFeatureTimerStatus deviceState start:" + deviceState, "ConnectWaitFeatureTimerStatus");
                return;
            }

            planetVM.ChangePlanetAnimation(false, true);
            // Disabling loadingBackWork before the text update matters, because
            // CheckDevFeaturingName counts devices by this flag. Without it, the device that timed
            // out would still produce a loading or preparing text.
            planetVM.loadingBackWork.IsEnabled = false;
            UpdatetRightText(RightTextType.DRAG_INIT_TEXT, "", "");
            // Both paths restart the revolve animation for this device; the empty-list path only
            // adds a log line.
            if (Singleton<SuperDevDataExchange>.GetInstance.CurConnDevList.Count == 0)
            {
                Logger.Debug("PlanetsView CurConnDevList Count is 0", "ConnectWaitFeatureTimerStatus");
                BeginRevolveAnimationByAction(planetVM);
                return;
            }

            // 直接复位动画
            BeginRevolveAnimationByAction(planetVM);
        }

        /// <summary>
        /// 拼接已建立共享设备名字符串
        /// </summary>
        /// <returns>将要拼接的设备姓名字符串</returns>
        private List<string> SplicingDeviceName()
        {
            // Only devices that are Ready, trusted and located count, in planetsDevList order. The
            // count of this list chooses the enabled and loading templates.
            List<PlanetVM> enabledDevList = PlanetsSetVM.GetInstance()
                .planetsDevList.FindAll(p => (p.superDevInfo.ConnectStatus == DeviceStateW.Ready) &&
                p.superDevInfo.IsTrust && p.superDevInfo.Location);
            Logger.Debug($"enabledDevList size:{enabledDevList.Count}",
                "SplicingDeviceName");
            List<string> spliceNameList = new List<string>();
            for (int i = 0; i < enabledDevList.Count; i++)
            {
                spliceNameList.Add(enabledDevList[i].superDevInfo.DeviceName);
            }

            return spliceNameList;
        }

        /// <summary>
        /// 检查是否有设备处于获取功能中
        /// </summary>
        /// <returns>正在功能获取设备姓名字符串集合</returns>
        private List<string> CheckDevFeaturingName()
        {
            // A device counts as loading while its loadingBackWork is enabled, with the same trust
            // and location filter as the other lookups.
            List<PlanetVM> loadingDevList = PlanetsSetVM.GetInstance().planetsDevList
                .FindAll(p => p.loadingBackWork.IsEnabled && p.superDevInfo.IsTrust && p.superDevInfo.Location);
            Logger.Debug($"loadingDevList count: {loadingDevList.Count}",
                "CheckDevFeaturingName");
            List<string> checkDevFeaturingName = new List<string>();
            for (int i = 0; i < loadingDevList.Count; i++)
            {
                checkDevFeaturingName.Add(loadingDevList[i].superDevInfo.DeviceName);
            }

            return checkDevFeaturingName;
        }

        /// <summary>
        /// 获取正在拆解过程的设备
        /// </summary>
        /// <returns>正在拆解设备姓名字符串集合</returns>
        private List<string> GetCurrentDisablingDevName()
        {
            // Only Disconnecting devices count here, whereas DisablingTextInfo also takes Failed
            // ones.
            List<PlanetVM> disablingDevList = PlanetsSetVM.GetInstance().planetsDevList
                .FindAll(p => p.superDevInfo.ConnectStatus == DeviceStateW.Disconnecting &&
                p.superDevInfo.IsTrust && p.superDevInfo.Location);
            List<string> currentDisablingName = new List<string>();
            for (int i = 0; i < disablingDevList.Count; i++)
            {
                currentDisablingName.Add(disablingDevList[i].superDevInfo.DeviceName);
            }

            return currentDisablingName;
        }

        /// <summary>
        /// 控制文案显示
        /// </summary>
        /// <param name="currentType">目前文本类型枚举值</param>
        /// <returns>控制目前文案是否需要更改</returns>
        private bool ControlRightText(RightTextType currentType)
        {
            // While an error text is shown, requests for the default text or another failure text
            // are refused until the tip timer resets viewRightTextType. All other types, and every
            // type when no error is shown, pass.
            if (viewRightTextType == RightTextType.OHTER_ERROR_TEXT)
            {
                if (currentType == RightTextType.FEATURE_FAIL_TEXT || currentType == RightTextType.CONNECT_FAIL_TEXT ||
                    currentType == RightTextType.DRAG_INIT_TEXT)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// 更改当前的文本类型
        /// </summary>
        /// <param name="currentType">目前文本类型枚举值</param>
        /// <param name="devName">目前文本对应设备姓名</param>
        /// <param name="errorText">错误类型文本</param>
        public void UpdatetRightText(RightTextType currentType, string devName, string errorText)
        {
            // Refused requests leave the displayed text and the timer untouched.
            if (!ControlRightText(currentType))
            {
                Logger.Debug("PlanetsView  Repeat RightText is:" + currentType, "UpdatetRightText");
                return;
            }

            string translateIdName = string.Empty;
            List<string> spliceNameList = new List<string>();
            UpdateRightTextInfo updateRightTextInfo = null;
            // Builder calls can themselves call back into this method with PREPAREING_TEXT, which
            // builds its info directly. In that case they return null and the log-and-return below
            // ends the outer call.
            switch (currentType)
            {
                case RightTextType.DRAG_INIT_TEXT:
                    {
                        updateRightTextInfo = InitRightTextInfo(devName);
                        break;
                    }

                case RightTextType.FEATUREING_TEXT:
                    {
                        updateRightTextInfo = InitLoadingRightTextInfo(devName, null);
                        break;
                    }

                case RightTextType.FEATURE_ENABLED_TEXT:
                    {
                        updateRightTextInfo = InitRightTextInfo(devName);
                        break;
                    }

                case RightTextType.DISABLING_TEXT:
                    {
                        updateRightTextInfo = DisablingTextInfo();
                        break;
                    }

                case RightTextType.OHTER_ERROR_TEXT:
                    {
                        // For OHTER_ERROR_TEXT the caller's errorText is the shown message, not a
                        // resource key.
                        translateIdName = errorText;
                        updateRightTextInfo = new UpdateRightTextInfo(RightTextType.OHTER_ERROR_TEXT, errorText, null, "");
                        break;
                    }

                case RightTextType.FEATURE_FAIL_TEXT:
                    {
                        // Failure and preparing texts are read from the XML string resources in
                        // provider.Document by their string name.
                        translateIdName = provider.Document.SelectSingleNode("resources/string[@name='IDS_MCU_MDC_TIPS_COLLABORATE_FAIL']").InnerText;
                        updateRightTextInfo = new UpdateRightTextInfo(RightTextType.FEATURE_FAIL_TEXT, translateIdName, null, "");
                        break;
                    }

                case RightTextType.CONNECT_FAIL_TEXT:
                    {
                        translateIdName = provider.Document.SelectSingleNode("resources/string[@name='IDS_MCU_MDC_TIPS_CONNECT_FAIL']").InnerText;
                        updateRightTextInfo = new UpdateRightTextInfo(RightTextType.CONNECT_FAIL_TEXT, translateIdName, null, "");
                        break;
                    }

                case RightTextType.PREPAREING_TEXT:
                    {
                        translateIdName = provider.Document.SelectSingleNode("resources/string[@name='IDS_MCU_MDC_PREPAREING']").InnerText;
                        updateRightTextInfo = new UpdateRightTextInfo(RightTextType.PREPAREING_TEXT, translateIdName, null, "");
                        break;
                    }
            }

            // Null also comes from a type with no case here, or from a builder that already showed
            // PREPAREING_TEXT.
            if (updateRightTextInfo == null)
            {
                Logger.Error($"PlanetsView UpdatetRightText updateRightTextInfo is null", "UpdatetRightText");
                return;
            }

            // Leaving an error text stops the pending revert timer, so the new text is not
            // replaced by the default a few ticks later.
            if (viewRightTextType == RightTextType.OHTER_ERROR_TEXT ||
                viewRightTextType == RightTextType.FEATURE_FAIL_TEXT ||
                viewRightTextType == RightTextType.CONNECT_FAIL_TEXT)
            {
                if (rightTextTipTimer != null)
                {
                    rightTextTipTimer.Stop();
                    rightTextTipTimer.IsEnabled = false;
                }
            }

            // Recorded before display, so ControlRightText on the next call sees the new type. For
            // failures, PeerChangeRightText then overwrites it with OHTER_ERROR_TEXT.
            viewRightTextType = updateRightTextInfo.rightType;
            Logger.Debug($"PlanetsView updateRightTextInfo rightType:{viewRightTextType}",
                "UpdatetRightText");
            // All three failure types take the timed path: the text is shown and the timer later
            // returns to the default text. Every other type is shown until something replaces it.
            if (currentType == RightTextType.OHTER_ERROR_TEXT ||
                currentType == RightTextType.FEATURE_FAIL_TEXT ||
                currentType == RightTextType.CONNECT_FAIL_TEXT)
            {
                Logger.Error($"PlanetsView UpdatetRightText currentType is ERROR",
               "UpdatetRightText");
                PeerChangeRightText(currentType, translateIdName);
            }
            else
            {
                UpdateRightText(updateRightTextInfo);
            }
        }

        /// <summary>
        /// Update right text
        /// </summary>
        /// <param name="updateRightTextInfo">A right text detail infomation saving</param>
        public void UpdateRightText(UpdateRightTextInfo updateRightTextInfo)
        {
            // Runs synchronously on the application's UI thread. Each display resets the tip
            // counter and stops the tip timer, so a text shown here cancels any pending revert.
            Logger.Debug("PlanetsView Enter to UpdateStatus Right Text", "UpdateRightText");
            if (updateRightTextInfo == null)
            {
                Logger.Error($"Planets ConnectRightTextSetting updateRightTextInfo is null", "UpdateRightText");
                return;
            }

            Logger.Debug($"PlanetsView rightType is : {updateRightTextInfo.rightType}",
                "UpdateRightText");

            Application.Current.Dispatcher.Invoke(() =>
            {
                controlTipChangeTime = 0;
                rightTextTipTimer.Stop();
                rightTextTipTimer.IsEnabled = false;

                // The label is found by name inside ExplainLabel; if it cannot be found, nothing
                // is displayed.
                TextBlock textBlock = (TextBlock)ExplainLabel.FindName("RightLabelText");
                if (textBlock == null)
                {
                    return;
                }

                // A null name list means a single-name template: {0} receives curDevName.
                // Templates with no placeholder show unchanged.
                if (updateRightTextInfo.otherCenterDevList == null)
                {
                    textBlock.Text = string.Format(updateRightTextInfo.translateText, updateRightTextInfo.curDevName);
                    return;
                }

                // Loading templates take the ready device names first and the current device last.
                // With one name, {0} gets that name and {1} gets curDevName. With three or more
                // names no branch matches and the label keeps its previous text.
                if (updateRightTextInfo.rightType == RightTextType.FEATUREING_TEXT)
                {
                    if (updateRightTextInfo.otherCenterDevList.Count <= 0)
                    {
                        textBlock.Text = updateRightTextInfo.translateText;
                    }
                    else if (updateRightTextInfo.otherCenterDevList.Count == 1)
                    {
                        textBlock.Text = string.Format(updateRightTextInfo.translateText, updateRightTextInfo.otherCenterDevList[0], updateRightTextInfo.curDevName);
                    }
                    else if (updateRightTextInfo.otherCenterDevList.Count == 2)
                    {
                        textBlock.Text = string.Format(updateRightTextInfo.translateText, updateRightTextInfo.otherCenterDevList[0], updateRightTextInfo.otherCenterDevList[1], updateRightTextInfo.curDevName);
                    }

                    Logger.Debug("PlanetsView FEATUREING_TEXT text:" + textBlock.Text, "UpdateRightText");
                }
                else
                {
                    string translateText = updateRightTextInfo.translateText;
                    Logger.Debug("PlanetsView DISABLING_TEXT text:" + translateText, "UpdateRightText");

                    // Choose translate text by deviceNameList count,withe '-'
                    if (updateRightTextInfo.rightType == RightTextType.DISABLING_TEXT)
                    {
                        // For disabling, a list of DUAL_DEVICE_FEATURE_NUM names shows the
                        // template unchanged. A list of TRI_FEATURE_DEVICE_NUM names uses only the
                        // second name and curDevName. Other counts fall through to the general
                        // path.
                        if (updateRightTextInfo.otherCenterDevList.Count == DUAL_DEVICE_FEATURE_NUM)
                        {
                            textBlock.Text = translateText;
                            Logger.Debug("PlanetsView DISABLING_TEXT DUAL_DEVICE_FEATURE_NUM text:" + textBlock.Text, "UpdateRightText");
                            return;
                        }

                        if (updateRightTextInfo.otherCenterDevList.Count == TRI_FEATURE_DEVICE_NUM)
                        {
                            textBlock.Text = string.Format(translateText, updateRightTextInfo.otherCenterDevList[1], updateRightTextInfo.curDevName);
                            Logger.Debug("PlanetsView DISABLING_TEXT TRI_FEATURE_DEVICE_NUM text:" + textBlock.Text, "UpdateRightText");
                            return;
                        }
                    }

                    Logger.Debug($"otherCenterDevList.Count:{updateRightTextInfo.otherCenterDevList.Count}text:{translateText}", "UpdateRightText");

                    // Choose translate text by deviceNameList count,withou '-'
                    if (updateRightTextInfo.otherCenterDevList.Count > 0)
                    {
                        // A string[] is passed as the params object[] argument itself, so {0},
                        // {1}, … take the names in list order. With an empty list the template is
                        // shown unchanged.
                        string[] ohterStr = new string[updateRightTextInfo.otherCenterDevList.Count];
                        int i = 0;
                        for (; i < updateRightTextInfo.otherCenterDevList.Count; i++)
                        {
                            Logger.Debug($"ohterList:{i}name:{updateRightTextInfo.otherCenterDevList[i]}", "UpdateRightText");
                            ohterStr[i] = updateRightTextInfo.otherCenterDevList[i];
                        }

                        translateText = string.Format(translateText, ohterStr);
                    }

                    Logger.Debug("PlanetsView otherCenterDevList text:" + translateText, "UpdateRightText");
                    textBlock.Text = translateText;
                }
            });
        }

        /// <summary>
        /// UiRight text controler transfinite current text to error text
        /// </summary>
        /// <param name="rightTextType">A current connect animation status</param>
        /// <param name="plantesPeerStatus">A current device name</param>
        public void PeerChangeRightText(RightTextType rightTextType, string plantesPeerStatus)
        {
            Logger.Debug("PlanetsView PeerChangeRightText start plantesPeerStatus:" + plantesPeerStatus, "PeerChangeRightText");
            // Runs on the UI thread. Nothing happens when the timer has not been created.
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (rightTextTipTimer != null)
                {
                    Logger.Debug("PlanetsView PeerChangeRightText rightTextTipTimer start", "PeerChangeRightText");
                    // Marking the view as showing an error makes ControlRightText refuse default
                    // and failure texts until StartRightTextStatus clears it.
                    viewRightTextType = RightTextType.OHTER_ERROR_TEXT;
                    UpdateRightTextInfo changeTextInfo = new UpdateRightTextInfo(rightTextType, plantesPeerStatus, null, "");
                    // UpdateRightText stops the timer and zeroes the counter, so the timer must be
                    // restarted after this call, not before.
                    UpdateRightText(changeTextInfo);
                    rightTextTipTimer.Stop();
                    controlTipChangeTime = 0;
                    rightTextTipTimer.Start();
                    rightTextTipTimer.IsEnabled = true;
                }
            });
        }

        /// <summary>
        /// Init right text infomation by no connedted device
        /// </summary>
        /// <param name="devName">Init TextRight detail</param>
        /// <returns>Return a right text detail information</returns>
        private UpdateRightTextInfo InitRightTextInfo(string devName)
        {
            UpdateRightTextInfo updateRightTextInfo = null;
            // The base description is the fallback for the default text when no device is ready or
            // loading.
            string translateIdName = provider.Document.SelectSingleNode("resources/string[@name='IDS_MCU_MDC_HYPER_TERMINAL_DESCRIPTION']").InnerText;
            List<string> spliceNameList = SplicingDeviceName();
            List<string> checkLoadingDev = CheckDevFeaturingName();
            Logger.Debug($"deviceNameList.Count: {spliceNameList.Count} checkLoadingDev：{checkLoadingDev.Count}",
                "InitRightTextInfo");
            // Ready devices are named only when none is loading. The name count selects the XPath
            // of the enabled template from enabledRightTextDictionary; for example, two ready
            // devices use the entry for key 2.
            if (spliceNameList.Count > 0 && checkLoadingDev.Count <= 0)
            {
                enabledRightTextDictionary.TryGetValue(spliceNameList.Count, out translateIdName);
                translateIdName = provider.Document.SelectSingleNode(translateIdName).InnerText;
                updateRightTextInfo = new UpdateRightTextInfo(RightTextType.FEATURE_ENABLED_TEXT, translateIdName, spliceNameList, "");
                return updateRightTextInfo;
            }

            // When any device is loading, the text comes from the loading builder. Because a
            // non-null list is passed, that builder shows PREPAREING_TEXT and returns null.
            if (checkLoadingDev.Count > 0)
            {
                return InitLoadingRightTextInfo(devName, checkLoadingDev);
            }

            return new UpdateRightTextInfo(RightTextType.DRAG_INIT_TEXT, translateIdName, null, "");
        }

        /// <summary>
        /// Splicing a loading text by current counts
        /// </summary>
        /// <param name="devName">A current device name</param>
        /// <param name="featuringNameList">A device list name whitch would be loadingDev</param>
        /// <returns>Return a right text detail information whitch would be replace old right text</returns>
        private UpdateRightTextInfo InitLoadingRightTextInfo(string devName, List<string> featuringNameList = null)
        {
            // An empty devName is filled from the first loading device, so when the list is
            // non-empty the check below always takes the preparing path.
            if (devName == string.Empty && featuringNameList != null && featuringNameList.Count > 0)
            {
                Logger.Debug($"featuringNameList Count:{featuringNameList.Count}", "InitLoadingRightTextInfo");
                devName = featuringNameList[0];
            }

            string text = string.Empty;
            List<string> spliceNameList = new List<string>();
            spliceNameList = SplicingDeviceName();

            // Only a null list, as from the FEATUREING_TEXT case in UpdatetRightText, or an empty
            // list with an empty devName, reaches the template path. There the ready-device count
            // selects the loading template.
            if (devName != string.Empty && featuringNameList != null)
            {
                UpdatetRightText(RightTextType.PREPAREING_TEXT, "", "");
                return null;
            }
            else
            {
                enablingRighTexttDictionary.TryGetValue(spliceNameList.Count, out text);
                text = provider.Document.SelectSingleNode(text).InnerText;
                return new UpdateRightTextInfo(RightTextType.FEATUREING_TEXT, text, spliceNameList, devName);
            }
        }

        /// <summary>
        /// 获取拆除过程中的右侧文案
        /// </summary>
        /// <returns>一个文案参数</returns>
        private UpdateRightTextInfo DisablingTextInfo()
        {
            // Disconnecting and Failed devices both count as being disabled, using the same trust
            // and location filter as the other lookups.
            List<PlanetVM> disablingDevList = PlanetsSetVM.GetInstance().planetsDevList
                .FindAll(p => (p.superDevInfo.ConnectStatus == DeviceStateW.Disconnecting || p.superDevInfo.ConnectStatus == DeviceStateW.Failed) &&
                p.superDevInfo.IsTrust && p.superDevInfo.Location);
            Logger.Debug(string.Format("[PlanetsView]Init disablingDevList count:{0}",
                disablingDevList.Count), "DisablingTextInfo");
            List<PlanetVM> enabledDevList = PlanetsSetVM.GetInstance()
                .planetsDevList.FindAll(p => (p.superDevInfo.ConnectStatus == DeviceStateW.Ready)
                && (p.superDevInfo.IsTrust && p.superDevInfo.Location));
            Logger.Debug(string.Format("[PlanetsView] enabledDevList count:{0}",
                enabledDevList.Count), "DisablingTextInfo");
            // Finds the first device with unloading in progress and, below, the first with loading
            // in progress. Both are only used as presence checks, apart from logging their names.
            PlanetVM offConnectingDev = PlanetsSetVM.GetInstance()
                .planetsDevList.FirstOrDefault(t => t.unloadingBackWork.IsEnabled);
            if (offConnectingDev == null)
            {
                Logger.Warn("[PlanetsView]this offConnectingDev is null", "DisablingTextInfo");
            }

            PlanetVM statusIsIngDev = PlanetsSetVM.GetInstance()
                .planetsDevList.FirstOrDefault(t => t.loadingBackWork.IsEnabled);
            if (statusIsIngDev == null)
            {
                Logger.Warn("[PlanetsView]this statusIsIngDev is null", "DisablingTextInfo");
            }

            // While a device is unloading and any device is ready, the first ready device is put
            // at the front. For example, two disconnecting devices plus one ready device give a
            // list of three names, with the ready one first.
            if (enabledDevList.Count > 0 && offConnectingDev != null)
            {
                disablingDevList.Insert(0, enabledDevList.FirstOrDefault());
            }

            Logger.Debug(string.Format("[PlanetsView]Changed disablingDevList count:{0}",
                disablingDevList.Count), "DisablingTextInfo");

            /**目前需要拆除若干个设备时对应特性名称集合*/
            List<string> disablingTextNameList = new List<string>();

            /**目前需要拆除若干个设备时对应特性文本*/
            string text = string.Empty;
            for (int i = 0; i < disablingDevList.Count; i++)
            {
                disablingTextNameList.Add(disablingDevList[i].superDevInfo.DeviceName);
            }

            // The list length selects the XPath of the disabling template from
            // disablingRightTextDictionary.
            disablingRightTextDictionary.TryGetValue(disablingDevList.Count, out text);

            /**根据特性个数对应拆除文本赋值到文案提示区*/
            text = provider.Document.SelectSingleNode(text).InnerText;
            // When one device is unloading and another is loading at the same time, the preparing
            // text is shown instead and null is returned. The template lookup above still happens
            // first.
            if (offConnectingDev != null && statusIsIngDev != null)
            {
                Logger.Debug("[PlanetsView] Occupy scene offConnectingDev DeviceName:" +
                    offConnectingDev.superDevInfo.DeviceName + ",statusIsIngDev DeviceName:" +
                    statusIsIngDev.superDevInfo.DeviceName, "DisablingTextInfo");
                UpdatetRightText(RightTextType.PREPAREING_TEXT, "", "");
                return null;
            }

            return new UpdateRightTextInfo(RightTextType.DISABLING_TEXT, text, disablingTextNameList, "");
        }
    }
}
