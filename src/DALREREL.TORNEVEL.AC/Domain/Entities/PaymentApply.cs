using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using DALREREL.TORNEVEL.Entities;
using DALREREL.TORNEVEL.Contract.Domain.Entities;

namespace DALREREL.TORNEVEL.AC.Domain.Entities
{
    /// <summary>
    /// 付款申请记录
    /// </summary>
    [Table("AC_PaymentApply")]
    public class PaymentApply : DALRERELFullAuditedEntity<Guid>
    {
        /// <summary>
        /// 合同Id
        /// </summary>
        public virtual Guid ContractId { set; get; }
        /// <summary>
        /// 合同主表
        /// </summary>
        public virtual ContractMain Contract { get; set; }
        /// <summary>
        /// 合同编号
        /// </summary>
        [Required]
        [Column(TypeName = "varchar(50)")]
        public virtual string ContractNo { set; get; }

        /// <summary>
        /// 付款申请编码
        /// </summary>
        [Required]
        [Column(TypeName = "varchar(20)")]
        public virtual string PaymentApplyCode { set; get; }
        /// <summary>
        /// 付款类别（枚举:首付款、预付款、过程款、进度款、质保金、结算款、回扣、费用）
        /// </summary>
        public virtual int PaymentType { set; get; }
        /// <summary>
        /// 付款方式（随机选择；邮局打款；银行代发；换票）
        /// </summary>
        public virtual int PaymentMode { set; get; }
        /// <summary>
        /// 付款比例%
        /// </summary>
        [Column(TypeName = "decimal(18,4)")]
        public virtual decimal? PaymentRatio { set; get; }
        /// <summary>
        /// 付款日期
        /// </summary>
        [Required]
        public virtual DateTime PaymentDate { set; get; }
        /// <summary>
        /// 申请人
        /// </summary>
        public virtual string Person { set; get; }
        /// <summary>
        /// 计划总数量
        /// </summary>
        [Column(TypeName = "decimal(18,6)")]
        public virtual decimal? SumQuantity { set; get; }
        /// <summary>
        /// 计划总金额
        /// </summary>
        [Column(TypeName = "decimal(18,6)")]
        public virtual decimal? SumMoney { set; get; }
        /// <summary>
        /// 本次申请数量
        /// </summary>
        [Column(TypeName = "decimal(18,6)")]
        public virtual decimal? PaymentQuantity { set; get; }
        /// <summary>
        /// 本次申请金额
        /// </summary>
        [Column(TypeName = "decimal(18,6)")]
        public virtual decimal? PaymentMoney { set; get; }
        /// <summary>
        /// 验收确认单中结算数量
        /// </summary>
        [Column(TypeName = "decimal(18,6)")]
        public virtual decimal? SettleAcceptanceAmt { set; get; }
        /// <summary>
        /// 地磅结算数量
        /// </summary>
        [Column(TypeName = "decimal(18,6)")]
        public virtual decimal? SettleSpotAmt { set; get; }
        /// <summary>
        ///是否有发票（枚举，1:是；0：否）
        /// </summary>
        public virtual bool IsInvoice { set; get; }
        /// <summary>
        /// 备注
        /// </summary>
        public virtual string Remark { set; get; }
        /// <summary>
        /// 付款状态，枚举[0:待验证 1：待审核 2：待确认 3：已完成 4：不通过,5:超限,6:异常]
        /// </summary>
        public virtual int PaymentState { set; get; }
        /// <summary>
        /// 选择的付款Id
        /// </summary>
        public virtual Guid? SelPaymentId { set; get; }
        /// <summary>
        /// 查看时间
        /// </summary>
        public virtual DateTime? SeeTime { set; get; }
        /// <summary>
        /// 查看人Id
        /// </summary>
        public virtual long? SeeUserId { set; get; }
        /// <summary>
        /// 供方部门Id
        /// </summary>
        public virtual Guid? SuppDeptId { set; get; }
        /// <summary>
        /// 需方部门Id
        /// </summary>
        public virtual Guid? DemanderDeptId { set; get; }
        /// <summary>
        /// 需方客户Id
        /// </summary>
        [Required]
        public virtual Guid DemanderCustomerId { get; set; }
        /// <summary>
        /// 供方客商Id
        /// </summary>
        [Required]
        public virtual Guid SuppCustomerId { get; set; }

        /// <summary>
        /// 付款发票Id
        /// </summary>
        [ForeignKey("PaymentApplyId")]
        public virtual List<PaymentInvoice> PaymentInvoices { get; set; }
        /// <summary>
        /// 付款转运数据Id
        /// </summary>
        [ForeignKey("PaymentApplyId")]
        public virtual List<PaymentTrans> PaymentTrans { get; set; }
    }
}
