using Abp.Application.Services.Dto;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using DALREREL.TORNEVEL.Pub.Application.Dtos;

namespace DALREREL.TORNEVEL.AC.Application.Dtos
{
    /// <summary>
    /// 付款
    /// </summary>
    /// <returns>DTO</returns>
    public class PaymentDto : EntityDto<Guid>
    {
        /// <summary>
        /// 付款申请单Id
        /// </summary>
        /// <returns></returns>
        public virtual Guid? PaymentApplyId { get; set; }

        /// <summary>
        /// 合同Id
        /// </summary>
        /// <returns></returns>
        public virtual Guid ContractId { get; set; }

        /// <summary>
        /// 需求方单位名称
        /// </summary>
        /// <returns></returns>
        public virtual string DemanderDeptName { get; set; }

        /// <summary>
        /// 付款方开户银行
        /// </summary>
        /// <returns></returns>
        public virtual string PayBankName { get; set; }

        /// <summary>
        /// 付款方名称
        /// </summary>
        /// <returns></returns>
        public virtual string PayName { get; set; }

        /// <summary>
        /// 付款方银行账号
        /// </summary>
        /// <returns></returns>
        public virtual string PayBankAccount { get; set; }

        /// <summary>
        /// 付款方纳税人识别号
        /// </summary>
        /// <returns></returns>
        public virtual string PayTaxNum { get; set; }

        /// <summary>
        /// 供方单位名称
        /// </summary>
        /// <returns></returns>
        public virtual string SuppDeptName { get; set; }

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

        /// <summary>
        /// 收方纳税人识别号
        /// </summary>
        /// <returns></returns>
        public virtual string ReceiptTaxNum { get; set; }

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
        /// 出厂单价
        /// </summary>
        /// <returns></returns>
        public virtual decimal SpotPrice { get; set; }

        /// <summary>
        /// 验收单价
        /// </summary>
        /// <returns></returns>
        public virtual decimal AcceptancePrice { get; set; }

        /// <summary>
        /// 合同号
        /// </summary>
        /// <returns></returns>
        public virtual string ContractNo { get; set; }

        /// <summary>
        /// 付款通知单编号
        /// </summary>
        /// <returns></returns>
        public virtual string PaymentCode { get; set; }

        /// <summary>
        /// 付款类型。[付款类型禁用]（1:空车 2:重车）
        /// </summary>
        /// <returns></returns>
        public virtual string PaymentType { get; set; }

        /// <summary>
        /// 付款方式。[付款方式禁用]（1：分批付款 2：定量付款）
        /// </summary>
        /// <returns></returns>
        public virtual string PaymentMode { get; set; }

        /// <summary>
        /// 付款比例
        /// </summary>
        /// <returns></returns>
        public virtual decimal? PaymentRatio { get; set; }

        /// <summary>
        /// 付款日期
        /// </summary>
        /// <returns></returns>
        [DisplayFormat(DataFormatString = "yyyy-MM-dd")]
        public virtual DateTime PaymentDate { get; set; }

        /// <summary>
        /// 付款人
        /// </summary>
        /// <returns></returns>
        public virtual string Person { get; set; }

        /// <summary>
        /// 付款数量汇总
        /// </summary>
        /// <returns></returns>
        public virtual decimal? SumQuantity { get; set; }

        /// <summary>
        /// 付款金额汇总
        /// </summary>
        /// <returns></returns>
        public virtual decimal? SumMoney { get; set; }

        /// <summary>
        /// 付款信息数量
        /// </summary>
        /// <returns></returns>
        public virtual decimal? PaymentQuantity { get; set; }

        /// <summary>
        /// 付款信息金额
        /// </summary>
        /// <returns></returns>
        public virtual decimal? PaymentMoney { get; set; }

        /// <summary>
        /// 结算验收重量
        /// </summary>
        /// <returns></returns>
        public virtual decimal? SettleAcceptanceAmt { get; set; }

        /// <summary>
        /// 结算出厂重量
        /// </summary>
        /// <returns></returns>
        public virtual decimal? SettleSpotAmt { get; set; }

        /// <summary>
        /// 是否已开发票
        /// </summary>
        /// <returns></returns>
        public virtual string IsInvoice { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        /// <returns></returns>
        public virtual string Remark { get; set; }

        /// <summary>
        /// 付款状态(付款状态禁用)
        /// </summary>
        /// <returns></returns>
        public virtual string PaymentState { get; set; }

        /// <summary>
        /// 核查意见
        /// </summary>
        /// <returns></returns>
        public virtual string CheckOpinion { get; set; }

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
        /// 需方单位Id
        /// </summary>
        /// <returns></returns>
        public virtual Guid? DemanderDeptId { get; set; }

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
        /// 查看时间
        /// </summary>
        /// <returns></returns>
        public virtual DateTime? SeeTime { get; set; }

        /// <summary>
        /// 查看人
        /// </summary>
        /// <returns></returns>
        public virtual long? SeeUserId { get; set; }

        /// <summary>
        /// Id of the user who created this payment. It is a nullable long and is not virtual, the
        /// same as on PaymentApplyDto, and matches SeeUserId. This DTO holds PaymentApplyId, so the
        /// creator can be compared with the creator of the source application without conversion.
        /// Null is valid either way.
        /// </summary>
        public long? CreatorUserId { get; set; }

        /// <summary>
        /// 发票付款单列表
        /// </summary>
        public virtual List<PaymentInvoiceDto> PaymentInvoices { get; set; }

        /// <summary>
        /// 采购信息的附件对象
        /// </summary>
        public virtual IList<AttachmentsDto> Attachmentss { get; set; }
    }
}
