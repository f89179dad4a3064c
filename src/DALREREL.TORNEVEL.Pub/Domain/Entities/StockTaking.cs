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
	/// 库存盘点
	/// </summary>
	[Table("Pub_StockTaking")]
	public class StockTaking : FullAuditedEntity<System.Guid>, ISoftDelete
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
        /// 盘点编码
        /// </summary>
		[Required]
		[Column(TypeName = "varchar(50)")]
		public virtual string TakingCode { get; set; }

        /// <summary>
        /// 盘点人
        /// </summary>
		[Required]
		[MaxLength(64)]
		public virtual string TakingUser { get; set; }

        /// <summary>
        /// 盘点时间
        /// </summary>
		[Required]
		public virtual System.DateTime TakingTime { get; set; }

        /// <summary>
        /// 数据状态
        /// </summary>
		[Required]
		public virtual int DataState { get; set; }

        /// <summary>
        /// 初次校对人Id
        /// </summary>
		public virtual long? CheckFirstUserId { get; set; }

        /// <summary>
        /// 初次校对人姓名
        /// </summary>
		[Column(TypeName = "nvarchar(64)")]
		public virtual string CheckFirstUserName { get; set; }

        /// <summary>
        /// 初次校对时间
        /// </summary>
		public virtual System.DateTime? CheckFirstTime { get; set; }

        /// <summary>
        /// 复校人Id
        /// </summary>
		public virtual long? CheckSecondUserId { get; set; }

        /// <summary>
        /// 复校人姓名
        /// </summary>
		[Column(TypeName = "nvarchar(64)")]
		public virtual string CheckSecondUserName { get; set; }

        /// <summary>
        /// 复校时间
        /// </summary>
		public virtual System.DateTime? CheckSecondTime { get; set; }

        /// <summary>
        /// 复校状态 0.未复校 1.已复校
        /// </summary>
		public virtual int? CheckState { get; set; }

        /// <summary>
        /// 代理Id
        /// </summary>
		public virtual System.Guid? AgentId { get; set; }

        /// <summary>
        /// 操作记录
        /// </summary>
        [Column(TypeName = "varchar(50)")]
		public virtual string Remark { get; set; }
	}
}
