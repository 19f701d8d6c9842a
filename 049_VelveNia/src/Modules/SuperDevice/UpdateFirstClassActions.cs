/*
 * ACTION_NONE is zero, the default; the two actions that follow are 1 and 2.
 */
namespace VelveNia.Modules.SuperDevice
{
    public enum UpdateFirstClassActions
    {
        ACTION_NONE = 0,
        SWITCH_DEVLIST_SHOW_PAGE,
        REMOVE_SWITCVH_SEARCH_PAGE
    }
}
