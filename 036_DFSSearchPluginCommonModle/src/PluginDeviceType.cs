/*
 * Device scope, numbered explicitly 0 to 2; unset fields are LOCAL.
 */
namespace DFSSearchPluginCommonModle
{
    /// <summary>
    /// 设备类型
    /// </summary>
    public enum PluginDeviceType
    {
        LOCAL = 0,
        REMOTE = 1,
        ALL = 2
    }
}
