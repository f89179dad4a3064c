using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Auditing;
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;



namespace DALREREL.TORNEVEL.Pub.Domain.Entities
{
    /// <summary>
    /// 单据编号表
    /// </summary>
    [Table("Pub_BillNumber")]
    public class BillNumber : Entity<string>
    {
        /// <summary>
        /// 单据名称
        /// </summary>
        [Required, MaxLength(20)]
        public virtual string BillName { get; set; }

        /// <summary>
        /// 单据前缀
        /// </summary>
        [Column(TypeName = "varchar(20)")]
        public virtual string Prefix { get; set; }

        /// <summary>
        /// 日期格式
        /// </summary>
        public virtual string DateFormat { get; set; }

        /// <summary>
        /// 数字长度
        /// </summary>
        [Required]
        public virtual int NumberLength { get; set; }

        /// <summary>
        /// 分隔符
        /// </summary>
        [Column(TypeName = "varchar(5)")]
        public virtual string Separator { get; set; }

        /// <summary>
        /// 当前ID
        /// </summary>
        [Required]
        public virtual int NowId { get; set; }
    }
}
