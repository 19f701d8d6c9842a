/*
 * Wraps one client wrapper in a process-wide manager and connects it to the shared Prism event
 * aggregator in both directions. Init stores the wrapper and attaches handlers that republish each
 * client callback as an aggregator event, so other components never touch the client directly.
 * LaunchEvent and ToolStateShowSingleEntryEvent from the aggregator flow the other way and end in
 * client calls. Init must run before the forwarding methods do real work; until then, and again
 * after UnInit, most of them log an error and return null, false, an empty string or nothing. The
 * capability checks go to static MDCUtilsW calls and do not need the client.
 */
using HwMdcClientW;
using System;
using BelvaRel.Util;
using GarvoDor;
using BelvaRel;

namespace VelveNia.Core
{
    // VelveNia侧 client接口管理
    public class ClientMgr : Singleton<ClientMgr>
    {
        /// <summary>
        /// The one wrapper every forwarding call goes through. It is null before Init and after
        /// UnInit, and the null checks below test exactly that.
        /// </summary>
        protected HwMdcClientWraper client;

        /// <summary>
        /// Construction does nothing; the client arrives only through Init.
        /// </summary>
        public ClientMgr()
        {

        }

        /// <summary>
        /// The handlers attached here are detached in UnInit by the same method groups, so any
        /// handler added to one list must also be added to the other.
        /// </summary>
        public void Init(HwMdcClientWraper clientWraper)
        {
            Logger.Warn("[ClientMgr] Init", "Init");

            // The client is stored before the aggregator subscriptions, so an aggregator event
            // delivered during Init already finds a non-null client.
            client = clientWraper;
            // 事件订阅
            client.OnMdcUIShowEventNotify += OnMdcUIShowEvent;
            client.OnMdcUIExitEventNotify += OnMdcUIExitEvent;
            client.OnMdcServiceStateChanged += OnMdcDevServiceStateChanged;
            client.OnMdcUIPosChangedEventNotify += OnMdcUIPosChangedEventNotify;
            client.OnMdcUISoftBusOccupiedEventNotify += OnMdcUISoftBusOccupiedEventNotify;
            client.OnRecvSuspendEventNotify += OnRecvSuspendEventNotify;
            client.OnOpenUIEventNotify += OpenUIEventNotify;


            // A LaunchCmd published anywhere on the aggregator reaches the client through
            // OnLaunchEvent.
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<LaunchEvent>().Subscribe(OnLaunchEvent);

            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<ToolStateShowSingleEntryEvent>().Subscribe(ReceiveToolStateShowSingleEntryEvent);
        }

        public void UnInit()
        {
            Logger.Warn("[ClientMgr] UnInit", "UnInit");
            // Calling UnInit before Init, or a second time, only logs and returns.
            if (client == null)
            {
                Logger.Warn("[ClientMgr] UnInit client null", "UnInit");
                return;
            }

            // 取消订阅
            client.OnMdcUIShowEventNotify -= OnMdcUIShowEvent;
            client.OnMdcUIExitEventNotify -= OnMdcUIExitEvent;
            client.OnMdcServiceStateChanged -= OnMdcDevServiceStateChanged;
            client.OnMdcUIPosChangedEventNotify -= OnMdcUIPosChangedEventNotify;
            client.OnMdcUISoftBusOccupiedEventNotify -= OnMdcUISoftBusOccupiedEventNotify;
            client.OnRecvSuspendEventNotify -= OnRecvSuspendEventNotify;
            client.OnOpenUIEventNotify -= OpenUIEventNotify;

            // Handlers come off before Dispose, and the field is nulled afterwards, so later calls
            // take the null-client branch instead of using the disposed wrapper.
            client.Dispose();
            client = null;

            Logger.Warn("[ClientMgr] UnInit Finished", "UnInit");
        }

        private void ReceiveToolStateShowSingleEntryEvent(bool flag)
        {
            // UnInit does not remove this aggregator subscription, so after UnInit the null check
            // keeps a late event from reaching the client.
            if (client == null)
            {
                Logger.Error("[ClientMgr] ReceiveToolStateShowSingleEntryEvent is null", "ReceiveToolStateShowSingleEntryEvent");
                return;
            }
            // The bool carried by the event is not read. Any publish shows the single entry, but
            // only when the device reports distributed-communication support.
            var ret = MDCUtilsW.IsSupportDistributedCommunication();
            if (!ret)
            {
                Logger.Debug("[ClientMgr] Device not support distributed communication", "ReceiveToolStateShowSingleEntryEvent");
                return;
            }

            client.ShowDMCSSingleEntry();
        }

        /// <summary>
        /// Returns null when there is no client, so callers must check the result before use.
        /// </summary>
        public ZalneLioWraper CreateToolProxy()
        {
            if (client == null)
            {
                Logger.Error("[ClientMgr] CreateToolProxy is null", "CreateToolProxy");
                return null;
            }

            return client.CreateToolProxy();
        }

        /// <summary>
        /// This overload takes a tool id and returns the manager wrapper type rather than the plain
        /// tool wrapper.
        /// </summary>
        public ZalneLioMgrWraper CreateToolProxy(string toolId)
        {
            if (client == null)
            {
                Logger.Error("[ClientMgr] CreateToolProxy is null", "CreateToolProxy");
                return null;
            }

            return client.CreateToolProxy(toolId);
        }

        /// <summary>
        /// DevCardMgr.Init calls this and skips all of its setup when it gets null back, so
        /// ClientMgr.Init has to run first.
        /// </summary>
        public HwMdcDevCardWraper CreateDevCardMgrProxy()
        {
            if (client == null)
            {
                Logger.Error("[ClientMgr] CreateDevCardMgrProxy is null", "CreateDevCardMgrProxy");
                return null;
            }
            return client.CreateDevCardMgrProxy();
        }

        public HwMdcDevMgrWraper CreateDevMgrProxy()
        {
            if (client == null)
            {
                Logger.Error("[ClientMgr] CreateDevMgrProxy is null", "CreateDevMgrProxy");
                return null;
            }
            return client.CreateDevMgrProxy();
        }

        public void ShowDMCSSingleEntry()
        {
            if (client == null)
            {
                Logger.Error("[ClientMgr] OnLaunchEvent client is null", "ShowDMCSSingleEntry");
                return;
            }
            client.ShowDMCSSingleEntry();
        }

        /// <summary>
        /// The visibility is passed through as a string, unchanged and unparsed.
        /// </summary>
        public void SyncUIStatus(string isUIVisible)
        {
            if (client == null)
            {
                Logger.Error("[ClientMgr] OnLaunchEvent client is null", "SyncUIStatus");
                return;
            }
            client.SyncUIStatus(isUIVisible);
        }

        /// <summary>
        /// False is returned both when there is no client and when the client reports false, so
        /// callers cannot tell these cases apart.
        /// </summary>
        public bool GetMdcServiceState()
        {
            if (client == null)
            {
                Logger.Error("[ClientMgr] OnLaunchEvent client is null", "GetMdcServiceState");
                return false;
            }
            return client.GetMdcServiceState();
        }

        public bool GetHwMdcCenterState()
        {
            if (client == null)
            {
                Logger.Error("[ClientMgr] OnLaunchEvent client is null", "GetHwMdcCenterState");
                return false;
            }
            return client.GetHwMdcCenterState();
        }

        /*
         *人机交互上报调用-开始
        */
        public bool GetClauseStatus()
        {
            if (client == null)
            {
                Logger.Error("[ClientMgr] OnLaunchEvent client is null", "GetClauseStatus");
                return false;
            }
            return client.GetClauseStatus();
        }
        /// <summary>
        /// Without a client the result is an empty string, not null.
        /// </summary>
        public string GetClickStartTime()
        {
            if (client == null)
            {
                Logger.Error("[ClientMgr] OnLaunchEvent client is null", "GetClickStartTime");
                return "";
            }
            return client.GetClickStartTime();
        }
        public void LaunchHwMdcCenter()
        {
            if (client == null)
            {
                Logger.Error("[ClientMgr] OnLaunchEvent client is null", "LaunchHwMdcCenter");
                return;
            }
            client.LaunchHwMdcCenter();
        }
        /*
         *人机交互上报调用-结束
        */

        public void LanuchMirror()
        {
            if (client == null)
            {
                Logger.Error("[ClientMgr] LanuchMirror client is null", "LanuchMirror");
                return;
            }
            client.LanuchMirror();
        }
        public void CloseMirror()
        {
            if (client == null)
            {
                Logger.Error("[ClientMgr] CloseMirror client is null", "CloseMirror");
                return;
            }
            client.CloseMirror();
        }
        private void OnMdcUIPosChangedEventNotify(string pos)
        {
            // The position string is logged and then republished unchanged as
            // MdcUIPosChangedEvent.
            Logger.Warn("pos:" + pos, "OnMdcUIPosChangedEventNotify");
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<MdcUIPosChangedEvent>().Publish(pos);
        }
        private void OnMdcUIShowEvent(string position, bool isUIVisible)
        {
            Logger.Warn("recv mdc", "OnMdcUIShowEvent");
            // Aggregator subscribers get the position and visibility together in one UIShowParam.
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<UIShowEvent>().Publish(new UIShowParam { pos = position, uiVisible = isUIVisible });
            // ToolEventPara is a value type here, filled field by field without new, and then sent
            // on the separate tool aggregator as a mainWindow_show event carrying the visibility.
            ToolEventPara uiPara;
            uiPara.type = "mainWindow_show";
            uiPara.Para = isUIVisible;
            Logger.Debug("publish ToolEvent mainWindow_show start", "OnMdcUIShowEvent");
            ToolSingleton<ToolEventAggregatorRepository>.GetInstance.PublishEvent<ToolEvent, ToolEventPara>(uiPara);
            Logger.Debug("publish ToolEvent mainWindow_show end", "OnMdcUIShowEvent");
        }

        private void OnMdcUIExitEvent()
        {
            // The exit event has no data of its own, so the payload is always true.
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<UIExitEvent>().Publish(true);
        }

        private void OnMdcDevServiceStateChanged(bool isWork)
        {
            Logger.Warn("Device Service isWork:" + isWork.ToString(), "OnMdcDevServiceStateChanged");
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<ServiceStateChangedEvent>().Publish(isWork);
        }

        private void OnMdcUISoftBusOccupiedEventNotify()
        {
            // As with exit, the payload is a constant true and only marks that the event happened.
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<SoftBusOccupiedEvent>().Publish(true);
        }
        private void OnRecvSuspendEventNotify(string suspendType)
        {
            // The suspend type string is forwarded unchanged for subscribers to interpret.
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<SystemSuspendEvent>().Publish(suspendType);
        }
        private void OpenUIEventNotify(string para)
        {
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<OpenUIEvent>().Publish(para);
        }
        private void OnLaunchEvent(LaunchCmd cmd)
        {
            if (client == null)
            {
                Logger.Error("[ClientMgr] OnLaunchEvent client is null", "OnLaunchEvent");
                return;
            }

            Logger.Warn("lanuch type:" + cmd.type.ToString() + "param:" + cmd.param, "OnLaunchEvent");
            // Only two command types act. PC_MANAGER passes cmd.param to the page launch, while
            // MSG_CENTER ignores it; for example {MSG_CENTER, "x"} opens the message center, and
            // "x" appears only in the log. Any other type does nothing beyond the log line.
            switch (cmd.type)
            {
                case ClientCmdType.PC_MANAGER:
                    client.LaunchHwPcMgrPage(cmd.param);
                    break;
                case ClientCmdType.MSG_CENTER:
                    client.LaunchMsgCenter();
                    break;
            }
        }

        /// <summary>
        /// This is the negation of acrylic support, so an unsupported device counts as low
        /// performance. It does not use the client and works before Init.
        /// </summary>
        public bool IsLowPerformance()
        {
            bool isSupport = false;
            isSupport = MDCUtilsW.IsSupportAcrylic();
            return !isSupport;
        }

        public bool IsSupportAcrylic()
        {
            return MDCUtilsW.IsSupportAcrylic();
        }

        public bool IsChinaPC()
        {
            return MDCUtilsW.IsChinaPC();
        }

        /// <summary>
        /// Unlike the guarded methods, this one calls the client directly, so Init must already
        /// have run.
        /// </summary>
        public void OpenUrl(string first, string second)
        {
            client.OpenUrl(first,second);
        }
    }

}
