using Abp.Domain.Entities.Auditing;
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;
using Microsoft.EntityFrameworkCore;

namespace DALREREL.TORNEVEL.TM.Domain.Entities
{
    /// <summary>
    /// 区段库区存储计划
    /// </summary>
    [Table("TM_PlanNodesWHAreas")]
    public class PlanNodesWHAreas : FullAuditedEntity<Guid>
    {
        #region 导航属性
        /// <summary>
        /// 计划编号
        /// </summary>
        [Required]
        public virtual Guid PlanId { get; set; }
        /// <summary>
        /// 计划
        /// </summary>
        public virtual Plan Plan { get; set; }
        /// <summary>
        /// 节点ID
        /// </summary>
        [Required]
        public virtual Guid NodeSubId { get; set; }
        /// <summary>
        /// 节点
        /// </summary>
        public virtual PlanNodesSub PlanNodesSub { get; set; }
        #endregion

        #region 属性

        /// <summary>
        /// 库区Id
        /// </summary>
        public virtual Guid? WHAreaId { get; set; }

        /// <summary>
        /// 库区名称
        /// </summary>
        [Required]
        [MaxLength(30)]
        public virtual string WHAreaName { get; set; }

        /// <summary>
        /// 储存数量
        /// </summary>
        [Required]
        public virtual decimal? StoreAmount { get; set; }

        /// <summary>
        /// 开始时间
        /// </summary>
        [Required]
        public virtual DateTime BeginTime { get; set; }
        /// <summary>
        /// 结束时间
        /// </summary>
        [Required]
        public virtual DateTime EndTime { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [Column(TypeName = "varchar(100)")]
        public virtual string Remark { get; set; }
        #endregion
    }
}
