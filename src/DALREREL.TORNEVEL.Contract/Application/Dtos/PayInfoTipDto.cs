namespace DALREREL.TORNEVEL.Contract.Application.Dtos
{
    /// <summary>
    /// Every ratio here is a whole-number percent held in an int. For example, an AdvancesLimit of
    /// 30 allows 30% of a 100000 contract, which is 30000. Fractions cannot be stored, and nothing
    /// limits values to 0–100. An unset int is 0, which is also a valid code: PayType then reads as
    /// prepayment and ArrivalConType as a spot-exchange contract.
    /// </summary>
    public class PayInfoTipDto
    {
        /// <summary>
        /// 付款方式
        /// 0：预付款
        /// 1：发货款 
        /// 2：到货款
        /// </summary>
        public int PayType { get; set; }
        /// <summary>
        /// 预付款限制比例(%)
        /// </summary>
        public int AdvancesLimit { get; set; }
        /// <summary>
        /// 到货款合同类型
        /// 0：现汇合同
        /// 1：承兑合同 
        /// </summary>
        public int ArrivalConType { get; set; }
        /// <summary>
        /// 到货款合同比例(%)
        /// </summary>
        public int ArrivalCount { get; set; }
        /// <summary>
        /// 到货款限制比例(%)
        /// </summary>
        public int ArrivalLimit { get; set; }
        /// <summary>
        /// 全额到货款限制(%)
        /// </summary>
        public int AllArrivalLimit { get; set; }
        /// <summary>
        /// 分期付款
        /// 0：否
        /// 1：是
        /// </summary>
        public int StagePayment { get; set; }
        /// <summary>
        /// 剩余款比例(%)
        /// </summary>
        public int RestPaymentLimit { get; set; }
        /// <summary>
        /// 预付款类型
        /// 0：现金
        /// 1：银行本票
        /// 2：不可撤销国内信用证
        /// 3：银行转账
        /// </summary>
        public int AdvancesType { get; set; }
        /// <summary>
        /// 预付款合同金额比例
        /// </summary>
        public int AdvancesConAmountPercentage { get; set; }
        /// <summary>
        /// 预付款付款类型
        /// </summary>
        public int AdvancesPayment { get; set; }
        /// <summary>
        /// 到货款付款类型
        /// 0：按实际过磅数量 
        /// 1：按实际提单数量
        /// 2：按合同总量 
        /// </summary>
        public int ArrivalPaymentType { get; set; }
        /// <summary>
        /// 到货付款比例
        /// </summary>
        public int ArrivalCountPercentage { get; set; }
        /// <summary>
        /// 到货付款金额
        /// </summary>
        public int ArrivalPayment { get; set; }
        /// <summary>
        /// 分期付款 到货付款方式
        /// 0：现金
        /// 1：银行本票
        /// 2：不可撤销国内信用证
        /// 3：银行转账
        /// 4：电汇
        /// </summary>
        public int StagePaymentAmount { get; set; }
    }
}
