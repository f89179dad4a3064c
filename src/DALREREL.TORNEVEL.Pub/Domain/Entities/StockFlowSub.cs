using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using DALREREL.TORNEVEL.Pub.Domain.Entities;

namespace DALREREL.TORNEVEL.Pub.Domain.Entities
{
	/// <summary>
	/// 出入库流水
	/// </summary>
	[Table("Pub_StockFlowSub")]
	public class StockFlowSub : FullAuditedEntity<System.Guid>, ISoftDelete
	{
        /// <summary>
        /// 父亲表Id
        /// </summary>
        public virtual System.Guid StockFlowId { get; set; }

        /// <summary>
        /// 来源Id
        /// </summary>
        public virtual System.Guid? SourceDataId { get; set; }

        /// <summary>
        /// 库区Id
        /// </summary>
        public virtual System.Guid? WHAreaId { get; set; }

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
		[MaxLength(10)]
		public virtual string Unit { get; set; }

        /// <summary>
        /// 标志
        /// </summary>
		[Required]
		public virtual int Flag { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
		[Required]
		public virtual decimal Amount { get; set; }

        /// <summary>
        /// 挥发编码
        /// </summary>
		[MaxLength(50)]
		public virtual string VVCode { get; set; }
	}
}
