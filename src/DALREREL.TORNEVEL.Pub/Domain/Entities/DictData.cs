using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Auditing;
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;



namespace DALREREL.TORNEVEL.Pub.Domain.Entities
{
    /// <summary>
    /// 数据字典数据表
    /// </summary>
    [Table("Pub_DictData")]
    public class DictData:Entity<Guid>, ISoftDelete
    {
        /// <summary>
        /// 所属字典
        /// </summary>
        public virtual Dict DictType { get; set; }

        /// <summary>
        /// 字典ID
        /// </summary>
        public virtual Guid DictId { get; set; }

        /// <summary>
        /// 数据编码
        /// </summary>
        [Required,Column(TypeName = "varchar(20)")]
        public virtual string DataCode { get; set; }

        /// <summary>
        /// 数据名称
        /// </summary>
        [Required,MaxLength(20)]
        public virtual string DataName { get; set; }

        /// <summary>
        /// 拼音缩写
        /// </summary>
        [Required, MaxLength(20)]
        public virtual string Spell { get; set; }

        /// <summary>
        /// 是否启用
        /// </summary>
        [Required]
        public virtual bool Enabled { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [MaxLength(200)]
        public virtual string Remark { get; set; }

        /// <summary>
        /// 是否已删除
        /// </summary>
        public virtual bool IsDeleted { get; set; }
    }
}
