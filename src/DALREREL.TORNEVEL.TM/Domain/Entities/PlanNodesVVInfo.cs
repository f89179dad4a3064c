/*
 * Holds vehicles or vessels registered temporarily for one transport segment of a plan in
 * TM_PlanNodesVVInfo. Each row has a code, a unit, driver details, a rated load and a VVState
 * status. Driver, DriverTel and LoadWeight are all [Required], so their columns are NOT NULL.
 * LoadWeight is a nullable decimal, but [Required] makes EF Core map it as NOT NULL, so a null
 * value fails when saved even though the property type allows it.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Domain.Entities.Auditing;

namespace DALREREL.TORNEVEL.TM.Domain.Entities
{
    /// <summary>
    /// 计划运输节点-临时车辆表：【物资调度】-【基础数据维护】-【计划运输节点-临时车辆表】
    /// </summary>
    [Table("TM_PlanNodesVVInfo")]
    public class PlanNodesVVInfo : FullAuditedEntity<Guid>
    {
        /// <summary>
        /// 计划标识值
        /// </summary>
        [Required]
        public virtual Guid PlanId { get; set; }
        /// <summary>
        /// The owning plan, paired with PlanId by naming convention; null unless loaded or
        /// assigned.
        /// </summary>
        public virtual Plan Plan { get; set; }
        /// <summary>
        /// 分段标识值
        /// </summary>
        [Required]
        public virtual Guid NodeSubId { get; set; }
        /// <summary>
        /// The segment the vehicle is registered for. Its key is NodeSubId rather than the
        /// conventional name PlanNodesSubId, so EF Core does not link the two by convention alone.
        /// </summary>
        public virtual PlanNodesSub PlanNodesSub { get; set; }
        /// <summary>
        /// 车船代码(车牌号、火车车次号)
        /// </summary>
        [Required]
        [Column(TypeName = "varchar(20)")]
        public virtual string VVCode { get; set; }

        /// <summary>
        /// 车船类型(0-车，1-船)
        /// </summary>
        [Required]
        public virtual int VVType { get; set; }

        /// <summary>
        /// 单位标识值
        /// </summary>
        public virtual Guid? UnitId { get; set; }

        /// <summary>
        /// 单位名称(语音输入)
        /// </summary>
        [Required]
        [MaxLength(30)]
        public virtual string UnitName { get; set; }

        /// <summary>
        /// 驾驶员姓名(语音输入)
        /// </summary>
        [Required]
        [MaxLength(10)]
        public virtual string Driver { get; set; }

        /// <summary>
        /// 驾驶员联系方式
        /// </summary>
        [Required]
        [Column(TypeName = "varchar(20)")]
        public virtual string DriverTel { get; set; }

        /// <summary>
        /// 核定载重
        /// </summary>
        [Required]
        public virtual decimal? LoadWeight { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        [Required]
        public virtual int VVState { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [Column(TypeName = "varchar(100)")]
        public virtual string Remark { get; set; }
    }
}
