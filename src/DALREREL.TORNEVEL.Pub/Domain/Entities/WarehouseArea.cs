using Abp.Domain.Entities;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace DALREREL.TORNEVEL.Pub.Domain.Entities
{
	/// <summary>
	/// 仓库区域
	/// </summary>
	[Table("Pub_WarehouseArea")]
	public class WarehouseArea : Entity<System.Guid>
	{
        /// <summary>
        /// 库区名称
        /// </summary>
		[Required]
		[MaxLength(30)]
		public virtual string AreaName { get; set; }

        /// <summary>
        /// 有效状态
        /// </summary>
		[Required]
		public virtual bool Enabled { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
		[Column(TypeName = "nvarchar(50)")]
		public virtual string Remark { get; set; }

        /// <summary>
        /// 仓库Id
        /// </summary>
		public virtual System.Guid WHId { get; set; }

		/// <summary>
		/// 导航属性 - 仓库
		/// </summary>
		[Required]
		[ForeignKey("WHId")]
		public virtual Warehouse Warehouse { get; set; }
	}
}
