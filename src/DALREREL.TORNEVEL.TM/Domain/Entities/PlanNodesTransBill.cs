/*
 * Records one uploaded attachment, stored at BillUrl, for a transport segment of a plan in
 * TM_PlanNodesTransBill. BillType tells which acceptance or handover step the attachment came
 * from, and TransDataId can name the shipment row. FullAuditedEntity<Guid> adds the Guid Id, the
 * audit fields and soft deletion.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Domain.Entities.Auditing;

namespace DALREREL.TORNEVEL.TM.Domain.Entities
{
    /// <summary>
    /// 计划上传附件表：【物资调度】-【基础数据维护】-【上传附件表】
    /// </summary>
    [Table("TM_PlanNodesTransBill")]
    public class PlanNodesTransBill : FullAuditedEntity<Guid>
    {
        /// <summary>
        /// 计划标识值
        /// </summary>
        [Required]
        public virtual Guid PlanId { get; set; }

        /// <summary>
        /// Linked through PlanId by EF Core's naming convention.
        /// </summary>
        public virtual Plan Plan { get; set; }

        /// <summary>
        /// 分段标识值
        /// </summary>
        [Required]
        public virtual Guid NodeSubId { get; set; }

        /// <summary>
        /// The segment this attachment belongs to. Its key property is NodeSubId, a name that EF
        /// Core conventions do not match to this navigation; they look for PlanNodesSubId.
        /// </summary>
        public virtual PlanNodesSub PlanNodesSub { get; set; }

        /// <summary>
        /// 装运单表标识
        /// </summary>
        public virtual Guid? TransDataId { get; set; }

        /// <summary>
        /// 附件类型：1调出库管员验收（磅单）2中转站验收（磅单）3调入库管员验收（磅单）4车次交接确认前上传的磅单照片5清仓时
        /// </summary>
        [Required]
        public virtual int BillType { get; set; }

        /// <summary>
        ///附件标识符 1--附件主体表（确认附件上传的附件表）、2--交派单装运单表、3--采购入库单
        /// </summary>
        [Required]
        public virtual Guid AttrId { get; set; }

        /// <summary>
        /// 照片网址
        /// </summary>
        [Required]
        [Column(TypeName = "varchar(500)")]
        public virtual string BillUrl { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [Column(TypeName = "varchar(100)")]
        public virtual string Remark { get; set; }
    }
}
