using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using DALREREL.TORNEVEL.Organizations;
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;

namespace DALREREL.TORNEVEL.Pub.Domain.Entities
{
    /// <summary>
    /// 库存-现存内容
    /// </summary>
    [Table("Pub_StockExisting")]
    public class StockExisting : FullAuditedEntity<Guid>,ISoftDelete
    {
        #region 公司
        /// <summary>
        /// 公司
        /// </summary>
        [Required]
        public virtual Guid OrgId { get; set; }

        /// <summary>
        /// 公司
        /// </summary>
        public virtual OrganizationUnit OrgInfo { get; set; }
        #endregion
        #region 仓库
        /// <summary>
        /// 出库仓库
        /// </summary>
        [Required]
        public virtual Guid WHId { get; set; }

        /// <summary>
        /// 出库仓库
        /// </summary>
        public virtual Warehouse Warehouse { get; set; }


        /// <summary>
        /// 仓库名称
        /// </summary>
        [Required, MaxLength(20)]
        public virtual string WHName { get; set; }


        /// <summary>
        /// 区域
        /// </summary>
        public virtual Guid? WHAreaId { get; set; }

        /// <summary>
        /// 区域
        /// </summary>
        public virtual WarehouseArea WarehouseArea { get; set; }

        /// <summary>
        /// 区域名称
        /// </summary>
        [MaxLength(30)]
        public virtual string WHAreaName { get; set; }
        #endregion
        #region 商品
        /// <summary>
        /// 商品ID
        /// </summary>
        [Required]
        public virtual Guid ProductId { get; set; }
        /// <summary>
        /// 商品
        /// </summary>
        public virtual PubProduct Product { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        [Required,MaxLength(20)]
        public virtual string ProductName { get; set; }

        /// <summary>
        /// 型号
        /// </summary>
        [MaxLength(200)]
        public virtual string ProductModel { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        [Required]
        public virtual decimal Amount { get; set; }

        /// <summary>
        /// 数量单位
        /// </summary>
        [Required,MaxLength(10)]
        public virtual string Unit { get; set; }

        #region 软删除相关
        /// <summary>
        /// 是否已删除
        /// </summary>
        public virtual bool IsDeleted { get; set; }
        #endregion

        #endregion
    }
}
