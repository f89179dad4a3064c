using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Auditing;
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;
using DALREREL.TORNEVEL.Organizations;

namespace DALREREL.TORNEVEL.Pub.Domain.Entities
{
    /// <summary>
    /// 商品表
    /// </summary>
    [Table("Pub_Product")]
    public class PubProduct: Entity<Guid>, ISoftDelete
    {
        /// <summary>
        /// 款号
        /// </summary>
        [Required, Column(TypeName = "varchar(20)")]
        public virtual string ProductCode { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary>
        [Required, MaxLength(20)]
        public virtual string ProductName { get; set; }

        /// <summary>
        /// 拼音缩写
        /// </summary>
        [Required,Column(TypeName = "varchar(20)")]
        public virtual string Spell { get; set; }

        /// <summary>
        /// 计量单位
        /// </summary>
        public virtual Guid ProductUnitId { get; set; }

        /// <summary>
        /// 计量单位
        /// </summary>
        public virtual DictData ProductUnit { get; set; }

        /// <summary>
        /// 商品型号
        /// </summary>
        [MaxLength(200)]
        public virtual string ProductModel { get; set; }

        /// <summary>
        /// 是否启用
        /// </summary>
        [Required]
        public virtual bool Enabled { get; set; }

        /// <summary>
        /// 标准列表
        /// </summary>
        public virtual List<ProductStandard> ProductStandards { get; set; }

        #region 软删除相关
        /// <summary>
        /// 是否已删除
        /// </summary>
        public virtual bool IsDeleted { get; set; }
        #endregion
        /// <summary>
        /// 款号分类
        /// </summary>
        public virtual Guid ProductTypeId { get; set; }

        /// <summary>
        /// 所属公司
        /// </summary>
        public virtual Guid? OrgId { get; set; }
    }
}
