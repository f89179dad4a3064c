/*
 * Plan transfer object used for list display and for mapping onto the Plan entity, with creation
 * audit fields taken from the ABP base DTO. Each list property carries a DisplayHtml attribute
 * giving header text, alignment and width; origin, destination, their coordinates, completed
 * amount and the handover-confirm flag are marked Ignore. Numeric codes such as PlanState and
 * BusinessType sit beside string companions, so both must be filled when a readable column is
 * wanted. PlanNodes carries the plan's nodes as child DTOs.
 */
using Abp.AutoMapper;
using DALREREL.TORNEVEL.DataAnnotations;
using DALREREL.TORNEVEL.Pub.Domain.Entities;
using DALREREL.TORNEVEL.TM.Domain.Entities;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Abp.Application.Services.Dto;

namespace DALREREL.TORNEVEL.TM.Application.Dtos
{
    /// <summary>
    /// AutoMapTo registers only the DTO-to-Plan direction with AutoMapper, matching properties by
    /// name, so a property renamed here is no longer copied to its Plan counterpart.
    /// </summary>
    [AutoMapTo(typeof(Domain.Entities.Plan))]
    public class PlanDto : CreationAuditedEntityDto<System.Guid>
    {
        #region 列表属性
        /// <summary>
        /// 计划类型
        /// </summary>
        [DisplayHtml(Name = "运输类型", Align = "center", Width = "80px")]
        public virtual System.Int32 PlanType { get; set; } = 0;
        /// <summary>
        /// 计划编号
        /// </summary>
        [DisplayHtml(Name = "计划编号", Align = "center", Width = "80px")]
        public virtual System.String PlanCode { get; set; }
        /// <summary>
        /// 购销合同Id
        /// </summary>
        [DisplayHtml(Name = "购销合同Id", Align = "center", Width = "80px")]
        public virtual System.Nullable<System.Guid> ContractId { get; set; }

        /// <summary>
        /// 购销合同
        /// </summary>
        [DisplayHtml(Name = "购销合同编号", Align = "center", Width = "80px")]
        public virtual System.String ContractNo { get; set; }
        /// <summary>
        /// 业务类型
        /// </summary>
        [DisplayHtml(Name = "业务类型", Align = "center", Width = "80px")]
        public virtual System.Int32 BusinessType { get; set; }


        /// <summary>
        /// 供方机构Id
        /// </summary>
        [DisplayHtml(Name = "供方机构Id", Align = "center", Width = "80px")]
        public virtual Guid? SuppOrgId { get; set; }
        /// <summary>
        /// 供方客户Id
        /// </summary>
        [DisplayHtml(Name = "供方客户Id", Align = "center", Width = "80px")]
        public virtual Guid? SuppCustomerId { get; set; }

        /// <summary>
        /// 供方机构名称
        /// </summary>
        [DisplayHtml(Name = "供方机构名称", Align = "center", Width = "80px")]
        public virtual string SuppOrgtName { get; set; }

        /// <summary>
        /// 需方机构Id
        /// </summary>
        [DisplayHtml(Name = "需方机构Id", Align = "center", Width = "80px")]
        public virtual Guid? DemanderOrgId { get; set; }
        /// <summary>
        /// 需方客户Id
        /// </summary>
        [DisplayHtml(Name = "需方机构Id", Align = "center", Width = "80px")]
        public virtual Guid? DemanderCustomerId { get; set; }
        /// <summary>
        /// 需方机构名称
        /// </summary>
        [DisplayHtml(Name = "需方机构名称", Align = "center", Width = "80px")]
        public virtual string DemanderOrgName { get; set; }

        /// <summary>
        /// 商品Id
        /// </summary>
        [DisplayHtml(Name = "商品Id", Align = "center", Width = "80px")]
        public virtual Guid ProductId { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary>
        [DisplayHtml(Name = "商品名称", Align = "center", Width = "80px")]
        public virtual string ProductName { get; set; }

        /// <summary>
        /// 计划数量
        /// </summary>
        [DisplayHtml(Name = "计划数量", Align = "center", Width = "80px")]
        public virtual decimal PlanAmount { get; set; }

        /// <summary>
        /// 计量单位
        /// </summary>
        [DisplayHtml(Name = "计量单位", Align = "center", Width = "80px")]
        public virtual string Unit { get; set; }

        /// <summary>
        /// 交割类型
        /// </summary>
        [DisplayHtml(Name = "交割类型", Align = "center", Width = "80px")]
        public virtual string HandoverType { get; set; }

        /// <summary>
        /// 交割地Id
        /// </summary>
        [DisplayHtml(Name = "交割地Id", Align = "center", Width = "80px")]
        public virtual Guid? HandoverPlaceId { get; set; }

        /// <summary>
        /// 交割地名称
        /// </summary>
        [DisplayHtml(Name = "交割地名称", Align = "center", Width = "80px")]
        public virtual string HandoverPlaceName { get; set; }

       /// <summary>
        /// 交割地地址
        /// </summary>
        [DisplayHtml(Name = "交割地地址", Align = "center", Width = "80px")]
        public virtual string HandoverPlaceAddr { get; set; }
        /// <summary>
        /// 始发地
        /// </summary>
        [DisplayHtml(Name = "始发地", Align = "center", Width = "80px", Ignore = true)]
        public virtual string Origin { get; set; } = null;

        /// <summary>
        /// 始发地坐标
        /// </summary>
        [DisplayHtml(Name = "始发地坐标", Align = "center", Width = "80px", Ignore = true)]
        public virtual string OrginCoordinate { get; set; } = null;

        /// <summary>
        /// 目的地
        /// </summary>
        [DisplayHtml(Name = "目的地", Align = "center", Width = "80px", Ignore = true)]
        public virtual string Destination { get; set; } = null;

        /// <summary>
        /// 目的地坐标
        /// </summary>
        [DisplayHtml(Name = "目的地坐标", Align = "center", Width = "80px", Ignore = true)]
        public virtual string DesinationCoordinate { get; set; } = null;

        /// <summary>
        /// 完成数量
        /// </summary>
        [DisplayHtml(Name = "完成数量", Align = "center", Width = "80px", Ignore = true)]
        public virtual decimal? RealAmount { get; set; } = null;

        /// <summary>
        /// 是否需要交割确认
        /// </summary>
        [DisplayHtml(Name = "是否需要交割确认", Align = "center", Width = "80px", Ignore = true)]
        public virtual bool IsHandoverConfirm { get; set; } = false;

        /// <summary>
        /// 计划状态
        /// </summary>
        [DisplayHtml(Name = "计划状态", Align = "center", Width = "80px")]
        public virtual int PlanState { get; set; } = 0;

        /// <summary>
        /// 计划状态
        /// </summary>
        [DisplayHtml(Name = "计划状态", Align = "center", Width = "80px")]
        public virtual string PlanStateStr { get; set; }


        /// <summary>
        /// 创建人机构Id
        /// </summary>
        [DisplayHtml(Name = "创建人机构Id", Align = "center", Width = "80px")]
        public virtual Guid CreateOrgId { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [DisplayHtml(Name = "备注", Align = "center", Width = "80px")]
        public virtual string Remark { get; set; }

        /// <summary>
        /// 业务类型
        /// </summary>
        [DisplayHtml(Name = "业务类型", Align = "center", Width = "80px")]
        public virtual string BusinessTypeStr { get; set; }
        /// <summary>
        /// 对方单位
        /// </summary>
        [DisplayHtml(Name = "对方单位", Align = "center", Width = "80px")]
        public virtual string RelaUnit { get; set; }

        /// <summary>
        /// 是否交割手动上传数据
        /// </summary>
        [DisplayHtml(Name = "是否交割手动上传数据", Align = "center", Width = "80px")]
        public virtual bool IsHandoverUpdata { get; set; }
        #endregion
        #region 导航属性
        /// <summary>
        /// 计划节点集合
        /// </summary>
        public virtual IList<PlanNodesDto> PlanNodes { get; set; }
        #endregion
    }
}
