/*
 * Records, cancels and lists marking tasks owned by the current user. Create maps the incoming DTO
 * to an entity, inserts it and maps the stored entity back. CancelTask permanently removes a task
 * only when the caller created it. GetList pages the caller's tasks, then loads the related plans,
 * nodes, sub-nodes and agents with one query per repository, using ids gathered from that page. It
 * then joins them in memory into AgentTaskDto rows.
 */
using Abp.Application.Services.Dto;
using Abp.Application.Services;
using Abp.AutoMapper;
using System;
using Abp.Domain.Repositories;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using DALREREL.TORNEVEL.TM.Domain.Entities;
using DALREREL.TORNEVEL.Core.Application;
using DALREREL.TORNEVEL.TM.Application.Dtos;
using Abp.Domain.Entities;
using Abp.Auditing;
using Abp.Authorization;
using DALREREL.TORNEVEL.Core.Dto;

namespace DALREREL.TORNEVEL.TM.Application.Services
{
    /// <summary>
    /// With no permission name given, ABP only requires an authenticated user, and this applies to
    /// every public method.
    /// </summary>
    [AbpAuthorize]
    public class MarkingTaskAppService : ApplicationService
    {
        private readonly IRepository<MarkingTask, Guid> _markTaskRepoistory;
        private readonly IRepository<Plan, Guid> _planRepoistory;
        private readonly IRepository<PlanNodes, Guid> _nodesRepoistory;
        private readonly IRepository<PlanNodesSub, Guid> _subRepoistory;
        private readonly IRepository<PlanNodesAgent, Guid> _agentRepoistory;
        /// <summary>
        /// Property-injected; CancelTask and GetList read the caller's UserId from it, so it must
        /// be set before they run.
        /// </summary>
        public UserService UserService { get; set; }
        public MarkingTaskAppService(IRepository<MarkingTask, Guid> markTaskRepoistory, IRepository<Plan, Guid> planRepoistory,
            IRepository<PlanNodes, Guid> nodesRepoistory, IRepository<PlanNodesSub, Guid> subRepoistory, IRepository<PlanNodesAgent, Guid> agentRepoistory)
        {
            _markTaskRepoistory = markTaskRepoistory;
            _planRepoistory = planRepoistory;
            _nodesRepoistory = nodesRepoistory;
            _subRepoistory = subRepoistory;
            _agentRepoistory = agentRepoistory;
        }
        public async Task<MarkingTaskDto> Create(MarkingTaskDto input)
        {
            var entity = this.ObjectMapper.Map<MarkingTask>(input);
            entity = await _markTaskRepoistory.InsertAsync(entity);
            return this.ObjectMapper.Map<MarkingTaskDto>(entity);
        }
        [Microsoft.AspNetCore.Mvc.HttpPost]
        public async Task<bool> CancelTask(EntityDto<Guid> input)
        {
            var userId = UserService.UserId;
            // The creator filter limits the delete to the caller's own task; an unknown or foreign
            // id deletes nothing, yet the method still returns true.
            _markTaskRepoistory.HardDelete(x => x.Id == input.Id && x.CreatorUserId == userId);
            // Flushes the delete within the current unit of work before returning.
            await CurrentUnitOfWork.SaveChangesAsync();
            return true;
        }
        [DisableAuditing]
        public PagedResultDto<AgentTaskDto> GetList(RequestQueryBaseDto input)
        {
            var query = _markTaskRepoistory.GetAll().AsNoTracking().Where(x => x.CreatorUserId == UserService.UserId);
            // Counted before paging, so the total covers all of the caller's tasks, not just the
            // returned page.
            var totalCount = query.Count();
            // The Dynamic LINQ overload parses the Sorting string, for example "CreationTime
            // desc", into an ordering expression.
            query = query.OrderBy(input.Sorting);
            query = query.Skip(input.SkipCount).Take(input.MaxResultCount);
            var list = query.ToList();
            var planIds = list.Select(x => x.PlanId).Distinct().ToList();
            var plans = _planRepoistory.GetAll().AsNoTracking().Where(x => planIds.Contains(x.Id)).ToList();
            var nodesId = list.Select(x => x.NodeId).Distinct().ToList();
            var nodes = _nodesRepoistory.GetAll().AsNoTracking().Where(x => nodesId.Contains(x.Id)).ToList();
            // NodeSubId, BeginSubId and EndSubId are merged into one id list so a single query
            // fetches every sub-node the page refers to; repeated ids do no harm in Contains.
            var nodesubIds = list.Where(x => x.NodeSubId != null).Select(x => x.NodeSubId).Distinct().ToList();
            var subIds = list.Where(x => x.BeginSubId != null).Select(x => x.BeginSubId.Value).Distinct().ToList();
            var subIds1 = list.Where(x => x.EndSubId != null).Select(x => x.EndSubId.Value).Distinct().ToList();
            nodesubIds.AddRange(subIds);
            nodesubIds.AddRange(subIds1);
            var subs = _subRepoistory.GetAll().AsNoTracking().Where(x => nodesubIds.Contains(x.Id)).ToList();
            var agentIds = list.Select(x => x.AgentId).ToList();
            var agents = _agentRepoistory.GetAll().AsNoTracking().Where(x => agentIds.Contains(x.Id)).ToList();
            var items = new List<AgentTaskDto>();
            foreach (var item in list)
            {
                // Lookups scan the small per-page lists loaded above instead of querying once per
                // task.
                var plan =plans.Where(x=>x.Id==item.PlanId).FirstOrDefault();
                var node = nodes.Where(x => x.Id == item.NodeId).FirstOrDefault();
                var agent = agents.Where(x => x.Id == item.AgentId).FirstOrDefault();
                var relaUnit = string.Empty;
                // For plans of type 2 the related unit is the name of the plan's creating
                // organization, read from the user service cache.
                if (plan.PlanType == 2)
                {
                    relaUnit = UserService.GetOrganizationFromCache((Guid)plan.CreateOrgId).OrgName;
                }
                else
                {
                    // Otherwise BusinessType 2 selects the supplier name and any other value
                    // selects the demander name.
                    relaUnit = plan.BusinessType == 2 ? plan.SuppOrgtName : plan.DemanderOrgName;
                    if (item.BusinessTypes == "3")//暂估单
                    {
                        // Business type "3" swaps that choice, so a plan with BusinessType 2 shows
                        // the demander name instead of the supplier name.
                        relaUnit = plan.BusinessType == 2 ? plan.DemanderOrgName : plan.SuppOrgtName;
                    }
                }
                // Start and end names stay null when the task has no matching begin or end
                // sub-node.
                var sub = subs.Where(x => x.Id == item.BeginSubId).FirstOrDefault();
                var sub1 = subs.Where(x => x.Id == item.EndSubId).FirstOrDefault();
                items.Add(new AgentTaskDto
                {
                    Id = item.AgentId,
                    MarkingId = item.Id,
                    PlanId = item.PlanId,
                    NodeId = item.NodeId,
                    NodeSubId = item.NodeSubId,
                    PlanCode = plan.PlanCode,
                    BeginSubId = item.BeginSubId,
                    EndSubId = item.EndSubId,
                    routeType = item.RouteType,
                    ContractNo = plan.ContractNo,
                    HandoverType = plan.HandoverType,
                    NodeName = node.NodeName,
                    NodeType = node.NodeType,
                    ProductName = plan.ProductName,
                    PlanAmount = plan.PlanAmount,
                    StartName = sub != null ? sub.SubName : null,
                    EndName = sub1 != null ? sub1.SubName : null,
                    AgentType = agent.AgentType,
                    RelaUnit = relaUnit,
                    BusinessTypes = item.BusinessTypes,
                    BusinessContent = agent.BusinessContent,
                    CreationTime = item.CreationTime,
                    AgentState = agent.AgentState,
                    IsMarkingTask = true
                });
            }
            // TotalCount is the unpaged count, while Items holds only the rows of the requested
            // page.
            return new PagedResultDto<AgentTaskDto>()
            {
                TotalCount = totalCount,
                Items = items
            };
        }
    }
}
