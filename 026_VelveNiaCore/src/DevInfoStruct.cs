namespace VelveNia.Core
{
    public enum DevEventType
    {
        /// <summary>
        /// Being first, DEV_NONE is the value of an unset DevEventType.
        /// </summary>
        DEV_NONE,
        DEV_FIND,
        DEV_LOST,
        DEV_STATE_CHANGE,
        FEATURE_STATE_CHANGE,
        DEV_STATE_PROCESS, // 设备链接过程中状态修改,如密码错误
        DEV_CONNECT_FAILED
    }

    /// <summary>
    /// Here featureId is an int, unlike the string id in FeatureCardVisibleEventStruct.
    /// </summary>
    public struct FeatureCardEventStruct
    {
        public int featureId;
        public bool isEnable;
    }

    public struct FeatureCardVisibleEventStruct
    {
        public string featureId;
        public bool isVisible;
    }

}
