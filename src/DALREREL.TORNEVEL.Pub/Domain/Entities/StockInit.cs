using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using DALREREL.TORNEVEL.Organizations;
using DALREREL.TORNEVEL.Pub.Domain.Entities;

namespace DALREREL.TORNEVEL.Pub.Domain.Entities
{
	/// <summary>
	/// 库存初始化
	/// </summary>
	[Table("Pub_StockInit")]
	public class StockInit : FullAuditedEntity<System.Guid>, ISoftDelete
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
        /// 库区Id
        /// </summary>
		public virtual System.Guid? WHAreaId { get; set; }

		/// <summary>
		/// 导航属性 - 库区
		/// </summary>
		public virtual WarehouseArea WarehouseArea { get; set; }

        /// <summary>
        /// 库区名称
        /// </summary>
		[Required]
		[MaxLength(30)]
		public virtual string WHAreaName { get; set; }

        /// <summary>
        /// 产品Id
        /// </summary>
		[Required]
		public virtual System.Guid ProductId { get; set; }

		/// <summary>
		/// 导航属性 - 产品
		/// </summary>
		public virtual PubProduct Product { get; set; }

        /// <summary>
        /// 产品名称
        /// </summary>
		[Required]
		[MaxLength(20)]
		public virtual string ProductName { get; set; }

        /// <summary>
        /// 产品规格
        /// </summary>
		[MaxLength(200)]
		public virtual string ProductModel { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
		[Required]
		public virtual decimal Amount { get; set; }

        /// <summary>
        /// 单位
        /// </summary>
		[Required]
		[MaxLength(10)]
		public virtual string Unit { get; set; }
	}
}
