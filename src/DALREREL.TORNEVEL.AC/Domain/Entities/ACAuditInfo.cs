using Abp.Domain.Entities.Auditing;
using DALREREL.TORNEVEL.Entities;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace DALREREL.TORNEVEL.AC.Domain.Entities
{
    /// <summary>
    /// FD-03-01财务管理-收款审批记录|付款审批记录
    /// </summary>
    [Table("AC_AuditInfo")]
    public class ACAuditInfo : CreationAuditedEntity<Guid>
    {
        /// <summary>
        /// 对应表id
        /// </summary>
        public virtual Guid TableId { get; set; }

        /// <summary>
        /// 表名
        /// </summary>
        [Column(TypeName = "varchar(50)")]
        public virtual string TableName { get; set; }

        /// <summary>
        /// 单据状态 1：录入 3： 审核 5：关闭
        /// </summary>
        public virtual int  BillState { get; set; }

        /// <summary>
        /// 审核意见
        /// </summary>
        [Column(TypeName = "nvarchar(500)")]
        public virtual string CheckOpinion { get; set; }
    }
}
