namespace DALREREL.TORNEVEL.SI.Domain.Enums
{
    /// <summary>
    /// 创建来源(1、web 2、小程序)
    /// </summary>
    public enum CreationPlatformEnum
    {
        /// <summary>
        /// 不限
        /// </summary>
        None = 0,
        /// <summary>
        /// web
        /// </summary>
        Web = 1,
        /// <summary>
        /// 小程序
        /// </summary>
        Applet = 2
    }
}
