/*
 * Records which VVCode, with optional trial-data ids, a single AssaySub covers, one row per entry
 * in SI_AssaySampleRange; it mirrors AssayRange but hangs off AssaySub instead of AssayMain.
 */
using System;
using Abp.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;
using DALREREL.TORNEVEL.TM.Domain.Entities;

namespace DALREREL.TORNEVEL.SI.Domain.Entities
{
    /// <summary>
    /// 检测的试件范围
    /// </summary>
    [Table("SI_AssaySampleRange")]
    public class AssaySampleRange : Entity<Guid>
    {
        /// <summary>
        /// 检测流水
        /// </summary>
        [Required]
        public virtual Guid AssaySubId { get; set; }
        /// <summary>
        /// vvcode
        /// </summary>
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
        /// Mapped navigation filled from AssaySubId; deleting the AssaySub deletes these rows.
        /// </summary>
        public virtual AssaySub AssaySub { get; set; }

        /// <summary>
        /// NotMapped, like the property below: never read from or written to the database, so it
        /// stays null unless code sets it.
        /// </summary>
        [NotMapped]
        public virtual PlanNodesTransData PlanNodesTransData { get; set; }

        [NotMapped]
        public virtual HandoverNodesTransData HandoverNodesTransData { get; set; }

        #endregion
    }
}
