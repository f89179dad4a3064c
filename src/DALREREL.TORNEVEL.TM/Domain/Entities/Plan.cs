using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using DALREREL.TORNEVEL.Entities;

namespace DALREREL.TORNEVEL.TM.Domain.Entities
{
    /// <summary>
    /// 【物资调度】-【基础数据维护】-【计划主表】
    /// </summary>
    [Table("TM_Plan")]
    public class Plan: DALRERELFullAuditedEntity<Guid>
    {
        /// <summary>
        /// PlanType and the other int and decimal columns are non-nullable, so an unset value is
        /// saved as 0. [Required] on these value types, and on ProductId, never fails validation: 0
        /// and Guid.Empty both pass. Lengths set only through Column(TypeName) are enforced by the
        /// database, not by validation attributes.
        /// </summary>
        public virtual Int32 PlanType { get; set; }
        /// <summary>
        /// 计划编码（单据号）
        /// </summary>
        [Required]
        [Column(TypeName = "varchar(20)")]
        public virtual string PlanCode { get; set; }

        /// <summary>
        /// 合同标识
        /// </summary>
        public virtual Guid? ContractId { get; set; }

        /// <summary>
        /// 合同编号
        /// </summary>
        [Column(TypeName = "varchar(50)")]
        public virtual string ContractNo { get; set; }

        /// <summary>
        /// 业务类型1319出门证2615借物放行单
        /// </summary>
        public virtual int BusinessType { get; set; }
        /// <summary>
        /// 供应方组织标识值
        /// </summary>
        public virtual Guid? SuppOrgId { get; set; }

        /// <summary>
        /// 供应方日照各企业标识值
        /// </summary>
        public virtual Guid? SuppCustomerId { get; set; }
        /// <summary>
        /// 供应商名称
        /// </summary>
        [Column(TypeName = "nvarchar(50)")]
        public virtual string SuppOrgtName { get; set; }

        /// <summary>
        /// 需求方组织标识值
        /// </summary>
        public virtual Guid? DemanderOrgId { get; set; }

        /// <summary>
        /// 徐求方日照各企业标识值
        /// </summary>
        public virtual Guid? DemanderCustomerId { get; set; }
        /// <summary>
        /// 需求方组织名称
        /// </summary>
        [Column(TypeName = "nvarchar(50)")]
        public virtual string DemanderOrgName { get; set; }
        /// <summary>
        /// 品种标识值
        /// </summary>
        [Required]
        public virtual Guid ProductId { get; set; }
        /// <summary>
        /// 品种名称
        /// </summary>
        [Required]
        [MaxLength(20)]
        public virtual string ProductName { get; set; }
        /// <summary>
        /// 总计划量
        /// </summary>
        [Required]
        public virtual decimal PlanAmount { get; set; }
        /// <summary>
        /// 计划单位
        /// </summary>
        [Required]
        [MaxLength(10)]
        public virtual string Unit { get; set; }
        /// <summary>
        /// 交接方式
        /// </summary>
        [Required]
        [Column(TypeName = "varchar(20)")]
        public virtual string HandoverType { get; set; }
        /// <summary>
        /// 交接地点标识值
        /// </summary>
        public virtual Guid? HandoverPlaceId { get; set; }
        /// <summary>
        /// 交接地点名称
        /// </summary>
        [MaxLength(20)]
        public virtual string HandoverPlaceName { get; set; }
        /// <summary>
        /// 作业现场
        /// </summary>
        [Required]
        [MaxLength(100)]
        public virtual string HandoverPlaceAddr { get; set; }

        /// <summary>
        /// 发货方
        /// </summary>
        [Required]
        [MaxLength(500)]
        public virtual string Origin { get; set; }
        /// <summary>
        /// 发货方坐标
        /// </summary>
        [Column(TypeName = "varchar(200)")]
        public virtual string OrginCoordinate { get; set; }
        /// <summary>
        /// 收货方
        /// </summary>
        [Required]
        [MaxLength(500)]
        public virtual string Destination { get; set; }

        /// <summary>
        /// 收货方坐标
        /// </summary>
        [Column(TypeName = "varchar(200)")]
        public virtual string DesinationCoordinate { get; set; }
        /// <summary>
        /// This list has no initializer, so it is null unless the nodes are included, lazily loaded
        /// or assigned. Check it before iterating or adding. RealAmount below is nullable, which
        /// keeps "no completed amount recorded" apart from a recorded 0. PlanAmount, by contrast,
        /// always holds a value.
        /// </summary>
        public virtual List<PlanNodes> PlanNodes { get; set; }

        /// <summary>
        /// 实际完成量
        /// </summary>
        public virtual decimal? RealAmount { get; set; }
        /// <summary>
        /// 交接是否确认
        /// </summary>
        public virtual bool IsHandoverConfirm { get; set; }
        /// <summary>
        /// 计划状态
        /// </summary>
        [Required]
        public virtual int PlanState { get; set; }
        /// <summary>
        /// 交接是否更新
        /// </summary>
        public virtual bool IsHandoverUpdata { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        [Column(TypeName = "varchar(100)")]
       public virtual string Remark { get; set; }
       
    }
}
