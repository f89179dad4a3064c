using Abp.Application.Services.Dto;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using DALREREL.TORNEVEL.Pub.Application.Dtos;

namespace DALREREL.TORNEVEL.AC.Application.Dtos
{
    /// <summary>
    /// 结算单
    /// </summary>
    /// <returns>DTO</returns>
    public class SettleDto : EntityDto<Guid>
    {
        /// <summary>
        /// 合同Id
        /// </summary>
        /// <returns></returns>
        public virtual Guid ContractId { get; set; }

        /// <summary>
        /// 合同号
        /// </summary>
        /// <returns></returns>
        public virtual string ContractNo { get; set; }

        /// <summary>
        /// 付方开户银行
        /// </summary>
        /// <returns></returns>
        public virtual string PayBankName { get; set; }

        /// <summary>
        /// 付方名称
        /// </summary>
        /// <returns></returns>
        public virtual string PayName { get; set; }

        /// <summary>
        /// 付方银行账号
        /// </summary>
        /// <returns></returns>
        public virtual string PayBankAccount { get; set; }

        /// <summary>
        /// 需方单位税号
        /// </summary>
        /// <returns></returns>
        public virtual string DemanderTelphone { get; set; }

        /// <summary>
        /// 收方单位名称
        /// </summary>
        /// <returns></returns>
        public virtual string ReceiptName { get; set; }

        /// <summary>
        /// 收方开户银行
        /// </summary>
        /// <returns></returns>
        public virtual string ReceiptBankName { get; set; }

        /// <summary>
        /// 收方银行账号
        /// </summary>
        /// <returns></returns>
        public virtual string ReceiptBankAccount { get; set; }

        ///<summary>
        ///供方单位税号
        ///</summary>
        ///<returns></returns>
        public virtual string SuppTelphone { get; set; }

        /// <summary>
        /// 记帐批次号
        /// </summary>
        /// <returns></returns>
        public virtual decimal? RecipientCount { get; set; }

        /// <summary>
        /// 验收重量
        /// </summary>
        /// <returns></returns>
        public virtual decimal AcceptanceAmt { get; set; }

        /// <summary>
        /// 出厂重量
        /// </summary>
        /// <returns></returns>
        public virtual decimal SpotAmt { get; set; }

        /// <summary>
        /// 税率
        /// </summary>
        /// <returns></returns>
        public virtual decimal TaxRate { get; set; }

        /// <summary>
        /// 结算日期
        /// </summary>
        /// <returns></returns>
        [DisplayFormat(DataFormatString = "yyyy-MM-dd")]
        public virtual DateTime SettleDate { get; set; }

        /// <summary>
        /// 结算单编号
        /// </summary>
        /// <returns></returns>
        public virtual string SettleCode { get; set; }

        /// <summary>
        /// 计算方式(1.折标量 2.折干量 3.通用折量)
        /// </summary>
        /// <returns></returns>
        public virtual string CalculationMode { get; set; }

        /// <summary>
        /// 结算数量
        /// </summary>
        /// <returns></returns>
        public virtual decimal SettleQuantity { get; set; }

        /// <summary>
        /// 结算方式
        /// </summary>
        /// <returns></returns>
        public virtual string SettleMode { get; set; }

        /// <summary>
        /// 出厂单价
        /// </summary>
        /// <returns></returns>
        public virtual decimal SettleSpotPrice { get; set; }

        /// <summary>
        /// 验量单价
        /// </summary>
        /// <returns></returns>
        public virtual decimal SettleAcceptancePrice { get; set; }

        /// <summary>
        /// 加权均价
        /// </summary>
        /// <returns></returns>
        public virtual decimal SettleAvgPrice { get; set; }

        /// <summary>
        /// 结算款(系统计算得到)
        /// </summary>
        /// <returns></returns>
        public virtual decimal SettleMoneySys { get; set; }

        /// <summary>
        /// 结算款(手工录入)
        /// </summary>
        /// <returns></returns>
        public virtual decimal? SettleMoney { get; set; }

        /// <summary>
        /// 扣除费用
        /// </summary>
        /// <returns></returns>
        public virtual decimal? DiscountedCost { get; set; }

        /// <summary>
        /// (验量)已付金额
        /// </summary>
        /// <returns></returns>
        public virtual decimal PaidAcceptance { get; set; }

        /// <summary>
        /// (出厂)已付金额
        /// </summary>
        /// <returns></returns>
        public virtual decimal PaidSpot { get; set; }

        /// <summary>
        /// (验量)本次付款
        /// </summary>
        /// <returns></returns>
        public virtual decimal? CopeAcceptance { get; set; }

        /// <summary>
        /// (出厂)本次付款
        /// </summary>
        /// <returns></returns>
        public virtual decimal? CopeSpot { get; set; }

        /// <summary>
        /// (验量)累计结算数量
        /// </summary>
        /// <returns></returns>
        public virtual decimal AcceptanceSumQuantity { get; set; }

        /// <summary>
        /// (出厂)累计结算数量
        /// </summary>
        /// <returns></returns>
        public virtual decimal SpotSumQuantity { get; set; }

        /// <summary>
        /// (验量)累计开票数量
        /// </summary>
        /// <returns></returns>
        public virtual decimal AcceptanceInoviceQuantity { get; set; }

        /// <summary>
        /// (出厂)累计开票数量
        /// </summary>
        /// <returns></returns>
        public virtual decimal SpotInoviceQuantity { get; set; }

        /// <summary>
        /// (无税)累计开票数量
        /// </summary>
        /// <returns></returns>
        public virtual decimal SumInoviceQuantity { get; set; }

        /// <summary>
        /// (验量)未开票数量
        /// </summary>
        /// <returns></returns>
        public virtual decimal AcceptanceInoviceSurplusQuantity { get; set; }

        /// <summary>
        /// (出厂)未开票数量
        /// </summary>
        /// <returns></returns>
        public virtual decimal SpotInoviceSurplusQuantity { get; set; }

        /// <summary>
        /// (无税)未开票数量
        /// </summary>
        /// <returns></returns>
        public virtual decimal SumInoviceSurplusQuantity { get; set; }

        /// <summary>
        /// (验量)累计已开票
        /// </summary>
        /// <returns></returns>
        public virtual decimal AcceptanceInoviceMoney { get; set; }

        /// <summary>
        /// (出厂)累计已开票
        /// </summary>
        /// <returns></returns>
        public virtual decimal SpotInoviceMoney { get; set; }

        /// <summary>
        /// (无税)累计已开票
        /// </summary>
        /// <returns></returns>
        public virtual decimal SpotSumMoney { get; set; }

        /// <summary>
        /// (验量)累计发票金额
        /// </summary>
        /// <returns></returns>
        public virtual decimal AcceptanceSumMoney { get; set; }

        /// <summary>
        /// (出厂)未开票金额
        /// </summary>
        /// <returns></returns>
        public virtual decimal SpotInvoiceSurplusMoney { get; set; }

        /// <summary>
        /// (验量)未开票金额
        /// </summary>
        /// <returns></returns>
        public virtual decimal AcceptanceInvoiceSurplusMoney { get; set; }

        /// <summary>
        /// 含税合同价
        /// </summary>
        /// <returns></returns>
        public virtual decimal ContractPrice { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        /// <returns></returns>
        public virtual string Remark { get; set; }

        /// <summary>
        /// 结算单状态禁用 0:新增 1:启用 2:作废 3:未通过(结算单状态)
        /// </summary>
        /// <returns></returns>
        public virtual string SettleState { get; set; }

        /// <summary>
        /// 采购信息跟踪标记。[通用删除标记禁用](0：正常， 8：删除， 9：不通过)
        /// </summary>
        /// <returns></returns>
        public virtual string Flag { get; set; }

        /// <summary>
        /// 供方单位Id
        /// </summary>
        /// <returns></returns>
        public virtual Guid? SuppDeptId { get; set; }

        /// <summary>
        /// 供方单位名称
        /// </summary>
        /// <returns></returns>
        public virtual string SuppDeptName { get; set; }

        /// <summary>
        /// 需方单位Id
        /// </summary>
        /// <returns></returns>
        public virtual Guid? DemanderDeptId { get; set; }

        /// <summary>
        /// 需方单位名称
        /// </summary>
        /// <returns></returns>
        public virtual string DemanderDeptName { get; set; }

        /// <summary>
        /// 需方客户Id
        /// </summary>
        /// <returns></returns>
        public virtual Guid DemanderCustomerId { get; set; }

        /// <summary>
        /// 供方客户Id
        /// </summary>
        /// <returns></returns>
        public virtual Guid SuppCustomerId { get; set; }

        /// <summary>
        /// 品名个数
        /// </summary>
        /// <returns></returns>
        public virtual string ProductCount { get; set; }

        /// <summary>
        /// 验量价格
        /// </summary>
        /// <returns></returns>
        public virtual decimal AcceptancePrice { get; set; }

        /// <summary>
        /// 出厂价格
        /// </summary>
        /// <returns></returns>
        public virtual decimal SpotPrice { get; set; }

        /// <summary>
        /// 核查意见
        /// </summary>
        /// <returns></returns>
        public virtual string CheckOpinion { get; set; }

        /// <summary>
        /// 查看时间
        /// </summary>
        /// <returns></returns>
        [DisplayFormat(DataFormatString = "yyyy-MM-dd")]
        public virtual DateTime? SeeTime { get; set; }

        /// <summary>
        /// 查看人
        /// </summary>
        /// <returns></returns>
        public virtual long? SeeUserId { get; set; }

        /// <summary>
        /// Id of the user who created this settlement. It is a nullable long, but CreatorUserId on
        /// SettleSubDto and SettleSubAssayDto is a string. Copying the creator from this header
        /// into its SettleSubs, or comparing the two, needs an explicit conversion, and a null here
        /// has to be handled before formatting. Like the other header DTOs, it is not virtual and
        /// shares its type with SeeUserId.
        /// </summary>
        public long? CreatorUserId { get; set; }

        /// <summary>
        /// 焦款
        /// </summary>
        /// <returns></returns>
        public virtual decimal CokeMoney { get; set; }

        /// <summary>
        /// 粉款
        /// </summary>
        /// <returns></returns>
        public virtual decimal DustMoney { get; set; }

        /// <summary>
        /// 折价数量
        /// </summary>
        /// <returns></returns>
        public virtual decimal DiscountQuantity { get; set; }

        /// <summary>
        /// 粉尘折标量
        /// </summary>
        /// <returns></returns>
        public virtual decimal DustQuantity { get; set; }

        /// <summary>
        /// 焦量折标量
        /// </summary>
        /// <returns></returns>
        public virtual decimal CokeQuantity { get; set; }

        /// <summary>
        /// 车数
        /// </summary>
        /// <returns></returns>
        public virtual int CarCount { get; set; }

        /// <summary>
        /// 送方量
        /// </summary>
        /// <returns></returns>
        public virtual decimal SendSuttle { get; set; }

        /// <summary>
        /// 结算单明细列表
        /// </summary>
        /// <returns></returns>
        public virtual List<SettleSubDto> SettleSubs { get; set; }

        /// <summary>
        /// 采购信息的附件对象
        /// </summary>
        public virtual List<AttachmentsDto> Attachmentss { get; set; }
    }
}
