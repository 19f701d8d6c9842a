/*
 * Trigger kinds valued 0 to 5; CLICK, ENABLE_TRIGGER_DEVICE_CLICK and UI_DRAG reuse values 0, 1
 * and 2.
 */
namespace VelveNia.Core
{
    public enum EnableTriggerType
    {
        TOOL_BAR = 0,
        FIRST_CLASS = 1,
        SUPER_DEVICE = 2,
        TRIGGER_BY_AUTO = 3,
        TRIGGER_BY_USER = 4,
        TRIGGER_BY_SCENE = 5,
        CLICK = TOOL_BAR,
        ENABLE_TRIGGER_DEVICE_CLICK = FIRST_CLASS,
        UI_DRAG = SUPER_DEVICE,
    }
}
