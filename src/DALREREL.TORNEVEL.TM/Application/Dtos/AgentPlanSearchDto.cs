using DALREREL.TORNEVEL.Core.Dto;
using System;

namespace DALREREL.TORNEVEL.TM.Application.Dtos
{
    /// <summary>
    /// Search filter for transport-agent plans. The Guid members are not nullable, so an omitted
    /// value arrives as Guid.Empty rather than null; only AgentState can tell "not given" apart
    /// from a real value.
    /// </summary>
    public class AgentPlanSearchDto : RequestQueryBaseDto
    {
        /// <summary>
        /// 计划Id
        /// </summary>
        public System.Guid PlanId { get; set; }
        public System.Guid NodeSubId { get; set; }
        public bool IsFirstNode { get; set; }
        /// <summary>
        /// 计划编号
        /// </summary>
        public System.String PlanCode { get; set; }

        //合同
        public System.Guid ConId { get; set; }
        /// <summary>
        /// 交易机构
        /// </summary>
        public System.Guid OrgId { get; set; }

        /// <summary>
        /// 运输代理状态
        /// </summary>
        public int? AgentState { get; set; }
        /// <summary>
        /// 业务类型
        /// "1025001":"电费",
        //"1025002":"钢材",
        //"1025003":"红砖",
        //"1025004":"金钩豆",
        //"1025005":"电脑配件"
        /// </summary>
        public string BusinessTypes { get; set; }

        /// <summary>
        /// 运输代理的UserId
        /// </summary>
        public long AgentUserId { get; set; }
        /// <summary>
        /// 运输代理搜索的类型
        /// 1,任务派单 2,在途 3，已完成
        /// </summary>
        public int SearchType { get; set; }
    }
}
