using Abp.Domain.Entities.Auditing;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
namespace DALREREL.TORNEVEL.Pub.Domain.Entities
{
    /// <summary>
    /// 意见反馈表
    /// </summary>
    [Table("Pub_FeedBack")]
    public class FeedBack : CreationAuditedEntity<Guid>
    {
        /// <summary>
        /// 姓名
        /// </summary>
        [Required, StringLength(64)]
        [Column(TypeName = "varchar(64)")]
        public virtual string UserName { get; set; }
        /// <summary>
        /// 事件
        /// </summary>
        [Required]
        [Column(TypeName = "nvarchar(100)")]
        public virtual string Event { get; set; }
        /// <summary>
        /// 描述
        /// </summary>
        [Column(TypeName = "nvarchar(500)")]
        public virtual string Content{ get; set; }

        /// <summary>
        /// 图片
        /// </summary>
        [Column(TypeName = "varchar(500)")]
        public virtual string Imgs { get; set; }
    }
}
