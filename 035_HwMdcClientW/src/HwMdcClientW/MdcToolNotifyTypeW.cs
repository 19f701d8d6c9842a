/*
 * Kinds of tool change, passed as the first argument of OnToolInfoChangedEvent.
 */
namespace HwMdcClientW
{
    public enum MdcToolNotifyTypeW
    {
        TOOL_INIT,

        TOOL_STATE_CHANGE,

        TOOL_SHOW_TIPS,

        TOOL_NAME_CHANGE,

        TOOL_PULL_DOWN_CHANGE,

        TOOL_FLOW_USED,

        TOOL_BASE_INFO_REFRESH,

        TOOL_ON_CLICK
    }
}
