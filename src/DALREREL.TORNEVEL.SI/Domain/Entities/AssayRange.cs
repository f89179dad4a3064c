/*
 * Links an AssayMain, through AssayMainId, to a required VVCode and to optional trial-data ids,
 * one row per entry in SI_AssayRange. The two trial-data objects are NotMapped, so EF Core never
 * loads or saves them and callers must fill them.
 */
using System;
using Abp.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;
using DALREREL.TORNEVEL.TM.Domain.Entities;

namespace DALREREL.TORNEVEL.SI.Domain.Entities
{
    /// <summary>
    /// 检测范围
    /// </summary>
    [Table("SI_AssayRange")]
    public class AssayRange : Entity<Guid>
    {
        /// <summary>
        /// 检测主表
        /// </summary>
        [Required]
        public virtual Guid AssayMainId { get; set; }
        [Required]
        public virtual string VVCode { get; set; }
        /// <summary>
        /// 试验数据id
        /// </summary>
        public virtual Guid? TransDataId { get; set; }
        /// <summary>
        /// 见证移交流程的试验数据id
        /// </summary>
        public virtual Guid? HandoverTransDataId { get; set; }

        #region 注入
        /// <summary>
        /// Mapped navigation; the context cascades deletes from AssayMain to these rows.
        /// </summary>
        public virtual AssayMain AssayMain { get; set; }

        [NotMapped]
        public virtual PlanNodesTransData PlanNodesTransData { get; set; }

        [NotMapped]
        public virtual HandoverNodesTransData HandoverNodesTransData { get; set; }

        #endregion
    }
}
