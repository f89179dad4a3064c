/*
 * Flat view of one plan node: its id, owning plan, name, type and balance flag, with transmit type
 * and assay mode as plain ints. It has no base class, so it carries no paging fields.
 */
using System;
using DALREREL.TORNEVEL.Core.Dto;
using DALREREL.TORNEVEL.TM.Domain.Entities;

namespace DALREREL.TORNEVEL.SI.Application.Dtos
{
    /// <summary>
    /// PlanNodesTransDataDto的DTO
    /// </summary>
    public class PlanNodeDto
    {
        /// <summary>
        /// 计划节点ID
        /// </summary>
        public Guid Id { get; set; }
        public Guid PlanId { get; set; }
        public string NewId { get; set; }
        public string NodeName { get; set; }
        public int NodeType { get; set; }
        public bool IsBalance { get; set; }

        /// <summary>
        /// 递送类型
        /// </summary>
        public int TransmitType { get; set; }

        /// <summary>
        /// 录入类型
        /// </summary>
        public int AssayMode { get; set; }
    }
}
