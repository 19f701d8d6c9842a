namespace NS_Controls
{
    /// <summary>
    /// Declaration order fixes the values 0–4. Casting from an int depends on that order.
    /// </summary>
    public enum CheckBoxStyle
    {
        /// <summary>
        /// 标准复选框
        /// </summary>
        Standard,
        /// <summary>
        /// 开关样式
        /// </summary>
        Switch,
        /// <summary>
        /// 开关样式2
        /// </summary>
        Switch2,
        /// <summary>
        /// 按钮样式
        /// </summary>
        Button,
        /// <summary>
        /// 选择器样式
        /// </summary>
        Selector
    }

    /// <summary>
    /// ACard is 0, so it is the default value. Reordering the members changes the numbers.
    /// </summary>
    public enum enumCardType
    {
        /// <summary>
        /// A类卡片
        /// </summary>
        ACard,
        /// <summary>
        /// B类卡片
        /// </summary>
        BCard,
        /// <summary>
        /// C类卡片
        /// </summary>
        CCard,
        BUILTIN_FEED = CCard,
        VERTICAL = CCard,
        CardTypeCustom = BCard,
        NoTransparent = BCard,
        QuickCard = BCard,
        TYPE_LIST = BCard,
        TwoSmallRoundCorner = BCard,
        large = CCard,
        smallCard = ACard,
        specialCard = BCard
    }

    /// <summary>
    /// Each value equals the number in its name, so casting to int gives that number directly.
    /// </summary>
    public enum LoadingSize
    {
        Loading24 = 24,

        Loading32 = 32,

        Loading40 = 40,

        Loading48 = 48,

        Loading72 = 72,

        XLarge = Loading72
    }

    /// <summary>
    /// Normal is 0, so it is the default of an unset field.
    /// </summary>
    public enum LoadingColor
    {
        /// <summary>
        /// 标准风格
        /// </summary>
        Normal,

        /// <summary>
        /// 深色风格
        /// </summary>
        dark
    }

    /// <summary>
    /// EmphasisButton is 0, so an unset field takes the emphasis style.
    /// </summary>
    public enum EMUI_ButtonStyle
    {
        /// <summary>
        /// 强调按钮
        /// </summary>
        EmphasisButton,

        /// <summary>
        /// 常规按钮
        /// </summary>
        NormalButton,

        /// <summary>
        /// 文本按钮
        /// </summary>
        TextButton,

        /// <summary>
        /// 警示按钮
        /// </summary>
        WarningButton,

        /// <summary>
        /// 组合按钮
        /// </summary>
        CombinationButton,

        /// <summary>
        /// 状态按钮
        /// </summary>
        StatusButton,

        /// <summary>
        /// 状态按钮2
        /// </summary>
        StatusButton2,

        /// <summary>
        /// 状态按钮（进度显示）
        /// </summary>
        StatusButton_Progress,

        /// <summary>
        /// 图标按钮
        /// </summary>
        IconButton,

        Filled,

        Ghost
    }

    /// <summary>
    /// 组件外观风格
    /// </summary>
    public enum MenuStyle
    {
        /// <summary>
        /// 标准风格
        /// </summary>
        Standard,

        /// <summary>
        /// 现代风格
        /// </summary>
        Modern
    }

    /// <summary>
    /// Standard is 0 and therefore the default.
    /// </summary>
    public enum TabControlStyle
    {
        Standard,
        Card
    }

    /// <summary>
    /// LeftOrTop is 0 and the default. No right or bottom option exists.
    /// </summary>
    public enum ItemsAlignment
    {
        /// <summary>
        /// 居左/居上
        /// </summary>
        LeftOrTop,
        /// <summary>
        /// 居中
        /// </summary>
        Center
    }

}
