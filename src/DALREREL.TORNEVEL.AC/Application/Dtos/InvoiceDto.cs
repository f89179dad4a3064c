using Abp.Application.Services.Dto;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using DALREREL.TORNEVEL.Pub.Application.Dtos;

namespace DALREREL.TORNEVEL.AC.Application.Dtos
{
    /// <summary>
    /// 发票
    /// </summary>
    /// <returns>DTO</returns>
    public class InvoiceDto : EntityDto<Guid>
    {
        /// <summary>
        /// 合同Id
        /// </summary>
        /// <returns></returns>
        public virtual Guid ContractId { get; set; }

        /// <summary>
        /// 付款方开户银行
        /// </summary>
        /// <returns></returns>
        public virtual string PayBankName { get; set; }

        /// <summary>
        /// 付款方单位名称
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
        /// 收款方名称
        /// </summary>
        /// <returns></returns>
        public virtual string ReceiptName { get; set; }

        /// <summary>
        /// 收款方开户银行
        /// </summary>
        /// <returns></returns>
        public virtual string ReceiptBankName { get; set; }

        /// <summary>
        /// 收款方银行账号
        /// </summary>
        /// <returns></returns>
        public virtual string ReceiptBankAccount { get; set; }

        /// <summary>
        /// 收款方纳税人识别号
        /// </summary>
        /// <returns></returns>
        public virtual string ReceiptTaxNum { get; set; }

        /// <summary>
        /// 供方联系电话
        /// </summary>
        /// <returns></returns>
        public virtual string SuppTelphone { get; set; }

        /// <summary>
        /// 需求方联系电话
        /// </summary>
        /// <returns></returns>
        public virtual string DemanderTelphone { get; set; }

        /// <summary>
        /// 合同编号
        /// </summary>
        /// <returns></returns>
        public virtual string ContractNo { get; set; }

        /// <summary>
        /// 发票编码
        /// </summary>
        /// <returns></returns>
        public virtual string InvoiceCode { get; set; }

        /// <summary>
        /// 发票编号
        /// </summary>
        /// <returns></returns>
        public virtual string InvoiceNo { get; set; }

        /// <summary>
        /// 发票日期
        /// </summary>
        /// <returns></returns>
        [DisplayFormat(DataFormatString = "yyyy-MM-dd")]
        public virtual DateTime InvoiceDate { get; set; }

        /// <summary>
        /// 发票金额
        /// </summary>
        /// <returns></returns>
        public virtual decimal InvoiceMoney { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        /// <returns></returns>
        public virtual string Remark { get; set; }

        /// <summary>
        /// 发票状态(发票状态禁用)
        /// </summary>
        /// <returns></returns>
        public virtual string InvoiceState { get; set; }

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
        /// 供方单位名称
        /// </summary>
        /// <returns></returns>
        public virtual string SuppDeptName { get; set; }

        /// <summary>
        /// 需求方单位id
        /// </summary>
        /// <returns></returns>
        public virtual Guid? DemanderDeptId { get; set; }

        /// <summary>
        /// 需求方单位名称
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
        /// Id of the user who created this invoice. It has no summary and is not virtual, unlike
        /// the other members, so a derived type cannot override it. It is a nullable long, the same
        /// type as SeeUserId, so the creator and the viewer ids can be compared directly. Null is a
        /// valid value, so callers must check HasValue before reading Value.
        /// </summary>
        public long? CreatorUserId { get; set; }


        /// <summary>
        /// 合同发票子实体列表
        /// </summary>
        public virtual List<InvoiceSubDto> InvoiceSubs { get; set; }

        /// <summary>
        /// 发票付款单列表
        /// </summary>
        public virtual List<PaymentInvoiceDto> PaymentInvoices { get; set; }

        /// <summary>
        /// 采购信息的附件对象
        /// </summary>
        public virtual List<AttachmentsDto> Attachmentss { get; set; }
    }
}
