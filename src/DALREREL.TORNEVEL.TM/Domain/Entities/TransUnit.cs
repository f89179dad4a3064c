using System;
using Abp.Domain.Entities.Auditing;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;

namespace DALREREL.TORNEVEL.TM.Domain.Entities
{
    /// <summary>
    /// 运输单位
    /// </summary>
    [Table("TM_TransUnit")]
    public class TransUnit : FullAuditedEntity<Guid>
    {
        /// <summary>
        /// 编号
        /// </summary>
        public virtual string OrgId { get; set; }

        /// <summary>
        /// 单位名称
        /// </summary>
        [Required]
        [MaxLength(30)]
        public virtual string UnitName { get; set; }

        /// <summary>
        /// 单位状态
        /// </summary>
        [Required]
        public virtual int UnitState { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [Column(TypeName = "varchar(100)")]
        public virtual string Remark { get; set; }
    }
}
