/*
 * Describes one vehicle or vessel assigned to a plan sub-node: its code, type, owning unit, driver
 * and contact, load weight and a state. PlanNodesSubDto gathers these records in VVList. Both
 * PlanId and NodeSubId are nullable here, so a record can be held before it is tied to a plan or
 * sub-node.
 */
using System;
using Abp.Application.Services.Dto;
using Abp.Runtime.Validation;

namespace DALREREL.TORNEVEL.TM.Application.Dtos
{
    /// <summary>
    /// DisableValidation tells ABP's automatic input validation to skip objects of this type.
    /// VVType and VVState are plain ints that read as 0 when unset. LoadWeight is nullable here,
    /// whereas PlanNodesTransDataDto stores its LoadWeight as a non-nullable decimal.
    /// </summary>
    [DisableValidation]
    public class PlanNodesVVInfoDto : CreationAuditedEntityDto<Guid>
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
        /// 车船编号
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "车船编号", Align = "center", Width = "80px")]
        public virtual string VVCode { get; set; }

        /// <summary>
        /// 车船类型1：火车；2：汽车；3：轮船；4：飞机.
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "车船类型", Align = "center", Width = "80px")]
        public virtual int VVType { get; set; }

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
        /// 车船状态
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "车船状态", Align = "center", Width = "80px")]
        public virtual int VVState { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "备注", Align = "center", Width = "80px")]
        public virtual string Remark { get; set; }
    }
}
