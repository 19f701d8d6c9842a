/*
 * Keeps one shared controller that decides when device discovery runs. It starts discovery through
 * SuperDevDataExchange.GetInstance.StartFindDev and stops it when a timer runs out or when no
 * window is left visible. RefreshRef records whether the main window and the planets view are
 * shown and turns that into referenceCount, which OpenDevFind requires to be above zero. Two
 * DispatcherTimers each call CloseDevFind when they tick and then stop: the main one fixed at 10
 * minutes and a deputy one of 1 or 10 minutes. ClickResetTimer starts or restarts both, and every
 * write to DevFindIsOpen raises DevFindAbilityChanged with the new value.
 */
using System;
using System.Windows.Threading;
using BelvaRel.Util;
using System.Collections.Generic;

namespace EltaVel.ViewModels
{
    /// <summary>
    /// DevFind显隐的管理
    /// </summary>
    public class DevFindManager
    {
        /// <summary>
        /// Created when the class is first used and handed out by GetInstance, so all callers that
        /// go through GetInstance share the flags, timers and referenceCount below.
        /// </summary>
        private static DevFindManager instance = new DevFindManager();
        public delegate void OnDevFindEventHandler(bool state);
        /// <summary>
        /// Raised with the current DevFindIsOpen value on every assignment to it, including
        /// assignments that leave the value unchanged.
        /// </summary>
        public event OnDevFindEventHandler DevFindAbilityChanged;

        private bool devFindIsOpen = false;

        public bool DevFindIsOpen
        {

            get => devFindIsOpen;

            set
            {
                devFindIsOpen = value;
                OnDevFindChanged();
            }
        }

        private bool controlPlanetsOpen = false;

        public bool ControlPlanetsOpen
        {
            get => controlPlanetsOpen;

            // Setting this reports the planets view to RefreshRef under the key "planets". Hiding
            // it while the main window is also hidden therefore stops discovery and both timers.
            set
            {
                controlPlanetsOpen = value;
                var keyValue = new KeyValuePair<string, bool>("planets", controlPlanetsOpen);
                this.RefreshRef(keyValue);
                Logger.Debug(string.Format("ControlPlanetsOpen changed: {0}", controlPlanetsOpen), "ControlPlanetsOpen");
            }
        }

        public static DevFindManager GetInstance()
        {
            return instance;
        }

        /// <summary>
        /// 计数器防止多个窗口同时关闭时，发生错关扫描动作
        /// </summary>
        private static int referenceCount = 0;

        /// <summary>
        /// dev find定时关闭控制
        /// </summary>
        #region
        public bool mainPageHasDev = false;
        /// <summary>
        /// The main timeout is 10 minutes once InitMainTimer has run, and its tick handler stops
        /// it, so it fires once per start.
        /// </summary>
        private DispatcherTimer mainFindDevTimer = new DispatcherTimer();
        
        private int devFindTime = 1;
        private readonly int mainFindTime = 10;
        private bool mainTimerStatus = false;
        public bool MainTimerStatus
        {
            get
            {
                return mainTimerStatus;
            }
            set
            {
                mainTimerStatus = value;
            }
        }

        private const int FIRST_FIND_TIME = 1;
        private const int SECOND_FIND_TIME = 10;

        /// <summary>
        /// The deputy timeout's minutes come from deputyFindTime: 1 by default, and 10 when the
        /// main page has devices or the planets view is shown.
        /// </summary>
        private DispatcherTimer deputyFindDevTimer = new DispatcherTimer();
        private int deputyFindTime = 1;
        private bool deputyTimerStatus = false;
        public bool DeputyTimerStatus
        {
            get
            {
                return deputyTimerStatus;
            }
            set
            {
                deputyTimerStatus = value;
            }
        }
        #endregion

        #region 主页事件定时器mainFindDevTimer,到设定时间触发MainTimerClose()
        /// <summary>
        /// 设置主页事件定时器时间，到时间自动退出扫描
        /// </summary>
        public void InitMainTimer()
        {
            Logger.Debug("FindDev Timer: InitMainTimer", "InitMainTimer");
            
            // Each call adds another MainTimerClose subscription to Tick.
            this.mainFindDevTimer.Tick += MainTimerClose;
            // The arguments are TimeSpan(days, hours, minutes, seconds), so this gives 10 minutes.
            this.mainFindDevTimer.Interval = new TimeSpan(0, 0, this.mainFindTime ,0);
        }

        public void StartMainvTimer()
        {
            Logger.Debug("FindDev Timer: MainTimer start", "StartMainvTimer");
            this.mainFindDevTimer.Start();
            // ClickResetTimer reads this flag to choose between restarting and starting the timer.
            mainTimerStatus = true;
        }

        /// <summary>
        /// 重置定时器防止mainpage退出了该定时器还能执行close
        /// </summary>
        public void ResetMainTimer()
        {
            Logger.Debug("FindDev Timer: MainTimer Reset to 10min", "ResetMainTimer");
            this.mainFindDevTimer.Interval = new TimeSpan(0, 0, this.mainFindTime, 0);
        }

        public void StopMainTimer()
        {
            Logger.Debug("FindDev Timer: StopMainTimer", "StopMainTimer");
            mainTimerStatus = false;
            mainFindDevTimer.Stop();
        }

        private void MainTimerClose(object sender, EventArgs e)
        {
            Logger.Debug("FindDev Timer: MainTimerClose", "MainTimerClose");
            // Stopping inside the tick makes the timer fire once, and clearing the status lets the
            // next ClickResetTimer start it again instead of resetting it.
            mainTimerStatus = false;
            this.mainFindDevTimer.Stop();
            this.CloseDevFind();
        }

        #endregion 主页事件定时器结束时间控制器

        #region 子页事件定时器deputyFindDevTimer,到设定时间触发DeputyTimerClose()
        /// <summary>
        /// 子页时间控制器
        /// </summary>
        public void InitDeputyTimer()
        {
            Logger.Debug("FindDev Timer: InitDeputyTimer", "InitDeputyTimer");
            this.deputyFindDevTimer.Tick += DeputyTimerClose;
            // Before StartDeputyTimer runs, the interval is 10 minutes if the main page has
            // devices or the planets view is visible; otherwise it keeps the current
            // deputyFindTime.
            if (mainPageHasDev || planetsVisableTemp)
            {
                this.deputyFindTime = SECOND_FIND_TIME;
            }
            this.deputyFindDevTimer.Interval = new TimeSpan(0, 0, this.deputyFindTime,0);
        }

        public void StartDeputyTimer()
        {
            Logger.Debug("FindDev Timer: DeputyTimer start", "StartDeputyTimer");
            // The first two branches give the same 10 minutes and differ only in the log. Example:
            // with no devices on the main page and the planets view hidden, this gives 1 minute,
            // so discovery closes after a minute unless the timer is reset.
            if (planetsVisableTemp)
            {
                Logger.Debug("FindDev Timer: controlPlanetsOpen", "StartDeputyTimer");
                this.deputyFindTime = SECOND_FIND_TIME;
            }
            else if (this.mainPageHasDev)
            {
                this.deputyFindTime = SECOND_FIND_TIME;
                Logger.Debug("FindDev Timer: mainPageHasDev", "StartDeputyTimer");
            }
            else
            {
                this.deputyFindTime = FIRST_FIND_TIME;
                Logger.Debug("FindDev Timer: mainPageHasNoDev", "StartDeputyTimer");
            }
            // The interval is worked out again on every start because mainPageHasDev and the
            // planets flag can change after InitDeputyTimer.
            this.deputyFindDevTimer.Interval = new TimeSpan(0, 0, this.deputyFindTime, 0);
            this.deputyFindDevTimer.Start();
            deputyTimerStatus = true;
            Logger.Debug(string.Format("FindDev Timer: DeputyTimer start time:{0}", this.deputyFindDevTimer.Interval), "StartDeputyTimer");
        }
        /// <summary>
        /// 重置定时器防止子窗口退出了该定时器还能执行close
        /// </summary>
        public void ResetDeputyTimer()
        {
            Logger.Debug("FindDev Timer: DeputyTimer Reset", "ResetDeputyTimer");
            // Stop followed by Start runs the countdown again from the full newly chosen interval.
            // deputyTimerStatus is left as it was.
            this.deputyFindDevTimer.Stop();
            if (planetsVisableTemp)
            {
                Logger.Debug("FindDev Timer: controlPlanetsOpen", "ResetDeputyTimer");
                this.deputyFindTime = SECOND_FIND_TIME;
            }
            else if (this.mainPageHasDev)
            {
                this.deputyFindTime = SECOND_FIND_TIME;
                Logger.Debug("FindDev Timer: mainPageHasDev", "ResetDeputyTimer");
            }
            else
            {
                this.deputyFindTime = FIRST_FIND_TIME;
                Logger.Debug("FindDev Timer: mainPageHasNoDev", "ResetDeputyTimer");
            }
            Logger.Debug(string.Format("FindDev Timer: Resetime: {0}", deputyFindTime), "ResetDeputyTimer");
            this.deputyFindDevTimer.Interval = new TimeSpan(0, 0, this.deputyFindTime, 0);
            this.deputyFindDevTimer.Start();
        }

        public void StopDeputyTimer()
        {
            Logger.Debug("FindDev Timer: StopDeputyTimer", "StopDeputyTimer");
            deputyTimerStatus = false;
            deputyFindDevTimer.Stop();
        }
        private void DeputyTimerClose(object sender, EventArgs e)
        {
            Logger.Debug("FindDev Timer: DeputyTimerClose", "DeputyTimerClose");
            // Like MainTimerClose, this closes discovery without stopping the other timer.
            deputyTimerStatus = false;
            this.deputyFindDevTimer.Stop();
            this.CloseDevFind();
        }

        #endregion 子页事件定时器结束时间控制器

        /// <summary>
        /// Forwards to CloseDevFind with the EventHandler signature.
        /// </summary>
        private void SetClose(object sender, EventArgs e)
        {
            CloseDevFind();
        }

        /// <summary>
        /// These hold the last visibility reported to RefreshRef for the main window and the
        /// planets view; both start as hidden.
        /// </summary>
        private bool mainWindowVisableTemp = false;
        private bool planetsVisableTemp = false;

        /// <summary>
        /// 用于窗口状态引用计数
        /// </summary>
        /// <param name="keyValue">key是窗口的类型</param>
        public void RefreshRef(KeyValuePair<string, bool> keyValue)
        {
            KeyValuePair<string, bool> defaultKV = default(KeyValuePair<string, bool>);
            if (defaultKV.Equals(keyValue))
            {
                Logger.Warn("keyValue is null", "RefreshRef");
            }

            Logger.Debug(string.Format("keyValue key:{0}, Value:{1}", keyValue.Key, keyValue.Value), "RefreshRef");

            Logger.Debug(string.Format("Ref old status mainWindowVisibility:{0}, controlPlanetsOpen:{1}", mainWindowVisableTemp, planetsVisableTemp), "RefreshRef");
            // Only the keys "mainWindow" and "planets" update a flag. Any other key leaves both
            // flags as they are, but referenceCount is still worked out again below.
            if (keyValue.Key.Equals("mainWindow"))
            {
                mainWindowVisableTemp = keyValue.Value;
            }
            else if (keyValue.Key.Equals("planets"))
            {
                planetsVisableTemp = keyValue.Value;
            }
            Logger.Debug(string.Format("Ref new status mainWindowVisibility:{0}, controlPlanetsOpen:{1}", mainWindowVisableTemp, planetsVisableTemp), "RefreshRef");

            // referenceCount counts how many of the two views are visible: both gives 2, one gives
            // 1, none gives 0.
            if (mainWindowVisableTemp && planetsVisableTemp)
            {
                referenceCount = 2;
            }
            else if (!mainWindowVisableTemp && !planetsVisableTemp)
            {
                // With nothing visible, discovery is closed and both timers are stopped, so no
                // later tick fires. DevFindAbilityChanged is raised once by CloseDevFind and again
                // by the assignment below.
                referenceCount = 0;
                Logger.Debug("reference is :" + referenceCount, "RefreshRef");
                Logger.Debug("all window has been hide or close", "RefreshRef");
                CloseDevFind();
                this.DevFindIsOpen = false;
                this.StopMainTimer();
                this.StopDeputyTimer();
            }
            else
            {
                referenceCount = 1;
            }
        }
        /// <summary>
        /// 启动DMSoftBusNetwork搜索生态设备
        /// </summary>
        public void StartDMSoftBusNetwork()
        {
            Logger.Debug("DevFindManager Open SoftBus Dev Find", "StartDMSoftBusNetwork");
            // Starts the DM_SOFT_BUS_NETWORK search without checking referenceCount and leaves
            // DevFindIsOpen unchanged.
            SuperDevDataExchange.GetInstance.StartFindDev("DM_SOFT_BUS_NETWORK");
        }
        public void OpenDevFind()
        {
            // Discovery starts only while at least one view is visible. With referenceCount at 0
            // the call does nothing and DevFindIsOpen keeps its value.
            if (referenceCount > 0)
            {
                Logger.Debug("DevFindManager StartFind Dev", "OpenDevFind");
                SuperDevDataExchange.GetInstance.StartFindDev("FIND_NEW_DEVICE");
                DevFindIsOpen = true;
            }

        }
        public void CloseDevFind()
        {
            Logger.Debug("DevFindManager StopFind Dev", "CloseDevFind");
            // StopFindDev is skipped when discovery is already marked closed. DevFindIsOpen is
            // still assigned, so listeners are notified either way.
            if (DevFindIsOpen)
            {
                SuperDevDataExchange.GetInstance.StopFindDev();
            }
            DevFindIsOpen = false;
        }
        void OnDevFindChanged()
        {
            Logger.Debug("current dev status changed，devFind: " + DevFindIsOpen.ToString(), "OnDevFindChanged");
            DevFindAbilityChanged?.Invoke(DevFindIsOpen);
        }
        /// <summary>
        /// 点击搜索刷新定时器
        /// </summary>
        public void ClickResetTimer()
        {

            // Each timer is restarted if it is running and started otherwise. Example: a first
            // click with no devices and the planets view hidden starts the main timer at 10
            // minutes and the deputy at 1 minute, and whichever ticks first calls CloseDevFind.
            if (MainTimerStatus)
            {
                ResetMainTimer();
            }
            else
            {
                StartMainvTimer();
            }

            if(DeputyTimerStatus)
            {
                ResetDeputyTimer();
            }
            else
            {
                StartDeputyTimer();
            }
        }
    }
}
