/*
 * Describes one quality indicator attached to a product, linking ProductId and StandardId. It
 * holds text for display and the nested StandardDeductionDto rows that hold the deduction rules
 * for this indicator.
 */
using Abp.Application.Services.Dto;
using DALREREL.TORNEVEL.DataAnnotations;
using System;
using System.Collections.Generic;

namespace DALREREL.TORNEVEL.Pub.Application.Dtos
{
    public class ProductStandardDto : EntityDto<Guid>
    {
        public virtual Guid ProductId { get; set; }


        public virtual Guid StandardId { get; set; }

        [DisplayHtml(Name = "指标")]
        public virtual string StandardName { get; set; }


        [DisplayHtml(Name = "指标标准")]
        public virtual string StandardText { get; set; }


        public virtual string StandardNum { get; set; }


        public virtual string Symbol { get; set; }

        [DisplayHtml(Name = "扣款明细")]
        public virtual string DeductionText { get; set; }


        public virtual int RowNum { get; set; }
        /// <summary>
        /// Each child's ProductStandardId refers to the Id of this row.
        /// </summary>
        public virtual List<StandardDeductionDto> StandardDeductions { get; set; }
    }
}
