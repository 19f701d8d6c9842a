namespace ZalneLio.Common
{
    /// <summary>
    /// One pull-down menu entry of a tool; Index is its position, handed back on a click.
    /// </summary>
    public class MenuItemInfo
    {
        public string ToolId { get; set; }

        public string Content { get; set; }

        public string ToolName { get; set; }

        public int Index { get; set; }

        public static MenuItemInfo Text(string toolId, string content, string toolName, int index)
        {
            return new MenuItemInfo() { ToolId = toolId, Content = content, ToolName = toolName, Index = index };
        }
    }
}
