using Abp.Domain.Entities.Auditing;
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;

namespace DALREREL.TORNEVEL.TM.Domain.Entities
{
    /// <summary>
    /// 任务路由路径
    /// </summary>
    [Table("TM_PlanRoute")]
    public class PlanRoute : FullAuditedEntity<Guid>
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
        #endregion

        #region 属性
        /// <summary>
        /// 路径类型
        /// </summary>
        [Required]
        public virtual int RouteType { get; set; }
        /// <summary>
        /// 路径序号
        /// </summary>
        public virtual int OrderNum { get; set; }
        /// <summary>
        /// 开始地点
        /// </summary>
        [Required]
        public virtual Guid BeginNodeId { get; set; }
        /// <summary>
        /// 结束地点
        /// </summary>
        [Required]
        public virtual Guid EndNodeId { get; set; }
        /// <summary>
        /// 路径状态
        /// </summary>
        [Required]
        public virtual int RouteState { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        [Column(TypeName = "varchar(100)")]
        public virtual string Remark { get; set; }
        #endregion
    }
}
