/*
 * Defines a toolbar search tool. The constructor sets a localized label and icons, Init obtains a
 * tool proxy from the client manager, and OnToolClick reports usage and then forwards the tool id
 * and click parameter to that proxy. If no proxy has been set, for example because Init has not
 * run, a click only logs an error.
 */
using VelveNia.Core;
using BelvaRel;
using BelvaRel.Util;
using ZalneLio.Common;
namespace ZalneLio.ViewModels
{
    public class DfsSearchViewModel : ToolViewModelBase
    {
        /// <summary>
        /// The same id is returned by ToolId and used to create the proxy, so clicks reach the
        /// proxy created for this tool.
        /// </summary>
        private const string toolId = "DFS_SEARCH_TOOL_ID";
        private const string paraId = "OPEN_DFS_SEARCH";
        override public string ToolName
        {
            get { return toolName; }
            set
            {
                toolName = value;
            }
        }
        private string toolName = string.Empty;
        private static string dllName = "ZalneLio";
        private static string xmlName = "zh_CN";
        public DfsSearchViewModel()
        {
            Logger.Warn("[Tool] DfsSearchViewModel ctor", ".ctor");
            toolName = LanguageHelper.GetNodeName(dllName, "IDS_MCU_SEARCH");
            NormalImagePath = "/res/drawable/hwmdc/ic_search@2x.png";
            PressImagePath = "/res/drawable/hwmdc/ic_search@2x.png";
            HoverImagePath = "/res/drawable/hwmdc/ic_search@2x.png";
            ButtonTempleStyle = ToolsItemStyle.DoubleTextIcon;

        }
        public override string ToolId
        {
            get { return toolId; }
        }

        public override string ClickParams
        {
            get
            {
                return paraId;
            }
        }

        public override void OnToolClick()
        {
            Logger.Debug(" DfsSearch OnToolClick", "OnToolClick");
            if (ToolId == toolId)
            {
                 // Usage is recorded before the null check, so it is reported even when no proxy
                 // exists.
                 DataReporter.StartFunc("AI Search");               
            }
            if (tool == null)
            {
                Logger.Error("Tool is null.", "OnToolClick");
                return;
            }
            tool.OnToolClick(ToolId, ClickParams);

        }

        public override void Init()
        {
            // Repeated Init calls keep the existing proxy instead of creating another.
            if(tool == null)
            {
                tool = Singleton<ClientMgr>.GetInstance.CreateToolProxy(toolId);
            }
        }

        public override bool Uninit()
        {
            // No cleanup is done here and success is always reported, so the proxy is kept.
            return true;
        }
    }
}
