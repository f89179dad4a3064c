using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using DALREREL.TORNEVEL.Entities;
using DALREREL.TORNEVEL.Contract.Domain.Entities;

namespace DALREREL.TORNEVEL.AC.Domain.Entities
{
    /// <summary>
    /// 结算单
    /// </summary>
    [Table("AC_Settle")]
    public class Settle : DALRERELFullAuditedEntity<Guid>
    {
        /// <summary>
        /// 合同Id
        /// </summary>
        public virtual Guid ContractId { get; set; }
        /// <summary>
        /// 合同主表
        /// </summary>
        public virtual ContractMain Contract { get; set; }
        /// <summary>
        /// 合同号
        /// </summary>
        [Column(TypeName = "varchar(50)")]
        public virtual string ContractNo { get; set; }
        /// <summary>
        /// 结算单编号
        /// </summary>
        [Column(TypeName = "varchar(20)")]
        public virtual string SettleCode { get; set; }
        /// <summary>
        /// 结算日期
        /// </summary>
        public virtual DateTime SettleDate { get; set; }
        /// <summary>
        /// 结算单状态（0:新增 1:待审批 2:审批通过 3:未通过）
        /// </summary>
        public virtual int SettleState { get; set; }
        /// <summary>
        /// 类别（1:销售结算 2:采购结算）
        /// </summary>
        public virtual int Flag { get; set; }
        /// <summary>
        /// 计算方式(1.折标量 2.折干量 3.通用折量)
        /// </summary>
        public virtual int CalculationMode { get; set; }
        /// <summary>
        /// 结算方式
        /// </summary>
        public virtual int SettleMode { get; set; }
        /// <summary>
        /// 结算数量
        /// </summary>
        [Column(TypeName = "decimal(18,4)")]
        public virtual decimal SettleQuantity { get; set; }
        /// <summary>
        /// 出厂单价
        /// </summary>
        [Column(TypeName = "decimal(18,4)")]
        public virtual decimal SettleSpotPrice { get; set; }
        /// <summary>
        /// 验量单价
        /// </summary>
        [Column(TypeName = "decimal(18,4)")]
        public virtual decimal SettleAcceptancePrice { get; set; }
        /// <summary>
        /// 加权均价
        /// </summary>
        [Column(TypeName = "decimal(18,4)")]
        public virtual decimal SettleAvgPrice { get; set; }
        /// <summary>
        /// 结算款(系统计算得到)
        /// </summary>
        [Column(TypeName = "decimal(18,4)")]
        public virtual decimal SettleMoneySys { get; set; }
        /// <summary>
        /// 结算款(手工录入)
        /// </summary>
        [Column(TypeName = "decimal(18,4)")]
        public virtual decimal? SettleMoney { get; set; }
        /// <summary>
        /// 扣除费用
        /// </summary>
        [Column(TypeName = "decimal(18,4)")]
        public virtual decimal? DiscountedCost { get; set; }
        /// <summary>
        /// (验量)已付金额
        /// </summary>
        [Column(TypeName = "decimal(18,4)")]
        public virtual decimal PaidAcceptance { get; set; }
        /// <summary>
        /// (出厂)已付金额
        /// </summary>
        [Column(TypeName = "decimal(18,4)")]
        public virtual decimal PaidSpot { get; set; }
        /// <summary>
        /// (验量)本次付款
        /// </summary>
        [Column(TypeName = "decimal(18,4)")]
        public virtual decimal? CopeAcceptance { get; set; }
        /// <summary>
        /// (出厂)本次付款
        /// </summary>
        [Column(TypeName = "decimal(18,4)")]
        public virtual decimal? CopeSpot { get; set; }
        /// <summary>
        /// (验量)累计结算数量
        /// </summary>
        [Column(TypeName = "decimal(18,4)")]
        public virtual decimal AcceptanceSumQuantity { get; set; }
        /// <summary>
        /// (出厂)累计结算数量
        /// </summary>
        [Column(TypeName = "decimal(18,4)")]
        public virtual decimal SpotSumQuantity { get; set; }
        /// <summary>
        /// (验量)累计开票数量
        /// </summary>
        [Column(TypeName = "decimal(18,4)")]
        public virtual decimal AcceptanceInoviceQuantity { get; set; }
        /// <summary>
        /// (出厂)累计开票数量
        /// </summary>
        [Column(TypeName = "decimal(18,4)")]
        public virtual decimal SpotInoviceQuantity { get; set; }
        /// <summary>
        /// (无税)累计开票数量
        /// </summary>
        [Column(TypeName = "decimal(18,4)")]
        public virtual decimal SumInoviceQuantity { get; set; }
        /// <summary>
        /// (验量)未开票数量
        /// </summary>
        [Column(TypeName = "decimal(18,4)")]
        public virtual decimal AcceptanceInoviceSurplusQuantity { get; set; }
        /// <summary>
        /// (出厂)未开票数量
        /// </summary>
        [Column(TypeName = "decimal(18,4)")]
        public virtual decimal SpotInoviceSurplusQuantity { get; set; }
        /// <summary>
        /// (无税)未开票数量
        /// </summary>
        [Column(TypeName = "decimal(18,4)")]
        public virtual decimal SumInoviceSurplusQuantity { get; set; }
        /// <summary>
        /// (验量)累计已开票
        /// </summary>
        [Column(TypeName = "decimal(18,4)")]
        public virtual decimal AcceptanceInoviceMoney { get; set; }
        /// <summary>
        /// (出厂)累计已开票
        /// </summary>
        [Column(TypeName = "decimal(18,4)")]
        public virtual decimal SpotInoviceMoney { get; set; }
        /// <summary>
        /// (出厂)累计金额
        /// </summary>
        [Column(TypeName = "decimal(18,4)")]
        public virtual decimal SpotSumMoney { get; set; }
        /// <summary>
        /// (验量)累计金额
        /// </summary>
        [Column(TypeName = "decimal(18,4)")]
        public virtual decimal AcceptanceSumMoney { get; set; }
        /// <summary>
        /// (出厂)未开票金额
        /// </summary>
        [Column(TypeName = "decimal(18,4)")]
        public virtual decimal SpotInvoiceSurplusMoney { get; set; }
        /// <summary>
        /// (验量)未开票金额
        /// </summary>
        [Column(TypeName = "decimal(18,4)")]
        public virtual decimal AcceptanceInvoiceSurplusMoney { get; set; }
        /// <summary>
        /// 含税合同价
        /// </summary>
        [Column(TypeName = "decimal(18,4)")]
        public virtual decimal ContractPrice { get; set; }
        /// <summary>
        /// 验量价格
        /// </summary>
        [Column(TypeName = "decimal(18,4)")]
        public virtual decimal? AcceptancePrice { get; set; }
        /// <summary>
        /// 出厂价格
        /// </summary>
        [Column(TypeName = "decimal(18,4)")]
        public virtual decimal? SpotPrice { get; set; }
        /// <summary>
        /// 合同数量
        /// </summary>
        [Column(TypeName = "decimal(18,4)")]
        public virtual decimal ProductCount { get; set; }
        /// <summary>
        /// 收货量
        /// </summary>
        [Column(TypeName = "decimal(18,4)")]
        public virtual decimal? RecipientCount { get; set; }
        /// <summary>
        /// 发货量
        /// </summary>
        [Column(TypeName = "decimal(18,4)")]
        public virtual decimal SendSuttle { get; set; }
        /// <summary>
        /// 车数
        /// </summary>
        public virtual int CarCount { get; set; }
        /// <summary>
        /// 折价数量
        /// </summary>
        [Column(TypeName = "decimal(18,4)")]
        public virtual decimal DiscountQuantity { get; set; }
        /// <summary>
        /// 粉尘折标量
        /// </summary>
        [Column(TypeName = "decimal(18,4)")]
        public virtual decimal DustQuantity { get; set; }
        /// <summary>
        /// 焦量折标量
        /// </summary>
        [Column(TypeName = "decimal(18,4)")]
        public virtual decimal CokeQuantity { get; set; }
        /// <summary>
        /// 焦款
        /// </summary>
        [Column(TypeName = "decimal(18,4)")]
        public virtual decimal CokeMoney { get; set; }
        /// <summary>
        /// 粉款
        /// </summary>
        [Column(TypeName = "decimal(18,4)")]
        public virtual decimal DustMoney { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public virtual string Remark { get; set; }
        /// <summary>
        /// 供方单位Id
        /// </summary>
        public virtual Guid? SuppDeptId { get; set; }
        /// <summary>
        /// 供方单位名称
        /// </summary>
        public virtual string SuppDeptName { get; set; }
        /// <summary>
        /// 需方单位Id
        /// </summary>
        public virtual Guid? DemanderDeptId { get; set; }
        /// <summary>
        /// 需方单位名称
        /// </summary>
        public virtual string DemanderDeptName { get; set; }
        /// <summary>
        /// 需方客户Id
        /// </summary>
        public virtual Guid DemanderCustomerId { get; set; }
        /// <summary>
        /// 供方客户Id
        /// </summary>
        public virtual Guid SuppCustomerId { get; set; }
        /// <summary>
        /// 查看时间
        /// </summary>
        public virtual DateTime? SeeTime { get; set; }
        /// <summary>
        /// 查看人Id
        /// </summary>
        public virtual long? SeeUserId { get; set; }

        /// <summary>
        /// 结算单明细
        /// </summary>
        [ForeignKey("SettleId")]
        public virtual List<SettleSub> SettleSubs { get; set; }
    }
}
