using System;

namespace DALREREL.TORNEVEL.TM.Application.Dtos
{
    /// <summary>
    /// 运输路段（可交接结点）
    /// </summary>
    public class TransportSectionDto
    {
        /// <summary>
        ///  结点类型
        /// </summary>
        public int NodeType { get; set; }
        /// <summary>
        /// 结态支撑点id
        /// </summary>
        public Guid? ValueNodeId { get; set; }
        /// <summary>
        /// 结点细分id
        /// </summary>
        public Guid? ValueNodeSubId { get; set; }
        /// <summary>
        /// 上/下结点id
        /// </summary>
        public Guid? UpAndLowNodeId { get; set; }
        /// <summary>
        /// 上/下结点细分id
        /// </summary>
        public Guid? UpAndLowNodeSubId { get; set; }
        /// <summary>
        /// 路线规划id
        /// </summary>
        public Guid? PlanRouterId { get; set; }
        /// <summary>
        /// 是否交接点
        /// </summary>
        public bool IsHandover { get; set; }
        /// <summary>
        /// 路段名称
        /// </summary>
        public string SectionName { get; set; }
        /// <summary>
        /// 起始结点名称(上结点名称)
        /// </summary>
        public string BeginNodeName { get; set; }
        /// <summary>
        /// 结束结点名称(下结点名称)
        /// </summary>
        public string EndNodeName { get; set; }
        /// <summary>
        /// 交接结点
        /// </summary>
        public PlanNodesDto TransNodes { get; set; }
    }
}
