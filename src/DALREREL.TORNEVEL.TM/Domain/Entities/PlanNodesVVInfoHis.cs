/*
 * Stores vehicle details tied to one shipment row in the history table TM_PlanNodesVVInfoHis:
 * code, unit, driver and rated load. As a CreationAuditedEntity<Guid>, it records only who created
 * the row and when, with no modification or soft-delete fields. Remark and LoadWeight are
 * [Required], so EF Core maps both as NOT NULL, and every row needs a non-null remark.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Domain.Entities.Auditing;

namespace DALREREL.TORNEVEL.TM.Domain.Entities
{
    /// <summary>
    /// 计划节点运输车辆历史表：【物资调度】-【基础数据维护】-【计划节点运输车辆历史表】
    /// </summary>
    [Table("TM_PlanNodesVVInfoHis")]
    public class PlanNodesVVInfoHis : CreationAuditedEntity<Guid>
    {
        /// <summary>
        /// 计划标识值
        /// </summary>
        [Required]
        public virtual Guid PlanId { get; set; }
        /// <summary>
        /// The owning plan, paired with PlanId by naming convention.
        /// </summary>
        public virtual Plan Plan { get; set; }
        /// <summary>
        /// 装运单标识(还需增加装运单标识，表[装运单])
        /// </summary>
        [Required]
        public virtual Guid TransDataId { get; set; }

        /// <summary>
        /// The shipment row this history entry belongs to. TransDataId matches this navigation by
        /// EF Core convention, and because it is a non-nullable Guid the relationship is required.
        /// </summary>
        public virtual PlanNodesTransData TransData { get; set; }

        /// <summary>
        /// 车船代码(车牌号、火车车次号)
        /// </summary>
        [Required]
        [Column(TypeName = "varchar(20)")]
        public virtual string VVCode { get; set; }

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
        /// 备注
        /// </summary>
        [Required]
        [Column(TypeName = "varchar(100)")]
        public virtual string Remark { get; set; }
    }
}
