/*
 * Records one bill attachment, whose photo is at BillUrl, against a handover order and one of its
 * nodes in TM_HandoverNodesTransBill. TransDataId can tie it to a shipment row. The links are
 * plain Guid columns with no navigation properties, so related records must be fetched by separate
 * queries.
 */
using System;
using Abp.AutoMapper;
using Abp.Domain.Entities.Auditing;
using Microsoft.EntityFrameworkCore;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;

namespace DALREREL.TORNEVEL.TM.Domain.Entities
{
    [Table("TM_HandoverNodesTransBill")]
    public class HandoverNodesTransBill : FullAuditedEntity<Guid>
    {
        /// <summary>
        ///交派单标识
        /// </summary>
        [Required]
        public virtual Guid HandoverId { get; set; }
        /// <summary>
        ///交派节点标识
        /// </summary>
        [Required]
        public virtual Guid HandoverNodesId { get; set; }
        /// <summary>
        ///交派装运信息表标识
        /// </summary>
        public virtual Guid? TransDataId { get; set; }

        /// <summary>
        ///票据类型
        /// </summary>
        [Required]
        public virtual int BillType { get; set; }

        /// <summary>
        /// 附件标识
        /// </summary>
        [Required]
        public virtual Guid AttrId { get; set; }

        /// <summary>
        /// 照片网址
        /// </summary>
        [Column(TypeName = "varchar(500)")]
        [Required]
        public virtual string BillUrl { get; set; }

        /// <summary>
        /// The limit comes only from the varchar(100) column type. With no MaxLength attribute, the
        /// EF model does not know the length, and only the database enforces it.
        /// </summary>
        [Column(TypeName = "varchar(100)")]
        public virtual string Remark { get; set; }
    }
}
