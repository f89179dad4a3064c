/*
 * Query input for the records of one plan node: plan and node ids, node type and the upstream node
 * that handed samples over, plus a keyword and a sample date range. Its Guid ids aren't nullable,
 * so an omitted id arrives as Guid.Empty.
 */
using System;
using DALREREL.TORNEVEL.Core.Dto;
using DALREREL.TORNEVEL.TM.Domain.Entities;

namespace DALREREL.TORNEVEL.SI.Application.Dtos
{
    /// <summary>
    /// PlanSubDto的DTO
    /// </summary>
    public class PlanSubInputDto : RequestQueryBaseDto
    {
        public Guid PlanId { get; set; }
        public Guid TransNodeId { get; set; }
        public int NodesType { get; set; }
        /// <summary>
        /// 样品移交的节点ID，用于对接前置节点
        /// </summary>
        public Guid RecSendNodeId { get; set; }


        /// <summary>
        /// 查询关键字
        /// </summary>
        public string Keyword { get; set; }
        /// <summary>
        /// 样品开始时间
        /// </summary>
        public DateTime? StartDatetime { get; set; }
        /// <summary>
        /// 样品结束时间
        /// </summary>
        public DateTime? EndDatetime { get; set; }

    }
}
