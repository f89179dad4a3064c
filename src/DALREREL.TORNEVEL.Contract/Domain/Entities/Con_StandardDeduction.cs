/*
 * Maps one deduction row of a contract quality indicator to table Con_StandardDeduction, the many
 * side of Con_ProductStandard.StandardDeductions.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using DALREREL.TORNEVEL.Pub.Domain.Entities;

namespace DALREREL.TORNEVEL.Contract.Domain.Entities
{
    /// <summary>
    /// Required makes the indicator link mandatory, and its key column is ProductStandardId.
    /// </summary>
    [Table("Con_StandardDeduction")]
    public class Con_StandardDeduction : StandardDeductionBase
    {
  
        /// <summary>
        /// 指标
        /// </summary>
        [Required]
        [ForeignKey("ProductStandardId")]
        public virtual Con_ProductStandard ProductStandard { get; set; }
    }
}
