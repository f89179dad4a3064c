using System;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Domain.Entities.Auditing;
using DALREREL.TORNEVEL.Entities;

namespace DALREREL.TORNEVEL.AC.Domain.Entities
{
    /// <summary>
    /// 付款转运数据记录
    /// </summary>
    [Table("AC_PaymentTrans")]
    public class PaymentTrans : CreationAuditedEntity<Guid>
    {
        /// <summary>
        /// 付款申请Id
        /// </summary>
        public virtual Guid PaymentApplyId { set; get; }
        /// <summary>
        /// 付款申请
        /// </summary>
        public virtual PaymentApply PaymentApply { get; set; }

        /// <summary>
        /// 转运数据Id
        /// </summary>
        public virtual Guid TransDataId { set; get; }
        /// <summary>
        /// 转运数据
        /// </summary>
        public virtual DALREREL.TORNEVEL.TM.Domain.Entities.HandoverNodesTransData TransData { get; set; }

    }
}
