using Abp.Application.Services.Dto;
using System;

namespace DALREREL.TORNEVEL.Contract.Application.Dtos
{
    /// <summary>
    /// 合同检测指标扣款Dto
    /// </summary>
    public class ConStandardDeductionDto
    {
        /// <summary>
        ///合同检测指标Id.
        /// </summary>
        public virtual Guid ProductStandardId { get; set; }

        /// <summary>
        ///扣款对象.
        /// </summary>
        public virtual int DeductionObject { get; set; }

        /// <summary>
        ///扣款对象HTML.
        /// </summary>
        public virtual string DeductionObjectHTML { get; set; }

        /// <summary>
        ///扣款类型.
        /// </summary>
        public virtual int DeductionType { get; set; }

        /// <summary>
        ///扣款类型HTML.
        /// </summary>
        public virtual string DeductionTypeHTML { get; set; }

        /// <summary>
        ///标准值1.
        /// </summary>
        public virtual decimal? StandardNum1 { get; set; }

        /// <summary>
        ///标准值2.
        /// </summary>
        public virtual decimal? StandardNum2 { get; set; }

        /// <summary>
        ///连接符号.
        /// </summary>
        public virtual string Symbol { get; set; }

        /// <summary>
        ///扣款系数.
        /// </summary>
        public virtual decimal? Coefficient { get; set; }

        /// <summary>
        ///扣款数量类型.
        /// </summary>
        public virtual int NumType { get; set; }        

        /// <summary>
        ///扣款数量类型HTML.
        /// </summary>
        public virtual string NumTypeHTML { get; set; }

        /// <summary>
        ///扣款数量/渣量.
        /// </summary>
        public virtual decimal? DeductionNum { get; set; }

        /// <summary>
        ///排序.
        /// </summary>
        public virtual int RowNum { get; set; }
    }
}
