using System;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Domain.Entities.Auditing;

namespace DALREREL.TORNEVEL.AC.Domain.Entities
{
    /// <summary>
    /// 结算单化验项明细
    /// </summary>
    [Table("AC_SettleSubAssay")]
    public class SettleSubAssay : CreationAuditedEntity<Guid>
    {
        /// <summary>
        /// 结算子表Id
        /// </summary>
        public virtual Guid SettleSubId { get; set; }
        /// <summary>
        /// 结算子表
        /// </summary>
        public virtual SettleSub SettleSub { get; set; }
        /// <summary>
        /// 标准化验项ID
        /// </summary>
        public virtual Guid StandardId { get; set; }
        /// <summary>
        /// 标准化验项名称
        /// </summary>
        public virtual string StandardName { get; set; }
        /// <summary>
        /// 合同标准值
        /// </summary>
        public virtual string RefStandard { get; set; }
        /// <summary>
        /// 折价单价
        /// </summary>
        [Column(TypeName = "decimal(18,4)")]
        public virtual decimal? DiscountPrice { get; set; }
        /// <summary>
        /// 折价数量
        /// </summary>
        [Column(TypeName = "decimal(18,4)")]
        public virtual decimal? DiscountQuantity { get; set; }
        /// <summary>
        /// 化验值
        /// </summary>
        [Column(TypeName = "decimal(18,4)")]
        public virtual decimal AssayValue { get; set; }
    }
}
