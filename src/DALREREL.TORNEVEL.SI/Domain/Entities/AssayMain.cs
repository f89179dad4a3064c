using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Application.Services.Dto;
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;
using DALREREL.TORNEVEL.Contract.Domain.Entities;
using DALREREL.TORNEVEL.TM.Domain.Entities;
using DALREREL.TORNEVEL.Entities;
using DALREREL.TORNEVEL.Pub.Domain.Entities;

namespace DALREREL.TORNEVEL.SI.Domain.Entities
{
    /// <summary>
    /// 检测主表
    /// </summary>
    [Table("SI_AssayMain")]
    public class AssayMain : AuditedEntity<Guid>, ICreateDept, ICreateOrgDto
    {
        /// <summary>
        /// 委托合同id.
        /// </summary>
        [Required]
        public virtual Guid ConId { get; set; }
        /// <summary>
        /// 委托合同吗.
        /// </summary>
        [Required]
        [Column(TypeName = "varchar(50)")]
        public virtual string ConNo { get; set; }
        /// <summary>
        /// 委托合同的子表id
        /// </summary>
        [Required]
        public virtual Guid ConSubId { get; set; }
        /// <summary>
        /// 计划id.
        /// </summary>
        public virtual Guid? PlanId { get; set; }
        /// <summary>
        /// 计划节点子表id
        /// </summary>
        public virtual Guid? PlanNodeSubId { get; set; }
        /// <summary>
        /// 施工过程流转节点id
        /// </summary>
        public virtual Guid? TransNodeId { get; set; }
        /// <summary>
        /// 见证移交流程id
        /// </summary>
        public virtual Guid? HandoverId { get; set; }
        /// <summary>
        /// 见证移交节点id
        /// </summary>
        public virtual Guid? HandoverNodesId { get; set; }
        /// <summary>
        /// 计划编码.
        /// </summary>
        [Column(TypeName = "varchar(20)")]
        public virtual string PlanCode { get; set; }
        /// <summary>
        /// 计划节点名称.
        /// </summary>
        [Column(TypeName = "nvarchar(20)")]
        public virtual string PlanNodeName { get; set; }
        /// <summary>
        /// 施工过程流转节点名称.
        /// </summary>
        [Column(TypeName = "nvarchar(20)")]
        public virtual string TransNodeName { get; set; }
        /// <summary>
        /// 现场送样/在线库托收
        /// </summary>
        [Required]
        public virtual short RecSendType { get; set; }
        /// <summary>
        /// 委托模式,0为自建2为外部，3为检测前置
        /// </summary>
        public virtual short AssayMode { get; set; }
        /// <summary>
        /// 备注.
        /// </summary>
        [Column(TypeName = "nvarchar(2000)")]
        public virtual string Remark { get; set; }
        /// <summary>
        /// 是否代执行
        /// </summary>
        public virtual bool IsAgent { get; set; }
        /// <summary>
        /// 创建来源(1、web 2、小程序)
        /// </summary>
        public virtual int CreationPlatform { get; set; }

        /// <summary>
        /// 创建人集团名称
        /// </summary>
        [Column(TypeName = "nvarchar(128)")]
        public virtual string CreationOrgName { get; set; }
        /// <summary>
        /// 创建人集团
        /// </summary>
        public virtual Guid? CreateOrgId { get; set; }
        /// <summary>
        /// 创建人部门
        /// </summary>
        public virtual Guid? CreateDeptId { get; set; }
        #region 外键

        /// <summary>
        ///合同委托主表
        /// </summary>
        public virtual ContractMain ContractMain { get; set; }
        /// <summary>
        /// 检测流水
        /// </summary>
        public virtual IList<AssaySub> AssaySubs { get; set; }
        /// <summary>
        /// 检测范围
        /// </summary>
        public virtual IList<AssayRange> AssayRanges { get; set; }
        #endregion
    }
}
