/*
 * Keeps the app-wide list of found devices for the main window and turns device events into
 * changes to that list. Device messages published through the Prism event aggregator are put on a
 * locked queue by the publishing thread. A background worker thread, started by the private
 * constructor, takes them off one at a time. The worker routes each message by event type to a
 * handler, and each handler posts its list changes to the window's dispatcher so the collections
 * change on the UI thread. Two collections are kept: a total list of every found device, and a
 * display list of at most eight trusted devices that shares the same view-model objects.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using SolvaZaClientW;
using VelveNia.Core;
using VelveNia.Modules.SuperDevice;
using VelveNia.Modules.SuperDevice.Common;
using BelvaRel.Util;
using VelveNia.SuperDev;
using Prism.Events;

namespace VelveNia.FirstClass
{
    /// <summary>
    /// Singleton view model: the constructor is private, so the static field below creates the only
    /// instance and GetInstance returns it.
    /// </summary>
    public class FirstClassSetVM : INotifyPropertyChanged
    {
        /// <summary>
        /// MainWindow的引用
        /// </summary>
        public MainWindow window;

        /// <summary>
        /// Created when the class is first used, so the constructor's worker thread and event
        /// subscriptions are set up a single time.
        /// </summary>
        private static FirstClassSetVM instance = new FirstClassSetVM();

        /// <summary>
        /// Display list: devices shown on the page, capped at eight by CheckListCount and kept in
        /// step with each device's Location flag.
        /// </summary>
        private FirstClassVMCollection firstClassDevList = new FirstClassVMCollection();
        /// <summary>
        /// Total list: every found device that has not been lost, trusted or not; the display list
        /// holds a subset of these same objects.
        /// </summary>
        private FirstClassVMCollection firstClassDevTotalList = new FirstClassVMCollection();

        /// <summary>
        /// Holds the id of the device that has the click lock in UpdateOtherDevClickState; an empty
        /// string means no device holds it.
        /// </summary>
        private string currentClickDevId = string.Empty;        // 星球定命中，当前可以连接的Id

        /// <summary>
        /// Flag value applied when the lock is taken or released; ReceiveDevFind copies it onto
        /// newly found devices while a lock is held.
        /// </summary>
        private bool currentClickState = false;

        /// <summary>
        /// Static queue shared by the event callback, which adds to it, and the worker thread,
        /// which drains it; every access goes through listObj.
        /// </summary>
        private static Queue<SuperDevMsgInfo> firstClassMsgList;

        /// <summary>
        /// Serves as both the queue lock and the Wait/Pulse signal between PushInfo and PopInfo.
        /// </summary>
        private static object listObj = new Object();

        public delegate void OnCurrentDevEventHandler();
        public event OnCurrentDevEventHandler CurrentDevChanged;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The queue is created before the worker thread starts, because PopInfo reads it. The
        /// subscriptions come after that, so every message they enqueue lands in the queue.
        /// </summary>
        private FirstClassSetVM()
        {
            Logger.Debug("FirstClassSetVM init", ".ctor");
            // 定义消息队列
            firstClassMsgList = new Queue<SuperDevMsgInfo>();
            Thread thread = new Thread(ThreadWork);
            // A background thread does not keep the process running once the foreground threads
            // have ended.
            thread.IsBackground = true;
            thread.Start();
            // 订阅Device上报的状态信息
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<SuperDevMsgChangeEvent>().Subscribe(ReceiveSuperDevMsgChangeEvent);
            // The filter passes only results with a valid feature, so ReportFeatureTask never
            // receives DEVFEATURE_INVALID.
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<DevControlResultEvent>().Subscribe(
                ReportFeatureTask, 
                (filter) => { return filter.devFeatureW != DevFeatureW.DEVFEATURE_INVALID; });
        }

        /// <summary>
        /// Forwards a control result to DataReporter. A retCode of 0 counts as a successful
        /// connection. Any other value is reported as a failure with that code, e.g. retCode 3
        /// gives ConnectFailed(feature, state, "3").
        /// </summary>
        private void ReportFeatureTask(DevControlResult featureTaskReportInfo)
        {
            if (featureTaskReportInfo.retCode == 0)
            {
                DataReporter.ConnectedDevice(featureTaskReportInfo.devFeatureW.ToString(),
                   featureTaskReportInfo.featureStateW.ToString());
                return;
            }
            DataReporter.ConnectFailed(featureTaskReportInfo.devFeatureW.ToString(),
                featureTaskReportInfo.featureStateW.ToString(),
                featureTaskReportInfo.retCode.ToString());
        }

        /// <summary>
        /// 线程启动函数
        /// </summary>
        public void ThreadWork()
        {
            // Runs for the life of the process. PopInfo blocks while the queue is empty, so the
            // loop does not spin when idle.
            while (true)
            {
                SuperDevMsgInfo superDevMsgInfo = PopInfo();
                if (superDevMsgInfo == null)
                {
                    // A null message is only logged; the loop goes straight back to PopInfo
                    // without the pause.
                    Logger.Error("FirstClassSetVM ThreadWork superDevMsgInfo is null", nameof(ThreadWork));
                }
                else
                {
                    Logger.Debug("FirstClassSetVM Start Task", nameof(ThreadWork));
                    DealFirstClassInfo(superDevMsgInfo);
                    Logger.Debug("FirstClassSetVM end Task", nameof(ThreadWork));
                    // Each handled message is followed by this pause, so the queue drains at no
                    // more than about ten messages per second plus handling time.
                    Thread.Sleep(100);
                }
            }
        }
        /// <summary>
        /// 摘取消息
        /// </summary>
        /// <returns></returns>
        public SuperDevMsgInfo PopInfo()
        {
            // Returns null when the queue was never created; ThreadWork logs that and keeps
            // looping.
            if (firstClassMsgList == null)
            {
                Logger.Error("FirstClassSetVM firstClassMsgList is null", nameof(PopInfo));
                return null;
            }
            // The lock is taken outside the try, so the Exit in finally runs only once the lock is
            // held.
            Monitor.Enter(listObj);
            SuperDevMsgInfo superDevMsgInfo = null;
            try
            {
                Logger.Debug("FirstClassSetVM firstClassMsgList Count:" + firstClassMsgList.Count.ToString(), nameof(PopInfo));
                // Monitor.Wait releases listObj and blocks until PushInfo pulses, then takes the
                // lock back before the Dequeue below runs; each Pulse in PushInfo follows an
                // Enqueue.
                if (firstClassMsgList.Count <= 0)
                {
                    Logger.Debug("FirstClassSetVM firstClassMsgList Count is null, wait listObj", nameof(PopInfo));
                    Monitor.Wait(listObj);
                    Logger.Debug("FirstClassSetVM firstClassMsgList Count is null wait end", nameof(PopInfo));
                }
                superDevMsgInfo = firstClassMsgList.Dequeue();
            }
            finally
            {
                Monitor.Exit(listObj);
            }
            return superDevMsgInfo;
        }

        /// <summary>
        /// 投递消息
        /// </summary>
        /// <param name="superDevMsgInfo"></param>
        public void PushInfo(SuperDevMsgInfo superDevMsgInfo)
        {
            if (firstClassMsgList == null)
            {
                Logger.Error("FirstClassSetVM firstClassMsgList is null", nameof(PushInfo));
                return;
            }
            // Enqueue and Pulse both happen while listObj is held, which Monitor.Pulse requires.
            // The waiting worker resumes only after Exit releases the lock.
            Monitor.Enter(listObj);
            Logger.Debug("FirstClassSetVM firstClassMsgList is Push start", nameof(PushInfo));
            SuperDevMsgInfo superDevMsgInfoTemp = superDevMsgInfo;
            firstClassMsgList.Enqueue(superDevMsgInfoTemp);
            Logger.Debug("FirstClassSetVM firstClassMsgList Push end", nameof(PushInfo));
            Monitor.Pulse(listObj);
            Monitor.Exit(listObj);
        }

        /// <summary>
        /// Runs on the worker thread and sends a message to the matching Deal method, passing only
        /// the fields that event type uses. Null messages and DEVEVENT_INVALID are rejected first,
        /// and unknown types are logged by the default branch.
        /// </summary>
        public void DealFirstClassInfo(SuperDevMsgInfo superDevMsgInfo)
        {
            if (superDevMsgInfo == null || superDevMsgInfo.superDevEventsType == SuperDevEventsType.DEVEVENT_INVALID)
            {
                Logger.Error("FirstClassSetVM DealInfo start is fail", nameof(DealFirstClassInfo));
                return;
            }
            Logger.Debug("FirstClassSetVM DealInfo event type:" + superDevMsgInfo.superDevEventsType, nameof(DealFirstClassInfo));
            switch (superDevMsgInfo.superDevEventsType)
            {
                case SuperDevEventsType.DEV_FIND:
                    DealDevFind(superDevMsgInfo.isTrust, superDevMsgInfo.mdcDevice);
                    break;
                case SuperDevEventsType.DEV_LOST:
                    DealDevLost(superDevMsgInfo.devId);
                    break;
                case SuperDevEventsType.DEV_STATE_CHANGE:
                    DealDevStatecChange(superDevMsgInfo.devId, superDevMsgInfo.devState);
                    break;
                case SuperDevEventsType.DEV_CONNECT_FAIL:
                    DealDevConnFail(superDevMsgInfo.devId);
                    break;
                case SuperDevEventsType.DEV_FEATURE_CAHNGE:
                    DealFeatureChange(superDevMsgInfo.devId, superDevMsgInfo.devFeatureStateInfoW);
                    break;
                case SuperDevEventsType.DEV_ANIMATION_CHANGE:
                    DealAnimationChange(superDevMsgInfo.devId, superDevMsgInfo.animationType);
                    break;
                default:
                    Logger.Error("FirstClassSetVM subscribeType is null", nameof(DealFirstClassInfo));
                    break;
            }
        }

        /// <summary>
        /// Checks the found device before ReceiveDevFind; like the other Deal methods it runs on
        /// the worker thread.
        /// </summary>
        private void DealDevFind(bool isTrust, MdcDeviceW mdcDevice)
        {
            if (mdcDevice == null)
            {
                Logger.Error("FirstClassSetVM dealInfo devFind is null", nameof(DealDevFind));
                return;
            }
            ReceiveDevFind(isTrust, mdcDevice);
        }

        private void DealDevLost(string devId)
        {
            // Only the empty string is caught here. A null id passes on to ReceiveDevLost, which
            // checks for null, so between them both are stopped before any dispatcher work.
            if (devId == string.Empty)
            {
                Logger.Error("FirstClassSetVM dealInfo devLost is null", nameof(DealDevLost));
                return;
            }
            ReceiveDevLost(devId);
        }

        private void DealDevStatecChange(string devId, DeviceStateW devState)
        {
            if (devId == string.Empty)
            {
                Logger.Error("FirstClassSetVM dealInfo devConnStatus is null", nameof(DealDevStatecChange));
                return;
            }
            ReceiveDevStatecChange(devId, devState);
        }

        private void DealDevConnFail(string devId)
        {
            if (devId == string.Empty)
            {
                Logger.Error("FirstClassSetVM dealInfo connect fail is null", nameof(DealDevConnFail));
                return;
            }
            ReceiveDevConnFail(devId);
        }

        /// <summary>
        /// Both the id and the feature payload must be present, since UpdateNameAndFailMsg reads
        /// the payload without checking it again.
        /// </summary>
        private void DealFeatureChange(string devId, DevFeatureStateInfoW devFeatureStateInfoW)
        {
            if (devId == string.Empty || devFeatureStateInfoW == null)
            {
                Logger.Error("FirstClassSetVM dealInfo feature fail is null", nameof(DealFeatureChange));
                return;
            }
            ReceiveDevFeatureChange(devId, devFeatureStateInfoW);
        }

        private void DealAnimationChange(string devId, AnimationType animationType)
        {
            if (devId == string.Empty)
            {
                Logger.Error("FirstClassSetVM dealInfo animation change is null", nameof(DealAnimationChange));
                return;
            }
            ReceiveAnimationChange(devId, animationType);
        }

        /// <summary>
        /// 接受到系统消息回上报的SuperDevice广播信息
        /// </summary>
        /// <param name="superDevMsgInfo"></param>
        private void ReceiveSuperDevMsgChangeEvent(SuperDevMsgInfo superDevMsgInfo)
        {
            if (superDevMsgInfo == null)
            {
                Logger.Error("FirstClassSetVM Rev superDevMsgInfo is null", nameof(ReceiveSuperDevMsgChangeEvent));
                return;
            }
            Logger.Debug("FirstClassSetVM Rev superDevMsgInfo", nameof(ReceiveSuperDevMsgChangeEvent));
            PushInfo(superDevMsgInfo);
        }

        /// <summary>
        /// Received DevFind result Report
        /// </summary>
        /// <param name="mdcDeviceW"></param>   // 返回的Device信息
        private void ReceiveDevFind(bool isTrust, MdcDeviceW mdcDeviceW)
        {
            Logger.Debug("FirstClassSetVM Received DevFind Event", nameof(ReceiveDevFind));
            if (mdcDeviceW == null)
            {
                Logger.Error("FirstClassSetVM ReceiveDevFindEvent mdcDeviceW is null", nameof(ReceiveDevFind));
                return;
            }
            Logger.Debug("FirstClassSetVM devName:" + mdcDeviceW.GetDevBaseInfo().GetDevName() + ", devId:" + mdcDeviceW.GetDevBaseInfo().GetDevId() +
            ", devType:" + mdcDeviceW.GetDevBaseInfo().GetDevType() + ", isDisPlay:" + isTrust, nameof(ReceiveDevFind));
            if (window == null)
            {
                Logger.Error("FirstClassSetVM window is null", nameof(ReceiveDevFind));
                return;
            }

            // The body runs later on the UI thread in posting order, so the total-list lookup in
            // IsUpdateDeviceInfo sees entries added by earlier found events.
            window.Dispatcher.InvokeAsync(() =>
            {
                // An id already in the total list is updated in place and rechecked for display
                // instead of being added a second time.
                if (IsUpdateDeviceInfo(isTrust, mdcDeviceW))
                {
                    Logger.Warn("FirstClassSetVM Update current dev info.", nameof(ReceiveDevFind));
                    return;
                }

                Logger.Debug("FirstClassSetVM add new DevId :" + mdcDeviceW.GetDevBaseInfo().GetDevId(), nameof(ReceiveDevFind));
                var currentDev = new FirstClassVM(isTrust, mdcDeviceW);        // 新建一个Device VM 对象
                if (currentDev == null)
                {
                    Logger.Error("FirstClassSetVM Create device viewmodel failed.", nameof(ReceiveDevFind));
                    return;
                }
                // While some device holds the click lock, a new device takes the current lock
                // flags so it matches the others, e.g. both flags false during a lock.
                if (CurrentClickDevId != string.Empty)
                {
                    currentDev.EnableClickFlag = CurrentClickState;
                    currentDev.EnableFlag = CurrentClickState;
                }
                // Every new device goes into the total list; DevDisplayView decides whether it
                // also appears in the display list.
                FirstClassDevTotalList.Add(currentDev);     // 添加全部列表
                if (mdcDeviceW.GetDevState() != DeviceStateW.DEVSTATE_CONNECTED)
                {
                    // 连接态的Dev不上报
                    DataReporter.ScanDevice(mdcDeviceW.GetDevBaseInfo().GetDevType().ToString(),
                        mdcDeviceW.GetTrustState().ToString(), mdcDeviceW.GetVersionCapability().ToString());
                }
                
                Logger.Debug($"FirstClassDevList count: {FirstClassDevTotalList.Count()}", nameof(ReceiveDevFind));
                // Adds the device to the display list only when it is trusted and the list holds
                // fewer than eight entries.
                DevDisplayView(currentDev);
                window.UpdateLocalStatus();
            });
        }

        /// <summary>
        /// Received DevLost result Report
        /// </summary>
        /// <param name="lostDevId"></param>   // 丢失的Device Id
        private void ReceiveDevLost(string lostDevId)
        {
            // Null is rejected here; empty ids were already stopped in DealDevLost.
            if (lostDevId == null)
            {
                Logger.Error("FirstClassSetVM ReceiveDevFindEvent mdcDeviceW is null", nameof(ReceiveDevLost));
                return;
            }
            Logger.Debug("FirstClassSetVM lostDevId:" + lostDevId, nameof(ReceiveDevLost));
            if (window == null)
            {
                return;
            }
            // Removal is posted to the UI thread like the other list changes.
            window?.Dispatcher.InvokeAsync(() =>
            {
                Logger.Debug("FirstClassSetVM devLostId:" + lostDevId, nameof(ReceiveDevLost));
                DeleteFromPlanetsDevList(lostDevId);
            });
        }

        /// <summary>
        /// Records a new connection state on the device's total-list entry and its display entry,
        /// reordering the display list for connection-related states.
        /// </summary>
        private void ReceiveDevStatecChange(string devId, DeviceStateW devState)
        {
            if (devId == null)
            {
                Logger.Error("FirstClassSetVM ReceiveDevConnStateChangedEvent devId is null", nameof(ReceiveDevStatecChange)); ;
                return;
            }
            Logger.Debug("FirstClassSetVM connState Id:" + devId + " Receive devState:" + devState, nameof(ReceiveDevStatecChange));
            // The dispatcher is reached through window, so SetParent must have been called before
            // this event arrives.
            window.Dispatcher.InvokeAsync(() =>
            {
                // Only a trusted total-list entry matches. For an untrusted device the lookup
                // returns null, and the state is recorded in neither list.
                var currentTotalDev = FirstClassDevTotalList.FirstOrDefault(p => p.superDevInfo.DevId == devId && p.superDevInfo.IsTrust == true);
                if (currentTotalDev == null)
                {
                    Logger.Error("FirstClassSetVM ReceiveDevConnStateIsDisplayEvent currentTotalDev is null", nameof(ReceiveDevStatecChange));
                    return;
                }
                currentTotalDev.superDevInfo.ConnectStatus = devState;

                // The display list may not hold the device, for example when it was full when the
                // device was found; then only the total entry changes.
                var currentDev = FirstClassDevList.FirstOrDefault(p => p.superDevInfo.DevId == devId);
                if (currentDev == null)
                {
                    Logger.Error("FirstClassSetVM ReceiveDevConnStateIsDisplayEvent currentDev is null", nameof(ReceiveDevStatecChange));
                    return;
                }
                // Any connection-related state, including a failed connect, moves the device to
                // the front. For example, with [A, B, C] and B turning CONNECTING, Move(1, 0)
                // gives [B, A, C]; other states leave the order as it is.
                if (devState == DeviceStateW.DEVSTATE_CONNECTED ||
                    devState == DeviceStateW.DEVSTATE_CONNECTING ||
                    devState == DeviceStateW.DEVSTATE_CONNECT_FAILED ||
                    devState == DeviceStateW.DEVSTATE_RECONNECTING)
                {
                    //备注：将连接中的Dev放到首位
                    FirstClassDevList.Move(FirstClassDevList.IndexOf(currentDev), 0);
                }
                currentDev.superDevInfo.ConnectStatus = devState;
            });
        }

        /// <summary>
        /// Applies a feature state to the total list first and then to the display list. A
        /// displayed device is the same object in both lists, so both updates act on that one
        /// object.
        /// </summary>
        private void ReceiveDevFeatureChange(string devId, DevFeatureStateInfoW devFeatureStateInfoW)
        {
            if (devId == null || devFeatureStateInfoW == null)
            {
                Logger.Error("FirstClassSetVM ReceiveDevFeatureStateIsDisplayEvent devId is null", nameof(ReceiveDevFeatureChange));
                return;
            }
            window.Dispatcher.InvokeAsync(() =>
            {
                Logger.Debug("FirstClassSetVM list UpdateNameAndFailMsg start", nameof(ReceiveDevFeatureChange));
                UpdateFeatureTotalList(devId, devFeatureStateInfoW);
                UpdateFeatureDisplayList(devId, devFeatureStateInfoW);
            });
        }

        /// <summary>
        /// Connection failures affect only displayed devices, since FailMsgNoticeView looks the id
        /// up in the display list.
        /// </summary>
        private void ReceiveDevConnFail(string devId)
        {
            if (devId == null)
            {
                Logger.Error("FirstClassSetVM ReceiveDevConnectFailedIsDisplayEvent devId is null", nameof(ReceiveDevConnFail));
                return;
            }
            window.Dispatcher.InvokeAsync(() =>
            {
                Logger.Error("FirstClassSetVM Receive Connect Fail message", nameof(ReceiveDevConnFail));
                FailMsgNoticeView(devId, FailType.CONNECT_FAIL);
            });
        }

        /// <summary>
        /// Switches a displayed device's animation on request. OPEN_DISABLING stops the current
        /// animation, clears the click and prepare flags, then starts the disabled animation.
        /// OPEN_ENABLING and OPEN_CONNECTING share UpdateDeviceAnimation, and other values do
        /// nothing.
        /// </summary>
        private void ReceiveAnimationChange(string devId, AnimationType animationType)
        {
            Logger.Debug("FirstClassSetVM ReceiveAnimationChangeEvent start type:" + animationType, nameof(ReceiveAnimationChange));
            if (devId == null)
            {
                Logger.Error("FirstClassSetVM animationChangeInfo devId is null", nameof(ReceiveAnimationChange));
                return;
            }
            // The null-conditional operator skips the update when no window is set.
            window?.Dispatcher.InvokeAsync(() =>
            {
                var currentDev = FirstClassDevList.FirstOrDefault(p => p.superDevInfo.DevId == devId);
                if (currentDev == null)
                {
                    Logger.Error("FirstClassSetVM animationChangeInfo devId not in the list", nameof(ReceiveAnimationChange));
                    return;
                }
                switch (animationType)
                {
                    case AnimationType.CLOSE_ANIMATION:
                        currentDev.CloseAnimation();
                        break;
                    case AnimationType.OPEN_DISABLING_ANIMATION:
                        currentDev.CloseAnimation();
                        currentDev.CurrentClickStatus = false;
                        currentDev.PrepareConnect = false;
                        currentDev.OpenDisableAnimation();
                        break;
                    case AnimationType.OPEN_ENABLING_ANIMATION:
                        UpdateDeviceAnimation(currentDev);
                        break;
                    case AnimationType.OPEN_CONNECTING_ANIMATION:
                        UpdateDeviceAnimation(currentDev);
                        break;
                    default:
                        break;
                }
            });
        }

        /// <summary>
        /// Stops any running animation before starting the enabled one and marks the device as
        /// clicked. PrepareConnect is set only for a DISCONNECTED device, e.g. a CONNECTED device
        /// gets the enable animation with PrepareConnect false.
        /// </summary>
        private void UpdateDeviceAnimation(FirstClassVM dev)
        {
            if (dev == null)
            {
                Logger.Error("dev is null", nameof(UpdateDeviceAnimation));
                return;
            }
            dev.CloseAnimation();
            dev.CurrentClickStatus = true;
            dev.OpenEnableAnimation();
            if (dev.ConnStatus == DeviceStateW.DEVSTATE_DISCONNECTED)
            {
                dev.PrepareConnect = true;
            }
            else
            {
                dev.PrepareConnect = false;
            }
            Logger.Debug($"PrepareConnect:{dev.PrepareConnect}", nameof(UpdateDeviceAnimation));
        }

        private void UpdateFeatureTotalList(string devId, DevFeatureStateInfoW devFeatureStateInfoW)
        {
            // Looks the device up by id alone, without the trust filter used for state changes.
            var currentDev = FirstClassDevTotalList.FirstOrDefault(p => p.superDevInfo.DevId == devId);
            if (currentDev == null)
            {
                Logger.Error("FirstClassSetVM FeatureState totalDev is null", nameof(UpdateFeatureTotalList));
                return;
            }
            Logger.Debug("FirstClassSetVM TotalList UpdateNameAndFailMsg", nameof(UpdateFeatureTotalList));
            UpdateNameAndFailMsg(currentDev, devId, devFeatureStateInfoW);
        }

        private void UpdateFeatureDisplayList(string devId, DevFeatureStateInfoW devFeatureStateInfoW)
        {
            // A device missing from the display list is only logged; its total-list entry has
            // already been updated.
            var currentDev = FirstClassDevList.FirstOrDefault(p => p.superDevInfo.DevId == devId);
            if (currentDev == null)
            {
                Logger.Error("FirstClassSetVM FeatureState dev is null", nameof(UpdateFeatureDisplayList));
                return;
            }
            Logger.Debug("FirstClassSetVM DisplayList UpdateNameAndFailMsg", nameof(UpdateFeatureDisplayList));
            UpdateNameAndFailMsg(currentDev, devId, devFeatureStateInfoW);
        }

        /// <summary>
        /// Handles the two outcomes a feature report can carry: a group-feature rename and a failed
        /// state. The two checks are independent, so one report can both rename the device and
        /// raise a failure.
        /// </summary>
        private void UpdateNameAndFailMsg(FirstClassVM firstClassVM, string devId, DevFeatureStateInfoW devFeatureStateInfoW)
        {
            if (firstClassVM == null || devId == null)
            {
                Logger.Error("FirstClassSetVM UpdateNameAndFailMsg is fail", nameof(UpdateNameAndFailMsg));
                return ;
            }
            if (devFeatureStateInfoW.GetDevFeature() == DevFeatureW.DEVFEATURE_GROUP)
            {
                Logger.Debug("FirstClassSetVM old DevName is :" + firstClassVM.superDevInfo.DeviceName +  " New Name is:" + devFeatureStateInfoW.GetExtInfo(), nameof(UpdateNameAndFailMsg));
                string devName = devFeatureStateInfoW.GetExtInfo();
                // The extra info may start with a name= prefix, and Remove(0, 5) drops those five
                // characters, e.g. "name=Desk" becomes "Desk". Text without the prefix is used
                // unchanged.
                if (devName.Contains("name="))
                {
                    devName = devName.Remove(0, 5);
                }
                firstClassVM.superDevInfo.DeviceName = devName;
                // Publishes the new name with the device id as an UpdateDevName DevCardEvent for
                // other subscribers.
                Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<DevCardEvent>().Publish(new DevCardBaseEvent
                {
                    devCardEventType = DevCardEventType.UpdateDevName,
                    devId = devId,
                    cardName = devName
                });
            }
            // A failed feature goes to FailMsgNoticeView as FEATURE_FAIL, whatever the feature
            // type.
            if (devFeatureStateInfoW.GetFeatureState() == FeatureStateW.FEATURESTATE_FAILED)
            {
                Logger.Error("FirstClassSetVM Receive feature Fail message", nameof(UpdateNameAndFailMsg));
                FailMsgNoticeView(devId, FailType.FEATURE_FAIL);
            }
        }

        /// <summary>
        /// Applies the visible effects of a failure to a displayed device; an id not in the display
        /// list is logged and skipped.
        /// </summary>
        private void FailMsgNoticeView(string devId, FailType failType)
        {
            if (devId == null)
            {
                Logger.Error("FirstClassSetVM FailMsgNoticeView devId is null", nameof(FailMsgNoticeView));
                return ;
            }
            var currentDev = FirstClassDevList.FirstOrDefault(p => p.superDevInfo.DevId == devId);
            if (currentDev == null)
            {
                Logger.Error("FirstClassSetVM ConnectFail DevState dev is null", nameof(FailMsgNoticeView));
                return ;
            }
            Logger.Error("FirstClassSetVM Receive Connect Fail message", nameof(FailMsgNoticeView));
            var controlPlanetsViewParam = new ControlPlanetsView();
            // Both failure kinds clear PrepareConnect. A feature failure also marks the device
            // FEATURE_ENABLE_FAILED and starts its fail timer.
            if (failType == FailType.CONNECT_FAIL)
            {
                controlPlanetsViewParam.failType = FailType.CONNECT_FAIL;
                currentDev.PrepareConnect = false;
            } 
            else if (failType == FailType.FEATURE_FAIL)
            {
                controlPlanetsViewParam.failType = FailType.FEATURE_FAIL;
                currentDev.FeatureState = FeatureStateFailEnum.FEATURE_ENABLE_FAILED;
                currentDev.StartFeatureFailTimer();
                currentDev.PrepareConnect = false;
            }
            else
            {
                Logger.Error("FirstClassSetVM FailMsgNoticeView failType is none", nameof(FailMsgNoticeView));
            }

        }

        /// <summary>
        /// 删除操作
        /// </summary>
        /// <param name="devId"></param>
        public void DeleteFromPlanetsDevList(string devId)
        {
            if (devId == null)
            {
                Logger.Error("FirstClassSetVM DeleteFromPlanetsDevList devId is null", nameof(DeleteFromPlanetsDevList));
                return;
            }
            Logger.Debug("FirstClassSetVM DeleteFromPlanetsDevList delete Dev id:" + devId, nameof(DeleteFromPlanetsDevList));
            var currentTotalDev = FirstClassDevTotalList.FirstOrDefault(p => p.superDevInfo.DevId == devId);
            if (currentTotalDev == null)
            {
                Logger.Error("FirstClassSetVM FirstClassDevTotalList currentToalDev lost is null", nameof(DeleteFromPlanetsDevList));
                return;
            }
            Logger.Debug("FirstClassSetVM TotalList devLost is remove", nameof(DeleteFromPlanetsDevList));
            // Stops the device's animation before the object leaves the list.
            currentTotalDev.CloseAnimation();
            FirstClassDevTotalList.Remove(currentTotalDev);     // 找到需要删除的对象

            var currentDev = FirstClassDevList.FirstOrDefault(p => p.superDevInfo.DevId == devId);
            if (currentDev == null)
            {
                Logger.Error("FirstClassSetVM FirstClassDevTotalList currentDev lost is null", nameof(DeleteFromPlanetsDevList));
                return;
            }
            Logger.Debug("FirstClassSetVM display List devLost is remove", nameof(DeleteFromPlanetsDevList));
            currentDev.CloseAnimation();
            FirstClassDevList.Remove(currentDev);     // 找到需要删除的对象

            if (FirstClassDevList.Count == 0)
            {
                // 不存在SurperDevice,返回SuperDevSearchPage
                Logger.Debug("FirstClassDevList count is 0", nameof(DeleteFromPlanetsDevList));
                // Queued as a separate dispatcher operation, so the page switch runs after the
                // current work finishes even when this method is already on the UI thread.
                window.Dispatcher.InvokeAsync(() =>
                {
                    window.RevertAnimation();
                    window.SwitchSuperDevSearchPage();
                });
            }
        }

        /// <summary>
        /// 赋值MainWindow的引用
        /// </summary>
        public void SetParent(MainWindow value)
        {
            window = value;
        }

        public static FirstClassSetVM GetInstance()
        {
            return instance;
        }

        /// <summary>
        /// The setter raises PropertyChanged with the name FirstClassDevList; adding or removing
        /// items does not go through it.
        /// </summary>
        public FirstClassVMCollection FirstClassDevList
        {
            get { return firstClassDevList; }
            set
            {
                firstClassDevList = value;
                OnPropertyChanged();
            }
        }
        public FirstClassVMCollection FirstClassDevTotalList
        {
            get { return firstClassDevTotalList; }
            set
            {
                firstClassDevTotalList = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Dev服务启动命中
        /// </summary>
        /// <param name="isWork"></param>       // Dev Service是否启动成功
        public void OnMdcDevServiceStateChanged(bool isWork)
        {
            if (!isWork)
            {
                Logger.Error("[SurperDevSetVM] Device Service Is not OK", nameof(OnMdcDevServiceStateChanged));
                return;
            }
            Logger.Error("[SurperDevSetVM] Device Service Is OK", nameof(OnMdcDevServiceStateChanged));
        }
        /// <summary>
        /// 当前列表界面的Device的数量
        /// </summary>
        public int GetFisrtClassDevListCount
        {
            get { return FirstClassDevList.Count; }
        }

        /// <summary>
        /// Compared against "" in UpdateOtherDevClickState to tell whether any device holds the
        /// click lock.
        /// </summary>
        public string CurrentClickDevId
        {
            get { return currentClickDevId; }
            set { currentClickDevId = value; }
        }

        public bool CurrentClickState
        {
            get { return currentClickState; }
            set { currentClickState = value; }
        }
        /// <summary>
        /// 一个设备插卡拔卡时，其他动画的暂定状态
        /// </summary>
        /// <param name="state"></param>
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
        /// Runs on the UI thread and reads CurrentClickDevId when it executes. EnableClickFlag
        /// changes on every displayed device, while the lock holder keeps its EnableFlag. After a
        /// release the id is empty, so every device with a non-empty id gets EnableFlag.
        /// </summary>
        private void UpdateButtonStatus(bool state)
        {
            window.Dispatcher.InvokeAsync(() =>
            {
                for (int i = 0; i < FirstClassSetVM.GetInstance().FirstClassDevList.Count; i++)
                {
                    FirstClassDevList[i].EnableClickFlag = state;
                    if (FirstClassDevList[i].superDevInfo.DevId != CurrentClickDevId)
                    {
                        FirstClassDevList[i].EnableFlag = state;
                        Logger.Debug($"[UpdateButtonStatus] UpdateOtherDevClickState:{FirstClassDevList[i].superDevInfo.DeviceName}, state:{state}",
                            nameof(UpdateButtonStatus));
                    }
                }
            });
        }

        /// <summary>
        /// Returns true when the device is already known, after refreshing its stored info and
        /// display state. It returns false for null or an unknown id, which tells ReceiveDevFind to
        /// create a new entry.
        /// </summary>
        private bool IsUpdateDeviceInfo(bool isTrust, MdcDeviceW mdcDevice)
        {
            if (mdcDevice == null)
            {
                Logger.Error("FirstClassSetVM IsUpdateDeviceInfo MdcDeviceW is null", nameof(IsUpdateDeviceInfo));
                return false;
            }

            var currentDev = FirstClassDevTotalList.FirstOrDefault(p => p.superDevInfo.DevId == mdcDevice.GetDevBaseInfo().GetDevId());     
            if (currentDev == null)
            {
                Logger.Debug("FirstClassSetVM finddev is not in devlist", nameof(IsUpdateDeviceInfo));
                return false;
            }

            currentDev.superDevInfo.SetPlanetInfo(isTrust, mdcDevice);
            CheckDevVisibilityStatus(currentDev.superDevInfo.DevId);
            return true;
        }
        
        /// <summary>
        /// 检查联动状态展示是否正确
        /// </summary>
        /// <param name="devId"></param>
        private void CheckDevVisibilityStatus(string devId)
        {
            if (devId == string.Empty || devId == null || FirstClassDevList == null)
            {
                Logger.Error("FirstClassSetVM CheckDevVisibilityStatus devId is null", nameof(CheckDevVisibilityStatus));
                return;
            }

            var currentDev = FirstClassDevTotalList.FirstOrDefault(p => p.superDevInfo.DevId == devId);
            if (currentDev == null)
            {
                Logger.Error("FirstClassSetVM CheckDevVisibilityStatus currentDev is null", nameof(CheckDevVisibilityStatus));
                return;
            }

            Logger.Debug($"CheckDevVisibilityStatus IsTrust: {currentDev.superDevInfo.IsTrust}, Location:{currentDev.superDevInfo.Location}",
                nameof(CheckDevVisibilityStatus));
            if (currentDev.superDevInfo.IsTrust && !currentDev.superDevInfo.Location)
            {
                DevDisplayView(currentDev);
            }
            else if (!currentDev.superDevInfo.IsTrust && currentDev.superDevInfo.Location)
            {
                DevCancelDisplayView(currentDev);
            }
        }

        /// <summary>
        /// Dev切换到展示态
        /// </summary>
        /// <param name="currentDev"></param>
        private void DevDisplayView(FirstClassVM currentDev)
        {
            if (currentDev == null)
            {
                Logger.Error("FirstClassSetVM DevDisplayView currentDev is null", nameof(DevDisplayView));
                return;
            }
            if (!CheckListCount())
            {
                Logger.Error("FirstClassSetVM DevDisplayView list count is max", nameof(DevDisplayView));
                return;
            }

            if (currentDev.superDevInfo.IsTrust == false)
            {
                Logger.Error("FirstClassSetVM DevDisplayView isdisplay" + currentDev.superDevInfo.IsTrust.ToString(), nameof(DevDisplayView));
                return;
            }

            currentDev.superDevInfo.Location = true;
            Logger.Debug("FirstClassSetVM this dev can display, devId :" + currentDev.superDevInfo.DevId, nameof(DevDisplayView));

            FirstClassDevList.Add(currentDev);
            if (FirstClassDevList.Count != 0)
            {
                // UpdateLocalStatus is posted as a later dispatcher operation instead of being
                // called inline.
                window.Dispatcher.InvokeAsync(() =>
                {
                    window.UpdateLocalStatus();
                });
            }
        }
        /// <summary>
        /// 星球取消显示
        /// </summary>
        /// <param name="currentDev"></param>
        private void DevCancelDisplayView(FirstClassVM currentDev)
        {
            if (currentDev == null)
            {
                Logger.Error("FirstClassSetVM DevUnDisplayView currentDev is null", nameof(DevCancelDisplayView));
                return;
            }
            currentDev.superDevInfo.Location = false;
            FirstClassDevList.Remove(currentDev);

            if (FirstClassDevList.Count == 0)
            {
                Logger.Debug("FirstClassDevList count is 0", nameof(DevCancelDisplayView));
                window.Dispatcher.InvokeAsync(() =>
                {
                    window.RevertAnimation();
                    window.SwitchSuperDevSearchPage();
                });
            }
        }
        /// <summary>
        /// 判断星球界面展示的Device的数量是否超过最大值
        /// </summary>
        /// <returns></returns>
        public  bool CheckListCount()
        {
            if (FirstClassDevList.Count >= 8)
            {
                Logger.Error("FirstClassSetVM CheckListCount count is max", nameof(CheckListCount));
                return false;
            }
            return true;
        }

        private void UpdateCurrentConnDev(FirstClassVM dev)
        {
            if (dev == null)
            {
                Logger.Error("dev is null", nameof(UpdateCurrentConnDev));
                return;
            }
        }

        private void OnCurrentDevChanged()
        {
            Logger.Debug("current dev status changed", nameof(OnCurrentDevChanged));
            CurrentDevChanged?.Invoke();
        }

        /// <summary>
        /// CallerMemberName supplies the calling property's name, e.g. FirstClassDevTotalList when
        /// called from that setter.
        /// </summary>
        protected internal virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
