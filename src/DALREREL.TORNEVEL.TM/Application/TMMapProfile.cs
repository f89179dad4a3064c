/*
 * AutoMapper profile for the TM module. Plan, node and sub-node entities map only toward their
 * DTOs here. PlanNodesVVInfo, warehouse areas, agents, transfer data, handovers, handover nodes
 * and their transfer data, and marking tasks map both ways.
 */
using AutoMapper;
using DALREREL.TORNEVEL.TM.Application.Dtos;
using DALREREL.TORNEVEL.TM.Domain.Entities;

namespace DALREREL.TORNEVEL.TM.Application
{
    /// <summary>
    /// TM实体与Dto映射
    /// </summary>
    public class TMMapProfile : Profile
    {
        public TMMapProfile()
        {
            //PlanDto、PlanNodesDto、PlanNodesSubDto 到实体的映射由 AutoMapTo 特性提供
            CreateMap<Plan, PlanDto>();
            CreateMap<PlanNodes, PlanNodesDto>();
            CreateMap<PlanNodesSub, PlanNodesSubDto>();

            CreateMap<PlanNodesVVInfo, PlanNodesVVInfoDto>();
            CreateMap<PlanNodesVVInfoDto, PlanNodesVVInfo>();
            // History rows map only to their DTO; this profile declares no map from
            // PlanNodesVVInfoHisDto back to the entity.
            CreateMap<PlanNodesVVInfoHis, PlanNodesVVInfoHisDto>();
            CreateMap<PlanNodesWHAreas, PlanNodesWHAreasDto>();
            CreateMap<PlanNodesWHAreasDto, PlanNodesWHAreas>();
            CreateMap<PlanNodesAgent, PlanNodesAgentDto>();
            CreateMap<PlanNodesAgentDto, PlanNodesAgent>();
            CreateMap<PlanNodesTransData, PlanNodesTransDataDto>();
            CreateMap<PlanNodesTransDataDto, PlanNodesTransData>();

            CreateMap<Handover, HandoverDto>();
            CreateMap<HandoverDto, Handover>();
            CreateMap<HandoverNodes, HandoverNodesDto>();
            CreateMap<HandoverNodesDto, HandoverNodes>();
            CreateMap<HandoverNodesTransData, HandoverNodesTransDataDto>();
            CreateMap<HandoverNodesTransDataDto, HandoverNodesTransData>();

            CreateMap<MarkingTask, MarkingTaskDto>();
            CreateMap<MarkingTaskDto, MarkingTask>();
        }
    }
}
