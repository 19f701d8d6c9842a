/*
 * App kinds 0 and 1, UNKNOWN 2; APP_TYPE_DISPLAY aliases 0.
 */
namespace LCDUtil.TitleManager
{
    public enum APP_TYPE
    {
        APP_TYPE_DISPLAY_MANAGER = 0,
        APP_TYPE_DP_IN_OUT,

        APP_TYPE_UNKNOWN,

        APP_TYPE_DISPLAY = APP_TYPE_DISPLAY_MANAGER,
    }
}
