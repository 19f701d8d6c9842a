/*
 * A two-member enum; DEVICE_FEATURE is zero, so it is the default value.
 */
namespace VelveNia.Modules.SuperDevice
{
    /// <summary>
    /// 数据协议区分是device类中的请求还是multidevice类中的请求
    /// </summary>
    public enum FeatureControl
    {
        DEVICE_FEATURE = 0,
        MULTI_DEVICE_FEATURE
    }
}
