/*
 * Records one warehouse-area booking for a plan sub-node: the area id and name, the stored
 * quantity, and a period from BeginTime to EndTime, both shown date-only as yyyy-MM-dd.
 * PlanNodesSubDto gathers these records in WAreaList, and each record's own NodeSubId names the
 * sub-node it belongs to.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Abp.Application.Services.Dto;
using Abp.Runtime.Validation;

namespace DALREREL.TORNEVEL.TM.Application.Dtos
{
    /// <summary>
    /// Based on CreationAuditedEntityDto&lt;Guid&gt;, and unlike PlanNodesVVInfoDto it has no
    /// DisableValidation attribute. BeginTime and EndTime are non-nullable and read as
    /// DateTime.MinValue if never set. The class does not compare the two, so an EndTime earlier
    /// than BeginTime is kept exactly as given.
    /// </summary>
    public class PlanNodesWHAreasDto : CreationAuditedEntityDto<Guid>
    {
        /// <summary>
        /// 计划Id
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "计划Id", Align = "center", Width = "80px")]
        public virtual Guid? PlanId { get; set; }

        /// <summary>
        /// 物流子节点Id物流子节点表关联
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "物流子节点Id", Align = "center", Width = "80px")]
        public virtual Guid? NodeSubId { get; set; }

        /// <summary>
        /// 货区Id
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "货区Id", Align = "center", Width = "80px")]
        public virtual Guid? WHAreaId { get; set; }

        /// <summary>
        /// 货区名称
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "货区名称", Align = "center", Width = "80px")]
        public virtual string WHAreaName { get; set; }

        /// <summary>
        /// 存储量
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "存储量", Align = "center", Width = "80px")]
        public virtual decimal? StoreAmount { get; set; }

        /// <summary>
        /// 申请时间
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "申请时间", Align = "center", Width = "80px")]
        [DisplayFormat(DataFormatString = "yyyy-MM-dd")]
        public virtual DateTime BeginTime { get; set; }

        /// <summary>
        /// 截止时间
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "截止时间", Align = "center", Width = "80px")]
        [DisplayFormat(DataFormatString = "yyyy-MM-dd")]
        public virtual DateTime EndTime { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "备注", Align = "center", Width = "80px")]
        public virtual string Remark { get; set; }

    }
}
