using System;
using System.Collections.Generic;
using DALREREL.TORNEVEL.DataAnnotations;

namespace DALREREL.TORNEVEL.Contract.Application.Dtos
{
    /// <summary>
    /// 合同检测指标Dto
    /// </summary>
    public class ConProductStandardDto 
    {
        /// <summary>
        ///合同从表Id.
        /// </summary>
        public virtual Guid ConSubId { get; set; }

        /// <summary>
        ///检测标准Id.
        /// </summary>
        public virtual Guid PubProductStandardId { get; set; }

        /// <summary>
        ///商品Id.
        /// </summary>
        public virtual Guid ProductId { get; set; }

        /// <summary>
        ///检测指标Id.
        /// </summary>
        public virtual Guid StandardId { get; set; }

        /// <summary>
        ///指标名称.
        /// </summary>
        [DisplayHtml(Name = "指标")]
        public virtual string StandardName { get; set; }

        /// <summary>
        ///指标标准.
        /// </summary>
        [DisplayHtml(Name = "指标标准")]
        public virtual string StandardText { get; set; }

        /// <summary>
        ///合同设定值.
        /// </summary>
        public virtual decimal? StandardNum { get; set; }

        /// <summary>
        ///连接符号.
        /// </summary>
        public virtual string Symbol { get; set; }


        /// <summary>
        ///扣款明细.
        /// </summary>
        [DisplayHtml(Name = "扣款明细")]
        public virtual string DeductionText { get; set; }

        /// <summary>
        ///排序.
        /// </summary>
        public virtual int RowNum { get; set; }

        /// <summary>
        /// 扣款指标
        /// </summary>
        public virtual List<ConStandardDeductionDto> StandardDeductions { get; set; }
    }
}
