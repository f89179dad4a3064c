using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using DALREREL.TORNEVEL.Pub.Domain.Entities;

namespace DALREREL.TORNEVEL.Pub.Domain.Entities
{
	/// <summary>
	/// 库存盘点代理记录
	/// </summary>
	[Table("Pub_StockTakingAgentSub")]
	public class StockTakingAgentSub : FullAuditedEntity<System.Guid>, ISoftDelete
	{
        /// <summary>
        /// 库存盘点代理的id
        /// </summary>
		[Required]
		public virtual System.Guid MainId { get; set; }

		/// <summary>
		/// 导航属性 - 库存盘点代理
		/// </summary>
		public virtual StockTakingAgent StockTakingAgent { get; set; }

        /// <summary>
        /// 库存盘点的产品id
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
		[MaxLength(10)]
		public virtual string Unit { get; set; }
	}
}
