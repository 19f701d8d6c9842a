namespace EltaVel.ViewModels
{
    /// <summary>
    /// 切换视图回调
    /// </summary>
    public delegate void ChangeVM();
}
