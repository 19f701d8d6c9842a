namespace VelveNia.Core
{
    /// <summary>
    /// Values are set explicitly, so reordering the members does not change their numbers.
    /// </summary>
    public enum EnableTriggerType
    {
        TOOL_BAR = 0,
        FIRST_CLASS = 1,
        SUPER_DEVICE = 2,
    }
}
