/*
 * Bridges ToolMgr tool notices and the tool bar views over the shared event aggregator. After Init
 * subscribes RecvToolNotify, each ToolNotifyInfo is switched on its type. A new tool publishes
 * AddToolEvent, then its active state, then its menu items. The other handled types become
 * ToolActionEvent payloads that PublishAction builds with the tool's id. In the other direction,
 * ToolClick reports the click and publishes ToolClickEvent with the tool id and the menu index as
 * text, and the class keeps no state besides the subscription.
 */
using System.Collections.Generic;
using HwMdcClientW;
using VelveNia.Core;
using BelvaRel;
using BelvaRel.Util;
using ZalneLio.Common;

namespace ZalneLio
{
    /// <summary>
    /// Turns the tool notices of ToolMgr into tool bar events (a new tool becomes AddToolEvent, the
    /// other notices ToolActionEvent for that tool) and hands tool clicks back to ToolMgr.
    /// </summary>
    public class ToolDataExchange
    {
        /// <summary>
        /// Module name under which GetToolName looks up localized names.
        /// </summary>
        private static readonly string DLL_NAME = "ZalneLio";

        public void Init()
        {
            // No notice reaches RecvToolNotify until this runs.
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<ToolNotifyInfoEvent>().Subscribe(RecvToolNotify);
        }

        /// <summary>
        /// index is the pull-down menu item, -1 for the tool button itself.
        /// </summary>
        public void ToolClick(string toolId, int index)
        {
            Logger.Debug($"tool click, toolId : {toolId}, index : {index}", nameof(ToolClick));
            ToolClickReport.Report(toolId);
            // The menu index travels as text, so -1 becomes "-1".
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<ToolClickEvent>().Publish(
                new ToolClickInfo() { toolId = toolId, param = index.ToString() });
        }

        private void RecvToolNotify(ToolNotifyInfo notify)
        {
            MdcToolInfoW toolInfoW = notify.mdcToolInfo;
            string toolId = toolInfoW.GetToolId();
            Logger.Debug($"tool notify, toolId : {toolId}, type : {notify.toolNotifyType}", nameof(RecvToolNotify));
            // Notice types not listed below are only logged.
            switch (notify.toolNotifyType)
            {
                case MdcToolNotifyTypeW.TOOL_INIT:
                    ToolInfo tool = new ToolInfo(toolInfoW);
                    // A tool without base info is dropped whole: no button, no state and no items
                    // are published.
                    if (tool.BaseInfo == null)
                    {
                        return;
                    }
                    Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<AddToolEvent>().Publish(tool.BaseInfo);
                    // Active is true only for MDC_TOOL_STATE_OPEN; every other state publishes
                    // false.
                    PublishAction(toolId, ActionType.CHANGE_TOOL_ACTIVE, tool.ToolState == MdcToolStateW.MDC_TOOL_STATE_OPEN);
                    tool.MenuItems.ForEach(item => PublishAction(toolId, ActionType.ADD_ITEM, item));
                    break;
                case MdcToolNotifyTypeW.TOOL_STATE_CHANGE:
                    PublishState(toolId, toolInfoW.GetToolState());
                    break;
                case MdcToolNotifyTypeW.TOOL_SHOW_TIPS:
                    PublishAction(toolId, ActionType.SHOW_TIPS, toolInfoW.GetExtInfo());
                    break;
                case MdcToolNotifyTypeW.TOOL_NAME_CHANGE:
                    // Only a name change is localized here; menu items keep the raw tool name.
                    PublishAction(toolId, ActionType.CHANGE_TOOL_NAME, GetToolName(toolInfoW.GetToolName()));
                    break;
                case MdcToolNotifyTypeW.TOOL_PULL_DOWN_CHANGE:
                    PublishMenu(toolInfoW);
                    break;
                case MdcToolNotifyTypeW.TOOL_FLOW_USED:
                    PublishAction(toolId, ActionType.SHOW_FLOW_USED, toolInfoW.GetExtInfo());
                    break;
                case MdcToolNotifyTypeW.TOOL_BASE_INFO_REFRESH:
                    // The payload is a fresh ToolBaseInfo built from this notice.
                    PublishAction(toolId, ActionType.REFRESH_BASE_INFO, new ToolBaseInfo(toolInfoW));
                    break;
                case MdcToolNotifyTypeW.TOOL_ON_CLICK:
                    // This is the same action ToolButton publishes on a click, so views handle
                    // both alike.
                    PublishAction(toolId, ActionType.SHOW_MENU);
                    break;
            }
        }

        /// <summary>
        /// Opening and closing play the tool's animations; a settled state sets the button active
        /// or not.
        /// </summary>
        private void PublishState(string toolId, MdcToolStateW state)
        {
            switch (state)
            {
                case MdcToolStateW.TOOL_STATE_OPENING:
                    PublishAction(toolId, ActionType.OPENING_ANIMATION);
                    break;
                case MdcToolStateW.TOOL_STATE_CLOSING:
                    PublishAction(toolId, ActionType.CLOSING_ANIMATION);
                    break;
                default:
                    PublishAction(toolId, ActionType.CHANGE_TOOL_ACTIVE, state == MdcToolStateW.MDC_TOOL_STATE_OPEN);
                    break;
            }
        }

        private void PublishMenu(MdcToolInfoW toolInfoW)
        {
            string toolId = toolInfoW.GetToolId();
            PublishAction(toolId, ActionType.HAS_PULL_DOWN_BUTTON, toolInfoW.GetIsPullDownMenu());
            // Clearing before adding makes the new list replace the old one instead of extending
            // it.
            PublishAction(toolId, ActionType.CLEAR_ITEMS);
            // A null list publishes no items after the clear, which leaves the menu empty.
            List<string> menuItems = toolInfoW.GetPullDownMenuVec() ?? new List<string>();
            for (int i = 0; i < menuItems.Count; i++)
            {
                // i is the position a click later hands back; the tool name here is raw, unlike
                // CHANGE_TOOL_NAME.
                PublishAction(toolId, ActionType.ADD_ITEM, MenuItemInfo.Text(toolId, menuItems[i], toolInfoW.GetToolName(), i));
            }
        }

        private string GetToolName(string name)
        {
            // Only names starting with IDS are treated as resource keys; a key with no
            // translation, say "IDS_X", comes back unchanged, and null passes through as null.
            if (!string.IsNullOrEmpty(name) && name.StartsWith("IDS"))
            {
                string localName = LanguageHelper.GetNodeName(DLL_NAME, name);
                return string.IsNullOrEmpty(localName) ? name : localName;
            }
            return name;
        }

        private void PublishAction(string toolId, ActionType type, object value = null)
        {
            // Every ToolActionEvent subscriber receives each action and must filter by ToolId and
            // Type itself.
            Singleton<EventAggregatorRepository>.GetInstance.eventAggregator.GetEvent<ToolActionEvent>().Publish(
                new ToolActionInfo(toolId, type, value));
        }
    }
}
