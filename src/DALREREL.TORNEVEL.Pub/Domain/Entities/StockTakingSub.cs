using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using DALREREL.TORNEVEL.Pub.Domain.Entities;

namespace DALREREL.TORNEVEL.Pub.Domain.Entities
{
	/// <summary>
	/// 库存盘点记录
	/// </summary>
	[Table("Pub_StockTakingSub")]
	public class StockTakingSub : FullAuditedEntity<System.Guid>, ISoftDelete
	{
        /// <summary>
        /// 库存盘点Id
        /// </summary>
		[Required]
		public virtual System.Guid MainId { get; set; }

		/// <summary>
		/// 导航属性 - 库存盘点
		/// </summary>
		public virtual StockTaking StockTaking { get; set; }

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
        /// 单位
        /// </summary>
		[Required]
		[MaxLength(10)]
		public virtual string Unit { get; set; }

		/// <summary>
		/// 账面数量
		/// </summary>
		[Required]
		public virtual decimal ExistingAmount { get; set; }

        /// <summary>
        /// 盘点数量
        /// </summary>
		[Required]
		public virtual decimal TakingAmount { get; set; }

        /// <summary>
        /// 盈亏数量
        /// </summary>
		[Required]
		public virtual decimal ProfitAmount { get; set; }

        /// <summary>
        /// 盈亏标志
        /// </summary>
		[Required]
		public virtual int ProfitFlag { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [Column(TypeName = "varchar(50)")]
		public virtual string Remark { get; set; }
	}
}
