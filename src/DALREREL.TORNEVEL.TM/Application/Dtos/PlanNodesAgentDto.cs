/*
 * Carries one agency assignment for a plan sub-node: the plan, node and sub-node it belongs to
 * with their codes and names, the business type and content, the agency mode as a number plus its
 * text, the agent organisation and agent person with phone, a state and a remark. It holds data
 * only, and none of its properties computes or checks anything. Any link between a numeric field
 * and its text twin, such as AgentType and AgentTypeStr, is therefore kept by whoever fills the
 * object. Every property but the last carries a DisplayHtml attribute with a Chinese label, center
 * alignment and an 80px width.
 */
using System;
using Abp.Application.Services.Dto;

namespace DALREREL.TORNEVEL.TM.Application.Dtos
{
    /// <summary>
    /// Deriving from ABP's CreationAuditedEntityDto&lt;Guid&gt; adds a Guid Id, CreationTime and
    /// CreatorUserId to the fields below. Unlike PlanNodesDto and PlanNodesSubDto, it declares no
    /// AutoMapTo, so this class registers no mapping to an entity. PlanId, NodeId and NodeSubId are
    /// non-nullable Guids and read as Guid.Empty when never set, while AgentOrgId and AgentUserId
    /// stay null until assigned.
    /// </summary>
    public class PlanNodesAgentDto : CreationAuditedEntityDto<Guid>
    {
        /// <summary>
        /// 计划Id
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "计划Id", Align = "center", Width = "80px")]
        public virtual Guid PlanId { get; set; }

        /// <summary>
        /// 计划编码
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "计划编码", Align = "center", Width = "80px")]
        public virtual string PlanCode { get; set; }

        /// <summary>
        /// 计划节点Id
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "计划节点Id", Align = "center", Width = "80px")]
        public virtual Guid NodeId { get; set; }

        /// <summary>
        /// 计划节点名称
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "计划节点名称", Align = "center", Width = "80px")]
        public virtual string NodeName { get; set; }

        /// <summary>
        /// 计划子节点Id
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "计划子节点Id", Align = "center", Width = "80px")]
        public virtual Guid NodeSubId { get; set; }

        /// <summary>
        /// 计划子节点名称
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "计划子节点名称", Align = "center", Width = "80px")]
        public virtual string SubName { get; set; }

        /// <summary>
        /// 业务类型
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "业务类型", Align = "center", Width = "80px")]
        public virtual string BusinessTypes { get; set; }

        /// <summary>
        /// 业务内容
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "业务内容", Align = "center", Width = "80px")]
        public virtual string BusinessContent { get; set; }

        /// <summary>
        /// 代理方式
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "代理方式", Align = "center", Width = "80px")]
        public virtual int AgentType { get; set; }

        /// <summary>
        /// 代理方式说明
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "代理方式说明", Align = "center", Width = "80px")]
        public virtual string AgentTypeStr { get; set; }

        /// <summary>
        /// 货代机构Id
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "货代机构Id", Align = "center", Width = "80px")]
        public virtual Guid? AgentOrgId { get; set; }

        /// <summary>
        /// 货代机构名称
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "货代机构名称", Align = "center", Width = "80px")]
        public virtual string AgentOrgName { get; set; }

        /// <summary>
        /// 货代人员Id
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "货代人员Id", Align = "center", Width = "80px")]
        public virtual long? AgentUserId { get; set; }

        /// <summary>
        /// 货代人员姓名
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "货代人员姓名", Align = "center", Width = "80px")]
        public virtual string AgentUserName { get; set; }

        /// <summary>
        /// 货代人员电话
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "货代人员电话", Align = "center", Width = "80px")]
        public virtual string AgentUserTel { get; set; }

        /// <summary>
        /// 状态Y:通过N:不通过S:暂存
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "状态", Align = "center", Width = "80px")]
        public virtual int AgentState { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [DataAnnotations.DisplayHtml(Name = "备注", Align = "center", Width = "80px")]
        public virtual string Remark { get; set; }

        /// <summary>
        /// A string holder for agent user identity that sits beside the single long? AgentUserId.
        /// It is the only property here without a DisplayHtml attribute. Nothing in this class ties
        /// its contents to AgentUserId, so the two are kept in step only by the code that writes
        /// them.
        /// </summary>
        public virtual string AgentUserIds { get; set; }
    }
}
