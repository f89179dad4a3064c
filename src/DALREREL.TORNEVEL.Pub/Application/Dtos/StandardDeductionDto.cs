/*
 * Describes one deduction rule under a product standard, tied by ProductStandardId. The integer
 * codes for object, type and number type each come with an HTML text field for display. Nullable
 * bounds, a symbol, a coefficient and an amount hold the rule's numbers.
 */
using Abp.Application.Services.Dto;
using System;

namespace DALREREL.TORNEVEL.Pub.Application.Dtos
{
    public class StandardDeductionDto : EntityDto<Guid>
    {
        public virtual Guid ProductStandardId { get; set; }


        public virtual int DeductionObject { get; set; }
        public virtual string DeductionObjectHTML { get; set; }


        public virtual int DeductionType { get; set; }
        public virtual string DeductionTypeHTML { get; set; }
        /// <summary>
        /// Both bounds are nullable, so a rule may set one, both or neither.
        /// </summary>
        public virtual decimal? StandardNum1 { get; set; }
        public virtual decimal? StandardNum2 { get; set; }


        public virtual string Symbol { get; set; }


        public virtual decimal? Coefficient { get; set; }


        public virtual int NumType { get; set; }
        public virtual string NumTypeHTML { get; set; }
        public virtual decimal? DeductionNum { get; set; }


        public virtual int RowNum { get; set; }
    }
}
