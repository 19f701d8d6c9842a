/*
 * Keeps device discovery running only while at least one of two popup windows is visible, and ends
 * it after a period without user activity. RefreshRef records whether the main window and the
 * planets window are visible and turns that into a reference count of 0, 1 or 2. At 0 it stops
 * discovery and both timers. There are two DispatcherTimers: a fixed 10-minute main timer and a
 * deputy timer of 1 or 10 minutes. Each stops itself and ends discovery when it ticks, and
 * ClickResetTimer starts or restarts both on user activity. Every assignment to DevFindIsOpen
 * raises DevFindAbilityChanged, and GetInstance exposes one static instance.
 */
using System;
using System.Collections.Generic;
using System.Windows.Threading;
using VelveNia.Utils;
using VelveNia.ViewModels;

namespace VelveNia.Models
{
    class DevFindManager
    {
        #region event
        /// <summary>
        /// 挪车通知控制中心的事件
        /// </summary>
        public event OnDevFindEventHandler DevFindAbilityChanged;
        public delegate void OnDevFindEventHandler(bool state);

        #endregion

        #region singleton
        /// <summary>
        /// Created when the type is first used; GetInstance always returns this object.
        /// </summary>
        private static DevFindManager instance = new DevFindManager();
        public static DevFindManager GetInstance()
        {
            return DevFindManager.instance;
        }
        #endregion

        #region 成员变量

        /// <summary>
        /// This view model actually starts and stops the device search; this class only decides
        /// when.
        /// </summary>
        private SuperDevSetVM devList = SuperDevSetVM.GetInstance();
        
        // 用于记录挪车是否打开
        private bool devFindIsOpen = false;
        
        // 用于标记工控面板是打开状态
        private bool controlPlanetsOpen = false;
        
        // 用于记录挪车当前的引用个数
        private static int referenceCount = 0;

        // 用于标记主页面上是否存在可连接的超级设备
        public bool mainPageHasDev = false;
        
        // 搜索设备的时间，默认1分钟
        private int devFindTime = 1;

        // 用户界面的挪车搜索时间
        DispatcherTimer mainFindDevTimer = new DispatcherTimer();
        /// <summary>
        /// The value is in minutes: TimeSpan(0, 0, 10, 0) reads as days, hours, minutes, seconds,
        /// which gives a 10-minute timeout.
        /// </summary>
        readonly int mainFindTime = 10;

       
        // 用户工控的挪车搜索时间
        DispatcherTimer deputyFindDevTimer = new DispatcherTimer();
        /// <summary>
        /// Starts at 1 minute. InitDeputyTimer, StartDeputyTimer and ResetDeputyTimer overwrite it.
        /// </summary>
        int deputyFindTime = 1;

        // 主页面timer的状态
        private bool mainTimerStatus = false;
        /// <summary>
        /// Tracks whether the main timer is running; ClickResetTimer reads it to choose between
        /// reset and start.
        /// </summary>
        public bool MainTimerStatus { get => mainTimerStatus; set => mainTimerStatus = value; }

        // 副页面timer的状态
        private bool deputyTimerStatus = false;
        public bool DeputyTimerStatus { get => deputyTimerStatus; set => deputyTimerStatus = value; }
        
        // 主页面的弹窗是否可见
        private bool mainWindowVisableTemp = false;

        // 副界面的弹窗是否可见
        private bool planetsVisableTemp = false;
        #endregion

        #region 管理main上的挪车定时器

        /// <summary>
        /// StartDeputyTimer and ResetDeputyTimer choose FIRST_FIND_TIME when the planets window is
        /// hidden and mainPageHasDev is false, and SECOND_FIND_TIME otherwise.
        /// </summary>
        private const int FIRST_FIND_TIME = 1;
        private const int SECOND_FIND_TIME = 10;

        /// <summary>
        ///  进入用户页面后初始化十分钟后停用的定时器（调用初始化才会成功）
        /// </summary>
        public void InitMainTimer()
        {
            Logger.Debug("FindDev Timer: InitMainTimer", "InitMainTimer");
            // Each call adds the handler again, so calling this twice makes every tick run
            // MainTimerClose twice. Without any call, the timer ticks with no handler.
            mainFindDevTimer.Tick += new EventHandler(MainTimerClose);
            mainFindDevTimer.Interval = new TimeSpan(0, 0, mainFindTime, 0);
        }

        /// <summary>
        /// main页面的计时开始
        /// </summary>
        public void StartMainvTimer()
        {
            Logger.Debug("FindDev Timer: MainTimer start", "StartMainvTimer");
            // 启动计时器，
            mainFindDevTimer.Start();
            // Set after Start so that ClickResetTimer later takes the reset path instead of
            // starting the timer again.
            mainTimerStatus = true;
        }

        /// <summary>
        /// 恢复时间（每次发现设备后恢复计时）
        /// </summary>
        public void ResetMainTimer()
        {
            Logger.Debug("FindDev Timer: MainTimer Reset to 10min", "ResetMainTimer");
            // Only assigns the same 10-minute interval again; it neither starts nor stops the
            // timer.
            mainFindDevTimer.Interval = new TimeSpan(0, 0, mainFindTime, 0);
        }

        /// <summary>
        /// 停止计时器
        /// </summary>
        public void StopMainTimer()
        {
            Logger.Debug("FindDev Timer: StopMainTimer", "StopMainTimer");
            // Clears the flag so the next ClickResetTimer starts the timer again instead of
            // resetting it.
            mainTimerStatus = false;
            mainFindDevTimer.Stop();
        }

        private void MainTimerClose(object sender, EventArgs e)
        {
            Logger.Debug("FindDev Timer: MainTimerClose", "MainTimerClose");
            mainTimerStatus = false;
            // A DispatcherTimer repeats every interval, so it is stopped here to make the timeout
            // fire once. CloseDevFind then ends discovery and raises the change event.
            mainFindDevTimer.Stop();
            CloseDevFind();
        }

        #endregion

        #region 天际线副页面的挪车定时器

        /// <summary>
        /// 进入用户页面后初始化1分钟或10分钟后停用的定时器（调用初始化才会成功）
        /// </summary>
        public void InitDeputyTimer()
        {
            Logger.Debug("FindDev Timer: InitDeputyTimer", "InitDeputyTimer");
            // The same repeated-handler rule as InitMainTimer applies here.
            deputyFindDevTimer.Tick += new EventHandler(DeputyTimerClose);
            // 如果用户首页有可添加设备，或者打开了天际线界面，则挪车时间为10分钟，否则为1分钟
            if (mainPageHasDev || planetsVisableTemp)
            {
                // This only raises the value to 10 minutes. If neither condition holds,
                // deputyFindTime keeps whatever value it already had.
                deputyFindTime = SECOND_FIND_TIME;
            }
            deputyFindDevTimer.Interval = new TimeSpan(0, 0, deputyFindTime, 0);
        }

        /// <summary>
        /// 副页面的计时开始
        /// </summary>
        public void StartDeputyTimer()
        {
            // Planets visibility is checked first, but it and mainPageHasDev both lead to 10
            // minutes. The timeout drops to 1 minute only when neither holds.
            Logger.Debug("FindDev Timer: DeputyTimer start", "StartDeputyTimer");
            // 启动计时器，
            if (planetsVisableTemp)
            {
                Logger.Debug("FindDev Timer: controlPlanetsOpen", "StartDeputyTimer");
                deputyFindTime = SECOND_FIND_TIME;
            }
            else if (mainPageHasDev)
            {
                deputyFindTime = SECOND_FIND_TIME;
                Logger.Debug("FindDev Timer: mainPageHasDev", "StartDeputyTimer");
            }
            else
            {
                deputyFindTime = FIRST_FIND_TIME;
                Logger.Debug("FindDev Timer: mainPageHasNoDev", "StartDeputyTimer");
            }
            // Example: with the planets window hidden and mainPageHasDev false, this is
            // TimeSpan(0, 0, 1, 0), a 1-minute timeout.
            deputyFindDevTimer.Interval = new TimeSpan(0, 0, deputyFindTime, 0);
            deputyFindDevTimer.Start();
            deputyTimerStatus = true;
            Logger.Debug($"FindDev Timer: DeputyTimer start time:{deputyFindDevTimer.Interval}", "StartDeputyTimer");

        }

        /// <summary>
        /// 恢复时间（每次发现设备后恢复计时）
        /// </summary>
        public void ResetDeputyTimer()
        {
            Logger.Debug("FindDev Timer: DeputyTimer Reset", "ResetDeputyTimer");
            // The timer is stopped before the interval changes and started again afterwards, so
            // the countdown restarts from zero with the newly chosen timeout.
            deputyFindDevTimer.Stop();
            // 如果用户首页有可添加设备
            if (planetsVisableTemp)
            {
                Logger.Debug("FindDev Timer: controlPlanetsOpen", "ResetDeputyTimer");
                deputyFindTime = SECOND_FIND_TIME;
            }
            else if (mainPageHasDev)
            {
                deputyFindTime = SECOND_FIND_TIME;
                Logger.Debug("FindDev Timer: mainPageHasDev", "ResetDeputyTimer");
            }
            else
            {
                deputyFindTime = FIRST_FIND_TIME;
                Logger.Debug("FindDev Timer: mainPageHasNoDev", "ResetDeputyTimer");
            }
            Logger.Debug($"FindDev Timer: Resetime: {deputyFindTime}", "ResetDeputyTimer");
            deputyFindDevTimer.Interval = new TimeSpan(0, 0, deputyFindTime, 0);
            // ClickResetTimer calls this only when deputyTimerStatus is already true; the flag is
            // not changed here.
            deputyFindDevTimer.Start();
        }

        /// <summary>
        /// 停止计时器
        /// </summary>
        public void StopDeputyTimer()
        {
            Logger.Debug("FindDev Timer: StopDeputyTimer", "StopDeputyTimer");
            deputyTimerStatus = false;
            deputyFindDevTimer.Stop();

        }

        private void DeputyTimerClose(object sender, EventArgs e)
        {
            Logger.Debug("FindDev Timer: DeputyTimerClose", "DeputyTimerClose");
            deputyTimerStatus = false;
            // Stopped here so the timeout fires once, the same way as in MainTimerClose.
            deputyFindDevTimer.Stop();
            CloseDevFind();
        }


        #endregion


        #region 外部方法
        /// <summary>
        /// 页面初始化时更新引用状态
        /// </summary>
        /// <param name="dic"></param>
        public void RefreshRef(Dictionary<string, bool> dic)
        {
            // Only keys present in dic update state. A missing key keeps that window's last
            // recorded visibility, so a caller can report one window at a time.
            Logger.Debug($"dic count: {dic.Count}", "RefreshRef");
            // 如果打开的window是主弹窗
            bool isMainWindow = dic.ContainsKey("mainWindow");
            // 如果打开的window是副弹窗
            bool isPlanetsWindow = dic.ContainsKey("planets");
            
            // 打开的特定弹窗
            if (isMainWindow)
            {
                Logger.Debug($"dic is MainWindow", "RefreshRef");
                mainWindowVisableTemp =  dic["mainWindow"];
            }
            if (isPlanetsWindow)
            {
                Logger.Debug($"dic is planets", "RefreshRef");
                planetsVisableTemp = dic["planets"];
            }
            
            Logger.Debug($"Ref status mainWindowVisibility: {mainWindowVisableTemp}, controlPlanetsOpen: {planetsVisableTemp}", "RefreshRef");
            
            // Example: main visible and planets hidden gives a count of 1. Hiding main as well
            // gives 0 and stops everything; showing both gives 2.
            if (mainWindowVisableTemp && planetsVisableTemp)
            {
                // 两个弹窗都处于开启状态
                referenceCount = 2;
            } 
            else if (!mainWindowVisableTemp && !planetsVisableTemp)
            {
                // 关闭客户端
                // 所有界面全部隐藏或者关闭
                referenceCount = 0;              
                Logger.Debug("reference is :"+ referenceCount,"RefreshRef");
                Logger.Debug("all window has been hide or close", "RefreshRef");

                // 停止挪车
                devList.StopFindDev();
                // The setter raises DevFindAbilityChanged with false here even if discovery was
                // already off.
                DevFindIsOpen = false;

                // 初始化两个挪车定时器
                StopMainTimer();
                StopDeputyTimer();
            }
            else
            {
                // 只有单个弹窗处于关闭状态
                referenceCount = 1;
            }
        }

        /// <summary>
        /// 打开挪车
        /// </summary>
        public void OpenDevFind()
        {
            // With no visible window the request is ignored, and no event is raised.
            if (referenceCount > 0)
            {
                devList.StartFindDev("FIND_NEW_DEVICE");
                DevFindIsOpen = true;
            }
            
        }

        public void CloseDevFind()
        {
            // Unlike OpenDevFind, this ignores the reference count, so the timers and other
            // callers can always end discovery.
            devList.StopFindDev();
            DevFindIsOpen = false;
        }
        #endregion



        #region 属性
        /// <summary>
        /// 当前是否属于打开挪车资源的状态
        /// </summary>
        public bool DevFindIsOpen
        {
            get { return devFindIsOpen; }
            // Raises the change event on every assignment, including when the value is unchanged.
            set { devFindIsOpen = value; OnDevFindChanged(); }
        }

        /// <summary>
        /// 控制中心是否打开
        /// </summary>
        public bool ControlPlanetsOpen
        {
            get { return controlPlanetsOpen; }
            set
            {
                // Only the planets key is sent, so RefreshRef keeps the main window's last
                // visibility and computes the count from both.
                controlPlanetsOpen = value;
                // 打开的特定弹窗
                Dictionary<string, bool> d = new Dictionary<string, bool>
                    {
                        {"planets", controlPlanetsOpen},
                    };
                RefreshRef(d);
                Logger.Debug($"ControlPlanetsOpen changed: {controlPlanetsOpen}", "ControlPlanetsOpen");
            }

        }
        #endregion

        /// <summary>
        /// 用户进行操作，重置计时器
        /// </summary>
        public void ClickResetTimer()
        {
            // Each timer is started if idle or reset if running. Any user action therefore extends
            // the main 10-minute timeout and recomputes the deputy timeout.
            if (MainTimerStatus)
            {
                ResetMainTimer();
            }
            else
            {
                StartMainvTimer();
            }
            if (DeputyTimerStatus)
            {
                ResetDeputyTimer();
            }
            else
            {
                StartDeputyTimer();
            }
        }


        
        /// <summary>
        /// Event-handler-shaped wrapper around CloseDevFind.
        /// </summary>
        private void SetClose(object sender, EventArgs e)
        {
            // 关闭挪车
            CloseDevFind();
        }


        #region 私有方法

        /// <summary>
        /// 当前挪车状态发生变化
        /// </summary>
        private void OnDevFindChanged()
        {
            Logger.Debug("current dev status changed，devFind: " + DevFindIsOpen, "OnDevFindChanged");
            // Handlers run synchronously on the setter's thread; with no subscribers, the
            // null-conditional call does nothing.
            DevFindAbilityChanged?.Invoke(DevFindIsOpen);
        }
        #endregion

    }

}
