using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using DALREREL.TORNEVEL.Organizations;
using DALREREL.TORNEVEL.Pub.Domain.Entities;

namespace DALREREL.TORNEVEL.Pub.Domain.Entities
{
	/// <summary>
	/// 库存盘点代理
	/// </summary>
	[Table("Pub_StockTakingAgent")]
	public class StockTakingAgent : FullAuditedEntity<System.Guid>, ISoftDelete
	{
        /// <summary>
        /// 组织Id
        /// </summary>
		[Required]
		public virtual System.Guid OrgId { get; set; }

		/// <summary>
		/// 导航属性 - 组织信息
		/// </summary>
		public virtual OrganizationUnit OrgInfo { get; set; }

        /// <summary>
        /// 仓库Id
        /// </summary>
		[Required]
		public virtual System.Guid WHId { get; set; }

		/// <summary>
		/// 导航属性 - 仓库
		/// </summary>
		public virtual Warehouse Warehouse { get; set; }

        /// <summary>
        /// 仓库名称
        /// </summary>
		[Required]
		[MaxLength(20)]
		public virtual string WHName { get; set; }

        /// <summary>
        /// 代理人id
        /// </summary>
		[Required]
		public virtual long AgentUserId { get; set; }

        /// <summary>
        /// 代理人姓名
        /// </summary>
		[Required]
		[Column(TypeName = "nvarchar(64)")]
		public virtual string AgentUserName { get; set; }

        /// <summary>
        /// 代理人联系电话
        /// </summary>
        [Column(TypeName = "nvarchar(32)")]
		public virtual string AgentUserTel { get; set; }

        /// <summary>
        /// 是否需要复校 0-否 1-是
        /// </summary>
		[Required]
		public virtual bool IsCheck { get; set; }

        /// <summary>
        /// 初次校对人
        /// </summary>
		public virtual long? CheckFirstUserId { get; set; }

        /// <summary>
        /// 初次校对人姓名
        /// </summary>
		[Column(TypeName = "nvarchar(64)")]
		public virtual string CheckFirstUserName { get; set; }

        /// <summary>
        /// 复校人id
        /// </summary>
		public virtual long? CheckSecondUserId { get; set; }

        /// <summary>
        /// 复校人姓名
        /// </summary>
		[Column(TypeName = "nvarchar(64)")]
		public virtual string CheckSecondUserName { get; set; }

        /// <summary>
        /// 抄送人id(走pub_sysrole表，用另外的表解决关系问题)
        /// </summary>
		[Column(TypeName = "varchar(100)")]
		public virtual string CopyUserIds { get; set; }

        /// <summary>
        /// 抄送人
        /// </summary>
		[Column(TypeName = "nvarchar(500)")]
		public virtual string CopyUserNames { get; set; }

        /// <summary>
        /// 代理开始时间
        /// </summary>
		[Required]
		public virtual System.DateTime AgentTime { get; set; }

        /// <summary>
        /// 代理终止时间
        /// </summary>
		public virtual System.DateTime? StopTime { get; set; }

        /// <summary>
        /// 代理状态
        /// </summary>
		[Required]
		public virtual int AgentState { get; set; }

        /// <summary>
        /// 代理原因
        /// </summary>
        [Column(TypeName = "varchar(50)")]
		public virtual string Remark { get; set; }
	}
}
