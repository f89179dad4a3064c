namespace DALREREL.TORNEVEL.SI.Domain.Enums
{
    /// <summary>
    /// 委托模式(AssayMain.AssayMode：0为自建，2为外部，3为检测前置/联合商检)
    /// </summary>
    public enum AssayModeEnum
    {
        /// <summary>
        /// 内部检测(自建)
        /// </summary>
        Inside = 0,
        /// <summary>
        /// 外部检测
        /// </summary>
        Outside = 2,
        /// <summary>
        /// 第三方(联合商检)
        /// </summary>
        Third = 3
    }
}
