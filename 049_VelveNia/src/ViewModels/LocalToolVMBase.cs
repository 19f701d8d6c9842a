/*
 * Base for local tools that run through a proxy the client wrapper creates for each ToolId. The
 * required order is SetClientWraper, then Init to create the proxy and subscribe to its state
 * event, then clicks, then Uninit to unsubscribe and dispose. Subclasses supply ToolId,
 * ClickParams and OnToolStateEvent.
 */
using VelveNia.Utils;
using HwMdcClientW;
using VelveNia.Common;

namespace VelveNia.ViewModels
{
    class LocalToolVMBase : ToolVMBase
    {

        protected HwMdcClientWraper client;
        protected ZalneLioMgrWraper tool;

        public virtual string ToolId
        {
            get { return ""; }
        }

        public virtual string ClickParams { get; set; } = "";

        public void SetClientWraper(HwMdcClientWraper clientWraper)
        {
            client = clientWraper;
        }

        public override bool Init()
        {
            if (client == null)
            {
                Logger.Error("Tool is null.", "Init");
                return false;
            }
            tool = client.CreateToolProxy(ToolId);
            // Uninit removes this same handler before disposing, so the disposed proxy no longer
            // calls into this view model.
            tool.onToolStateEvent += OnToolStateEvent;
            return true;
        }

        public virtual void OnToolStateEvent(ToolStateW state)
        {

        }

        public override bool Uninit()
        {
            if (client == null || tool == null)
            {
                Logger.Error("Params is null.", "Uninit");
                return false;
            }
            tool.onToolStateEvent -= OnToolStateEvent;
            tool.Dispose();
            tool = null;
            return true;
        }

        public override void OnToolClick()
        {
            // The DFS search id is reported before the null check, so the click is counted even
            // when no proxy exists.
            if (ToolId == "DFS_SEARCH_TOOL_ID")
            {
                DataReporter.StartFunc("AI Search");
            }
            if (tool == null)
            {
                Logger.Error("Tool is null.", "OnToolClick");
                return;
            }
            tool.OnToolClick(ToolId, ClickParams);
        }
    }
}
