/*
 * Holds one rejection of an AssaySub in SI_AssayReject, with a required explanation and a
 * short-coded mode; the CreationAuditedEntity base adds creation time and creator but no
 * modification fields.
 */
using System;
using Abp.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;
using Abp.Domain.Entities.Auditing;

namespace DALREREL.TORNEVEL.SI.Domain.Entities
{
    /// <summary>
    /// 检测拒收
    /// </summary>
    [Table("SI_AssayReject")]
    public class AssayReject : CreationAuditedEntity<Guid>
    {
        /// <summary>
        /// 检测流水id
        /// </summary>
        [Required]
        public virtual Guid AssaySubId { get; set; }
        /// <summary>
        /// 拒收说明
        /// </summary>
        [Required]
        public virtual string RejectCon { get; set; }
        /// <summary>
        /// 拒收方式
        /// </summary>
        [Required]
        public virtual short RejectMode { get; set; }
        #region 注入
        /// <summary>
        /// Navigation to the owning AssaySub; its rejections are cascade-deleted with it.
        /// </summary>
        public virtual AssaySub AssaySub { get; set; }
        #endregion
    }
}
