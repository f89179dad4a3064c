using System.ComponentModel.DataAnnotations;
using Abp.Application.Services.Dto;
using System;

namespace DALREREL.TORNEVEL.AC.Application.Dtos
{
    /// <summary>
    /// 付款发票
    /// </summary>
    /// <returns>DTO</returns>
    public class PaymentInvoiceDto : EntityDto<Guid> 
    {
        /// <summary>
        /// 付款申请单Id
        /// </summary>
        /// <returns></returns>
        public virtual Guid? PaymentApplyId { get; set; }

        /// <summary>
        /// Id of the payment this invoice row belongs to. It is nullable like PaymentApplyId
        /// because the same row type is listed under PaymentApplyDto, PaymentDto and InvoiceDto. A
        /// row attached only to an application can therefore leave this null, and code reading it
        /// must check HasValue.
        /// </summary>
        public virtual Guid? PaymentId { get; set; }

        /// <summary>
        /// 付款通知单编号
        /// </summary>
        /// <returns></returns>
        public virtual string PaymentCode { get; set; }

        /// <summary>
        /// 付款日期
        /// </summary>
        [DisplayFormat(DataFormatString = "yyyy-MM-dd")]
        public virtual DateTime PaymentDate { get; set; }

        /// <summary>
        /// 付款类型
        /// </summary>
        public virtual string PaymentType { get; set; }

        /// <summary>
        /// 付款方式
        /// </summary>
        public virtual string PaymentMode { get; set; }

        /// <summary>
        /// 付款金额
        /// </summary>
        public virtual decimal? PaymentMoney { get; set; }

        /// <summary>
        /// 发票Id
        /// </summary>
        /// <returns></returns>
        public virtual Guid InvoiceId { get; set; }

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

    }
}
