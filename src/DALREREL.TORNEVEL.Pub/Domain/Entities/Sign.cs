using Abp.Domain.Entities.Auditing;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace DALREREL.TORNEVEL.Pub.Domain.Entities
{
    /// <summary>
    /// 签到表
    /// </summary>
    [Table("Pub_Sign")]
    public class Sign : CreationAuditedEntity<Guid>
    {
        /// <summary>
        /// 经度
        /// </summary>
        [Required]
        [Column(TypeName = "varchar(50)")]
        public virtual string Longitude { get; set; }
        /// <summary>
        /// 纬度
        /// </summary>
        [Required]
        [Column(TypeName = "varchar(50)")]
        public virtual string Latitude { get; set; }
        /// <summary>
        /// 地址
        /// </summary>
        [Required]
        [Column(TypeName = "nvarchar(200)")]
        public virtual string Adress { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        [Required]
        [Column(TypeName = "nvarchar(200)")]
        public virtual string Remark { get; set; }
        /// <summary>
        /// 姓名
        /// </summary>
        [Required]
        [Column(TypeName = "nvarchar(64)")]
        public virtual string CreationUserName { get; set; }
        /// <summary>
        /// 公司
        /// </summary>
        public virtual Guid? OrgId { get; set; }

        /// <summary>
        /// 附件
        /// </summary>
        [NotMapped]
        public virtual IList<Attachments> AttFiles { get; set; }
    }
}
