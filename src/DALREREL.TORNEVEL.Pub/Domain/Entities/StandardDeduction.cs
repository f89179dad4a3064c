using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Auditing;
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;



namespace DALREREL.TORNEVEL.Pub.Domain.Entities
{
    /// <summary>
    /// 标准扣量表基类
    /// </summary>
    public class StandardDeductionBase:Entity<Guid>
    {
        #region 质量标准
        /// <summary>
        /// 检验内容ID
        /// </summary>
        [Required]
        public virtual Guid ProductStandardId { get; set; }
        #endregion

        #region 扣量相关
        /// <summary>
        /// 扣量对象
        /// </summary>
        [Required]
        public virtual int DeductionObject { get; set; }

        /// <summary>
        /// 扣量类型
        /// </summary>
        [Required]
        public virtual int DeductionType { get; set; }

        /// <summary>
        /// 扣量数值1
        /// </summary>
        [Required]
        [Column(TypeName = "decimal(18,6)")]
        public virtual decimal? StandardNum1 { get; set; }

        /// <summary>
        /// 扣量数值2
        /// </summary>
        [Column(TypeName = "decimal(18,6)")]
        public virtual decimal? StandardNum2 { get; set; }

        /// <summary>
        /// 符号
        /// </summary>
        [Column(TypeName = "varchar(2)")]
        public virtual string Symbol { get; set; }

        /// <summary>
        /// 扣量系数
        /// </summary>
        [Column(TypeName = "decimal(18,6)")]
        public virtual decimal? Coefficient { get; set; }

        /// <summary>
        /// 数值类型
        /// </summary>
        public virtual int NumType { get; set; }

        /// <summary>
        /// 扣量值
        /// </summary>
        [Column(TypeName = "decimal(18,6)")]
        public virtual decimal? DeductionNum{ get; set; }

        /// <summary>
        /// 行号
        /// </summary>
        public virtual int RowNum { get; set; }
        #endregion

    }

    /// <summary>
    /// 标准扣量表
    /// </summary>
    [Table("Pub_StandardDeduction")]
    public class StandardDeduction : StandardDeductionBase
    {
        /// <summary>
        /// 质量标准
        /// </summary>
        [Required]
        public virtual ProductStandard ProductStandard { get; set; }

    }
}
