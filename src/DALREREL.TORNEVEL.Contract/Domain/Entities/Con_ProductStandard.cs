/*
 * Maps a contract-level quality indicator to table Con_ProductStandard. Each row belongs to one
 * ContractSub through ConSubId and points to a base indicator by PubProductStandardId. It owns the
 * Con_StandardDeduction rows whose ProductStandard navigation points back here.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using DALREREL.TORNEVEL.Pub.Domain.Entities;

namespace DALREREL.TORNEVEL.Contract.Domain.Entities
{
    /// <summary>
    /// 合同相关品质指标
    /// </summary>
    [Table("Con_ProductStandard")]
    public class Con_ProductStandard: ProductStandardBase
    {

        /// <summary>
        /// 关联合同子项ID
        /// </summary>
        public virtual Guid ConSubId { get; set; }

        /// <summary>
        /// 基础品质指标ID
        /// </summary>
        public virtual Guid PubProductStandardId { get; set; }

        /// <summary>
        /// 指标名称
        /// </summary>
        public virtual string StandardName { get; set; }
        /// <summary>
        /// ForeignKey binds this navigation to ConSubId. Because that Guid is non-nullable, every
        /// indicator must belong to a contract sub-item.
        /// </summary>
        [ForeignKey("ConSubId")]
        public virtual ContractSub ContractSubInfo { get; set; }
        /// <summary>
        /// 指标扣重
        /// </summary>
        public virtual List<Con_StandardDeduction> StandardDeductions { get; set; }
    }
}
