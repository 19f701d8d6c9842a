/*
 * Keeps two collections of device cards for a WPF page: a total list of every device reported as
 * found, and a display list of trusted devices that the view binds to, where new entries are
 * refused once it holds eight. Device messages published through the Prism event aggregator are
 * pushed onto a static queue guarded by a static monitor. A background thread started in the
 * constructor pops them one at a time, in arrival order, and dispatches them on the event type.
 * The find, lost, state, feature and animation handlers move collection changes onto the
 * application dispatcher, either directly or through a thread-pool item that posts to a
 * DispatcherSynchronizationContext. Separate subscriptions report device-control results and track
 * which card holds the click, enabling or disabling the other cards' buttons. When the display
 * list becomes empty, events send the page back to the search view.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows.Threading;
using HwMdcClientW;
using EltaVel.Common;
using VelveNia.Core;
using BelvaRel.Util;
using Prism.Events;
using Prism.Mvvm;
using Application = System.Windows.Application;

namespace EltaVel.ViewModels
{
    /// <summary>
    /// Page view model that owns the device lists and the message queue. Cards are FirstClassVM
    /// objects looked up by superDevInfo.DevId in both lists.
    /// </summary>
    public class FirstClassDevListPageViewModel : BindableBase
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Parameterless callback type used by CurrentDevChanged.
        /// </summary>
        public delegate void OnCurrentDevEventHandler();
        /// <summary>
        /// Tag passed to every tagged log call in this class, so its log lines can be filtered
        /// together.
        /// </summary>
        private static readonly string Tag = "FCVM";

        /// <summary>
        /// Display list bound to the view. Entries are added only by DevDisplayView, which takes
        /// them from the total list, and removed by DevCancelDisplayView and
        /// DeleteFromInnerDevList. All of these changes run on the dispatcher.
        /// </summary>
        private FirstClassVMCollection firstClassDevList = new FirstClassVMCollection();
        /// <summary>
        /// Every found device, displayed or not. Its entries are added on the dispatcher in
        /// ReceiveDevFind and removed in DeleteFromInnerDevList.
        /// </summary>
        private FirstClassVMCollection firstClassDevTotalList = new FirstClassVMCollection();

        public event OnCurrentDevEventHandler CurrentDevChanged;

        /// <summary>
        /// Click state last accepted by UpdateOtherDevClickState. ReceiveDevFind copies it onto new
        /// cards while a card holds the click.
        /// </summary>
        private bool currentClickState = false;
        /// <summary>
        /// Id of the card that currently holds the click; an empty string means no card holds it.
        /// </summary>
        private string currentClickDevId = string.Empty;

        /// <summary>
        /// Static FIFO of pending device messages. Producers are the event-aggregator callbacks and
        /// the consumer is the background thread; every access goes through listObj.
        /// </summary>
        static Queue<SuperDevMsgInfo> firstClassMsgList;
        /// <summary>
        /// Monitor object that guards firstClassMsgList. PopInfo also Waits on it, and PushInfo
        /// Pulses it to wake that wait.
        /// </summary>
        static object listObj = new object();

        /// <summary>
        /// Replacing the whole display list raises a change notification so bindings re-read it.
        /// Changes to the items inside raise no notification here.
        /// </summary>
        public FirstClassVMCollection FirstClassDevList
        {
            get { return this.firstClassDevList; }
            set
            {
                firstClassDevList = value;
                OnPropertyChanged("FirstClassDevList");
            }
        }

        /// <summary>
        /// Replacing the whole total list raises a change notification for FirstClassDevTotalList.
        /// </summary>
        public FirstClassVMCollection FirstClassDevTotalList
        {
            get { return this.firstClassDevTotalList; }
            set
            {
                firstClassDevTotalList = value;
                OnPropertyChanged("FirstClassDevTotalList");
            }
        }

        /// <summary>
        /// Counts only the displayed cards, not the total list.
        /// </summary>
        public int GetFisrtClassDevListCount
        {
            get
            {
                return FirstClassDevList.Count;
            }
        }

        /// <summary>
        /// Plain accessor with no change notification. UpdateOtherDevClickState and
        /// UpdateButtonStatus read and write it.
        /// </summary>
        public string CurrentClickDevId
        {
            get { return currentClickDevId; }
            set { currentClickDevId = value; }
        }

        /// <summary>
        /// Plain accessor with no change notification. It is paired with CurrentClickDevId.
        /// </summary>
        public bool CurrentClickState
        {
            get { return currentClickState; }
            set { currentClickState = value; }
        }

        /// <summary>
        /// Sets up the queue, the consumer thread and the three event subscriptions.
        /// </summary>
        public FirstClassDevListPageViewModel()
        {
            Logger.DebugTag(Tag, "init", ".ctor");


            // The queue is created before the thread starts and before the subscriptions, so
            // PushInfo and PopInfo find it non-null from the first message.
            firstClassMsgList = new Queue<SuperDevMsgInfo>();
            Thread thread = new Thread(ThreadWork);
            // As a background thread, the consumer loop does not keep the process alive when the
            // application exits.
            thread.IsBackground = true;
            // Once started, the thread blocks inside PopInfo until the first message is pushed.
            thread.Start();

            // 注册监听SuperDevice消息通知
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<SuperDevMsgChangeEvent>().Subscribe(ReceiveSuperDevMsgChangeEvent);

            // 注册监听设备控制的结果上报
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<DevControlResultEvent>().Subscribe(ReportFeatureTask, filter => filter.devFeatureW != DevFeatureW.DEV_FEATURE_INVALID);

            //点击某一设备更新其他设备的按钮
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<UpdateOtherDevClickStateEvent>().Subscribe(UpdateOtherDevClickState);
        }

        /// <summary>
        /// The subscription filter drops results whose feature is DEV_FEATURE_INVALID, so only
        /// feature results reach this method. A retCode of 0 is reported as a success; any other
        /// code is reported as a failure together with its numeric value.
        /// </summary>
        private void ReportFeatureTask(DevControlResult featureTaskReportInfo)
        {
            if (featureTaskReportInfo.retCode == 0)
            {
                DataReporter.ConnectedDevice(featureTaskReportInfo.devFeatureW.ToString(), featureTaskReportInfo.featureStateW.ToString());
            }
            else
            {
                DataReporter.ConnectFailed(featureTaskReportInfo.devFeatureW.ToString(), featureTaskReportInfo.featureStateW.ToString(), featureTaskReportInfo.retCode.ToString());

            }

        }

        /// <summary>
        /// Consumer loop that runs for the life of the thread. PopInfo blocks while the queue is
        /// empty, so the loop does not spin when there is no work. After each message it sleeps 100
        /// ms, so a burst of 30 queued messages takes at least 3 seconds to drain.
        /// </summary>
        public void ThreadWork()
        {
            while (true)
            {
                SuperDevMsgInfo superDevMsgInfo = PopInfo();

                // PopInfo returns null only when the queue field is null; such a result is logged
                // and skipped.
                if (superDevMsgInfo == null)
                {
                    Logger.ErrorTag(Tag, "ThreadWork superDevMsgInfo is null", "ThreadWork");
                    continue;
                }
                Logger.DebugTag(Tag, "Start Task", "ThreadWork");
                DealFirstClassInfo(superDevMsgInfo);
                Logger.DebugTag(Tag, "end Task", "ThreadWork");
                Thread.Sleep(100);
            };
        }

        /// <summary>
        /// Removes the oldest message under the listObj lock. When the queue is empty, Monitor.Wait
        /// releases the lock, blocks until PushInfo pulses, then takes the lock back before
        /// dequeuing.
        /// </summary>
        public SuperDevMsgInfo PopInfo()
        {
            if (null == firstClassMsgList)
            {
                Logger.ErrorTag(Tag, "firstClassMsgList is null", "PopInfo");
                return null;
            }
            // The lock is taken before the try block, so the finally block releases it only once
            // it is actually held. The finally also covers the path through Wait.
            Monitor.Enter(listObj);
            SuperDevMsgInfo info = null;
            try
            {
                Logger.DebugTag(Tag, $"firstClassMsgList Count:{firstClassMsgList.Count}", "PopInfo");
                if (firstClassMsgList.Count > 0)
                {
                    info = firstClassMsgList.Dequeue();
                }
                else
                {
                    Logger.DebugTag(Tag, "firstClassMsgList Count is null, wait listObj", "PopInfo");
                    // The Wait sits inside the locked region because Monitor.Wait requires the
                    // caller to own the lock.
                    Monitor.Wait(listObj);
                    Logger.DebugTag(Tag, "firstClassMsgList Count is null wait end", "PopInfo");
                    info = firstClassMsgList.Dequeue();
                }
            }
            finally
            {
                Monitor.Exit(listObj);
            }
            return info;
        }
        /// <summary>
        /// Producer side of the queue. It appends the message and pulses listObj so that a consumer
        /// blocked in PopInfo wakes up.
        /// </summary>
        public void PushInfo(SuperDevMsgInfo superDevMsgInfo)
        {
            if (null == firstClassMsgList)
            {
                Logger.ErrorTag(Tag, "firstClassMsgList is null", "PushInfo");
                return;
            }
            Monitor.Enter(listObj);

            Logger.DebugTag(Tag, "firstClassMsgList is Push start", "PushInfo");
            SuperDevMsgInfo superDev2 = superDevMsgInfo;
            firstClassMsgList.Enqueue(superDev2);
            Logger.DebugTag(Tag, "firstClassMsgList Push end", "PushInfo");

            // Pulse must be called while the lock is held. The woken consumer continues only after
            // Exit releases the lock on the next line.
            Monitor.Pulse(listObj);
            Monitor.Exit(listObj);
        }

        /// <summary>
        /// Runs on the background thread. It rejects null messages and the NONE type, then hands
        /// the fields relevant to each event type to the matching Deal method.
        /// </summary>
        public void DealFirstClassInfo(SuperDevMsgInfo superDevMsgInfo)
        {
            if (superDevMsgInfo == null || superDevMsgInfo.superDevEventsType == SuperDevEventsType.NONE)
            {
                Logger.ErrorTag(Tag, "DealInfo start is fail", "DealFirstClassInfo");
                return;
            }
            Logger.DebugTag(Tag, "DealInfo event type:" + superDevMsgInfo.superDevEventsType, "DealFirstClassInfo");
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
                case SuperDevEventsType.DEV_FEATURE_CAHNGE:
                    DealFeatureChange(superDevMsgInfo.devId, superDevMsgInfo.devFeatureStateInfoW);
                    break;
                case SuperDevEventsType.DEV_ANIMATION_CHANGE:
                    DealAnimationChange(superDevMsgInfo.devId, superDevMsgInfo.animationType);
                    break;
                // Any event type that has no case here is logged as a warning and dropped.
                default:
                    Logger.WarnTag(Tag, "subscribeType is null", "DealFirstClassInfo");
                    break;
            }
        }

        /// <summary>
        /// A null device is rejected here; otherwise the find is passed on to ReceiveDevFind.
        /// </summary>
        private void DealDevFind(bool isTrust, MdcDeviceW mdcDevice)
        {
            if (null == mdcDevice)
            {
                Logger.ErrorTag(Tag, "dealInfo devFind is null", "DealDevFind");
                return;
            }
            ReceiveDevFind(isTrust, mdcDevice);
        }
        /// <summary>
        /// Only an empty id is rejected here. A null id passes through and is caught by the null
        /// check in ReceiveDevLost.
        /// </summary>
        private void DealDevLost(string devId)
        {
            if (devId == string.Empty)
            {
                Logger.ErrorTag(Tag, "dealInfo devLost is null", "DealDevLost");
                return;
            }
            ReceiveDevLost(devId);
        }
        /// <summary>
        /// Only an empty id is rejected here. A null id is caught later in ReceiveDevStatecChange.
        /// </summary>
        private void DealDevStatecChange(string devId, DeviceStateW devState)
        {
            if (devId == string.Empty)
            {
                Logger.ErrorTag(Tag, "dealInfo devConnStatus is null", "DealDevStatecChange");
                return;
            }
            ReceiveDevStatecChange(devId, devState);
        }
        /// <summary>
        /// An empty id or a null feature info is rejected. A null id is caught later in
        /// ReceiveDevFeatureChange.
        /// </summary>
        private void DealFeatureChange(string devId, DevFeatureStateInfoW devFeatureStateInfoW)
        {
            if (devId == string.Empty || devFeatureStateInfoW == null)
            {
                Logger.ErrorTag(Tag, "dealInfo feature fail is null", "DealFeatureChange");
                return;
            }
            ReceiveDevFeatureChange(devId, devFeatureStateInfoW);
        }
        private void DealAnimationChange(string devId, AnimationType animationType)
        {
            if (devId == string.Empty)
            {
                Logger.ErrorTag(Tag, "dealInfo animation change is null", "DealAnimationChange");
                return;
            }
            // Unlike the other Deal methods, this posts the handler itself to the dispatcher,
            // because ReceiveAnimationChange reads the display list directly.
            Application.Current.Dispatcher.InvokeAsync((Action)(() => ReceiveAnimationChange(devId, animationType)));
        }

        /// <summary>
        /// Subscriber for SuperDevMsgChangeEvent. It only enqueues the message, so the publisher
        /// returns after a short locked push, and the background thread does the processing.
        /// </summary>
        private void ReceiveSuperDevMsgChangeEvent(SuperDevMsgInfo superDevMsgInfo)
        {
            if (superDevMsgInfo == null)
            {
                Logger.ErrorTag(Tag, "Rev superDevMsgInfo is null", "ReceiveSuperDevMsgChangeEvent");
                return;
            }
            Logger.DebugTag(Tag, "Rev superDevMsgInfo EventsType" + superDevMsgInfo.superDevEventsType, "ReceiveSuperDevMsgChangeEvent");
            PushInfo(superDevMsgInfo);
        }

        /// <summary>
        /// Called on the background thread. After logging, all list work is posted to the
        /// dispatcher, because the total list and the display list are touched there.
        /// </summary>
        private void ReceiveDevFind(bool isTrust, MdcDeviceW mdcDeviceW)
        {
            Logger.DebugTag(Tag, "Received DevFind Event", "ReceiveDevFind");
            if (null == mdcDeviceW)
            {
                Logger.ErrorTag(Tag, "ReceiveDevFindEvent mdcDeviceW is null", "ReceiveDevFind");
                return;
            }
            Logger.DebugTag(Tag, "devName:" + mdcDeviceW.GetDevBaseInfo().GetDevName() + ", devId:" + mdcDeviceW.GetDevBaseInfo().GetDevId() +
            $", devType:{mdcDeviceW.GetDevBaseInfo().GetDevType()}, isDisPlay:{isTrust}", "ReceiveDevFind");

            Application.Current.Dispatcher.InvokeAsync(() =>
           {
               // A device already in the total list is refreshed in place, and its visibility is
               // re-checked by IsUpdateDeviceInfo; no second card is created for it.
               if (IsUpdateDeviceInfo(isTrust, mdcDeviceW))
               {
                   Logger.WarnTag(Tag, "Update current dev info.", "ReceiveDevFind");
                   return;
               }
               Logger.DebugTag(Tag, "add new DevId :" + mdcDeviceW.GetDevBaseInfo().GetDevId(), "ReceiveDevFind");

               FirstClassVM devVM = new FirstClassVM(isTrust, mdcDeviceW);
               if (null == devVM)
               {
                   Logger.ErrorTag(Tag, "Create device viewmodel failed.", "ReceiveDevFind");
                   return;
               }

               // While another card holds the click, both flags on the new card are set to
               // CurrentClickState, so it matches the cards that UpdateButtonStatus has already
               // switched.
               if (CurrentClickDevId != string.Empty)
               {
                   devVM.EnableClickFlag = CurrentClickState;
                   devVM.EnableFlag = CurrentClickState;
               }

               // Every new device enters the total list, whether or not it is trusted and whether
               // or not there is room to display it.
               FirstClassDevTotalList.Add(devVM);
               // A scan is reported only for devices that are not already connected.
               if (mdcDeviceW.GetDevState() != DeviceStateW.DEVICE_CONNECTED)
               {
                   DataReporter.ScanDevice(mdcDeviceW.GetDevBaseInfo()
                       .GetDevType()
                       .ToString(),
                       mdcDeviceW.GetTrustState().ToString(),
                       mdcDeviceW.GetVersionCapability().ToString());
               }
               Logger.Warn(
                  $"FirstClassDevTotalList count: {FirstClassDevTotalList.Count()}", "ReceiveDevFind");
               // Reports the scan again, split by whether the device qualifies for display. This
               // runs before DevDisplayView, so the new card is not yet counted in the display
               // list.
               DataReportScanSuperDevice(devVM, mdcDeviceW);

               // DevDisplayView decides, from trust and from the room left, whether the new card
               // is shown.
               DevDisplayView(devVM);
           });
        }

        /// <summary>
        /// Chooses between the two scan reports. A trusted device is reported as a super device
        /// while the display list holds fewer than eight cards; otherwise it is reported as an
        /// un-super device. For example, with 7 cards displayed, a trusted device is reported as
        /// super, and with 8 it is reported as un-super. Connected devices are never reported.
        /// </summary>
        private void DataReportScanSuperDevice(FirstClassVM firstClassVM, MdcDeviceW mdcDeviceW)
        {
            if (firstClassVM == null)
            {
                Logger.Error("FirstClassSetVM DataReportScanSuperDevice firstClassVM is null", "DataReportScanSuperDevice");
                return;
            }
            if (!CheckListCount() || !firstClassVM.superDevInfo.IsTrust)
            {
                Logger.Warn("FirstClassSetVM DataReportScanSuperDevice list count is max or IsTrust is false", "DataReportScanSuperDevice");
                if (mdcDeviceW.GetDevState() != DeviceStateW.DEVICE_CONNECTED)
                {
                    DataReporter.ScanUnSpuerDevice(mdcDeviceW.GetDevBaseInfo().GetDevType().ToString(),
                        mdcDeviceW.GetTrustState().ToString(), mdcDeviceW.GetVersionCapability().ToString());
                }
            }
            else
            {
                if (mdcDeviceW.GetDevState() != DeviceStateW.DEVICE_CONNECTED)
                {
                    DataReporter.ScanSuperDevice(mdcDeviceW.GetDevBaseInfo().GetDevType().ToString(),
                        mdcDeviceW.GetTrustState().ToString(), mdcDeviceW.GetVersionCapability().ToString());
                }
            }
        }

        /// <summary>
        /// The removal runs on the dispatcher through InvokeAsync, the same route ReceiveDevFind
        /// uses. A lost message that arrives after a find is therefore handled after that find.
        /// </summary>
        private void ReceiveDevLost(string lostDevId)
        {
            if (lostDevId == null)
            {
                Logger.ErrorTag(Tag, "ReceiveDevFindEvent mdcDeviceW is null", "ReceiveDevLost");
                return;
            }

            Logger.DebugTag(Tag, $"lostDevId:{lostDevId}", "ReceiveDevLost");
            Application.Current.Dispatcher.InvokeAsync((Action)(() => DeleteFromInnerDevList(lostDevId)));

        }
        /// <summary>
        /// 接收设备状态改变
        /// </summary>
        private void ReceiveDevStatecChange(string devId, DeviceStateW devState)
        {
            // The upstream check only rejected an empty id; a null id stops here.
            if (null == devId)
            {
                Logger.ErrorTag(Tag, "devId is null", "ReceiveDevStatecChange");
                return;
            }
            Logger.DebugTag(Tag, $"connState Id:{devId} devState:{devState}", "ReceiveDevStatecChange");

            // The thread-pool item installs a dispatcher context and posts to it, so the update
            // runs on the UI thread. Its place in the dispatcher queue depends on when the pool
            // thread runs, not only on the order of the messages.
            ThreadPool.QueueUserWorkItem(a =>
            {
                SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext(Application.Current.Dispatcher));
                SynchronizationContext.Current.Post(pl =>
                {
                    // The status is stored on the total-list entry even when the device is not
                    // displayed, so that DevDisplayView can later use it to decide whether the
                    // card goes to the top.
                    FirstClassVM currentTotalDev = FirstClassDevTotalList.FirstOrDefault(p => p.superDevInfo.DevId == devId);
                    if (null == currentTotalDev)
                    {
                        Logger.ErrorTag(Tag, "ReceiveDevConnStateIsDisplayEvent currentTotalDev is null", "ReceiveDevStatecChange");
                        return;
                    }
                    currentTotalDev.superDevInfo.ConnectStatus = devState;
                    //检查设备是否在显示列表
                    FirstClassVM currentDev = FirstClassDevList.FirstOrDefault(p => p.superDevInfo.DevId == devId);
                    // A device that is found but not displayed stops here, after the total-list
                    // update.
                    if (null == currentDev)
                    {
                        Logger.ErrorTag(Tag, "ReceiveDevConnStateIsDisplayEvent currentDev is null", "ReceiveDevStatecChange");
                        return;
                    }
                    //在线设备无条件上移
                    if (devState == DeviceStateW.DESC_ACTIVE || devState == DeviceStateW.DEVICE_CONNECTED ||
                        devState == DeviceStateW.DESC_ABNORMAL || devState == DeviceStateW.DEVICE_ABNORMAL)
                    {
                        // Online states move the card to index 0; other states leave its position
                        // alone. For example, with [A, B, C], C connecting gives [C, A, B].
                        FirstClassDevList.Move(FirstClassDevList.IndexOf(currentDev), 0);
                    }
                    Logger.WarnTag(Tag, "Update currentDev devState.", "ReceiveDevStatecChange");
                    currentDev.superDevInfo.ConnectStatus = devState;
                }, null);
            });

        }

        /// <summary>
        /// 接收设备能力改变
        /// </summary>
        private void ReceiveDevFeatureChange(string devId, DevFeatureStateInfoW devFeatureStateInfoW)
        {
            // The id is logged before the null check, so a null id still produces this line.
            Logger.Debug("ReceiveDevFeatureChange,devId ： " + devId, "ReceiveDevFeatureChange");

            if (devId == null || devFeatureStateInfoW == null)
            {
                Logger.ErrorTag(Tag, "ReceiveDevFeatureStateIsDisplayEvent devId is null", "ReceiveDevFeatureChange");
                return;
            }
            // Both lists are updated on the dispatcher, the total list first, because the display
            // list is bound to the view.
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                Logger.DebugTag(Tag, "list UpdateNameAndFailMsg start", "ReceiveDevFeatureChange");
                UpdateFeatureTotalList(devId, devFeatureStateInfoW);
                UpdateFeatureDisplayList(devId, devFeatureStateInfoW);
            });
        }

        /// <summary>
        /// 接收动画通知
        /// </summary>
        private void ReceiveAnimationChange(string devId, AnimationType animationType)
        {

            // This runs on the UI dispatcher, because the display list is bound to the view. Only
            // cards in the display list are animated, and animation types not listed below are
            // ignored.
            Logger.DebugTag(Tag, "start type:" + animationType, "ReceiveAnimationChange");

            if (devId == null)
            {
                Logger.ErrorTag(Tag, "devId is null", "ReceiveAnimationChange");
                return;
            }

            // Only displayed cards are searched. Animation messages for devices that are known but
            // hidden are logged and ignored.
            var dev = FirstClassDevList.FirstOrDefault(p => p.superDevInfo.DevId == devId);
            if (dev == null)
            {
                Logger.ErrorTag(Tag, "devId not in the list", "ReceiveAnimationChange");
                return;
            }
            switch (animationType)
            {
                case AnimationType.CLOSE_ANIMATION:
                    {
                        // CLOSE only stops the card's current animation.
                        dev.CloseAnimation();
                        break;
                    }
                case AnimationType.OPEN_DISABLING_ANIMATION:
                    {
                        // Any running animation is closed and the card's click and prepare-connect
                        // flags are cleared before the disabling animation starts.
                        dev.CloseAnimation();
                        dev.CurrentClickStatus = false;
                        dev.PrepareConnect = false;
                        dev.OpenDisableAnimation();
                        break;
                    }
                case AnimationType.OPEN_ENABLING_ANIMATION:
                case AnimationType.OPEN_CONNECTING_ANIMATION:
                    {
                        // The enabling and connecting animations share one path;
                        // UpdateDeviceAnimation decides the greyed state from the connection
                        // status.
                        UpdateDeviceAnimation(dev);
                        break;
                    }
            }

        }
        /// <summary>
        /// Marks the card as clicked and swaps its current animation for the enabling one. It then
        /// sets PrepareConnect from the live ConnStatus.
        /// </summary>
        private void UpdateDeviceAnimation(FirstClassVM dev)
        {
            if (null == dev)
            {
                Logger.Error("dev is null", "UpdateDeviceAnimation");
                return;
            }
            // The current animation is closed before a new one is opened.
            dev.CloseAnimation();
            dev.CurrentClickStatus = true;
            dev.OpenEnableAnimation();

            // 连接过程中需要置灰，连接成功需要恢复正常
            if (dev.ConnStatus == DeviceStateW.DESC_CONNECTING)
            {
                dev.PrepareConnect = true;
            }
            else
            {
                dev.PrepareConnect = false;
            }
            Logger.Debug($"PrepareConnect:{dev.PrepareConnect}", "UpdateDeviceAnimation");
        }

        /// <summary>
        /// 更新总列表的设备能力变化列表
        /// </summary>
        private void UpdateFeatureTotalList(string devId, DevFeatureStateInfoW devFeatureStateInfoW)
        {
            // Updates the card in the total list. If the device is not in that list, the change is
            // logged and dropped for this list only.
            FirstClassVM totalDev = FirstClassDevTotalList.FirstOrDefault(p => p.superDevInfo.DevId == devId);
            if (null == totalDev)
            {
                Logger.ErrorTag(Tag, "FeatureState totalDev is null", "UpdateFeatureTotalList");
                return;
            }
            Logger.DebugTag(Tag, "TotalList UpdateNameAndFailMsg", "UpdateFeatureTotalList");
            UpdateNameAndFailMsg(totalDev, devId, devFeatureStateInfoW);
        }

        /// <summary>
        /// 更新设备显示的设备能力变化列表
        /// </summary>
        private void UpdateFeatureDisplayList(string devId, DevFeatureStateInfoW devFeatureStateInfoW)
        {
            // Updates the matching card in the display list. Devices that are not displayed are
            // logged and skipped.
            FirstClassVM dev = FirstClassDevList.FirstOrDefault(p => p.superDevInfo.DevId == devId);
            if (null == dev)
            {
                Logger.ErrorTag(Tag, "FeatureState dev is null", "UpdateFeatureDisplayList");
                return;
            }
            Logger.DebugTag(Tag, "DisplayList UpdateNameAndFailMsg", "UpdateFeatureDisplayList");
            UpdateNameAndFailMsg(dev, devId, devFeatureStateInfoW);
        }

        /// <summary>
        /// The caller has already checked that devFeatureStateInfoW is non-null, so only the card
        /// and the id are checked here. A name change and a connection failure are handled
        /// independently, so one message can trigger both.
        /// </summary>
        private void UpdateNameAndFailMsg(FirstClassVM firstClassVM, string devId, DevFeatureStateInfoW devFeatureStateInfoW)
        {
            if (firstClassVM == null || devId == null)
            {
                Logger.ErrorTag(Tag, "UpdateNameAndFailMsg is fail", "UpdateNameAndFailMsg");
                return;
            }

            //更新设备名称
            if (devFeatureStateInfoW.GetDevFeature() == DevFeatureW.DEV_FEATURE_NAME)
            {
                Logger.DebugTag(Tag, "old DevName is :" + firstClassVM.superDevInfo.DeviceName + " New Name is:" + devFeatureStateInfoW.GetExtInfo()
                    , "UpdateNameAndFailMsg");
                string devName = devFeatureStateInfoW.GetExtInfo();
                // Name feature info may carry a "name=" prefix, which is cut as the first five
                // characters. For example, "name=Desk" becomes "Desk".
                if (devName.Contains("name="))
                {
                    devName = devName.Remove(0, 5);
                }
                firstClassVM.superDevInfo.DeviceName = devName;
                // Publishes the new name so that card views can update their titles.
                Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<DevCardEvent>().Publish
                    (new DevCardBaseEvent
                {
                    devCardEventType = DevCardEventType.UPDATE_CARD_NAME,
                    devId = devId,
                    cardName = devName
                });
            }

            //异常和失败
            if (devFeatureStateInfoW.GetFeatureState() == FeatureStateW.FEATURE_CONN_FAILED)
            {
                Logger.ErrorTag(Tag, "Receive feature Fail message", "UpdateNameAndFailMsg");
                // A failed feature connection is routed to the fail notice as a FEATURE_FAIL.
                FailMsgNoticeView(devId, FailType.FEATURE_FAIL);
            }

        }
        /// <summary>
        /// Acts only on displayed cards. For a device that is only in the total list, this logs and
        /// returns.
        /// </summary>
        private void FailMsgNoticeView(string devId, FailType failType)
        {
            if (devId == null)
            {
                Logger.ErrorTag(Tag, "FailMsgNoticeView devId is null", "FailMsgNoticeView");
                return;
            }

            FirstClassVM dev = FirstClassDevList.FirstOrDefault(p => p.superDevInfo.DevId == devId);
            if (null == dev)
            {
                Logger.ErrorTag(Tag, "ConnectFail DevState dev is null", "FailMsgNoticeView");
                return;
            }
            Logger.ErrorTag(Tag, "Receive Connect Fail message", "FailMsgNoticeView");
            ControlPlanetsView controlPlanetsNoticeView = new ControlPlanetsView();
            switch (failType)
            {
                // Clears PrepareConnect on the card and publishes a DEV_CONTROL_CONN_DEV result
                // with code 4026 and an invalid feature for this device. ReportFeatureTask's
                // subscription filter excludes such a result.
                case FailType.CONNECT_FAIL:
                    {
                        controlPlanetsNoticeView.failType = FailType.CONNECT_FAIL;
                        dev.PrepareConnect = false;
                        DevControlResult result = new DevControlResult(DevControlCmdW.DEV_CONTROL_CONN_DEV, 4026, DevFeatureW.DEV_FEATURE_INVALID, FeatureStateW.FEATURE_INVALID, "");
                        result.devId = devId;
                        Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<DevControlResultEvent>().Publish(result);
                        break;
                    }
                case FailType.FEATURE_FAIL:
                    {
                        // Marks the card with an enable-failed feature state, starts its fail
                        // timer, and clears PrepareConnect.
                        controlPlanetsNoticeView.failType = FailType.FEATURE_FAIL;
                        dev.FeatureState = FeatureStateFailEnum.FEATURE_ENABLE_FAILED;
                        dev.StartFeatureFailTimer();
                        dev.PrepareConnect = false;
                        break;
                    }
                default:
                    {
                        Logger.ErrorTag(Tag, "FailMsgNoticeView failType is none", "FailMsgNoticeView");
                        break;
                    }
            }

        }

        /// <summary>
        /// Removes the device from the total list on the calling thread, which for lost devices is
        /// the UI dispatcher, after any find posted there before. It is removed from the display
        /// list on the UI dispatcher. If the device is missing from the total list, the display
        /// list is not searched at all.
        /// </summary>
        public void DeleteFromInnerDevList(string devId)
        {
            // Guards the public entry point against a null id; ReceiveDevLost's own null check
            // protects only its own call path.
            if (null == devId)
            {
                Logger.Error("devId is null", "DeleteFromInnerDevList");
                return;
            }
            Logger.Debug("delete dev id:" + devId, "DeleteFromInnerDevList");
            //删除总列表的设备
            FirstClassVM totalDev = FirstClassDevTotalList.FirstOrDefault(p => p.superDevInfo.DevId == devId);
            if (null == totalDev)
            {
                Logger.ErrorTag(Tag, "FirstClassDevTotalList currentToalDev lost is null", "DeleteFromInnerDevList");
                return;
            }
            Logger.DebugTag(Tag, "TotalList devLost is remove", "DeleteFromInnerDevList");
            // The card's animation is stopped before it leaves the total list.
            totalDev.CloseAnimation();
            FirstClassDevTotalList.Remove(totalDev);

            //删除显示的设备
            ThreadPool.QueueUserWorkItem(a =>
            {
                // Removal from the display list is posted to the dispatcher through a thread-pool
                // hop, so it runs after the total-list removal, not within the same call.
                SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext(Application.Current.Dispatcher));
                SynchronizationContext.Current.Post(pl =>
                {
                    FirstClassVM currentDev = FirstClassDevList.FirstOrDefault(p => p.superDevInfo.DevId == devId);
                    if (null == currentDev)
                    {
                        Logger.ErrorTag(Tag, "FirstClassDevTotalList currentDev lost is null", "DeleteFromInnerDevList");
                        return;
                    }

                    Logger.DebugTag(Tag, "display List devLost is remove", "DeleteFromInnerDevList");
                    currentDev.CloseAnimation();
                    FirstClassDevList.Remove(currentDev);

                    Logger.Debug("FirstClassDevList cur count:" + FirstClassDevList.Count, "DeleteFromInnerDevList");
                    // When the last displayed card goes, the page switches back to search, and the
                    // main window is asked to refresh its local status.
                    if (FirstClassDevList.Count == 0)
                    {
                        Logger.Debug("FirstClassDevList count is 0", "DeleteFromInnerDevList");
                        Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<UpdateFirstClassEvent>().Publish(UpdateFirstClassActions.REMOVE_SWITCVH_SEARCH_PAGE);
                        Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<MainWindowRefreshLocalStatusEvent>().Publish(true);
                    }
                }, null);
            });
        }

        /// <summary>
        /// 设备服务状态变化
        /// </summary>
        /// <param name="isWork">true为重启 false为挂了</param>
        public void OnMdcDevServiceStateChanged(bool isWork)
        {
            // Both outcomes are only logged, at error level; neither the lists nor the queue
            // change.
            if (!isWork)
            {
                Logger.Error("Device Service Is not OK", "OnMdcDevServiceStateChanged");
            }
            else
            {
                Logger.Error("Device Service Is OK", "OnMdcDevServiceStateChanged");
            }
        }

        /// <summary>
        /// Holds the click lock for one card. A false state claims the lock and is accepted only
        /// when no card holds it or the same card already does. A true state releases the lock and
        /// is accepted only from its holder. For example, A sends false, so the id becomes A and
        /// the other cards are disabled; B then sends false and is ignored; A sends true, the id is
        /// cleared, and all cards are enabled.
        /// </summary>
        public void UpdateOtherDevClickState(UpdateOtherDevClickStateStruct stateStruct)
        {
            if (stateStruct.state == false)
            {
                if (CurrentClickDevId == "" || CurrentClickDevId == stateStruct.devId)
                {
                    CurrentClickDevId = stateStruct.devId;
                    CurrentClickState = stateStruct.state;
                    UpdateButtonStatus(stateStruct.state);
                }
            }
            else
            {
                if (stateStruct.devId == CurrentClickDevId)
                {
                    CurrentClickDevId = "";
                    CurrentClickState = stateStruct.state;
                    UpdateButtonStatus(stateStruct.state);
                }
            }
        }

        /// <summary>
        /// Every displayed card gets EnableClickFlag, while EnableFlag changes on every card except
        /// the holder. CurrentClickDevId is read when the posted action runs, so after a release
        /// (empty id) all cards get EnableFlag.
        /// </summary>
        private void UpdateButtonStatus(bool state)
        {

            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                for (int i = 0; i < FirstClassDevList.Count; i++)
                {
                    FirstClassDevList[i].EnableClickFlag = state;
                    if (FirstClassDevList[i].superDevInfo.DevId != CurrentClickDevId)
                    {
                        FirstClassDevList[i].EnableFlag = state;
                        Logger.Debug($"UpdateOtherDevClickState:{FirstClassDevList[i].superDevInfo.DeviceName}, state:{state}", "UpdateButtonStatus");
                    }
                }
            });
        }


        /// <summary>
        /// 更新设备信息
        /// </summary>
        /// <param name="mdcDevice"></param>
        /// <returns></returns>
        private bool IsUpdateDeviceInfo(bool isTrust, MdcDeviceW mdcDevice)
        {
            // Returns true when the device is already known, in which case ReceiveDevFind must not
            // add it again. False means add it as a new card.
            if (null == mdcDevice)
            {
                Logger.ErrorTag(Tag, "IsUpdateDeviceInfo MdcDeviceW is null", "IsUpdateDeviceInfo");
                return false;
            }
            FirstClassVM devVM = FirstClassDevTotalList.FirstOrDefault(p => p.superDevInfo.DevId == mdcDevice.GetDevBaseInfo().GetDevId());
            if (null == devVM)
            {
                Logger.DebugTag(Tag, "finddev is not in devlist", "IsUpdateDeviceInfo");
                return false;
            }
            // Refreshes the stored trust and device data on the existing card before visibility is
            // re-checked.
            devVM.superDevInfo.SetPlanetInfo(isTrust, mdcDevice);

            //根据isTrust，决定是否增加到显示列表
            CheckDevVisibilityStatus(devVM.superDevInfo.DevId);
            return true;
        }
        /// <summary>
        /// Location serves as the card's in-display-list flag. A trusted card that is not shown is
        /// displayed, subject to capacity, and an untrusted card that is shown is hidden. The other
        /// two combinations are left unchanged.
        /// </summary>
        private void CheckDevVisibilityStatus(string devId)
        {
            if (devId == string.Empty || devId == null || FirstClassDevList == null)
            {
                Logger.ErrorTag(Tag, "CheckDevVisibilityStatus devId is null", "CheckDevVisibilityStatus");
                return;
            }

            //找到该设备
            FirstClassVM currentDev = FirstClassDevTotalList.FirstOrDefault(p => p.superDevInfo.DevId == devId);
            if (null == currentDev)
            {
                Logger.ErrorTag(Tag, "CheckDevVisibilityStatus currentDev is null", "CheckDevVisibilityStatus");
                return;
            }
            Logger.Debug($"CheckDevVisibilityStatus IsTrust: {currentDev.superDevInfo.IsTrust}, Location:{currentDev.superDevInfo.Location}", "CheckDevVisibilityStatus");
            //PC不可信，保要隐藏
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
        /// Adds a trusted card to the display list if fewer than eight are shown. Location is set
        /// right away, while the add itself is posted to the dispatcher.
        /// </summary>
        private void DevDisplayView(FirstClassVM currentDev)
        {

            if (null == currentDev)
            {
                Logger.ErrorTag(Tag, "DevDisplayView currentDev is null", "DevDisplayView");
                return;
            }
            if (!CheckListCount())
            {
                Logger.ErrorTag(Tag, "DevDisplayView list count is max", "DevDisplayView");
                return;
            }

            if (!currentDev.superDevInfo.IsTrust)
            {
                Logger.ErrorTag(Tag, "DevDisplayView isdisplay" + currentDev.superDevInfo.IsTrust.ToString(), "DevDisplayView");
                return;
            }

            // Location is set before the posted add runs, so CheckDevVisibilityStatus treats the
            // card as shown from this point on.
            currentDev.superDevInfo.Location = true;
            Logger.DebugTag(Tag, "this dev can display, devId :" + currentDev.superDevInfo.DevId, "DevDisplayView");
            ThreadPool.QueueUserWorkItem(a =>
            {
                SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext(Application.Current.Dispatcher));
                SynchronizationContext.Current.Post(pl =>
                {
                    FirstClassDevList.Add(currentDev);
                    Logger.WarnTag(Tag, "FirstClassDevList.Add(currentDev)", "DevDisplayView");

                    //在线设备上移到头部
                    if (currentDev.superDevInfo.ConnectStatus == DeviceStateW.DESC_ACTIVE ||
                        currentDev.superDevInfo.ConnectStatus == DeviceStateW.DEVICE_CONNECTED ||
                        currentDev.superDevInfo.ConnectStatus == DeviceStateW.DESC_ABNORMAL ||
                        currentDev.superDevInfo.ConnectStatus == DeviceStateW.DEVICE_ABNORMAL)
                    {
                        // Online cards go to the head of the list, using the same state set as
                        // ReceiveDevStatecChange.
                        FirstClassDevList.Move(FirstClassDevList.IndexOf(currentDev), 0);
                    }
                    Logger.WarnTag(Tag, $"FirstClassDevList count: {FirstClassDevList.Count()}", "DevDisplayView");
                    if (FirstClassDevList.Count != 0)
                    {
                        Logger.DebugTag(Tag, "Send SWITCH_DEVLIST_SHOW_PAGE", "DevDisplayView");
                        // Tells the page to switch from search to the device-list view.
                        Singleton<EventAggregatorRepository>
                            .GetInstance.eventAggregator.GetEvent<UpdateFirstClassEvent>().Publish(UpdateFirstClassActions.SWITCH_DEVLIST_SHOW_PAGE);
                    }
                }, null);
            });
        }

        /// <summary>
        /// Hides a card. Location and the animation are cleared at once, while the list removal is
        /// posted to the dispatcher.
        /// </summary>
        private void DevCancelDisplayView(FirstClassVM currentDev)
        {
            if (null == currentDev)
            {
                Logger.ErrorTag(Tag, "DevUnDisplayView currentDev is null", "DevCancelDisplayView");
                return;
            }
            currentDev.superDevInfo.Location = false;
            //设备列表的取消设备动画
            currentDev.CloseAnimation();
            ThreadPool.QueueUserWorkItem(a =>
            {
                SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext(Application.Current.Dispatcher));
                SynchronizationContext.Current.Post(pl =>
                {
                    // Removing a card that is not in the list leaves the list unchanged. The
                    // empty-list check below still runs.
                    FirstClassDevList.Remove(currentDev);
                    // 发现设备个数为0 ，回到搜索页面
                    if (FirstClassDevList.Count == 0)
                    {
                        Logger.Debug("FirstClassDevList count is 0", "DevCancelDisplayView");
                        Singleton<EventAggregatorRepository>
                            .GetInstance.eventAggregator.GetEvent<UpdateFirstClassEvent>().Publish(UpdateFirstClassActions.REMOVE_SWITCVH_SEARCH_PAGE);
                        Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<MainWindowRefreshLocalStatusEvent>().Publish(true);
                    }
                }, null);
            });
        }
        /// <summary>
        /// Capacity check for the display list. It returns false at 8 or more cards, so 7 passes
        /// and 8 fails, and it logs each refusal.
        /// </summary>
        public bool CheckListCount()
        {
            if (FirstClassDevList.Count >= 8)
            {
                Logger.ErrorTag(Tag, "CheckListCount count is max", "CheckListCount");
                return false;
            }
            return true;
        }

        private void UpdateCurrentConnDev(FirstClassVM dev)
        {
            if (null == dev)
            {
                Logger.Error("dev is null", "UpdateCurrentConnDev");
                return;
            }
        }
        /// <summary>
        /// Raises CurrentDevChanged when it has subscribers; with none, it only logs.
        /// </summary>
        private void OnCurrentDevChanged()
        {
            Logger.Debug("current dev status changed", "OnCurrentDevChanged");
            CurrentDevChanged?.Invoke();
        }

        /// <summary>
        /// Raises the PropertyChanged event declared in this class with the given property name.
        /// With no subscribers, nothing is raised.
        /// </summary>
        protected internal virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
