/*
 * Keeps the app-wide list of discovered devices (DevList) and the trusted, MDC-capable subset
 * shown as super devices (SuperDevList), and both hold the same SuperDevVM instances. The device
 * manager wrapper drives them through its discovery, loss, connection-state and feature-state
 * events, which Start subscribes after SetParent has supplied the window. Each handler logs on the
 * caller's thread, then queues its list work on the window dispatcher. CurrentConnDev follows the
 * one connected device through UpdateCurrentConnDev and DeleteCurrentConnDev. After a change,
 * handlers call window.messageSender, which Start points at OnMsgChangeVM to run the updatePlanets
 * callback, and then raise CurrentDevChanged.
 */
using VelveNia.Common;
using VelveNia.Utils;
using VelveNia.Views.PlanetsControls;
using VelveNia.Views;
using System;
using DevFindManager = EltaVel.ViewModels.DevFindManager;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using VelveNia.Models;
using System.Runtime.CompilerServices;
using System.Windows.Media.Animation;
using HwMdcClientW;

namespace VelveNia.ViewModels
{
    public class SuperDevSetVM : INotifyPropertyChanged
    {
        /// <summary>
        /// The device currently tracked as connected; it is assigned only through the
        /// CurrentConnDev property so that OnConnDevChanged fires.
        /// </summary>
        private SuperDevVM currentConnDev;
        public delegate void OnCurrentDevEventHandler();
        public delegate void OnCurrentDevPlanetsEventHandler(string devId);

        /// <summary>
        /// Callbacks supplied by the views; every call site in this class checks for null first, so
        /// an unset callback is simply skipped.
        /// </summary>
        public UpdatePlanets updatePlanets;
        public UpdateDevName updateDevName;
        public SyncCloseAnimation syncCloseAnimation;
        public SyncConnectFailMsgTime syncWaitFailMsgTime;
        public SyncFeaturetFailMsgTime syncFeatureWaitFailMsgTime;
        public SyncStartAnimation syncStartAnimation;

        /// <summary>
        /// Set by Start. hwMdcDevMgrWraper is created from the client only while it is still null,
        /// so a later Start reuses the first manager.
        /// </summary>
        public HwMdcClientWraper hwMdcClientWraper;
        public HwMdcDevMgrWraper hwMdcDevMgrWraper;
        /// <summary>
        /// Set through SetParent. The four device event handlers return early while it is null, but
        /// Start and UpdateButtonStatus use it without a check, so SetParent must come first.
        /// </summary>
        public MainWindow window;

        public event PropertyChangedEventHandler PropertyChanged;
        public event Action<SuperDevVM> OnConnDevChanged;
        public event Action<SuperDevVM> OnConnDevNameChanged;
        /// <summary>
        /// Raised with the card and the error code whenever that card's BussinessError fires;
        /// OnDevFind wires this up for each new card.
        /// </summary>
        public event Action<SuperDevVM, int> OnDevBussinessError;
        /// <summary>
        /// Raised through OnCurrentDevChanged after the device event handlers have done their work.
        /// </summary>
        public event OnCurrentDevEventHandler CurrentDevChanged;
        public event OnCurrentDevPlanetsEventHandler CurrentDevPlanetsChanged;

        /// <summary>
        /// Both stay null until assigned through DevList and SuperDevList. The handlers and the
        /// count properties dereference them, so they must be assigned before device events arrive.
        /// </summary>
        private SuperDevVMCollection devList = null;
        private SuperDevVMCollection superDevList = null;

        /// <summary>
        /// Click lock: an empty currentClickDevId means no card holds the lock. While
        /// UpdateOtherDevClickState holds an id, it keeps currentClickState false.
        /// </summary>
        private bool currentClickState = false;
        private String currentClickDevId = "";
        /// <summary>
        /// Created eagerly, and the constructor is private, so GetInstance returns this one object.
        /// </summary>
        private static SuperDevSetVM instance = new SuperDevSetVM();


        private SuperDevSetVM()
        {
        }

        /// <summary>
        /// Forwards to the view's close-animation callback, and does nothing until the view sets
        /// syncCloseAnimation.
        /// </summary>
        public void SyncPlanetsCloseAnimation(string devId)
        {
            if (null == syncCloseAnimation)
            {
                return;
            }
            Logger.Debug("Planets SyncPlanetsStartAnimation devId:" + devId, "SyncPlanetsCloseAnimation");
            syncCloseAnimation(devId);
        }

        public void SyncPlanetsStartAnimation(string devId)
        {
            if (null == syncStartAnimation)
            {
                return;
            }
            Logger.Debug("Planets SyncPlanetsStartAnimation devId:" + devId, "SyncPlanetsStartAnimation");
            syncStartAnimation(devId);
        }

        /// <summary>
        /// Rejects a null or empty device id with an error log before forwarding; the other Sync
        /// methods forward without checking.
        /// </summary>
        public void SyncFailWaitTime(string devId)
        {
            if (devId == null || devId == string.Empty)
            {
                Logger.Error("Planets SyncWaitTime devId is null", "SyncFailWaitTime");
                return;
            }
            if (null == syncWaitFailMsgTime)
            {
                return;
            }
            syncWaitFailMsgTime(devId);
        }
        public void SyncFeatureFailWaitTime()
        {
            if (null == syncFeatureWaitFailMsgTime)
            {
                return;
            }
            syncFeatureWaitFailMsgTime();
        }

        /// <summary>
        /// Target of window.messageSender, set in Start. It runs the updatePlanets refresh and logs
        /// any exception instead of rethrowing it, so the dispatcher work that called it carries
        /// on.
        /// </summary>
        private void OnMsgChangeVM()
        {
            try
            {
                if (null == updatePlanets)
                {
                    return;
                }
                updatePlanets();
            }
            catch (Exception e)
            {
                Logger.Debug("e:" + e.ToString(), "OnMsgChangeVM");
            }
        }

        public static SuperDevSetVM GetInstance()
        {
            return instance;
        }

        protected internal virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public SuperDevVMCollection DevList
        {
            set
            {
                devList = value;
                OnPropertyChanged("DevList");
            }
            get
            {
                return devList;
            }
        }

        public SuperDevVMCollection SuperDevList
        {
            set
            {
                superDevList = value;
                OnPropertyChanged("SuperDevList");
            }
            get
            {
                return superDevList;
            }
        }

        /// <summary>
        /// Reads the backing field directly, so DevList must have been assigned before this is
        /// used.
        /// </summary>
        public int GetDevListCount
        {
            get
            {
                return devList.Count;
            }
        }

        public int GetSurperListCount
        {
            get
            {
                return superDevList.Count;
            }
        }

        public SuperDevVM CurrentConnDev
        {
            get
            {
                return currentConnDev;
            }

            set
            {
                // Raises OnConnDevChanged on every assignment, even when the value is unchanged;
                // UpdateCurrentConnDev avoids reassigning a device that is already current.
                currentConnDev = value;
                OnConnDevChanged?.Invoke(currentConnDev);
            }
        }

        /// <summary>
        /// Empty string means no card holds the click lock; see UpdateOtherDevClickState.
        /// </summary>
        public string CurrentClickDevId
        {
            get
            {
                return currentClickDevId;
            }

            set
            {
                currentClickDevId = value;
            }
        }

        public bool CurrentClickState
        {
            get
            {
                return currentClickState;
            }

            set
            {
                currentClickState = value;
            }
        }


        /// <summary>
        /// Must run before Start, which writes window.messageSender.
        /// </summary>
        public void SetParent(MainWindow value)
        {
            window = value;
        }

        /// <summary>
        /// Raises OnConnDevNameChanged only when the reported device's id matches the current
        /// connected device; any other device is ignored.
        /// </summary>
        public void UpdateCardList(MdcDeviceW mdcDeviceW)
        {
            if (mdcDeviceW == null)
            {
                Logger.Error("mdcDeviceW is null", "UpdateCardList");
                return;
            }
            if (null != CurrentConnDev && CurrentConnDev.DevId == mdcDeviceW.GetDevBaseInfo().GetDevId())
            {
                OnConnDevNameChanged?.Invoke(CurrentConnDev);
            }
        }

        /// <summary>
        /// Called for every discovery report, including repeat reports for devices already listed.
        /// A known id only refreshes its existing card. An unknown id gets a new card in DevList,
        /// and also in SuperDevList if it qualifies.
        /// </summary>
        public void OnDevFind(MdcDeviceW mdcDeviceW)
        {
            if(null == window )
            {
                return;
            }
            if (mdcDeviceW == null)
            {
                return;
            }

            string debugLog = "[SuperDevSetVM] Recv dev, type:" + mdcDeviceW.GetDevBaseInfo().GetDevType() +
                "; Id:" + mdcDeviceW.GetDevBaseInfo().GetDevId() + "; Name:" + mdcDeviceW.GetDevBaseInfo().GetDevName() +
                "; Connstate:" + mdcDeviceW.GetConnState();
           
            // Builds one debug line that lists each supported feature by index and, when the
            // feature map has an entry for it, that feature's state.
            if (mdcDeviceW.GetSupportFeatures() != null)
            {
                for (int i = 0; i < mdcDeviceW.GetSupportFeatures().Count(); i++)
                {
                    debugLog = debugLog + "; feature:" + i + " " + mdcDeviceW.GetSupportFeatures()[i];
                    if (mdcDeviceW.GetFeatureInfoMap().ContainsKey(mdcDeviceW.GetSupportFeatures()[i]))
                    {
                        debugLog = debugLog + "; feature state:" + mdcDeviceW.GetFeatureInfoMap()[mdcDeviceW.GetSupportFeatures()[i]].GetFeatureState();

                    }
                }
            }            
            Logger.Debug(debugLog, "OnDevFind");            

            // InvokeAsync does not wait, so this method returns before any list is touched.
            window.Dispatcher.InvokeAsync(() =>
            {
                // Update current dev info
                if (IsUpdateDeviceInfo(mdcDeviceW))
                {
                    // IsUpdateDeviceInfo has already refreshed the existing card and its
                    // super-list membership. This branch only pushes the change to the views and
                    // returns, so no duplicate card is added.
                    Logger.Warn("Update current dev info.", "OnDevFind");

                    window.messageSender?.Invoke();
                    UpdateCardList(mdcDeviceW);
                    updateDevName?.Invoke();
                    OnCurrentDevChanged();
                    return;
                }

                // The factory returns null for device types it does not handle; that case is only
                // logged below.
                SuperDevVM dev = SuperDevVMFactory.Create(mdcDeviceW);
                if (dev != null)
                {
                    // While another card holds the click lock, the new card starts with
                    // CurrentClickState (false under the lock), so it cannot be clicked until the
                    // lock is released.
                    if (CurrentClickDevId != "")
                    {
                        dev.EnableClickFlag = CurrentClickState;
                        dev.EnableFlag = CurrentClickState;
                    }
                    // 注册错误事件
                    dev.BussinessError += (int errCode) => {
                        // The closure captures dev, so each error is reported together with the
                        // card that raised it.
                        OnDevBussinessError?.Invoke(dev, errCode);
                    };

                    DevList.Add(dev);

                    // Makes the new card current if the device was already reported as CONNECTED.
                    UpdateCurrentConnDev(dev);

                    DataReporter.ScanDevice(dev.DeviceType.ToString(), dev.DevTrustState.ToString(), dev.VersionCapability.ToString());
                    Logger.Debug(string.Format("DevName:{0}, DevId:{1}, DevTrustStateW:{2}, VersionCapability:{3}", dev.DevName, dev.DevId, dev.DevTrustState, dev.VersionCapability), "OnDevFind");

                    // Uses the same rule as ConnectStateChangedDevTrustState: trust state TRUST or
                    // HALF_TRUSTED, and capability CAPABILITY_FOR_MDC or CAPABILITY_UNKNOW. For
                    // example, a TRUST device with CAPABILITY_UNKNOW becomes a super device, while
                    // an UNTRUSTED one stays only in DevList and is reported as a non-super
                    // device.
                    if ((dev.DevTrustState == DevTrustStateW.TRUST ||
                       dev.DevTrustState == DevTrustStateW.HALF_TRUSTED) &&
                       (dev.VersionCapability == VersionCapabilityInfoW.CAPABILITY_FOR_MDC || dev.VersionCapability == VersionCapabilityInfoW.CAPABILITY_UNKNOW))
                    {
                        window.SwitchSuperDevMainPage();
                        SuperDevList.Add(dev);
                        Logger.Debug("SuperDevList size is: " + SuperDevList.Count, "OnDevFind");
                        // Recording CONNECTING as the last reported state lets a later CONNECTED
                        // report in OnDevConnStateChanged see the difference and close this
                        // animation.
                        if (dev.ConnStatus == DevConnStateW.CONNECTING)
                        {
                            Logger.Debug("connecting.. find dev first time, need open animation.", "OnDevFind");
                            dev.ConnectReportState = DevConnStateW.CONNECTING; // 为了设备恢复上报时显示连接动画
                            dev.OpenEnableAnimation();
                        }
                        // Only the first super device after the list was empty resets the
                        // DevFindManager timer and refreshes the local status; OnDevLost clears
                        // the flag again when the list empties.
                        if (!DevFindManager.GetInstance().mainPageHasDev)
                        {
                            DevFindManager.GetInstance().mainPageHasDev = true;
                            Logger.Debug("add dev, reset clock 10min", "OnDevFind");
                            DevFindManager.GetInstance().ResetDeputyTimer();
                            window.UpdateLocalStatus();
                        }
                        updateDevName?.Invoke();
                        DataReporter.ScanSuperDevice(dev.DeviceType.ToString(), dev.DevTrustState.ToString(), dev.VersionCapability.ToString());
                    }
                    else
                    {
                        DataReporter.ScanUnSpuerDevice(dev.DeviceType.ToString(), dev.DevTrustState.ToString(), dev.VersionCapability.ToString());
                    }
                }
                else
                {
                    Logger.Error("Create device viewmodel failed.", "OnDevFind");
                }
                // Runs after both a created and a failed card, but not on the update path, which
                // made its own call and returned.
                window.messageSender?.Invoke();
            });
            // Raised on the calling thread right after queuing, so it can fire before the queued
            // list update has run.
            OnCurrentDevChanged();
        }

        /// <summary>
        /// Removes every entry with this id from both lists on the dispatcher. Cards are dropped as
        /// current device and their animation is closed; super entries get DevLost.
        /// </summary>
        public void OnDevLost(String DevId)
        {
            if (null == window)
            {
                return;
            }
            Logger.Debug("OnDevLost DevId: " + DevId, "OnDevLost");

            window.Dispatcher.InvokeAsync(() =>
            {
                // ToList takes a snapshot so entries can be removed from DevList while looping
                // over them.
                List<SuperDevVM> result = DevList.Where(p => p.DevId == DevId).ToList();
                foreach (SuperDevVM i in result)
                {
                    // 名片卡消失
                    DeleteCurrentConnDev(i);
                    i.CloseAnimation();
                    DevList.Remove(i);
                }

                List<SuperDevVM> superResult = SuperDevList.Where(p => p.DevId == DevId).ToList();
                foreach (SuperDevVM i in superResult)
                {
                    i.DevLost();
                    SuperDevList.Remove(i);
                }
                // When the last super device is gone, the window returns to the search page and
                // mainPageHasDev is cleared, so the next super device found resets the timer
                // again. Here the timer is reset only while the planets view is closed.
                if (SuperDevList.Count == 0)
                {
                    window.RevertAnimation();
                    window.SwitchSuperDevSearchPage();
                    DevFindManager.GetInstance().mainPageHasDev = false;
                    Logger.Debug("all dev has been removed, reset close time 1 or 10 min", "OnDevLost");

                    if (!DevFindManager.GetInstance().ControlPlanetsOpen)
                    {
                        Logger.Debug("planet is not open, reset time 1", "OnDevLost");
                        DevFindManager.GetInstance().ResetDeputyTimer();
                    }
                    window.RefreshLocalStatus();
                }
                window.messageSender?.Invoke();
                OnCurrentDevChanged();
            });
        }
        

        /// <summary>
        /// Applies one connection-state report to the matching cards, their super-list membership,
        /// the list order and CurrentConnDev, all inside one dispatcher call.
        /// </summary>
        public void OnDevConnStateChanged(String devId, DevConnStateW devConnStateW)
        {
            if (null == window)
            {
                return;
            }
            Logger.Debug(string.Format("OnDevConnStateChanged, devId:{0}, devConnStateW:{1}", devId, devConnStateW), "OnDevConnStateChanged");
          
            window.Dispatcher.InvokeAsync(() =>
            {
                List<SuperDevVM> result = DevList.Where(p => p.DevId == devId).ToList();
                Logger.Debug(string.Format("DevList count:{0}, result count:{1}", DevList.Count, result.Count), "OnDevConnStateChanged");
                foreach(SuperDevVM item in result)
                {
                    // 更新卡片连接状态
                    item.SetConnectStatus(devConnStateW);
                    // Re-evaluates super-list membership from the card's current trust state and
                    // capability on every report.
                    ConnectStateChangedDevTrustState(item, devId);
                    // ConnectReportState holds the last state that drove an animation. Example:
                    // CONNECTING opens the enable animation. A following CONNECTED differs from
                    // CONNECTING, so the else branch clears PrepareConnect and closes the
                    // animation. A repeated CONNECTED matches the stored state and leaves things
                    // alone.
                    if(devConnStateW == DevConnStateW.CONNECTING)
                    {
                        Logger.Debug("connecting open connect animation", "OnDevConnStateChanged");
                        item.ConnectReportState = devConnStateW;
                        item.OpenEnableAnimation();
                    }
                    else if(devConnStateW == DevConnStateW.DISCONNECTING)
                    {
                        item.ConnectReportState = devConnStateW;
                        Logger.Debug("connecting open disconnect animation", "OnDevConnStateChanged");
                        item.OpenDisableAnimation();
                    }
                    else
                    {
                        if (item.ConnectReportState != devConnStateW)
                        {
                            Logger.Debug("disconnecting close animation", "OnDevConnStateChanged");
                            item.PrepareConnect = false;
                            item.CloseAnimation();
                        }
                        item.ConnectReportState = devConnStateW;
                    }   
                    item.ConnStatus = devConnStateW;
                }

                Logger.Debug(string.Format("SuperDevList count:{0}", SuperDevList.Count), "OnDevConnStateChanged");
                // 更新顶部名片条 连接状态
                SuperDevVM connSuerpItem = SuperDevList.FirstOrDefault(p => p.DevId == devId);
                if(null != connSuerpItem)
                {
                    Logger.Warn("find this dev in superdevlist:" + devId, "OnDevConnStateChanged");
                    // CONNECTED or CONNECTING moves the device to the front of SuperDevList; other
                    // states keep its position.
                    if(devConnStateW == DevConnStateW.CONNECTED || devConnStateW == DevConnStateW.CONNECTING)
                    {   
                        SuperDevList.Move(SuperDevList.IndexOf(connSuerpItem), 0);
                    }
                }

                // Only the first matching card drives CurrentConnDev and the planets notification.
                // If no card matches, the queued work ends before messageSender and the change
                // events run.
                SuperDevVM currentDev = DevList.FirstOrDefault(p => p.DevId == devId);
                if (null == currentDev)
                {
                    Logger.Error("Not find this dev:" + devId, "OnDevConnStateChanged");
                    return;
                }
                Logger.Debug(string.Format("currentDev ID:{0}, old connStatus:{1}", currentDev.DevId, currentDev.ConnStatus), "OnDevConnStateChanged");
                // 更新连接状态
                currentDev.ConnStatus = devConnStateW;
                Logger.Debug(string.Format("currentDev ID:{0}, new ConnStatus:{1}", currentDev.DevId, currentDev.ConnStatus), "OnDevConnStateChanged");
                // Uses the status just set: CONNECTED makes this card current, and DISCONNECTED or
                // CONNECT_FAIL clears it if it was current.
                UpdateCurrentConnDev(currentDev);
                window.messageSender?.Invoke();
                CurrentDevPlanetsChanged?.Invoke(devId);
                OnCurrentDevChanged();
            });
        }

        /// <summary>
        /// Forwards one feature report to each card with this id, then updates cast state and
        /// device names from it on the dispatcher.
        /// </summary>
        public void OnFeatureStateChanged(String DevId, DevFeatureStateInfoW devFeatureStateInfoW)
        {
            if (null == window)
            {
                return;
            }
            if (null == devFeatureStateInfoW)
            {
                return;
            }
            Logger.Warn("OnFeatureStateChanged", "OnFeatureStateChanged");
            window.Dispatcher.InvokeAsync(() =>
            {
                List<SuperDevVM> result = DevList.Where(p => p.DevId == DevId).ToList();

                foreach (SuperDevVM i in result)
                {
                    i.FeatureStateChanged(devFeatureStateInfoW);
                    // Display, data-roam and autolink states are mirrored into CastState, except
                    // DISABLING, which leaves the previous cast state in place.
                    if (devFeatureStateInfoW.GetDevFeature() == DevFeatureW.FEATURE_DISPLAY || devFeatureStateInfoW.GetDevFeature() == DevFeatureW.FEATURE_DATA_ROAM ||
                        devFeatureStateInfoW.GetDevFeature() == DevFeatureW.FEATURE_AUTOLINK)
                    {
                        //更新投射状态
                        if (devFeatureStateInfoW.GetFeatureState() != FeatureStateW.DISABLING)
                        {
                            if (i.CastState != null)
                            {
                                i.CastState.SetFeatureState(devFeatureStateInfoW.GetFeatureState());
                            }
                        }
                    }
                    
                    //更新设备名称
                    if (null != CurrentConnDev && DevId == CurrentConnDev.DevId)
                    {
                        // Any feature report for the current connected device whose extra info
                        // contains "name" notifies OnConnDevNameChanged, whatever the feature is.
                        if (null != devFeatureStateInfoW.GetExtInfo() )
                        {
                            if (devFeatureStateInfoW.GetExtInfo().Contains("name"))
                            {
                                OnConnDevNameChanged?.Invoke(i);
                            }
                        }

                    }
                    // Separately, a FEATURE_NAME_CHANGED report with "name" in its extra info
                    // triggers updateDevName for any listed card, current or not.
                    if (devFeatureStateInfoW.GetDevFeature() == DevFeatureW.FEATURE_NAME_CHANGED)
                    {
                        if (null != devFeatureStateInfoW.GetExtInfo())
                        {
                            if (devFeatureStateInfoW.GetExtInfo().Contains("name"))
                            {
                                updateDevName?.Invoke();
                            }
                        }

                    }
                }
                // Raised even when no card matched the id.
                OnCurrentDevChanged();
            });
        }

        /// <summary>
        /// Only logs the service state; no state in this class changes.
        /// </summary>
        public void OnMdcDevServiceStateChanged(bool isWork)
        {
            if (!isWork)
            {
                Logger.Error("[SurperDevSetVM] Device Service Is not OK", "OnMdcDevServiceStateChanged");
                return;
            }
            Logger.Error("[SurperDevSetVM] Device Service Is OK", "OnMdcDevServiceStateChanged");
        }

        /// <summary>
        /// Forwards to the manager and returns its result code unchanged. This method and the three
        /// below have no null check, so Start must have created the manager first.
        /// </summary>
        public int ConnectDev(String DevId)
        {
            Logger.Debug("[ConnectDev]click dev: " + DevId, "ConnectDev");
            return hwMdcDevMgrWraper.ConnectDev(DevId);
        }

        public int DisConnectDev(String DevId)
        {
            Logger.Debug("[DisConnectDev]click dev:" + DevId, "DisConnectDev");
            return hwMdcDevMgrWraper.DisconnectDev(DevId);
        }

        public int EnableFeature(String DevId, DevFeatureStateInfoW info)
        {
            Logger.Debug("[EnableFeature]click dev:" + DevId, "EnableFeature");
            return hwMdcDevMgrWraper.EnableFeature(DevId, info);
        }

        public int DisableFeature(String DevId, DevFeatureStateInfoW info)
        {
            Logger.Debug("[DisableFeature]click dev:" + DevId, "DisableFeature");
            return hwMdcDevMgrWraper.DisableFeature(DevId, info);
        }

        /// <summary>
        /// Stores the client, creates the device manager once, subscribes the four manager handlers
        /// and the service-state handler, and routes window.messageSender to OnMsgChangeVM. If no
        /// manager can be created, it returns before subscribing anything.
        /// </summary>
        public void Start(HwMdcClientWraper hwMdcClientWraper)
        {
            if (null == hwMdcClientWraper)
            {
                Logger.Error("[SurperDevSetVM]Input Client is null", "Start");
                return;
            }
            this.hwMdcClientWraper = hwMdcClientWraper;

            if (null == hwMdcDevMgrWraper)
            {
                hwMdcDevMgrWraper = hwMdcClientWraper.CreateDevMgrProxy();
            }

            if (null == hwMdcDevMgrWraper)
            {
                Logger.Debug("mdc mgr is null", "Start");
                return;
            }

            hwMdcDevMgrWraper.OnDevFindEvent += OnDevFind;

            hwMdcDevMgrWraper.OnDevLostEvent += OnDevLost;

            hwMdcDevMgrWraper.OnDevConnStateChanged += OnDevConnStateChanged;

            hwMdcDevMgrWraper.OnFeatureStateChanged += OnFeatureStateChanged;

            hwMdcClientWraper.OnMdcServiceStateChanged += OnMdcDevServiceStateChanged;

            // Needs SetParent to have run; every handler calls this hook after changing the lists.
            window.messageSender = OnMsgChangeVM;
        }

        /// <summary>
        /// Removes the handlers Start added; window.messageSender and the stored wrappers are kept.
        /// </summary>
        public void Stop()
        {
            if (null != hwMdcDevMgrWraper)
            {
                // 注销各类事件
                hwMdcDevMgrWraper.OnDevFindEvent -= OnDevFind;
                hwMdcDevMgrWraper.OnDevLostEvent -= OnDevLost;
                hwMdcDevMgrWraper.OnDevConnStateChanged -= OnDevConnStateChanged;
                hwMdcDevMgrWraper.OnFeatureStateChanged -= OnFeatureStateChanged;
                hwMdcClientWraper.OnMdcServiceStateChanged -= OnMdcDevServiceStateChanged;
            }
        }

        public void StartFindDev(String findType)
        {
            if (null == hwMdcDevMgrWraper)
            {
                return;
            }
            hwMdcDevMgrWraper.StartFindDev(findType);
        }

        /// <summary>
        /// Stops the FIND_NEW_DEVICE search, whatever type StartFindDev was given.
        /// </summary>
        public void StopFindDev()
        {
            if (null == hwMdcDevMgrWraper)
            {
                return;
            }
            string findTypeString = "FIND_NEW_DEVICE";
            hwMdcDevMgrWraper.StopFindDev(findTypeString);
        }

        /// <summary>
        /// A single-card click lock. With state false, if no id is held, devId is recorded and
        /// UpdateButtonStatus disables clicking on every card and EnableFlag on every card but
        /// devId. With state true, only the holder can unlock. Example: A locks; B's lock request
        /// is dropped and B's unlock is ignored; A's unlock clears the id and re-enables every
        /// card.
        /// </summary>
        public void UpdateOtherDevClickState(string devId, bool state)
        {
            if (!state)
            {
                if (CurrentClickDevId == "")
                {
                    CurrentClickDevId = devId;
                    CurrentClickState = state;
                    UpdateButtonStatus(state);
                }
                return;
            }
            else
            {
                if (devId == CurrentClickDevId)
                {
                    CurrentClickDevId = "";
                    CurrentClickState = state;
                    UpdateButtonStatus(state);
                }
            }
        }

        /// <summary>
        /// Keeps one card's SuperDevList membership in step with its trust state and capability. A
        /// qualifying card missing from the list is added, and the first one after an empty list
        /// resets the DevFindManager timer; UNTRUSTED or TRUSTED_FAILED cards are removed. Called
        /// inside dispatcher work by OnDevConnStateChanged and IsUpdateDeviceInfo.
        /// </summary>
        private void ConnectStateChangedDevTrustState(SuperDevVM item, string devId)
        {
            if ((item.DevTrustState == DevTrustStateW.TRUST ||
               item.DevTrustState == DevTrustStateW.HALF_TRUSTED) &&
               (item.VersionCapability == VersionCapabilityInfoW.CAPABILITY_FOR_MDC || 
               item.VersionCapability == VersionCapabilityInfoW.CAPABILITY_UNKNOW))
            {
                SuperDevVM SuperDev = SuperDevList.FirstOrDefault(p => p.DevId == devId);
                if(null == SuperDev)
                {
                    Logger.Warn("not find this dev in superdevlist DevName:"
                    + item.DevName + ", DevId:" + item.DevId 
                    + string.Format(", DevTrustStateW:{0}, VersionCapability:{1}", item.DevTrustState, item.VersionCapability), "ConnectStateChangedDevTrustState");
                    window.SwitchSuperDevMainPage();
                    SuperDevList.Add(item);
                    if (!DevFindManager.GetInstance().mainPageHasDev)
                    {
                        DevFindManager.GetInstance().mainPageHasDev = true;
                        Logger.Debug("add dev, reset clock 10min", "ConnectStateChangedDevTrustState");
                        DevFindManager.GetInstance().ResetDeputyTimer();
                    }
                }
            }
            // Removal happens only for these two trust states. A listed card under any other trust
            // state stays in SuperDevList even if its capability no longer qualifies.
            if (item.DevTrustState == DevTrustStateW.UNTRUSTED ||
               item.DevTrustState == DevTrustStateW.TRUSTED_FAILED)
            {
                SuperDevVM SuperDev = SuperDevList.FirstOrDefault(p => p.DevId == devId);
                if (null != SuperDev)
                {
                    Logger.Warn("remove DevTrustState change dev. DevName:" + item.DevName 
                        + ", DevId:" + item.DevId + string.Format(", DevTrustStateW:{0}, VersionCapability:{1}", item.DevTrustState, item.VersionCapability), 
                        "ConnectStateChangedDevTrustState");
                    SuperDevList.Remove(SuperDev);
                }
            }

            // Checked on every call, so an already empty SuperDevList switches to the search page
            // and resets the timer again even when nothing was removed.
            if (SuperDevList.Count == 0)
            {
                window.RevertAnimation();
                window.SwitchSuperDevSearchPage();
                DevFindManager.GetInstance().mainPageHasDev = false;
                Logger.Debug("all dev has been removed, reset close time 1 or not", "ConnectStateChangedDevTrustState");
                if (!DevFindManager.GetInstance().ControlPlanetsOpen)
                {
                    Logger.Debug("planet is not open, reset time 1", "ConnectStateChangedDevTrustState");
                    DevFindManager.GetInstance().ResetDeputyTimer();
                }
            }

        }

        /// <summary>
        /// Queued on the dispatcher: sets EnableClickFlag on every card to state, and EnableFlag on
        /// every card except the lock holder.
        /// </summary>
        private void UpdateButtonStatus(bool state)
        {
            window.Dispatcher.InvokeAsync(() =>
            {
                // GetInstance() returns this same singleton, so the bound is this DevList.
                for (int i = 0; i < GetInstance().DevList.Count; i++)
                {
                    DevList[i].EnableClickFlag = state;
                    // CurrentClickDevId is read when the queued work runs, not when it was queued.
                    // On unlock it is already empty, so the former holder is re-enabled too.
                    if (DevList[i].DevId != CurrentClickDevId)
                    {
                        DevList[i].EnableFlag = state;
                        Logger.Error(string.Format("[UpdateButtonStatus] UpdateOtherDevClickState:{0}, state:{1}", DevList[i].DevName, state), "UpdateButtonStatus");
                    }                    
                }
            });
        }

        /// <summary>
        /// This check also has side effects. A device already in DevList gets its card refreshed
        /// from the new report through SetModel and its super-list membership re-evaluated, and the
        /// true result tells OnDevFind not to create a second card.
        /// </summary>
        private bool IsUpdateDeviceInfo(MdcDeviceW dev)
        {
            SuperDevVM IsDevOnDevListDev = DevList.FirstOrDefault(p => p.DevId == dev.GetDevBaseInfo().GetDevId());

            if (null == IsDevOnDevListDev)
            {
                Logger.Debug("finddev is not in devlist", "IsUpdateDeviceInfo");
                return false;
            }

            IsDevOnDevListDev.SetModel(dev);
         
            ConnectStateChangedDevTrustState(IsDevOnDevListDev, dev.GetDevBaseInfo().GetDevId());
            return true;
        }

        /// <summary>
        /// Decides whether a card becomes, or stops being, the current connected device. Example: A
        /// is current and CONNECTED; B reports CONNECTED and replaces A. A then reports
        /// DISCONNECTED but is no longer current, so nothing changes. B then reports CONNECT_FAIL
        /// and the current device becomes null. CONNECTING and DISCONNECTING never change it.
        /// </summary>
        private void UpdateCurrentConnDev(SuperDevVM dev)
        {
            if (dev == null)
            {
                Logger.Error("dev is null", "UpdateCurrentConnDev");
                return;
            }
            Logger.Debug(string.Format("param dev ConnStatus:{0}", dev.ConnStatus), "UpdateCurrentConnDev");
            if (dev.ConnStatus == DevConnStateW.CONNECTED && CurrentConnDev != dev)
            {
                Logger.Debug("Set conn dev:" + dev.DevId, "UpdateCurrentConnDev");
                CurrentConnDev = dev;
                return;
            }
            if (dev != CurrentConnDev)
            {
                Logger.Debug("dev is not CurrentConnDev", "UpdateCurrentConnDev");
                return;
            }
            if (dev.ConnStatus == DevConnStateW.DISCONNECTED || dev.ConnStatus == DevConnStateW.CONNECT_FAIL)
            {
                Logger.Debug("Set conn dev null", "UpdateCurrentConnDev");
                CurrentConnDev = null;
            }
        }

        private void DeleteCurrentConnDev(SuperDevVM dev)
        {
            if (dev == null)
            {
                return;
            }
            // Called by OnDevLost, so a lost device does not stay current.
            if (CurrentConnDev == dev)
            {
                Logger.Debug("remove conn dev set null", "DeleteCurrentConnDev");
                this.CurrentConnDev = null;
            }
        }

        private void OnCurrentDevChanged()
        {
            Logger.Debug("current dev status changed", "OnCurrentDevChanged");
            CurrentDevChanged?.Invoke();
        }
    }
}
