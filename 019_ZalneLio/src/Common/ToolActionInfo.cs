namespace ZalneLio.Common
{
    /// <summary>
    /// Payload of ToolActionEvent: the tool it is meant for, the action and its value.
    /// </summary>
    public class ToolActionInfo
    {
        public ToolActionInfo(string toolId, ActionType type, object value = null)
        {
            ToolId = toolId;
            Type = type;
            Value = value;
        }

        public string ToolId { get; set; }

        public ActionType Type { get; set; }

        public object Value { get; set; }

        public static ToolActionInfo ResetItemWidthAction(string toolId)
        {
            return new ToolActionInfo(toolId, ActionType.RESET_ITEM_WIDTH);
        }
    }
}
