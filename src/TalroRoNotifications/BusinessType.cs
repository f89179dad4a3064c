namespace DALREREL.TORNEVEL.Notifications
{
    /// <summary>
    /// Members take implicit values 0 to 4 by declaration order; reordering or inserting shifts
    /// them.
    /// </summary>
    public enum BusinessType
    {
        /// <summary>
        /// 采购
        /// </summary>
        Purchase,
        /// <summary>
        /// 销售
        /// </summary>
        Sale,
        /// <summary>
        /// 物流
        /// </summary>
        Logistics,
        /// <summary>
        /// 统计分析
        /// </summary>
        Analysis,
        /// <summary>
        /// 费用管理
        /// </summary>
        FM
    }
}
