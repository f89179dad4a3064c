using System;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Domain.Entities.Auditing;
using DALREREL.TORNEVEL.Entities;

namespace DALREREL.TORNEVEL.AC.Domain.Entities
{
    /// <summary>
    /// 付款发票记录
    /// </summary>
    [Table("AC_PaymentInvoice")]
    public class PaymentInvoice : CreationAuditedEntity<Guid>
    {
        /// <summary>
        /// 付款申请Id
        /// </summary>
        public virtual Guid? PaymentApplyId { set; get; }
        /// <summary>
        /// 付款申请
        /// </summary>
        public virtual PaymentApply PaymentApply { get; set; }

        /// <summary>
        /// 付款Id
        /// </summary>
        public virtual Guid? PaymentId { set; get; }
        /// <summary>
        /// 付款
        /// </summary>
        public virtual Payment Payment { get; set; }

        /// <summary>
        /// 发票Id
        /// </summary>
        public virtual Guid InvoiceId { set; get; }
        /// <summary>
        /// 发票
        /// </summary>
        public virtual Invoice Invoice { get; set; }

    }
}
