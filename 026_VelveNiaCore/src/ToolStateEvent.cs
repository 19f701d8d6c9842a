/*
 * Declares the tool item style enum, the raw tool notification payload, and the Prism event types
 * carrying tool state, tool notifications, clicks and two bool flags.
 */
using Prism.Events;

namespace VelveNia.Core
{
    /// <summary>
    /// Aliases share values: Common and CommonStyle are 0, PullDown and MultiScPullDownStyle equal
    /// PullDownStyle at 1, Hotspot is 2, DMCSStyle is 3, and Image and DoubleTextIcon are 4 and 5.
    /// </summary>
    public enum ToolsItemStyle
    {
        CommonStyle,   // 默认常用
        PullDownStyle, // 条形下拉
        HotspotStyle,  // 热点
        DMCSStyle,     // 单设备进入全屏
        Common = CommonStyle,
        PullDown = PullDownStyle,
        Hotspot = HotspotStyle,
        MultiScPullDownStyle = PullDownStyle,
        Image = 4,
        DoubleTextIcon = 5,
    }

    public struct ToolNotifyInfo
    {
        public HwMdcClientW.MdcToolNotifyTypeW toolNotifyType;
        public HwMdcClientW.MdcToolInfoW mdcToolInfo;
    }

    public class ToolStateEvent : PubSubEvent<ToolStateInfo>
    {
        public ToolStateEvent() : base() { }
    }

    public class ToolNotifyInfoEvent : PubSubEvent<ToolNotifyInfo>
    {
        public ToolNotifyInfoEvent() : base() { }
    }

    public class ToolClickEvent : PubSubEvent<ToolClickInfo>
    {
        public ToolClickEvent() : base() { }
    }

    public class ToolSnipasteHideEvent : PubSubEvent<bool>
    {

    }
    
    public class ToolStateShowSingleEntryEvent : PubSubEvent<bool>
    {
        public ToolStateShowSingleEntryEvent() : base() { }
    }
}
