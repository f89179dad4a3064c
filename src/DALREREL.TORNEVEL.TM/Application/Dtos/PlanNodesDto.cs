/*
 * Describes one node of a plan's route and nests the sub-nodes that belong to it in PlanNodesSubs.
 * The node is identified by plan and route, typed by NodeType and ordered by NodeIndex and
 * OrderNum. It is declared to map onto the PlanNodes entity, and its nested children carry the map
 * that PlanNodesSubDto declares. It holds no logic of its own.
 */
using Abp.Application.Services.Dto;
using Abp.AutoMapper;
using System;
using System.Collections.Generic;
using DALREREL.TORNEVEL.TM.Domain.Entities;

namespace DALREREL.TORNEVEL.TM.Application.Dtos
{
    /// <summary>
    /// AutoMapTo registers a one-way AutoMapper map from this DTO to PlanNodes, matching members by
    /// name; the reverse direction is not declared here. The base EntityDto&lt;Guid&gt; contributes
    /// only Id, so unlike the sub-node DTO this class has no creation audit fields.
    /// </summary>
    [AutoMapTo(typeof(PlanNodes))]
    public class PlanNodesDto:EntityDto<Guid>
    {
        /// <summary>
        /// 计划ID
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "计划Id", Align = "center", Width = "80px")]
        public virtual Guid PlanId { get; set; }

        /// <summary>
        /// 线路ID
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "线路Id", Align = "center", Width = "80px")]
        public virtual Guid PlanRouteId { get; set; }

        /// <summary>
        /// 所属其他线路ID，多个以逗号隔开
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "所属其他线路Id", Align = "center", Width = "80px")]
        public virtual string OtherRouteIds { get; set; }

        /// <summary>
        /// 节点类型0:发货地1:交通节点2:收货地
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "节点类型", Align = "center", Width = "80px")]
        public virtual int NodeType { get; set; }

        /// <summary>
        /// 节点序号（用于出运顺序编号）
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "节点序号", Align = "center", Width = "80px")]
        public virtual int NodeIndex { get; set; }

        /// <summary>
        /// 节点名称
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "节点名称", Align = "center", Width = "80px")]
        public virtual string NodeName { get; set; }

        /// <summary>
        /// 节点状态
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "节点状态", Align = "center", Width = "80px", Ignore = true)]
        public virtual int NodeState { get; set; }

        /// <summary>
        /// 是否交割结点
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "是否交割结点", Align = "center", Width = "80px", Ignore = true)]
        public virtual bool IsHandover { get; set; }

        /// <summary>
        /// 排序号
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "排序号", Align = "center", Width = "80px", Ignore = true)]
        public virtual int OrderNum { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "备注", Align = "center", Width = "80px", Ignore = true)]
        public virtual string Remark { get; set; }


        /// <summary>
        /// Left null unless the caller assigns a list. Each item is a PlanNodesSubDto, whose own
        /// AutoMapTo lets AutoMapper convert the items when PlanNodes has a member of the same
        /// name. OtherRouteIds above, by contrast, is a single comma-separated string rather than a
        /// list.
        /// </summary>
        public virtual IList<PlanNodesSubDto> PlanNodesSubs { get; set; }
    }
}
