/*
 * Tool lifecycle states; MDC_TOOL_STATE_OPEN is an alias with the same value as TOOL_STATE_OPENED.
 */
namespace HwMdcClientW
{
    public enum MdcToolStateW
    {
        TOOL_STATE_CLOSED,

        TOOL_STATE_OPENING,

        TOOL_STATE_OPENED,

        TOOL_STATE_CLOSING,

        MDC_TOOL_STATE_OPEN = TOOL_STATE_OPENED
    }
}
