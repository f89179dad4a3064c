/*
 * Carries one plan together with its nodes split into three lists: main nodes, side-loading nodes
 * and section nodes, plus an agent flag. ABP input validation is turned off on the container. Each
 * list element describes one node's route, position, state and click flags, and carries its
 * sub-node rows.
 */
using System;
using System.Collections.Generic;

namespace DALREREL.TORNEVEL.TM.Application.Dtos
{
    [Abp.Runtime.Validation.DisableValidation]
    public class PlanDataDto
    {
        public PlanDto Plan { get; set; }
        public List<PlanNodeData> NodeList { get; set; }

        //存数侧装节点
        public List<PlanNodeData> SideNodeList { get; set; }
        public bool IsAgent { get; set; }

        //区段
        public List<PlanNodeData> SectionNodeList { get; set; }
    }
    /// <summary>
    /// One element type shared by all three node lists of PlanDataDto, so which list a node sits
    /// in, not its type, tells its role.
    /// </summary>
    public class PlanNodeData
    {
        public Guid Id { get; set; }
        public Guid? EndId { get; set; }
        //每个节点有两个状态 Type=1(主节点开始，主节点结束)(findie节点) Type=3(支线开始，支线结束)

        public Guid RouteId { get; set; }
        //1 主线 2支线
        public int RouteType { get; set; }
        public int Type { get; set; }

        public int Index { get; set; }
        public string Name { get; set; }
        //1 未开始 2 进行中 3已完成
        public int State { get; set; }

        /// <summary>
        /// 节点类型
        /// </summary>
        public string SubType { get; set; }

        //是否可点击
        public bool IsEdit { get; set; }
        /// <summary>
        /// 交割节点是否可点击  交割节点可以弹出 无运输任务编辑侧装节点分区数据
        /// </summary>
        public bool IsHandover { get; set; }

        public bool isStart { get; set; }

        public bool isEnd { get; set; }

        public int OrderNum { get; set; }
        /// <summary>
        /// 同类型子节点
        /// </summary>
        public List<Guid> NodeIdList { get; set; }
        public List<PlanNodesSubDto> Data { get; set; }
        public List<PlanNodesSubDto> TransData { get; set; }
    }
}
