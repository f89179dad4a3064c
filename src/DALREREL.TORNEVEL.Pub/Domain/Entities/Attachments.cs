using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Auditing;
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;



namespace DALREREL.TORNEVEL.Pub.Domain.Entities
{
    /// <summary>
    /// 附件表
    /// </summary>
    [Table("Pub_Attachments")]
    public class Attachments : Entity<Guid>
    {
        /// <summary>
        /// 功能名称
        /// </summary>
        [Required, Column(TypeName = "varchar(50)")]
        public virtual string FunctionName { get; set; }

        /// <summary>
        /// 功能ID
        /// </summary>
        [Required, Column(TypeName = "varchar(36)")]
        public virtual string FunctionId { get; set; }

        /// <summary>
        /// 文件原名称
        /// </summary>
        [Required, MaxLength(100)]
        public virtual string OldName { get; set; }

        /// <summary>
        /// 文件保存名称
        /// </summary>
        [Required, MaxLength(100)]
        public virtual string NewName { get; set; }

        /// <summary>
        /// 文件大小 单位KB
        /// </summary>
        [Required]
        public virtual decimal Size { get; set; }

        /// <summary>
        /// 文件后缀
        /// </summary>
        [Required, Column(TypeName = "varchar(10)")]
        public virtual string Suffix { get; set; }

        /// <summary>
        /// 文件路径
        /// </summary>
        [Required, Column(TypeName = "varchar(200)")]
        public virtual string Url { get; set; }
    }
}
