namespace VelveNia.Views.PlanetsControls
{
    /// <summary>
    /// 可以根据errorCode对类型进行更改
    /// </summary>
    public enum RightTextType
    {
        /// <summary>
        /// Members are numbered from zero in this order, so adding one in the middle shifts every
        /// later value.
        /// </summary>
        DRAG_INIT_TEXT = 0,    //开始拖拽
        FEATUREING_TEXT,       //联网中
        FEATURE_ENABLED_TEXT,  //联网中
        DISABLING_TEXT,        //断开中
        FEATURE_FAIL_TEXT,     //操作失败
        CONNECT_FAIL_TEXT,     //建链失败
        OHTER_ERROR_TEXT,      //与验中

        PREPAREING_TEXT,      //请稍等
    }
}
