/*
 * Persists one change to a contract product line's pricing and dates as a row of Con_ConChange,
 * keyed by a Guid and linked to its product line through ConSubId. Spot and acceptance adjustments
 * each pair a bool mode with a decimal(18,6) price, which allows 12 digits before the point and 6
 * after. Properties marked Audited are the ones ABP's entity history tracks when that feature is
 * turned on. ConState is a short status that ConNotifiyValidation reads: it treats 0 as not ready
 * and any other value as ready. ConfirmedDeptId is the only nullable column this class declares.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Auditing;
using DALREREL.TORNEVEL.Entities;

namespace DALREREL.TORNEVEL.Contract.Domain.Entities
{
    /// <summary>
    /// 合同变更
    /// </summary>
    [Table("Con_ConChange")]
    public class ConChange: DALRERELFullAuditedEntity<Guid>
    {
        /// <summary>
        /// 合同产品Id
        /// </summary>
        [Required]
        public virtual Guid ConSubId { get; set; }
        /// <summary>
        /// ForeignKey names ConSubId as the key behind this navigation, so the two always refer to
        /// the same ContractSub. ContractSubInfo stays null after a plain query unless it is
        /// included or lazily loaded, even though ConSubId holds a value. The model snapshot
        /// configures this relation so that deleting a ContractSub also deletes its changes.
        /// </summary>
        [ForeignKey("ConSubId")]
        public virtual ContractSub ContractSubInfo { get; set; }
        /// <summary>
        /// 合同编号
        /// </summary>
        [Required]
        [Column(TypeName = "varchar(50)")]
        public virtual string ConNo { get; set; }
        /// <summary>
        /// 现货调整方式
        /// </summary>
        [Required]
        [Audited]
        public virtual bool SpotChangeMode { get; set; }
        /// <summary>
        /// 现货调整价格
        /// </summary>
        [Required]
        [Audited]
        [Column(TypeName = "decimal(18,6)")]
        public virtual decimal SpotChangePrice { get; set; }
        /// <summary>
        /// 承兑调整方式
        /// </summary>
        [Required]
        [Audited]
        public virtual bool AcceptanceChangeMode { get; set; }
        /// <summary>
        /// 承兑调整价格
        /// </summary>
        [Required]
        [Audited]
        [Column(TypeName = "decimal(18,6)")]
        public virtual decimal AcceptanceChangePrice { get; set; }
        /// <summary>
        /// 签订时期
        /// </summary>
        [Required]
        [Audited]
        public virtual DateTime SigningDate { get; set; }
        /// <summary>
        /// 签订地
        /// </summary>
        [Required]
        [Audited]
        [Column(TypeName = "nvarchar(100)")]
        public virtual string SigningStation { get; set; }
        /// <summary>
        /// 生效日期
        /// </summary>
        [Required]
        [Audited]
        public virtual DateTime EffectiveDate { get; set; }
        /// <summary>
        /// 失效日期
        /// </summary>
        [Required]
        [Audited]
        public virtual DateTime ExpiryDate { get; set; }

        /// <summary>
        /// 标记状态
        /// </summary>
        [Required]
        [Audited]
        public virtual short ConState { get; set; }
        
        /// <summary>
        /// 审核机构
        /// </summary>
        public virtual Guid? ConfirmedDeptId { get; set; }

    }

}
