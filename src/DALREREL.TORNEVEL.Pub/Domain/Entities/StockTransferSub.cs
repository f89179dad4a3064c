using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using DALREREL.TORNEVEL.Pub.Domain.Entities;

namespace DALREREL.TORNEVEL.Pub.Domain.Entities
{
	/// <summary>
	/// 库存转移记录
	/// </summary>
	[Table("Pub_StockTransferSub")]
	public class StockTransferSub : FullAuditedEntity<Guid>, ISoftDelete
	{
        /// <summary>
        /// 库存转移Id
        /// </summary>
		[Required]
		public virtual System.Guid MainId { get; set; }

		/// <summary>
		/// 导航属性 - 库存转移
		/// </summary>
		public virtual StockTransfer Transfer { get; set; }

        /// <summary>
        /// 产品Id
        /// </summary>
		[Required]
		public virtual Guid ProductId { get; set; }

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

        /// <summary>
        /// 备注
        /// </summary>
        [Column(TypeName = "varchar(50)")]
		public virtual string Remark { get; set; }
	}
}
