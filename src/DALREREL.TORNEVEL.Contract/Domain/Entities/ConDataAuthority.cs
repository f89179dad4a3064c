using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using DALREREL.TORNEVEL.Contract.Domain.Entities;
using DALREREL.TORNEVEL.Core.Application;

namespace DALREREL.TORNEVEL.Contract.Domain.Entities
{
    /// <summary>
    /// 合同权限数据
    /// </summary>
    [Table("Con_DataAuthority")]
    public class ConDataAuthority : Entity<Guid>
    {
        /// <summary>
        /// 合同Id
        /// </summary>
        [Required]
        public virtual Guid ConId { get; set; }

        /// <summary>
        /// 合同主表
        /// </summary>
        [ForeignKey("ConId")]
        public virtual ContractMain ContractMainInfo { get; set; }

        /// <summary>
        /// 机构操作员Id
        /// </summary>
        [Required]
        public virtual long UserId { get; set; }

        /// <summary>
        /// 机构Id
        /// </summary>
        [Required]
        public virtual Guid OrgId { get; set; }
        /// <summary>
        /// 用品调运
        /// </summary>
        [Required]
        public virtual bool HasTMAuth { get; set; }
        /// <summary>
        /// 质量验收
        /// </summary>
        [Required]
        public virtual bool HasAssayAuth { get; set; }
        /// <summary>
        /// 费用处理
        /// </summary>
        [Required]
        public virtual bool HasACAuth { get; set; }
        /// <summary>
        /// 其他数据权限1
        /// </summary>
        [Required]
        public virtual bool HasAuth1 { get; set; }
        /// <summary>
        /// 其他数据权限2
        /// </summary>
        [Required]
        public virtual bool HasAuth2 { get; set; }
        /// <summary>
        /// 预留字段
        /// </summary>
        [Required]
        public virtual bool HasAuth3 { get; set; }
        /// <summary>
        /// 预留字段
        /// </summary>
        [Required]
        public virtual bool HasAuth4 { get; set; }
        /// <summary>
        /// 标记是否管理员职权
        /// </summary>
        [Required]
        public virtual bool IsAdmin { get; set; }
        /// <summary>
        /// 是否默认权限
        /// </summary>
        [Required]
        public virtual bool IsDefault { get; set; }
    }
}
