using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using DALREREL.TORNEVEL.Organizations;
using DALREREL.TORNEVEL.Pub.Domain.Entities;

namespace DALREREL.TORNEVEL.Pub.Domain.Entities
{
	/// <summary>
	/// 仓库
	/// </summary>
	[Table("Pub_Warehouse")]
	public class Warehouse : FullAuditedEntity<System.Guid>, ISoftDelete
	{
        /// <summary>
        /// 仓库编号
        /// </summary>
		[Required]
		[Column(TypeName = "varchar(20)")]
		public virtual string WHCode { get; set; }

        /// <summary>
        /// 仓库名称
        /// </summary>
		[Required]
		[MaxLength(20)]
		public virtual string WHName { get; set; }

        /// <summary>
        /// 仓库类型
        /// </summary>
		[Required]
		public virtual int WHType { get; set; }

        /// <summary>
        /// 拣配提货区
        /// </summary>
		public virtual int AllowType { get; set; }

        /// <summary>
        /// 助记符
        /// </summary>
		[Required]
		[Column(TypeName = "varchar(20)")]
		public virtual string Spell { get; set; }

        /// <summary>
        /// 组织Id
        /// </summary>
		public virtual System.Guid? OrgId { get; set; }

		/// <summary>
		/// 导航属性 - 组织信息
		/// </summary>
		public virtual OrganizationUnit OrgInfo { get; set; }

        /// <summary>
        /// 省
        /// </summary>
		[Column(TypeName = "varchar(8)")]
		public virtual string ProvinceId { get; set; }

        /// <summary>
        /// 地市
        /// </summary>
		[Column(TypeName = "varchar(8)")]
		public virtual string CityId { get; set; }

        /// <summary>
        /// 区县
        /// </summary>
		[Column(TypeName = "varchar(8)")]
		public virtual string CountryId { get; set; }

        /// <summary>
        /// 地区描述
        /// </summary>
		[MaxLength(200)]
		public virtual string AreaName { get; set; }

        /// <summary>
        /// 详细地址
        /// </summary>
		[MaxLength(200)]
		public virtual string WHAddress { get; set; }

        /// <summary>
        /// 完整地址
        /// </summary>
        [NotMapped]
		public virtual string FullAddress => AreaName?.Replace(" ", "") + WHAddress;

        /// <summary>
        /// 坐标
        /// </summary>
        [Column(TypeName = "varchar(200)")]
		public virtual string Coordinate { get; set; }

        /// <summary>
        /// 有效状态
        /// </summary>
		[Required]
		public virtual bool Enabled { get; set; }

        /// <summary>
        /// 库区管理
        /// </summary>
		[Required]
		public virtual bool IsPartition { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
		[MaxLength(200)]
		public virtual string Remark { get; set; }
	}
}
