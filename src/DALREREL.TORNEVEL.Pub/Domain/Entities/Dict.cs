using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Auditing;
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;



namespace DALREREL.TORNEVEL.Pub.Domain.Entities
{
    /// <summary>
    /// 数据字典表
    /// </summary>
    [Table("Pub_Dict")]
    public class Dict : Entity<Guid>
    {
        /// <summary>
        /// 字典编号
        /// </summary>
        [Required,Column(TypeName = "varchar(20)")]
        public virtual string DictCode { get; set; }

        /// <summary>
        /// 字典名称
        /// </summary>
        [Required,MaxLength(20)]
        public virtual string DictName { get; set; }

        /// <summary>
        /// 是否系统字典
        /// </summary>
        [Required]
        public virtual bool IsSys { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [MaxLength(200)]
        public virtual string Remark { get; set; }
    }
}
