/*
 * Serves plan data to authorized callers: a paged list of plans and the node detail of one plan.
 * Both reads start from the plan repository without change tracking and pass through AddQueryWhere
 * with the session and "TM" before their own filters. Get then loads the plan's routes, nodes,
 * sub-nodes and agent rows by plan id and sorts the nodes into a main list and a side list by
 * route type. Repositories come in through the constructor, while the service objects are settable
 * properties.
 */
using Abp.Application.Services;
using Abp.Application.Services.Dto;
using Abp.Auditing;
using Abp.Authorization;
using Abp.Domain.Repositories;
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Linq.Dynamic.Core;
using DALREREL.TORNEVEL.Core.Application;
using DALREREL.TORNEVEL.Core.Extension;
using DALREREL.TORNEVEL.Extension;
using DALREREL.TORNEVEL.Pub.Domain.Entities;
using DALREREL.TORNEVEL.Contract.Domain.Service;
using Newtonsoft.Json;
using Abp.UI;
using DALREREL.TORNEVEL.TM.Application.Dtos;
using DALREREL.TORNEVEL.TM.Domain.Entities;
using DALREREL.TORNEVEL.TM.Domain.Service;
using DALREREL.TORNEVEL.Pub.Domain.Service;


namespace DALREREL.TORNEVEL.TM.Application.Services
{
    [AbpAuthorize]
    public partial class PlanAppService : ApplicationService
    {
        public UserService UserService { get; set; }
        /// <summary>
        /// Set from outside rather than through the constructor; GetAll and Get both read
        /// AbpSession, and GetAll also calls TMPublicService, so these must be set before either
        /// method runs.
        /// </summary>
        public AbpSessionExtension AbpSession { get; set; }
        public TMPublicService TMPublicService { get; set; }
        public DeliveryTypeManage DeliveryTypeManage { get; set; }
        public ConConfirmedValidation ContractValidation{ get; set; }

        private readonly IRepository<Plan, Guid> _planRepository;
        private readonly IRepository<PlanRoute, Guid> _planRouteRepository;
        private readonly IRepository<PlanNodes, Guid> _planNodesRepository;
        private readonly IRepository<PlanNodesSub, Guid> _planNodesSubRepository;
        private readonly IRepository<PlanNodesVVInfo, Guid> _planNodesVVInfoRepository;
        private readonly IRepository<PlanNodesWHAreas, Guid> _planNodesWHAreaRepository;
        private readonly IRepository<PlanNodesAgent, Guid> _planNodesAgentRepository;
        private readonly IRepository<PlanNodesTransData, Guid> _planNodesTransRepository;
        private readonly IRepository<Attachments, Guid> _attrRepository;
        private readonly IRepository<Handover, Guid> _handoverRepository;
        private readonly IRepository<HandoverNodes, Guid> _handoverNodesRepository;

        public PlanAppService(
            IRepository<Plan, Guid> planRepository,
            IRepository<PlanRoute, Guid> planRouteRepository,
            IRepository<PlanNodes, Guid> planNodesRepository,
            IRepository<PlanNodesSub, Guid> planNodesSubRepository,
            IRepository<PlanNodesVVInfo, Guid> planNodesVVInfoRepository,
            IRepository<PlanNodesWHAreas, Guid> planNodesWHAreaRepository,
            IRepository<PlanNodesAgent, Guid> planNodesAgentRepository,
            IRepository<PlanNodesTransData, Guid> planNodesTransRepository,
            IRepository<Attachments, Guid> attrRepository,
            IRepository<Handover, Guid> handoverRepository,
            IRepository<HandoverNodes, Guid> handoverNodesRepository)
        {
            this._planRepository = planRepository;
            this._planRouteRepository = planRouteRepository;
            this._planNodesRepository = planNodesRepository;
            this._planNodesSubRepository = planNodesSubRepository;
            this._planNodesVVInfoRepository = planNodesVVInfoRepository;
            this._planNodesWHAreaRepository = planNodesWHAreaRepository;
            this._planNodesAgentRepository = planNodesAgentRepository;
            this._planNodesTransRepository = planNodesTransRepository;
            this._attrRepository = attrRepository;
            this._handoverRepository = handoverRepository;
            this._handoverNodesRepository = handoverNodesRepository;
        }

        #region 计划信息
        /// <summary>
        /// 获取计划清单
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [DisableAuditing]
        public async Task<PagedResultDto<PlanDto>> GetAll(PlanSearchDto input)
        {
            // Plans with IsHandoverUpdata set to true never appear in the list.
            var query = _planRepository.GetAll().AsNoTracking().Where(x => x.IsHandoverUpdata == false);
            //添加查询条件
            query = query.AddQueryWhere(this.AbpSession, "TM");
            // A ConId left at its default value adds no contract filter.
            if (input.ConId!=default)
                query = query.Where(x=>x.ContractId== input.ConId);
            // BusinessType 1 keeps plans where the session's org is the demander, and 2 keeps
            // those where it is the supplier; any other value adds no side filter.
            if (input.BusinessType == 1)
                query = query.Where(x => x.DemanderOrgId == this.AbpSession.OrgId);
            else if (input.BusinessType == 2)
                query = query.Where(x => x.SuppOrgId == this.AbpSession.OrgId);
            // OrgId matches a plan on either side, supplier or demander.
            if (input.OrgId != default)
                query = query.Where(x => x.SuppOrgId == input.OrgId || x.DemanderOrgId == input.OrgId);
            if (!string.IsNullOrEmpty(input.PlanCode))
                query = query.Where(x => x.PlanCode.Contains(input.PlanCode));

            // The count is taken before sorting and paging, so totalCount is the size of the whole
            // filtered set, not of the returned page.
            var totalCount = await query.CountAsync();
            // Sorting is a string that System.Linq.Dynamic.Core parses into an ordering.
            query = query.OrderBy(input.Sorting);
            // With SkipCount 20 and MaxResultCount 10, rows 21 to 30 of the sorted set are
            // returned.
            query = query.Skip((input).SkipCount).Take(input.MaxResultCount);
            var entities = await query.ToListAsync();
            return new PagedResultDto<PlanDto>(totalCount,entities.Select(item =>
            {
                var dto = new PlanDto();
                dto.Id = item.Id;
                dto.PlanCode = item.PlanCode;
                dto.ContractId = item.ContractId;
                dto.ContractNo = item.ContractNo;
                dto.ProductId = item.ProductId;
                dto.ProductName = item.ProductName;
                dto.PlanAmount = item.PlanAmount;
                dto.Unit = item.Unit;
                dto.RealAmount = item.RealAmount;
                dto.PlanState = item.PlanState;
                dto.PlanStateStr = TMPublicService.GetPlanState(item.PlanState);
                // Type 1 and type 2 get their own labels; every other value, including 0, falls
                // through to the third label.
                dto.BusinessTypeStr = item.BusinessType == 1 ? "采购业务" : item.BusinessType == 2 ? "销售业务" : "调拨业务";
                // For type 1 the related unit is the supplier's name; for every other type it is
                // the demander's name.
                dto.RelaUnit = item.BusinessType == 1 ? item.SuppOrgtName : item.DemanderOrgName;
                dto.CreationTime = item.CreationTime;
                return dto;
            }).ToList());
        }
        #endregion
        #region 计划节点
        /// <summary>
        /// 获取计划详细信息
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public PlanDataDto Get(Guid Id)
        {
            var query = _planRepository.GetAll().AsNoTracking().Where(x => x.Id == Id);
            //添加查询条件
            query = query.AddQueryWhere(this.AbpSession, "TM");
            // Because of the same TM scoping as GetAll, a plan outside the caller's scope comes
            // back as null, just like a missing id.
            var Plan = query.FirstOrDefault();
            // Mapping runs before the null check, so the empty result carries whatever the mapper
            // produces for a null plan.
            var planMap= ObjectMapper.Map<PlanDto>(Plan);
            if (Plan == null)
            {
                // A missing plan yields empty node lists and IsAgent false rather than an error.
                var EmptyData = new PlanDataDto();
                EmptyData.Plan = planMap;
                EmptyData.NodeList = new List<PlanNodeData>();
                EmptyData.SideNodeList = new List<PlanNodeData>();
                EmptyData.IsAgent = false;
                return EmptyData;
            }
            // Each related table is loaded once for the whole plan and then split in memory per
            // node below.
            var RouteList = _planRouteRepository.GetAll().AsNoTracking().Where(x=>x.PlanId==Id).ToList();
            var NodeList = _planNodesRepository.GetAll().AsNoTracking().Where(x => x.PlanId == Id).OrderBy(x=>x.OrderNum).ToList();
            var sublist = _planNodesSubRepository.GetAll().AsNoTracking().Where(x => x.PlanId == Id).OrderBy(x=>x.CreationTime).ToList();
            var sublistDto= ObjectMapper.Map<List<PlanNodesSubDto>>(sublist);
            var AgentList = _planNodesAgentRepository.GetAll().AsNoTracking().Where(x => x.PlanId == Id).ToList();
            //计划节点数据
            List<PlanNodeData> DataList = new List<PlanNodeData>();
            List<PlanNodeData> DataList1 = new List<PlanNodeData>();
            PlanNodeData plan;
            List<PlanNodesSubDto> subNodelist = null;
            // Route type 1 is treated as the main route and type 2 as the side route; only the
            // first route of each type is used.
            var routelist = RouteList.Where(x => x.RouteType == 1).ToList();
            var routelist1 = RouteList.Where(x => x.RouteType == 2).ToList();
            var route1 = routelist.FirstOrDefault();
            var route2 = routelist1.FirstOrDefault();
            //运输节点数据
            foreach (var item in NodeList)
            {
                plan = new PlanNodeData();
                plan.Id = item.Id;
                plan.RouteId = item.PlanRouteId;
                plan.Type = item.NodeType;
                plan.Index = item.NodeIndex;
                plan.Name = item.NodeName;
                plan.State = item.NodeState;
                plan.OrderNum = item.OrderNum;
                plan.IsHandover = item.IsHandover;
                // The start and end flags are compared only with the type-2 route's begin and end
                // node ids, so they stay false when no such route exists.
                plan.isStart = route2 != null && route2.BeginNodeId == item.Id;
                plan.isEnd = route2 != null && route2.EndNodeId == item.Id;
                //计划子节点数据
                subNodelist = sublistDto.Where(x => x.NodeId == item.Id).OrderBy(x=>x.CreationTime).ToList();
                if (subNodelist.Count > 0)
                {
                    // For node type 2, the distinct TransType values are joined with commas, so
                    // sub-nodes with 1, 1 and 3 give "1,3". For node type 3, the WHType of the
                    // earliest sub-node is used. Nodes without sub-nodes keep the default SubType.
                    plan.SubType = item.NodeType == 2 ? String.Join(',', subNodelist.Select(x => x.TransType).Distinct().ToArray()) : item.NodeType == 3 ? subNodelist[0].WHType.ToString() : "";
                }
                // Data is always set, so a node with no sub-nodes carries an empty list rather
                // than null.
                plan.Data = subNodelist;
                // Nodes keep their OrderNum order inside each list. A node whose route id matches
                // neither chosen route is dropped from both lists.
                if (route1 != null && item.PlanRouteId == route1.Id)
                {
                    DataList.Add(plan);
                }
                else if (route2 != null && item.PlanRouteId == route2.Id)
                {
                    DataList1.Add(plan);
                }
            }
            var PlanData = new PlanDataDto();
            PlanData.Plan = planMap;
            PlanData.NodeList = DataList;
            PlanData.SideNodeList = DataList1;
            // IsAgent is true as soon as the plan has at least one agent row.
            PlanData.IsAgent = AgentList.Count > 0;
            return PlanData;
        }
        #endregion
    }
}
