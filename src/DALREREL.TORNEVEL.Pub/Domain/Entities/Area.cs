using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Auditing;
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;



namespace DALREREL.TORNEVEL.Pub.Domain.Entities
{
    /// <summary>
    /// 行政区表
    /// </summary>
    [Table("Pub_Area")]
    public class Area : Entity<string>
    {
        /// <summary>
        /// 区域编码
        /// </summary>
        [Required, Column(TypeName = "varchar(8)")]
        public virtual string AreaCode { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        [Required, MaxLength(20)]
        public virtual string AreaName { get; set; }

        /// <summary>
        /// 父级区域
        /// </summary>
        public virtual string ParentId { get; set; }

        /// <summary>
        /// 父级区域
        /// </summary>
        [ForeignKey("ParentId")]
        public virtual Area ParentArea { get; set; }

        /// <summary>
        /// 名称拼音
        /// </summary>
        [Required,Column(TypeName = "varchar(20)")]
        public virtual string Spell { get; set; }

        /// <summary>
        /// 类型级别
        /// </summary>
        [Required]
        public virtual int AreaLevel { get; set; }

        /// <summary>
        /// 是否启用
        /// </summary>
        [Required]
        public virtual bool Enabled { get; set; }

        /// <summary>
        /// 包括层级编码
        /// </summary>
        [Column(TypeName = "varchar(30)")]
        public virtual string InsideCode { get; set; }
    }
}
