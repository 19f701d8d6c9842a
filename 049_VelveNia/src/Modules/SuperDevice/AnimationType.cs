namespace VelveNia.Modules.SuperDevice
{
    /// <summary>
    /// 设备状态转换完之后的动画类别
    /// </summary>
    public enum AnimationType
    {
        /// <summary>
        /// Zero is the default, so an uninitialised AnimationChangeInfo plays no animation.
        /// </summary>
        CLOSE_ANIMATION = 0,       //没有动画
        OPEN_CONNECTING_ANIMATION, //展开连接中动画  对应现在绘制的三种
        OPEN_ENABLING_ANIMATION,   //展开打开中动画
        OPEN_DISABLING_ANIMATION   //展开关闭中动画
    }
}
