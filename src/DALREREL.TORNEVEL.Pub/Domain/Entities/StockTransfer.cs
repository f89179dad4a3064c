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
	/// 库存转移
	/// </summary>
	[Table("Pub_StockTransfer")]
	public class StockTransfer : FullAuditedEntity<System.Guid>, ISoftDelete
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
        /// 转移编码
        /// </summary>
		[Required]
		[Column(TypeName = "varchar(50)")]
		public virtual string TransferCode { get; set; }

        /// <summary>
        /// 类型
        /// </summary>
		[Required]
		public virtual int TransferType { get; set; }

        /// <summary>
        /// 转入仓库Id
        /// </summary>
		[Required]
		public virtual System.Guid InWHId { get; set; }

		/// <summary>
		/// 导航属性 - 转入仓库
		/// </summary>
		public virtual Warehouse InWarehouse { get; set; }

        /// <summary>
        /// 转入仓库名称
        /// </summary>
		[Required]
		[MaxLength(20)]
		public virtual string InWHName { get; set; }

        /// <summary>
        /// 转入仓库地址
        /// </summary>
		[Required]
		[MaxLength(200)]
		public virtual string InWHAddr { get; set; }

        /// <summary>
        /// 转出仓库Id
        /// </summary>
		[Required]
		public virtual System.Guid OutWHId { get; set; }

		/// <summary>
		/// 导航属性 - 转出仓库
		/// </summary>
		public virtual Warehouse OutWarehouse { get; set; }

        /// <summary>
        /// 转出仓库名称
        /// </summary>
		[Required]
		[MaxLength(20)]
		public virtual string OutWHName { get; set; }

        /// <summary>
        /// 转出仓库地址
        /// </summary>
		[Required]
		[MaxLength(200)]
		public virtual string OutWHAddr { get; set; }

        /// <summary>
        /// 转入库区Id
        /// </summary>
		public virtual System.Guid? InWHAreaId { get; set; }

		/// <summary>
		/// 导航属性 - 转入库区
		/// </summary>
		public virtual WarehouseArea InWarehouseArea { get; set; }	

		/// <summary>
		/// 转入库区名称
		/// </summary>
		[MaxLength(30)]
		public virtual string InWHAreaName { get; set; }

        /// <summary>
        /// 转出库区Id
        /// </summary>
		public virtual System.Guid? OutWHAreaId { get; set; }

		/// <summary>
		/// 导航属性 - 转出库区
		/// </summary>
		public virtual WarehouseArea OutWarehouseArea { get; set; }	

		/// <summary>
		/// 转出库区名称
		/// </summary>
		[MaxLength(30)]
		public virtual string OutWHAreaName { get; set; }		

		/// <summary>
		/// 转入时间
		/// </summary>
		[Required]
		public virtual System.DateTime InTime { get; set; }

        /// <summary>
        /// 转出时间
        /// </summary>
		[Required]
		public virtual System.DateTime OutTime { get; set; }

        /// <summary>
        /// 数据状态
        /// </summary>
		[Required]
		public virtual int DataState { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [Column(TypeName = "varchar(50)")]
		public virtual string Remark { get; set; }
	}
}
