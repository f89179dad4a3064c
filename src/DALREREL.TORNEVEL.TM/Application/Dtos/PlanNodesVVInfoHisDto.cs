/*
 * Holds a historical snapshot of a vehicle or vessel's details for one transport run, keyed by
 * TransDataId and PlanId. Its Remark field is labelled as the reason for the change. It has the
 * same code, unit, driver and load weight fields as PlanNodesVVInfoDto, but no type, state or
 * sub-node link.
 */
using System;
using Abp.Application.Services.Dto;

namespace DALREREL.TORNEVEL.TM.Application.Dtos
{
    /// <summary>
    /// The ABP base CreationAuditedEntityDto&lt;Guid&gt; adds Id, CreationTime and CreatorUserId,
    /// which give each history entry its own identity and creation stamp. Several entries can share
    /// one TransDataId, since nothing here makes that id unique, and ordering them relies on
    /// CreationTime.
    /// </summary>
    public class PlanNodesVVInfoHisDto : CreationAuditedEntityDto<Guid>
    {
        /// <summary>
        /// 计划Id
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "计划Id", Align = "center", Width = "80px")]
        public virtual Guid? PlanId { get; set; }

        /// <summary>
        /// 运输数据Id
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "运输数据Id", Align = "center", Width = "80px")]
        public virtual Guid? TransDataId { get; set; }

        /// <summary>
        /// 车船编号
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "车船编号", Align = "center", Width = "80px")]
        public virtual string VVCode { get; set; }

        /// <summary>
        /// 所属运输公司/车队Id
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "所属运输公司/车队Id", Align = "center", Width = "80px")]
        public virtual Guid? UnitId { get; set; }

        /// <summary>
        /// 所属机构名称
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "所属机构名称", Align = "center", Width = "80px")]
        public virtual string UnitName { get; set; }

        /// <summary>
        /// 司机姓名
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "司机姓名", Align = "center", Width = "80px")]
        public virtual string Driver { get; set; }

        /// <summary>
        /// 司机电话
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "司机电话", Align = "center", Width = "80px")]
        public virtual string DriverTel { get; set; }

        /// <summary>
        /// 车船载重量
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "车船载重量", Align = "center", Width = "80px")]
        public virtual decimal? LoadWeight { get; set; }

        /// <summary>
        /// 变更原因
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "变更原因", Align = "center", Width = "80px")]
        public virtual string Remark { get; set; }
    }
}
