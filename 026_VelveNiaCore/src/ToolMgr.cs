/*
 * Owns the tool proxy and links it to the event bus. The constructor starts Init, which creates
 * the proxy on a thread-pool task under a static lock, hooks the native tool-info callback,
 * subscribes to ToolClickEvent and requests the current tool info. Incoming tool info is split:
 * three switch-style tool ids become a ToolStateEvent with an open or closed flag, and every other
 * id is forwarded raw on ToolNotifyInfoEvent. Clicks from the bus are passed straight to the
 * proxy.
 */
using HwMdcClientW;
using BelvaRel.Util;
using System.Threading.Tasks;

namespace VelveNia.Core
{
    /// <summary>
    /// Device id with a bool state; payload of UpdateOtherDevClickStateEvent.
    /// </summary>
    public struct UpdateOtherDevClickStateStruct
    {
        public string devId;
        public bool state;
    }

    public class ToolMgr : Singleton<ToolMgr>
    {
        public ZalneLioWraper zalneLioWraper;

        /// <summary>
        /// Init's work runs on a background task, so the proxy may still be null when the
        /// constructor returns.
        /// </summary>
        public ToolMgr()
        {
            Init();
        }

        public void Init()
        {
            Logger.Warn("[ToolMgr] Init enter", "Init");
            // Under the lock, a second Init finds the proxy already set and returns; the end log
            // prints only when setup completes, since each return leaves the whole lambda.
            Task.Run(() => {
                lock (locker)
                {
                    if (zalneLioWraper != null)
                    {
                        Logger.Warn("[ToolMgr] zalneLioWraper has been init", "Init");
                        return;
                    }

                    Logger.Warn("[ToolMgr] CreateToolProxy start.", "Init");
                    zalneLioWraper = ClientMgr.GetInstance.CreateToolProxy();
                    if (null == zalneLioWraper)
                    {
                        Logger.Warn("[ToolMgr] Init zalneLioWraper null", "Init");
                        return;
                    }
                    Logger.Warn("[ToolMgr] CreateToolProxy end.", "Init");

                    // The callback is hooked before GetToolInfoAsync so notifications caused by
                    // that request already have a handler.
                    zalneLioWraper.onToolInfoEvent += OnToolInfoEvent;
                    InitSubcribeEvent();
                    GetToolInfoAsync();
                }
                Logger.Warn("[ToolMgr] Init end", "Init");
            });
        }

        /// <summary>
        /// Unhooks the callback and disposes the proxy; a later Init builds a fresh one because its
        /// null check passes again.
        /// </summary>
        public void UnInit()
        {
            Logger.Warn("[ToolMgr] UnInit enter", "UnInit");
            if (null == zalneLioWraper)
            {
                Logger.Warn("[ToolMgr] UnInit zalneLioWraper null", "UnInit");
                return;
            }
            zalneLioWraper.onToolInfoEvent -= OnToolInfoEvent;
            zalneLioWraper.Dispose();
            zalneLioWraper = null;
            Logger.Warn("[ToolMgr] UnInit Finished", "UnInit");
        }

        public void GetToolInfoAsync()
        {
            if (null == zalneLioWraper)
            {
                Logger.Warn("[ToolMgr] zalneLioWraper is null", "GetToolInfoAsync");
                return;
            }
            zalneLioWraper.GetToolInfoAsync();
        }

        public void OnToolInfoEvent(MdcToolNotifyTypeW notifyType, MdcToolInfoW toolInfo)
        {
            Logger.Warn("[ToolMgr] OnToolInfoEvent， ToolId:" + toolInfo.GetToolId() + " notifyType:" + notifyType, "OnToolInfoEvent");

            string toolId = toolInfo.GetToolId();
            // For example, WIFI_SWITCH_TOOL in state MDC_TOOL_STATE_OPEN publishes param true, and
            // any other state gives false.
            if (toolId == "BT_SWITCH_TOOL" || toolId == "HW_ACCOUNT_TOOLER" || toolId == "WIFI_SWITCH_TOOL")
            {
                Logger.Warn("[ToolMgr] ToolId:" + toolId + " ToolState:" + toolInfo.GetToolState(), "OnToolInfoEvent");

                EventAggregatorRepository.GetInstance.eventAggregator.GetEvent<ToolStateEvent>().Publish(new ToolStateInfo()
                {
                    toolId = toolInfo.GetToolId(),
                    param = toolInfo.GetToolState() == MdcToolStateW.MDC_TOOL_STATE_OPEN
                });
            }
            else
            {
                EventAggregatorRepository.GetInstance.eventAggregator.GetEvent<ToolNotifyInfoEvent>().Publish(new ToolNotifyInfo()
                {
                    toolNotifyType = notifyType,
                    mdcToolInfo = toolInfo
                });
            }
        }

        private void InitSubcribeEvent()
        {
            // Unsubscribing first means running Init again after UnInit leaves one OnToolClick
            // subscription, not two.
            EventAggregatorRepository.GetInstance.eventAggregator.GetEvent<ToolClickEvent>().Unsubscribe(OnToolClick);
            EventAggregatorRepository.GetInstance.eventAggregator.GetEvent<ToolClickEvent>().Subscribe(OnToolClick);
        }

        private void OnToolClick(ToolClickInfo info)
        {
            Logger.Debug("[ToolMgr] OnToolClick, toolId:" + info.toolId + ", param:" + info.param, "OnToolClick");
            if (null == zalneLioWraper)
            {
                Logger.Error("[ToolMgr] hwMdcDevMgrWraper is null", "OnToolClick");
                return;
            }
            zalneLioWraper.OnToolClick(info.toolId, info.param);
        }
        /// <summary>
        /// Static, so the Init tasks of all ToolMgr instances take turns on this one lock.
        /// </summary>
        private static readonly object locker = new object();
    }
}
