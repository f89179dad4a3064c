using System;
using Abp.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;
using DALREREL.TORNEVEL.TM.Domain.Entities;
using DALREREL.TORNEVEL.Pub.Domain.Entities;
using DALREREL.TORNEVEL.Contract.Domain.Entities;
using Abp.Application.Services.Dto;

namespace DALREREL.TORNEVEL.SI.Domain.Entities
{
    /// <summary>
    /// 实验室检测报告
    /// </summary>
    [Table("SI_AssayLabReport")]
    public class AssayLabReport : Entity<Guid>
    {
        /// <summary>
        /// 检测流水id
        /// </summary>
        [Required]
        public virtual Guid AssaySubId { get; set; }
        /// <summary>
        /// 执行标准id
        /// </summary>
        [Required]
        public virtual Guid StandardId { get; set; }
        /// <summary>
        /// 检测项目名称
        /// </summary>
        [Required]
        [Column(TypeName = "nvarchar(50)")]
        public virtual string Name { get; set; }
        /// <summary>
        /// 单位
        /// </summary>
        [Column(TypeName = "nvarchar(50)")]
        public virtual string Unit { get; set; }
        /// <summary>
        /// 结果数值
        /// </summary>
        public virtual double? Value { get; set; }
        /// <summary>
        /// 参考标准
        /// </summary>
        [Column(TypeName = "nvarchar(50)")]
        public virtual string RefStandard { get; set; }
        /// <summary>
        /// 符合标准指标值
        /// </summary>
        [Column(TypeName = "nvarchar(50)")]
        public virtual string ConStandardVal { get; set; }
        /// <summary>
        /// 结果描述
        /// </summary>
        [Column(TypeName = "nvarchar(500)")]
        public virtual string Remark { get; set; }
        /// <summary>
        /// 是否符合标准指标值
        /// </summary>
        [Required]
        public virtual bool IsCon { get; set; }


        #region 注入
        /// <summary>
        /// 检测流水表
        /// </summary>
        public virtual AssaySub AssaySub { get; set; }

        #endregion
    }
}
