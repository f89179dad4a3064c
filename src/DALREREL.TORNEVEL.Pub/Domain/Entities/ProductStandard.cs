using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Auditing;
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;



namespace DALREREL.TORNEVEL.Pub.Domain.Entities
{
    /// <summary>
    /// 商品质量标准表基类
    /// </summary>
    public class ProductStandardBase:Entity<Guid>
    {
        #region 商品

        /// <summary>
        /// 商品
        /// </summary>
        [Required]
        public virtual Guid ProductId { get; set; }
        /// <summary>
        /// 商品信息
        /// </summary>
        [Required]
        public virtual PubProduct Product { get; set; }

        #endregion

        #region 质量标准
        /// <summary>
        /// 质量标准
        /// </summary>
        [Required]
        public virtual Guid StandardId { get; set; }


        /// <summary>
        /// 质量标准信息
        /// </summary>
        [Required]
        public virtual DictData Standard { get; set; }
        #endregion

        #region 检验内容
        /// <summary>
        /// 检验值
        /// </summary>
        [Column(TypeName = "decimal(18,6)")]
        public virtual decimal? StandardNum { get; set; }

        /// <summary>
        /// 符号
        /// </summary>
        [Column(TypeName = "varchar(2)")]
        public virtual string Symbol { get; set; }

        /// <summary>
        /// 扣量内容
        /// </summary>
        [MaxLength(300)]
        public virtual string DeductionText { get; set; }

        /// <summary>
        /// 行号
        /// </summary>
        public virtual int RowNum { get; set; }
        #endregion
    }

    /// <summary>
    /// 商品质量标准表
    /// </summary>
    [Table("Pub_ProductStandard")]
    public class ProductStandard : ProductStandardBase
    {
        /// <summary>
        /// 扣量信息
        /// </summary>
        public virtual List<StandardDeduction> StandardDeductions { get; set; }
    }
}
