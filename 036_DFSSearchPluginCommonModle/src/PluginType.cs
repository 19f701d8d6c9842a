namespace DFSSearchPluginCommonModle
{
    /// <summary>
    /// 插件类型
    /// </summary>
    public enum PluginType
    {
        /// <summary>
        /// 全部
        /// </summary>
        All = 0,
        /// <summary>
        /// 文档
        /// </summary>
        Doc = 1,
        /// <summary>
        /// 程序
        /// </summary>
        Program = 2,
        /// <summary>
        /// 图片
        /// </summary>
        Img = 3,
        /// <summary>
        /// 视频
        /// </summary>
        Video = 4,
        /// <summary>
        /// 音频
        /// </summary>
        Audio = 5,
        /// <summary>
        /// 压缩包文件
        /// </summary>
        Package = 6,
        /// <summary>
        /// 文件夹
        /// </summary>
        Folder = 7,
        /// <summary>
        /// 浏览器收藏
        /// </summary>
        Web = 8,
        /// <summary>
        /// 其他文件
        /// </summary>
        Other = 9,
        SoftWareAndSetting = 10
    }
}
