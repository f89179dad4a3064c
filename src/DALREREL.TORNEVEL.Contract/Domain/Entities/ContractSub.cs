/*
 * Holds one line item of a contract in table Con_ContractSub. It records the origin, an optional
 * product, spot and acceptance prices, the contracted quantity plus an extra cubic-metre quantity,
 * the tax rate, and running totals for received, sent and sampled amounts. Each row belongs to one
 * ContractMain through ConId. It owns its Con_ProductStandard rows, linked by their ConSubId, and
 * its ConChange rows.
 */
using Abp.Auditing;
using Abp.Domain.Entities;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using DALREREL.TORNEVEL.Pub.Domain.Entities;

namespace DALREREL.TORNEVEL.Contract.Domain.Entities
{
    /// <summary>
    /// Derives from ABP's plain Entity&lt;Guid&gt;, which supplies the Guid Id but no creation or
    /// modification audit fields. The quantities and tax rate are float (about seven significant
    /// digits), unlike the decimal totals further down.
    /// </summary>
    [Table("Con_ContractSub")]
    public class ContractSub : Entity<Guid>
    {
        /// <summary>
        /// 合同ID
        /// </summary>
        [Required]
        public virtual Guid ConId { get; set; }

        /// <summary>
        /// This is a required relationship: ConId is non-nullable and named as the key, which makes
        /// this navigation the inverse of ContractMain.ContractSubs.
        /// </summary>
        [ForeignKey("ConId")]
        public virtual ContractMain ContractMainInfo { get; set; }

        /// <summary>
        /// 产地
        /// </summary>
        [Audited]
        [Column(TypeName = "nvarchar(200)")]
        public virtual string OriginPlace { get; set; }

        /// <summary>
        /// 品种id
        /// </summary>
        public virtual Guid? ProductId { get; set; }
        
        /// <summary>
        /// ProductId is nullable, so a line item may have no product and ProductInfo may be null.
        /// </summary>
        [ForeignKey("ProductId")]
        public virtual PubProduct ProductInfo { get; set; }

        /// <summary>
        /// 现货价
        /// </summary>
        [Audited]
        [Column(TypeName = "decimal(18,6)")]
        public virtual decimal? SpotPrice { get; set; }

        /// <summary>
        /// 认质价
        /// </summary>
        [Audited]
        [Column(TypeName = "decimal(18,6)")]
        public virtual decimal? AcceptancePrice { get; set; }

        /// <summary>
        /// 合同数量
        /// </summary>
        [Audited]
        public virtual float? Count { get; set; }

        /// <summary>
        /// 合同附加数量(立方米)
        /// </summary>
        [Audited]
        public virtual float? CountExt { get; set; }

        /// <summary>
        /// 税率
        /// </summary>
        [Audited]
        public virtual float? TaxRate { get; set; }

        /// <summary>
        /// 收货数量合计
        /// </summary>
        public virtual decimal? RecipientCount { get; set; }

        /// <summary>
        /// 提出数量合计
        /// </summary>
        public virtual decimal? SendCount { get; set; }

        /// <summary>
        /// 取样状态
        /// </summary>
        public virtual short? AssayState { get; set; }
        
        /// <summary>
        /// 取样总数量
        /// </summary>
        public virtual decimal? AssayCount { get; set; }
        
        /// <summary>
        /// 产品标准
        /// </summary>
        public virtual IList<Con_ProductStandard> ProductStandards { get; set; }

        /// <summary>
        /// Nullable and, unlike the prices and quantities, not marked [Audited], so a line item can
        /// exist with no change state at all.
        /// </summary>
        public virtual short?  ConChangesState { get; set; }

        /// <summary>
        /// 合同变更业务
        /// </summary>
        public virtual IList<ConChange> ConChanges { get; set; }
    }
}
