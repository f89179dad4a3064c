using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;

namespace DALREREL.TORNEVEL.Contract.Domain.Entities
{
    /// <summary>
    /// 合同付款提示
    /// </summary>
  [Table("Con_PaymentTip")]
    public class ConPaymentTip: Entity<Guid>
    {
        /// <summary>
        /// 主合同表
        /// </summary>
        [ForeignKey("Id")]
        public virtual ContractMain ContractMainInfo { get; set; }

        /// <summary>
        /// 机构ID
        /// </summary>
        [Required]
        public virtual Guid OrgId { get; set; }

        /// <summary>
        /// 值（JSON格式）
        /// </summary>
        public string  Value { get; set; }

    }
}
