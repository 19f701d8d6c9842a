/*
 * Device event kinds and two small feature-card payloads. DevEventType has seven distinct values,
 * 0 to 6, and every later member is an alias of one of them, so a C# switch can use only one name
 * per value without duplicate case labels.
 */
namespace VelveNia.Core
{
    public enum DevEventType
    {
        DEV_NONE,
        DEV_FIND,
        DEV_LOST,
        DEV_STATE_CHANGE,
        FEATURE_STATE_CHANGE,
        DEV_STATE_PROCESS, // 设备链接过程中状态修改,如密码错误
        DEV_CONNECT_FAILED,
        /// <summary>
        /// Aliases start here; each follows the value of the member it names, so reordering the
        /// members above moves the aliases with them.
        /// </summary>
        DEV_EVENT_NONE = DEV_NONE,
        DEV_GLOBAL_INFO_TYPE = DEV_NONE,
        DEV_EVENT_FIND = DEV_FIND,
        DEV_FINDED_EVENT = DEV_FIND,
        discover = DEV_FIND,
        DEV_EVENT_LOST = DEV_LOST,
        DEV_LOST_EVENT = DEV_LOST,
        lost = DEV_LOST,
        DEV_EVENT_STATECHANGE = DEV_STATE_CHANGE,
        DEV_STATE_CHANGED_EVENT = DEV_STATE_CHANGE,
        DEVICE_CONN_STATE_TYPE = DEV_STATE_CHANGE,
        stateChanged = DEV_STATE_CHANGE,
        DEV_EVENT_FUTURESTATECHANGE = FEATURE_STATE_CHANGE,
        DEV_FEATURE_STATE_CHANGED_EVENT = FEATURE_STATE_CHANGE,
        DEVICE_FEATURE_STATE_TYPE = FEATURE_STATE_CHANGE,
        featureStateChanged = FEATURE_STATE_CHANGE,
        /// <summary>
        /// These seven names all alias DEV_STATE_PROCESS (5).
        /// </summary>
        DEV_EVENT_TASKS_DONE = DEV_STATE_PROCESS,
        DEVICE_PROCESS_STATE_TYPE = DEV_STATE_PROCESS,
        CHANGE_DEV_STATE = DEV_STATE_PROCESS,
        MdcEventClickFeatureW = DEV_STATE_PROCESS,
        SUPER_DEVICE_DEV_CLICK = DEV_STATE_PROCESS,
        EVENT_TOOL_DEV_NOTIFY = DEV_STATE_PROCESS,
        FeatureStateSelected = DEV_STATE_PROCESS,
        DEV_EVENT_CONNECT_FAIL = DEV_CONNECT_FAILED,
        DEVICE_CONNECT_FAIL = DEV_CONNECT_FAILED
    }

    /// <summary>
    /// Enable flag for a feature card, keyed by a numeric feature id.
    /// </summary>
    public struct FeatureCardEventStruct
    {
        public int featureId;
        public bool isEnable;
    }

    /// <summary>
    /// Visibility flag for a feature card; here the id is a string, unlike FeatureCardEventStruct.
    /// </summary>
    public struct FeatureCardVisibleEventStruct
    {
        public string featureId;
        public bool isVisible;
    }

}
