namespace ZalneLio.Common
{
    /// <summary>
    /// Kinds of actions sent to tools through ToolActionEvent. Grouped as general, tool extension,
    /// menu, Arabic support, and the later name, flow and refresh actions.
    /// </summary>
    public enum ActionType
    {
        //通用类
        SHOW_TIPS,
        ADD_ITEM,                       // 添加菜单项
        CLEAR_ITEMS,                    // 清空菜单项

        //工具扩展类
        RESET_ITEM_WIDTH,               // 重置子工具TextView宽度
        CHANGE_ITEM_ENABLE,             // 修改子工具enable
        CHANGE_ITEM_ACTIVE,             // 修改子工具active
        OPENING_ANIMATION,              // 开启工具动画
        CLOSING_ANIMATION,              // 关闭工具动画
        CHANGE_TOOL_ACTIVE,             // 修改工具主页面active        
        CHANGE_TOOL_ENABLE,             // 修改工具主页面enable  

        //菜单工具类
        SHOW_MENU,                      // 显示菜单
        HAS_PULL_DOWN_BUTTON,           // 携带有下拉按钮

        //阿拉伯语支持
        IS_ARABIC_REVERSE,              // 是不是阿拉伯语

        CHANGE_TOOL_NAME,    // 修改工具名称
        SHOW_FLOW_USED,    // 显示流量已使用
        REFRESH_BASE_INFO
    }
}
