/*
 * Defines the Prism pub/sub events that carry tool actions, added tools and view-loaded flags,
 * plus the data objects a tool is built from. A ToolInfo is normally built from an MdcToolInfoW.
 * It first builds a ToolBaseInfo with the id, localized name, position, region name, image paths
 * and animation folders. It stops there if the id is empty; otherwise it copies the tool state,
 * the click-enabled flag and the pull-down menu entries. A ToolBaseInfo can also be made directly
 * from an id and name, or from a region name for plugin-access tools, and then no image or
 * animation data is set.
 */
using System;
using System.Collections.Generic;
using HwMdcClientW;
using BelvaRel;
using BelvaRel.Util;
using Prism.Events;

namespace ZalneLio.Common
{
    public class ToolActionEvent : PubSubEvent<ToolActionInfo>
    { }

    public class AddToolEvent : PubSubEvent<ToolBaseInfo>
    { }

    public class ViewLoadedEvent : PubSubEvent<bool> {
    }

    /// <summary>
    /// Holds the tool id and folder of one opening or closing animation. If either constructor
    /// argument is null or empty, only a warning is logged and both properties stay null, so
    /// consumers must check DirPath before using it.
    /// </summary>
    public class AnimationInfo
    {

        private static readonly string PRE = "ImageDirPath";

        private static readonly string SUF = "ImageSuf";

        public string ToolId { get; set; }

        public string DirPath { get; set; }

        public AnimationInfo(string toolId, string path)
        {
            if (string.IsNullOrEmpty(toolId) || string.IsNullOrEmpty(path))
            {
                Logger.Warn("param is empty or path is not exist");
            }
            else
            {
                ToolId = toolId;
                DirPath = path;
                Logger.Debug("animation path : " + DirPath);
            }
        }
    }

    public class ToolBaseInfo
    {
        private static readonly string DLL_NAME = "ZalneLio";
        private static readonly string TOOLS_VIEW_REGION_NAME_PRE = "TOOLS_VIEW_";

        public ToolBaseInfo(string id, string name, int index)
        {
            ToolId = id;
            ToolName = name;
            ToolIndex = index;
        }

        /// <summary>
        /// Plugin-access form: only RegionName, ToolIndex and IsPluginAccess are set, while ToolId,
        /// ToolName and all image paths stay null.
        /// </summary>
        public ToolBaseInfo(string region, int index)
        {
            RegionName = region;
            ToolIndex = index;
            IsPluginAccess = true;
        }

        public ToolBaseInfo(MdcToolInfoW toolInfoW)
        {
            IsPluginAccess = false;
            ToolId = toolInfoW.GetToolId();
            ToolName = toolInfoW.GetToolName();

            // Names beginning with "IDS" are resource keys resolved through LanguageHelper; if
            // that lookup comes back empty, the raw name from the tool info is put back.
            if (!string.IsNullOrEmpty(ToolName) && ToolName.StartsWith("IDS"))
            {
                ToolName = LanguageHelper.GetNodeName(DLL_NAME, ToolName);
            }

            if (string.IsNullOrEmpty(ToolName))
            {
                ToolName = toolInfoW.GetToolName();
            }
            Logger.Debug($"set position, toolId : {ToolId}, position : {toolInfoW.GetPosition()}");
            ToolIndex = toolInfoW.GetPosition();
            // Joins id, prefix and position in that order, e.g. id "A" at position 3 gives
            // "ATOOLS_VIEW_3".
            RegionName = $"{ToolId}{TOOLS_VIEW_REGION_NAME_PRE}{ToolIndex}";
            Dictionary<string, string> map = toolInfoW.GetToolImagePathMap();
            // The indexer throws KeyNotFoundException if the map lacks "NormalImagePath" or
            // "EnabledImagePath", so the tool info must supply both keys.
            NormalPath = map["NormalImagePath"];
            Logger.Warn("NormalPath : " + NormalPath);
            ActivePath = map["EnabledImagePath"];
            Logger.Warn("ActivePath : " + ActivePath);

            ExtInfo = toolInfoW.GetExtInfo();
            HasPulldownMenu = toolInfoW.GetIsPullDownMenu();
            Logger.Debug("enable animation : " + toolInfoW.GetEnableAniImagePath() +
                ", disable animation: " + toolInfoW.GetDisableAniImagePath() + ", toolId : " + ToolId);
            OpeningAnimation = new AnimationInfo(ToolId, toolInfoW.GetEnableAniImagePath());
            ClosingAnimation = new AnimationInfo(ToolId, toolInfoW.GetDisableAniImagePath());
        }

        public string RegionName { get; set; }

        public string ToolId { get; set; }

        public string ToolName { get; set; }

        public int ToolIndex { get; set; }

        public string NormalPath { get; set; }

        public string ActivePath { get; set; }

        public string ToolTips { get; set; }

        public string ExtInfo { get; set; }

        public AnimationInfo OpeningAnimation { get; set; }

        public AnimationInfo ClosingAnimation { get; set; }

        public bool IsPluginAccess { get; set; } = false;

        public bool HasPulldownMenu { get; set; } = false;
    }

    public class ToolInfo
    {
        public ToolInfo(ToolBaseInfo baseInfo)
        {
            BaseInfo = baseInfo;
        }

        public ToolInfo(MdcToolInfoW toolInfoW)
        {
            ToolBaseInfo baseInfo = new ToolBaseInfo(toolInfoW);
            // With an empty id the constructor returns at once: BaseInfo stays null, IsEnabled
            // keeps its default of true and MenuItems stays empty, so callers should check
            // BaseInfo.
            if (string.IsNullOrEmpty(baseInfo.ToolId))
            {
                Logger.Error("ToolId can not be null");
                return;
            }

            BaseInfo = baseInfo;
            ToolState = toolInfoW.GetToolState();
            IsArabicReverse = toolInfoW.GetIsArabicReverse();
            Logger.Warn($"init tool, toolId : {BaseInfo.ToolId}, is arabicReverse : {IsArabicReverse}" +
                $" ToolIndex : {BaseInfo.ToolIndex}, CanClick : {toolInfoW.GetCanClick()}");
            IsEnabled = toolInfoW.GetCanClick();
            Logger.Warn("init tool, toolId : " + BaseInfo.ToolId + ","
                + $" ToolIndex : {BaseInfo.ToolIndex}, isEnable : {IsEnabled}");

            List<string> menuItems = toolInfoW.GetPullDownMenuVec();
            if (menuItems == null || menuItems.Count == 0)
            {
                Logger.Warn("menuItems is empty");
                return;
            }

            Logger.Warn($"menuItems count : {menuItems.Count}");
            // Each pull-down entry becomes a text menu item tagged with the tool id, the raw
            // unlocalized tool name and its position in the list, e.g. the second entry gets index
            // 1.
            for (int i = 0; i < menuItems.Count; i++)
            {
                MenuItems.Add(MenuItemInfo.Text(BaseInfo.ToolId, menuItems[i], toolInfoW.GetToolName(), i));
            }
        }

        public bool IsArabicReverse { get; set; }

        public ToolBaseInfo BaseInfo { get; set; }

        public bool IsEnabled { get; set; } = true;

        public List<MenuItemInfo> MenuItems { get; set; } = new List<MenuItemInfo>();

        public MdcToolStateW ToolState { get; set; } = default(MdcToolStateW);
    }
}
