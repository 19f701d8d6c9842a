/*
 * Adds the calls that each wrapper forwards to its mdcClient field, an IMdcClient.
 * HwMdcClientWraper opens the connection through MdcService.Connect and builds the device, card
 * and tool proxies around that same client, so they all share one connection. Each event uses
 * explicit add and remove accessors over a private delegate field, with a raise_ method that calls
 * the handlers. Launch requests are told apart only by an action name string followed by its
 * arguments, and the device and card calls return the service's int codes.
 */
using System;
using System.Collections.Generic;

namespace HwMdcClientW
{
    public partial class HwMdcClientWraper
    {
        /// <summary>
        /// Holds the combined handlers and is null when none are subscribed.
        /// </summary>
        private OnOpenUIEvent onOpenUIEvent;

        public event OnOpenUIEvent OnOpenUIEventNotify
        {
            add
            {
                // Combine returns a new multicast delegate and the field is replaced, so an
                // invocation list already taken is not changed.
                onOpenUIEvent = (OnOpenUIEvent)Delegate.Combine(onOpenUIEvent, value);
            }
            remove
            {
                // Removing a handler that is not subscribed leaves the list as it is, and removing
                // the last one sets the field to null.
                onOpenUIEvent = (OnOpenUIEvent)Delegate.Remove(onOpenUIEvent, value);
            }
        }

        public void raise_OnOpenUIEventNotify(string para)
        {
            // With no handlers the notice is dropped.
            if (onOpenUIEvent != null)
            {
                onOpenUIEvent(para);
            }
        }

        /// <summary>
        /// Connects to the service on behalf of the given window.
        /// </summary>
        public static HwMdcClientWraper Create(IntPtr hwnd)
        {
            // The client returned by Connect is kept in the wrapper, and every proxy created below
            // gets that same instance.
            return new HwMdcClientWraper(MdcCore.MdcService.Connect(hwnd));
        }

        /// <summary>
        /// A tool proxy for every tool: it gets the tool info notices.
        /// </summary>
        public ZalneLioWraper CreateToolProxy()
        {
            return new ZalneLioWraper(null, mdcClient);
        }

        /// <summary>
        /// This overload has the same name as the one above but returns a ZalneLioMgrWraper tied to
        /// one tool id, while the overload with no argument passes a null tool id.
        /// </summary>
        public ZalneLioMgrWraper CreateToolProxy(string toolId)
        {
            return new ZalneLioMgrWraper(toolId, mdcClient);
        }

        public HwMdcDevMgrWraper CreateDevMgrProxy()
        {
            return new HwMdcDevMgrWraper(mdcClient);
        }

        public HwMdcDevCardWraper CreateDevCardMgrProxy()
        {
            return new HwMdcDevCardWraper(mdcClient);
        }

        public bool GetClauseStatus()
        {
            return mdcClient.GetClauseStatus();
        }

        public bool GetHwMdcCenterState()
        {
            return mdcClient.GetHwMdcCenterState();
        }

        public bool GetMdcServiceState()
        {
            return mdcClient.GetMdcServiceState();
        }

        public string GetClickStartTime()
        {
            return mdcClient.GetClickStartTime();
        }

        public bool GetPcHotSpotStatus()
        {
            return mdcClient.GetPcHotSpotStatus();
        }

        public void LanuchMirror()
        {
            // Opening and closing the mirror both go through Launch and differ only in the action
            // name, "Mirror" or "CloseMirror".
            mdcClient.Launch("Mirror");
        }

        public void CloseMirror()
        {
            mdcClient.Launch("CloseMirror");
        }

        public void LaunchHwMdcCenter()
        {
            mdcClient.Launch("HwMdcCenter");
        }

        public void LaunchMsgCenter()
        {
            mdcClient.Launch("MsgCenter");
        }

        public void LaunchHwPcMgrPage(string para)
        {
            // para is passed as the single extra argument of the launch.
            mdcClient.Launch("HwPcMgrPage", para);
        }

        public void OpenUrl(string urlKey, string region)
        {
            // Launch takes its arguments in order, so urlKey must come before region.
            mdcClient.Launch("Url", urlKey, region);
        }

        public void ShowDMCSSingleEntry()
        {
            mdcClient.Launch("DMCSSingleEntry");
        }

        public void SyncUIStatus(string isUIVisible)
        {
            // The visibility is sent as a string, not as a bool.
            mdcClient.Launch("UIStatus", isUIVisible);
        }

        private void cry()
        {
            // Hands this wrapper to RemoveListener, the counterpart of AddListener.
            mdcClient.RemoveListener(this);
        }
    }

    public partial class HwMdcDevMgrWraper
    {
        private OnDevConnStateChangedEvent onDevConnStateChanged;

        public event OnDevConnStateChangedEvent OnDevConnStateChanged
        {
            add
            {
                onDevConnStateChanged = (OnDevConnStateChangedEvent)Delegate.Combine(onDevConnStateChanged, value);
            }
            remove
            {
                onDevConnStateChanged = (OnDevConnStateChangedEvent)Delegate.Remove(onDevConnStateChanged, value);
            }
        }

        public void raise_OnDevConnStateChanged(string devId, DevConnStateW state)
        {
            if (onDevConnStateChanged != null)
            {
                onDevConnStateChanged(devId, state);
            }
        }

        /// <summary>
        /// Returns the service's int code unchanged, and StopFindDev does the same with the same
        /// find type.
        /// </summary>
        public int StartFindDev(string findType)
        {
            return mdcClient.StartFindDev(findType);
        }

        public int StopFindDev(string findType)
        {
            return mdcClient.StopFindDev(findType);
        }

        public int ConnectDev(string devId)
        {
            return mdcClient.ConnectDev(devId);
        }

        public int DisconnectDev(string devId)
        {
            return mdcClient.DisconnectDev(devId);
        }

        public int EnableFeature(string devId, DevFeatureStateInfoW info)
        {
            // Enabling and disabling both call SetFeature with the same info and differ only in
            // the bool.
            return mdcClient.SetFeature(devId, info, true);
        }

        public int DisableFeature(string devId, DevFeatureStateInfoW info)
        {
            return mdcClient.SetFeature(devId, info, false);
        }

        private void crw()
        {
            mdcClient.RemoveListener(this);
        }
    }

    public partial class HwMdcDevCardWraper
    {
        /// <summary>
        /// Fills the given list with every card the service holds.
        /// </summary>
        public int GetAllDeviceCard(List<MdcAccessoriesCardDataInfoW> cards)
        {
            // The caller owns the list and the client fills it, while the return value is only the
            // status code.
            return mdcClient.GetAllDeviceCard(cards);
        }

        public int HandleDevCardOperation(string modelId, string cardId, CardActCodeW actCode)
        {
            // actCode is either a click (0) or a sub-app launch (1).
            return mdcClient.HandleDevCardOperation(modelId, cardId, actCode);
        }

        private void crx()
        {
            mdcClient.RemoveListener(this);
        }
    }

    public partial class ZalneLioWraper
    {
        private OnToolInfoChangedEvent onToolInfoChangedEvent;

        public event OnToolInfoChangedEvent onToolInfoEvent
        {
            add
            {
                onToolInfoChangedEvent = (OnToolInfoChangedEvent)Delegate.Combine(onToolInfoChangedEvent, value);
            }
            remove
            {
                onToolInfoChangedEvent = (OnToolInfoChangedEvent)Delegate.Remove(onToolInfoChangedEvent, value);
            }
        }

        public void raise_onToolInfoEvent(MdcToolNotifyTypeW notifyType, MdcToolInfoW toolInfo)
        {
            if (onToolInfoChangedEvent != null)
            {
                onToolInfoChangedEvent(notifyType, toolInfo);
            }
        }

        /// <summary>
        /// The answer comes back through onToolInfoEvent, one notice per tool.
        /// </summary>
        public void GetToolInfoAsync()
        {
            // Passes this wrapper to the client as the target of the replies.
            mdcClient.GetToolInfo(this);
        }

        /// <summary>
        /// The answer comes back through onToolStateEvent.
        /// </summary>
        public void GetToolStateAsync(string toolId)
        {
            mdcClient.GetToolState(this, toolId);
        }

        public void OnToolClick(string toolId, string param)
        {
            // ToolClick gets no wrapper, so no reply is routed back to this proxy.
            mdcClient.ToolClick(toolId, param);
        }

        private void crv()
        {
            mdcClient.RemoveListener(this);
        }
    }

    public partial class ZalneLioMgrWraper
    {
        public void GetToolStateAsync(string toolId)
        {
            // Works like ZalneLioWraper.GetToolStateAsync, but this wrapper is the target of the
            // reply.
            mdcClient.GetToolState(this, toolId);
        }

        public void OnToolClick(string toolId, string param)
        {
            mdcClient.ToolClick(toolId, param);
        }

        private void ble()
        {
            mdcClient.RemoveListener(this);
        }
    }
}
