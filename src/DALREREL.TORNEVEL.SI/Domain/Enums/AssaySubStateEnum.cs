namespace DALREREL.TORNEVEL.SI.Domain.Enums
{
    /// <summary>
    /// 化验单状态(与 AssayStateEnum、GetStateName 一致)
    /// </summary>
    public enum AssaySubStateEnum
    {
        /// <summary>
        /// 已化验
        /// </summary>
        Tested = 2,
        /// <summary>
        /// 有异议(驳回)
        /// </summary>
        Reject = 4
    }
}
