/*
 * Carries a product with its code, name, Spell, unit, model and enabled state, plus its list of
 * ProductStandardDto indicators. DisplayHtml marks the columns that get a label. The unit travels
 * both as an id and as a readable name.
 */
using Abp.Application.Services.Dto;
using System;
using System.Collections.Generic;
using DALREREL.TORNEVEL.DataAnnotations;

namespace DALREREL.TORNEVEL.Pub.Application.Dtos
{
    public class PubProductDto : EntityDto<Guid>
    {
        [DisplayHtml(Name = "编码", MaxLength = 20, Align = "center", Width = "100px")]
        public virtual string ProductCode { get; set; }

        [DisplayHtml(Name = "名称", MaxLength = 20, Align = "center", Width = "100px")]
        public virtual string ProductName { get; set; }

        [DisplayHtml(Name = "简拼", MaxLength = 20, Align = "center", Width = "100px")]
        public virtual string Spell { get; set; }

        /// <summary>
        /// ProductUnitId has no DisplayHtml attribute; the unit is shown through ProductUnitName
        /// instead.
        /// </summary>
        public virtual Guid ProductUnitId { get; set; }

        [DisplayHtml(Name = "计量单位")]
        public virtual string ProductUnitName { get; set; }
        
        [DisplayHtml(Name = "规格型号", MaxLength = 20, Align = "center", Width = "100px")]
        public virtual string ProductModel { get; set; }


        [DisplayHtml(Name = "状态")]
        public virtual bool Enabled { get; set; }


        /// <summary>
        /// Unlike the other members this list is not virtual, so a proxy subclass cannot override
        /// it.
        /// </summary>
        public List<ProductStandardDto> ProductStandards { get; set; }
        public virtual Guid ProductTypeId { get; set; }

        public virtual Guid OrgId { get; set; }
    }
}
