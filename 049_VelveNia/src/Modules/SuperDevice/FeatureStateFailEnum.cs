/*
 * Result codes start at 1, so a default value of zero matches no member.
 */
namespace VelveNia.Modules.SuperDevice
{
    public enum FeatureStateFailEnum
    {
        FEATURE_DISABLE_FAILED = 1,
        FEATURE_ENABLE_FAILED = 2,
        FEATURE_UNFAIL = 3,
    }
}
