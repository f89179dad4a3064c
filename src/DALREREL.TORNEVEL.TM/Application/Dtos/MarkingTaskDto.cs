using Abp.Application.Services.Dto;
using System;
using System.ComponentModel.DataAnnotations;

namespace DALREREL.TORNEVEL.TM.Application.Dtos
{
    /// <summary>
    /// NodeSubId is not nullable, so the case described below where a node has no sub-node Id
    /// arrives as Guid.Empty. Only BeginSubId and EndSubId can be null. BusinessTypes is a string
    /// code, unlike the int BusinessType on PlanDto.
    /// </summary>
    public class MarkingTaskDto : EntityDto<Guid>
    {
        /// <summary>
        /// 代理实体Id
        /// </summary>
        public Guid AgentId { get; set; }

        /// <summary>
        /// 计划ID
        /// </summary>
        public Guid PlanId { get; set; }
        /// <summary>
        /// 编组的节点
        /// 起始站
        /// 站台上方
        /// </summary>
        public Guid NodeId { get; set; }
        /// <summary>
        /// 编组的节点的子节点Id
        /// 起始站    装货站台有Id,站台上方没有
        /// 站台上方  没有Id
        /// </summary>
        public Guid NodeSubId { get; set; }

        /// <summary>
        /// 站台
        /// </summary>
        public Guid? BeginSubId { get; set; }

        /// <summary>
        /// 仓库
        /// </summary>
        public Guid? EndSubId { get; set; }

        /// <summary>
        /// 业务类型
        /// "1025001":"电费",
        //"1025002":"钢材",
        //"1025003":"红砖",
        //"1025004":"金钩豆",
        //"1025005":"电脑配件"
        /// </summary>
        public string BusinessTypes { get; set; }

        //1 日常计划
        //2 归集计划
        //3 抢运计划
        //4 钢材归集计划

        /// <summary>
        /// 线路类型
        /// </summary>
        public int RouteType { get; set; }

    }
}
