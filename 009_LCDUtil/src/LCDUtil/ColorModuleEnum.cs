/*
 * Enums for feature support, feature kinds, eye-protect types and handling, framework kinds, and
 * natural-color monitor and execution types, plus a log level enum visible only inside this
 * assembly.
 */
namespace LCDUtil
{
    public enum SupportType
    {
        TYPE_NO = 0,    // False
        TYPE_YES,
        /// <summary>
        /// TYPE_MAX is 2, one past YES; the SUPPORT_ names alias 1 and 0.
        /// </summary>
        TYPE_MAX,

        SUPPORT_TRUE = TYPE_YES,
        SUPPORT_FALSE = TYPE_NO,
    }
    public enum FeatureType
    {
        FEATURE_TYPE_WHITEPOINT = 0,
        FEATURE_TYPE_EYE_PROTECT,
        FEATURE_TYPE_TEMPERATURE,
        FEATURE_TYPE_COLOR_FIELD,
        FEATURE_TYPE_NATURAL_COLOR,
        FEATURE_TYPE_DP_IN_OUT,
        FEATURE_TYPE_ESD,

        /// <summary>
        /// FEATURE_TYPE_MAX is 7, the count of features 0 to 6.
        /// </summary>
        FEATURE_TYPE_MAX,

        /// <summary>
        /// These aliases, 1 and 3, come after MAX and have explicit values, so they do not shift
        /// its value.
        /// </summary>
        SUPPROT_EYE_PROCTION = FEATURE_TYPE_EYE_PROTECT,
        TYPE_COLOR_FIELD = FEATURE_TYPE_COLOR_FIELD,
    }
    public enum EyeProtectType
    {
        TYPE_RHINE = 0,
        TYPE_INVALID,
    }
    public enum EyeProtectHandleType
    {
        OLD = 0,    // 曲线处理
        NEW,        // 曲线+矩阵处理
    }
    public enum FrameWorkType
    {
        FRAMEWORK_TYPE_OLD = 0,
        FRAMEWORK_TYPE_NEW,
        FRAMEWORK_TYPE_UNKNOWN,

        /// <summary>
        /// CSHARP is 1, the same value as FRAMEWORK_TYPE_NEW.
        /// </summary>
        CSHARP = FRAMEWORK_TYPE_NEW,
    }
    public enum NATURECOLOR_MONITOR_TYPE
    {
        MONITOR_TYPE_SENSOR = 0,
        MONITOR_TYPE_WMI,
    }
    public enum NATURECOLOR_EXECUTION_TYPE
    {
        EXECUTION_TYPE_LCDASSISTANT = 0,
        EXECUTION_TYPE_PLATFORM,
    }

    internal enum LOG_MESSAGE_LEVEL_CSHARP
    {
        LOG_MESSAGE_LEVEL_CSHARP_DEBUG = 0,
        LOG_MESSAGE_LEVEL_CSHARP_INFO,
        LOG_MESSAGE_LEVEL_CSHARP_WARN,
        LOG_MESSAGE_LEVEL_CSHARP_ERROR,
    };
}
