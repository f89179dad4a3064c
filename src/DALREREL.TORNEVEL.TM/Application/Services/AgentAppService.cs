/*
 * Backs agent tasks on plans. Plan-department users list, create and delete agent rows
 * (PlanNodesAgent) for a plan's nodes and sub-nodes. Agents list the plans and tasks assigned to
 * them, receive them, and update sub-nodes they hold. Create splits comma-separated business types
 * and user ids into one row per user and type, rejects requests that clash with rows already on
 * the same sub-node, and sends a message when the plan's PlanState is 1. The list methods load the
 * current user's agent rows and join them to plans, nodes and sub-nodes, largely in memory. From
 * node order on the plan route they derive the related unit and each task's begin and end
 * sub-nodes.
 */
using Abp.Application.Services;
using Abp.Application.Services.Dto;
using Abp.Auditing;
using Abp.Authorization;
using Abp.AutoMapper;
using Abp.Dapper.Repositories;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using Abp.Runtime.Caching;
using AutoMapper;
using Dapper;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Internal;
using Microsoft.EntityFrameworkCore.Query;
using Microsoft.EntityFrameworkCore.Query.Internal;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using DALREREL.TORNEVEL.Core.Application;
using DALREREL.TORNEVEL.Core.Extension;
using DALREREL.TORNEVEL.Pub.Domain.Service;
using DALREREL.TORNEVEL.TM.Application.Dtos;
using DALREREL.TORNEVEL.TM.Domain.Entities;
using DALREREL.TORNEVEL.TM.Domain.Service;

namespace DALREREL.TORNEVEL.TM.Application.Services
{
    /// <summary>
    /// Every method needs an authenticated caller. The per-user filters below read the current user
    /// id, either from UserService.UserId or from AbpSession.UserId.
    /// </summary>
    [AbpAuthorize]
    public class AgentAppService : ApplicationService
    {
        /// <summary>
        /// One repository per plan entity. Only the plan, node, sub-node, agent, trans-data,
        /// handover-node and marking-task repositories are read or written by the methods below.
        /// </summary>
        private readonly IRepository<Plan, Guid> _planRepoistory;
        private readonly IRepository<PlanNodes, Guid> _nodesRepoistory;
        private readonly IRepository<PlanNodesSub, Guid> _subRepoistory;
        private readonly IRepository<PlanNodesAgent, Guid> _agentRepoistory;
        private readonly IRepository<PlanNodesWHAreas, Guid> _nodeAreaRepoistory;
        private readonly IRepository<PlanNodesVVInfo, Guid> _nodeVVRepoistory;
        private readonly IRepository<PlanNodesTransData, Guid> _transDataRepoistory;
        private readonly IDapperRepository<Plan, Guid> _dapperRepoistory;
        private readonly IRepository<HandoverNodes, Guid> _handoverNodesRepository;
        private readonly IRepository<MarkingTask, Guid> _markingTaskRepoistory;
        /// <summary>
        /// These public settable properties are filled by the dependency container through property
        /// injection, not through the constructor. They stay null if the service is built any other
        /// way.
        /// </summary>
        public UserService UserService { get; set; }
        public TMPublicService TMPublicService { get; set; }
        /// <summary>
        /// This declaration hides the base ApplicationService session with an AbpSessionExtension
        /// of its own. GetAgentPlanInfo, UpdatePlanByNodeAsync and AgentReceive take the user id
        /// from it, while the list methods take it from UserService.UserId.
        /// </summary>
        public AbpSessionExtension AbpSession { get; set; }
        public DeliveryTypeManage DeliveryTypeManage { get; set; }

        /// <summary>
        /// Receives the repositories by constructor injection. The parameter order differs from the
        /// field order, so each one is assigned by name.
        /// </summary>
        public AgentAppService(IRepository<Plan, Guid> planRepoistory,
            IRepository<PlanNodes, Guid> nodesRepoistory,
            IRepository<PlanNodesSub, Guid> subRepoistory,
            IRepository<PlanNodesAgent, Guid> agentRepoistory,
            IRepository<PlanNodesWHAreas, Guid> nodeAreaRepoistory,
            IRepository<PlanNodesVVInfo, Guid> nodeVVRepoistory,
            IRepository<PlanNodesTransData, Guid> transDataRepoistory,
             IRepository<MarkingTask, Guid> markingTaskRepoistory,
            IRepository<HandoverNodes, Guid> handoverNodesRepository,
            IDapperRepository<Plan, Guid> dapperRepoistory)
        {
            _planRepoistory = planRepoistory;
            _nodesRepoistory = nodesRepoistory;
            _subRepoistory = subRepoistory;
            _agentRepoistory = agentRepoistory;
            _nodeAreaRepoistory = nodeAreaRepoistory;
            _nodeVVRepoistory = nodeVVRepoistory;
            _transDataRepoistory = transDataRepoistory;
            _dapperRepoistory = dapperRepoistory;
            _markingTaskRepoistory = markingTaskRepoistory;
            _handoverNodesRepository = handoverNodesRepository;
        }

        #region 业务代理列表
        /// <summary>
        /// 获取指定节点的代理环节列表(计划部门才有调用)
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [DisableAuditing]
        public ListResultDto<PlanNodesAgentDto> GetPlanAgentList(AgentPlanSearchDto input)
        {
            // Starts from all agent rows of the plan with their node included, because both the
            // ordering and GetNodeName read PlanNode.
            var agentQuery = _agentRepoistory.GetAll().AsNoTracking().Include(x => x.PlanNode).Where(x => x.PlanId == input.PlanId);
            if (!string.IsNullOrEmpty(input.BusinessTypes))
            {
                // "0" keeps every type except "3". Any other value keeps rows whose BusinessTypes
                // contains it as a substring, so "1" matches both "1-1" and "1-2", and "4-3"
                // matches only itself.
                if (input.BusinessTypes == "0")
                {
                    agentQuery = agentQuery.Where(x => x.BusinessTypes != "3");
                }
                else
                {
                    agentQuery = agentQuery.Where(x => x.BusinessTypes.Contains(input.BusinessTypes));
                }
            }
            //是否首个环节 多用于选择首个环节的代理节点
            if (input.IsFirstNode == true)
            {
                // The first node of the plan is the one with NodeType 1. The query is narrowed to
                // agent rows on that node.
                var firstNode = _nodesRepoistory.GetAll().AsNoTracking().Where(x => x.PlanId == input.PlanId && x.NodeType == 1).ToList().FirstOrDefault();
                agentQuery = agentQuery.Where(x => x.NodeId == firstNode.Id);
            }

            // An empty Guid means the caller gave no sub-node, so no sub-node filter is applied.
            if (input.NodeSubId != new Guid())
            {
                agentQuery = agentQuery.Where(x => x.NodeSubId == input.NodeSubId);
            }
            // Sorting by node order first and then by the type code keeps the rows of one node
            // together, in code order: "1-1" before "2-2" before "4-1".
            agentQuery = agentQuery.OrderBy(x => x.PlanNode.OrderNum).ThenBy(x => x.BusinessTypes);
            // All sub-nodes of the plan are loaded once, with their node, and handed to
            // GetNodeName for every row. This avoids a query per row and supplies the NodeIndex
            // used in transport names.
            List<PlanNodesSub> subList = _subRepoistory.GetAll().AsNoTracking().Include(x => x.PlanNode).Where(x => x.PlanId == input.PlanId).ToList();
            // The projection runs in memory after ToList. AgentType 1 and 2 get their own labels,
            // and every other value, not only 3, gets the internal-staff label.
            List<PlanNodesAgentDto> agentList = agentQuery.ToList().Select(item =>
            {
                return new PlanNodesAgentDto
                {
                    Id = item.Id,
                    PlanId = item.PlanId,
                    NodeSubId = item.NodeSubId,
                    NodeName = GetNodeName(item.PlanNode, item.NodeSubId, subList),
                    BusinessContent = item.BusinessContent,
                    AgentTypeStr = item.AgentType == 1 ? "平台官方" : item.AgentType == 2 ? "外部机构" : "内部人员",
                    AgentUserName = item.AgentUserName,
                    AgentUserTel = item.AgentUserTel,
                    CreationTime = item.CreationTime,
                    AgentState = item.AgentState
                };
            }).ToList();
            return new ListResultDto<PlanNodesAgentDto>(agentList);
        }

        /// <summary>
        /// Builds a display name. A NodeType 2 node takes the sub-node whose id equals nodeSubId
        /// and shows the sub's node index and sub name, for example index 2 and sub name S give
        /// "运输2：S". Any other node type shows its own NodeName. A type-2 node with no matching
        /// sub-node yields an empty string.
        /// </summary>
        private string GetNodeName(PlanNodes node, Guid nodeSubId, List<PlanNodesSub> subList)
        {
            string nodeName = "";
            if (node.NodeType == 2)//运输节点取运输名称
            {
                PlanNodesSub sub = subList.Where(x => x.Id == nodeSubId).ToList().FirstOrDefault();
                if (sub != null)//找单环节
                {
                    nodeName = $"运输{sub.PlanNode.NodeIndex}：{sub.SubName}";
                }
            }
            else
            {
                nodeName = node.NodeName;
            }
            return nodeName;
        }

        /// <summary>
        /// 新增代理事项
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [UnitOfWork]
        public async Task<int> Create(PlanNodesAgentDto input)
        {
            string[] businessTypeArr = input.BusinessTypes.Split(',');
            string[] businessContentArr = input.BusinessContent.Split(',');
            //不允许跨分公司设置代理环节
            List<PlanNodesAgent> existList = _agentRepoistory.GetAll().AsNoTracking().Where(x => x.PlanId == input.PlanId && x.NodeSubId == input.NodeSubId).ToList();
            if (existList.Count > 0)
            {
                var mixed = false;
                List<PlanNodesAgent> curTypeExistList = null;
                // For each requested type that already has rows, a different AgentType is a
                // conflict. When both are AgentType 3, a conflict needs an overlapping user id.
                // For any other AgentType, any existing row of that type is a conflict. Example:
                // existing row "1-1", AgentType 3, user 7. A request "1-1,1-2" for users "8"
                // passes, while users "7,8" returns 0.
                foreach (string businessType in businessTypeArr)
                {
                    curTypeExistList = existList.Where(x => x.BusinessTypes == businessType).ToList();
                    if (curTypeExistList.Count > 0)
                    {
                        // Only the first existing row's AgentType is compared, so every row of one
                        // type on a sub-node is treated as sharing the same agent type.
                        if (curTypeExistList[0].AgentType != input.AgentType)
                        {
                            mixed = true;
                            break;
                        }
                        if (input.AgentType == 3)//内部人员
                        {
                            // User ids are compared as strings. The stored id 7 becomes "7", so an
                            // input "07" or " 7" does not count as an overlap.
                            if (curTypeExistList.Select(x => x.AgentUserId.ToString()).ToList().Intersect(input.AgentUserIds.Split(',').ToList()).Count() > 0)
                            {
                                mixed = true;
                                break;
                            }
                        }
                        else
                        {
                            mixed = true;
                            break;
                        }
                    }
                }
                if (mixed)
                {
                    // 0 tells the caller nothing was added. All checks run before any insert, so
                    // nothing has been written at this point.
                    return 0;
                }
            }
            // The plan is read without tracking. Here it is used for PlanState and as an argument
            // to SendMessage.
            var plan = _planRepoistory.GetAll().AsNoTracking().Where(x => x.Id.Equals(input.PlanId)).ToList().FirstOrDefault();
            //新增
            if (input.AgentType == 3)//内部人员
            {
                // The three arrays are read by position: the nth id goes with the nth name and the
                // nth tel. Fewer names or tels than ids makes the indexer throw partway through,
                // after some rows were inserted.
                string[] agentUserIdArr = input.AgentUserIds.Split(',');
                string[] agentUserNameArr = input.AgentUserName.Split(',');
                string[] agentUserTelArr = input.AgentUserTel.Split(',');
                int index = 0;
                //允许一个环节选多个代理人
                foreach (string userId in agentUserIdArr)
                {
                    // Checks whether this user already holds any row on the plan with AgentState
                    // above 0. If so, each new row for the user starts at AgentState 1 instead of
                    // the state mapped from the input.
                    var agentList = _agentRepoistory.GetAll().Where(x => x.PlanId == input.PlanId && x.AgentUserId == long.Parse(userId) && x.AgentState > 0).ToList();
                    foreach (string businessType in businessTypeArr)
                    {
                        // A fresh entity is mapped from the input for every user and type pair.
                        // The per-row fields are then overwritten, and all other fields keep what
                        // the mapping produced.
                        PlanNodesAgent entity = ObjectMapper.Map<PlanNodesAgent>(input);
                        entity.BusinessTypes = businessType;
                        // The content is rebuilt from the type code rather than taken from
                        // input.BusinessContent, so a code GetBusinessName does not know gets an
                        // empty content.
                        entity.BusinessContent = GetBusinessName(businessType);
                        entity.AgentUserId = long.Parse(userId);
                        entity.AgentUserName = agentUserNameArr[index];
                        entity.AgentUserTel = agentUserTelArr[index];
                        if (agentList != null && agentList.Count > 0)
                        {
                            entity.AgentState = 1;
                        }
                        // The inserts run inside the [UnitOfWork] scope, so all rows added by one
                        // call are committed together when the method finishes.
                        await _agentRepoistory.InsertAsync(entity);
                        if (plan.PlanState == 1)//首发后发发送消息，否则不发送
                        {
                            // One message goes out per inserted row. A request for two users and
                            // two types on a plan with PlanState 1 sends four messages; any other
                            // PlanState sends none.
                            TMPublicService.SendMessage(plan, entity, (int)PlanNodeMessageState.Agent, "", false);
                        }
                    }
                    // The index moves once per user, not per type, which keeps name and tel
                    // aligned with the current userId across that user's types.
                    index++;
                }
            }
            else
            {
                // Agent types other than 3 get one row per type. The user fields come straight
                // from the mapped input, without splitting.
                foreach (string businessType in businessTypeArr)
                {
                    PlanNodesAgent entity = ObjectMapper.Map<PlanNodesAgent>(input);
                    entity.BusinessTypes = businessType;
                    entity.BusinessContent = GetBusinessName(businessType);
                    await _agentRepoistory.InsertAsync(entity);
                    if (plan.PlanState == 1)//首发后发发送消息，否则不发送
                    {
                        TMPublicService.SendMessage(plan, entity, (int)PlanNodeMessageState.Agent, "", false);
                    }
                }
            }
            // 1 tells the caller the rows were inserted.
            return 1;
        }

        /// <summary>
        /// 获取业务内容
        /// </summary>
        /// <param name="businessType"></param>
        /// <returns></returns>
        private string GetBusinessName(string businessType)
        {
            // Maps a single type code to its stored label. Unknown codes, including combined
            // values like "1-1,1-2" or values with spaces, return the empty string.
            string content = "";
            switch (businessType)
            {
                case "1-1"://收货数据
                    content = "收货数据";
                    break;
                case "1-2"://发货数据
                    content = "发货数据";
                    break;
                case "2-1"://场地信息
                    content = "场地信息";
                    break;
                case "2-2"://车船信息
                    content = "车船明细";
                    break;
                case "3"://交割确认
                    content = "交割确认";
                    break;
                case "4-1"://收货化验
                    content = "收货化验";
                    break;
                case "4-2"://发货化验
                    content = "发货化验";
                    break;
                case "4-3"://交割化验
                    content = "交割化验";
                    break;
            }
            return content;
        }

        /// <summary>
        /// 删除计划代理环节
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public async Task Delete(EntityDto<Guid> input)
        {
            // The repository's Get throws when the id does not exist, so the message and delete
            // below run only for an existing row.
            var entity = _agentRepoistory.Get(input.Id);
            // The plan is loaded for its PlanState and for the message.
            var plan = _planRepoistory.GetAll().AsNoTracking().Where(x => x.Id.Equals(entity.PlanId)).ToList().FirstOrDefault();
            if (plan.PlanState == 1)//首发后发发送消息，否则不发送
            {
                // The message is sent before the row is deleted, while the entity still exists.
                // Unlike Create, the last argument is true here.
                TMPublicService.SendMessage(plan, entity, (int)PlanNodeMessageState.Agent, "", true);
            }
            // Deleting goes through the repository, so any entity-level delete handling configured
            // for PlanNodesAgent applies.
            await _agentRepoistory.DeleteAsync(entity);
        }
        #endregion

        #region 业务代理任务
        #region WEB端
        [DisableAuditing]
        public PagedResultDto<object> GetAgentPlanList(AgentPlanSearchDto input)
        {
            // Loads every agent row of the current user into memory. The state and type filters
            // below run on that list, not in SQL.
            var nodeAgentQuery = _agentRepoistory.GetAll().AsNoTracking().Where(x => x.AgentUserId == UserService.UserId);
            List<PlanNodesAgent> nodeAgentList = nodeAgentQuery.ToList();
            List<PlanNodesAgent> agentFilterList = new List<PlanNodesAgent>();
            // Copies into a second list so nodeAgentList keeps all of the user's rows. The
            // per-plan loop later reads the state and types from that full list, regardless of the
            // filters.
            nodeAgentList.ForEach(x => agentFilterList.Add(x));
            if (input.AgentState != null)
            {
                // A null AgentState leaves the rows unfiltered.
                agentFilterList = agentFilterList.Where(x => x.AgentState == input.AgentState).ToList();
            }
            if (!string.IsNullOrEmpty(input.BusinessTypes) && input.BusinessTypes != "0")
            {
                // This is an exact match on the type, unlike the substring match in
                // GetPlanAgentList. Empty or "0" keeps all types.
                agentFilterList = agentFilterList.Where(x => x.BusinessTypes == input.BusinessTypes).ToList();
            }
            // The distinct plan ids become a Contains filter on the plan query. Plans are also
            // required to have PlanState above 0.
            var planIdList = agentFilterList.Select(x => x.PlanId).Distinct();
            var query = _planRepoistory.GetAll().AsNoTracking().Where(x => x.PlanState > 0 && planIdList.Contains(x.Id));

            //查找依附于计划单的节点
            if (input.ConId != default(Guid))
            {
                query = query.Where(x => x.ContractId == input.ConId);
            }
            if (input.OrgId != default(Guid))
            {
                query = query.Where(x => x.CreateOrgId == input.OrgId);
            }
            if (!string.IsNullOrEmpty(input.PlanCode))
            {
                query = query.Where(x => x.PlanCode.Contains(input.PlanCode));
            }

            // The total is counted after the filters but before paging, so the client learns how
            // many plans match overall.
            var count = query.Count();
            // Sorting is a dynamic LINQ string taken from input.Sorting, such as "CreationTime
            // desc". An empty or unknown property name fails when the query is built.
            query = query.OrderBy(input.Sorting).Skip(input.SkipCount).Take(input.MaxResultCount);
            List<Plan> planList = query.ToList();
            List<object> list = new List<object>();
            List<PlanNodesAgent> agentList = null;
            // These working variables are reused across plans. Each one is reset or reassigned at
            // the top of the loop so values do not leak between plans.
            PlanNodesAgent firstAgentModel = new PlanNodesAgent();
            List<string> businessTypeList = null;
            List<string> examineList = null;
            List<string> bList = null;
            List<string> eList = null;
            string relaUnit = "";
            foreach (Plan item in planList)
            {
                // Rows are taken from the unfiltered list. A plan reached through one matching row
                // still shows all of the user's rows on it.
                agentList = nodeAgentList.Where(x => x.PlanId == item.Id).ToList();
                firstAgentModel = new PlanNodesAgent();
                if (agentList.Count > 0)
                {
                    firstAgentModel = agentList[0];
                    businessTypeList = new List<string>();
                    examineList = new List<string>();
                    foreach (PlanNodesAgent agentItem in agentList)//拼接业务类型和业务内容
                    {
                        // Merges the comma-separated types and contents of all rows on the plan,
                        // without repeats. Rows "1-1" and "1-1,4-1" give "1-1,4-1", in first-seen
                        // order.
                        bList = agentItem.BusinessTypes.Split(',').ToList().Except(businessTypeList).ToList();
                        eList = agentItem.BusinessContent.Split(',').ToList().Except(examineList).ToList();
                        if (bList.Count > 0)
                        {
                            businessTypeList.AddRange(bList);
                        }
                        if (eList.Count > 0)
                        {
                            examineList.AddRange(eList);
                        }
                    }
                    // PlanType 2 plans show the creating organisation's name from the cache.
                    // CreateOrgId must have a value, or .Value throws.
                    if (item.PlanType == 2)
                    {
                        relaUnit = UserService.GetOrganizationFromCache(item.CreateOrgId.Value).OrgName;
                    }
                    else
                    {
                        // Other plans show the supplier name when BusinessType is 2 and the
                        // demander name otherwise. When the user's only type on the plan is "3",
                        // the two sides swap.
                        relaUnit = item.BusinessType == 2 ? item.SuppOrgtName : item.DemanderOrgName;
                        if (businessTypeList.Count == 1 && businessTypeList[0] == "3")
                        {
                            relaUnit = item.BusinessType == 2 ? item.DemanderOrgName : item.SuppOrgtName;
                        }
                    }
                    // One anonymous row per plan. AgentState is the lowest state among the user's
                    // rows on the plan, and AgentUserId comes from the first of those rows.
                    list.Add(new
                    {
                        item.Id,
                        item.ContractNo,
                        item.ContractId,
                        item.PlanCode,
                        item.CreationTime,
                        item.ProductName,
                        item.Origin,
                        item.Destination,
                        item.PlanAmount,
                        OrgId = item.CreateOrgId,
                        RelaUnit = relaUnit,
                        AgentState = agentList.Min(x => x.AgentState),
                        BusinessTypes = string.Join(',', businessTypeList),
                        AgentUserId = firstAgentModel.AgentUserId,
                        BusinessContent = string.Join(',', examineList)
                    });
                }
            }
            return new PagedResultDto<object>
            {
                TotalCount = count,
                Items = list
            };
        }

        [DisableAuditing]
        public PagedResultDto<AgentTaskDto> GetMobileAgentPlanList(AgentPlanSearchDto input)
        {
            // Works per agent row rather than per plan, so one plan can produce several tasks. The
            // Plan is included because the related-unit logic reads it.
            var nodeAgentQuery = _agentRepoistory.GetAll().AsNoTracking().Include(x => x.Plan).Where(x => x.AgentUserId == UserService.UserId);
            // AgentState 3 skips the state filter. Any other value filters rows by equality.
            if (input.AgentState != 3)
            {
                nodeAgentQuery = nodeAgentQuery.Where(x => x.AgentState == input.AgentState);
            }
            // Type filtering is an exact match, and empty or "0" keeps all types.
            if (!string.IsNullOrEmpty(input.BusinessTypes) && input.BusinessTypes != "0")
            {
                nodeAgentQuery = nodeAgentQuery.Where(x => x.BusinessTypes == input.BusinessTypes);
            }

            // The organisation and plan-code filters are resolved to a list of plan ids first, and
            // the agent query is then limited to those ids.
            if (input.OrgId != default(Guid) || !string.IsNullOrEmpty(input.PlanCode))
            {
                var planQuery = _planRepoistory.GetAll().AsNoTracking();
                if (input.OrgId != default(Guid))
                {
                    planQuery = planQuery.Where(x => x.CreateOrgId == input.OrgId);
                }
                if (!string.IsNullOrEmpty(input.PlanCode))
                {
                    planQuery = planQuery.Where(x => x.PlanCode.Contains(input.PlanCode));
                }
                List<Guid> ids = planQuery.Select(x => x.Id).ToList();
                nodeAgentQuery = nodeAgentQuery.Where(x => ids.Contains(x.PlanId));
            }
            // The count is taken before paging and is a count of agent rows. The branch logic
            // below can add extra tasks, so Items may hold more entries than the page size.
            var count = nodeAgentQuery.Count();
            nodeAgentQuery = nodeAgentQuery.OrderBy(input.Sorting).Skip(input.SkipCount).Take(input.MaxResultCount);
            List<PlanNodesAgent> agentList = nodeAgentQuery.ToList();
            // Runs the paged agent query a second time, projecting only plan ids, to load exactly
            // those plans with their nodes and routes.
            List<Guid> planIds = nodeAgentQuery.Select(b => b.PlanId).ToList();
            // Each node's PlanRoute is included because the route type and begin and end node ids
            // steer the neighbour search.
            var planList = _planRepoistory.GetAll().AsNoTracking().Include(x => x.PlanNodes).ThenInclude(t => t.PlanRoute).Where(x => planIds.Contains(x.Id)).ToList();
            List<AgentTaskDto> list = new List<AgentTaskDto>();
            foreach (PlanNodesAgent item in agentList)
            {
                // Same rule as the web list, applied per row: PlanType 2 uses the creating
                // organisation. Otherwise the side is chosen by BusinessType, and a type "3" row
                // swaps it.
                string relaUnit = "";
                if (item.Plan.PlanType == 2)
                {
                    relaUnit = UserService.GetOrganizationFromCache(item.Plan.CreateOrgId.Value).OrgName;
                }
                else
                {
                    relaUnit = item.Plan.BusinessType == 2 ? item.Plan.SuppOrgtName : item.Plan.DemanderOrgName;
                    if (item.BusinessTypes == "3")//交割确认
                    {
                        relaUnit = item.Plan.BusinessType == 2 ? item.Plan.DemanderOrgName : item.Plan.SuppOrgtName;
                    }
                }
                // Each task gets a leg: begin and end sub-node ids and names around its node.
                // Which neighbour forms the leg depends on the business type and on whether the
                // route goes or returns.
                Guid? beginSubId = null;
                Guid? endSubId = null;
                int? transType = null;
                string nodeName = "";
                string startName = "";
                string endName = "";

                Plan plan = planList.Where(x => x.Id == item.PlanId).FirstOrDefault();

                // Sub-nodes are queried once per agent row, not once per plan.
                var subList = _subRepoistory.GetAll().AsNoTracking().Where(x => x.PlanId == plan.Id).ToList();
                PlanNodes node = plan.PlanNodes.Where(x => x.Id == item.NodeId).FirstOrDefault();
                // endSub is the first sub-node on the agent's node. It ends the leg for receiving
                // types and starts it for sending and site types.
                PlanNodesSub endSub = subList.Where(x => x.NodeId == node.Id).FirstOrDefault();
                nodeName = node.NodeName;
                // Receiving types look backwards: the start is the nearest earlier non-transport
                // node on the same route. With nodes at OrderNum 1, 2 (type 2) and 3 and the agent
                // on 3, the start is node 1.
                if (item.BusinessTypes == "1-1" || item.BusinessTypes == "4-1")//收货数据 收货化验
                {
                    endSubId = endSub.Id;
                    //上一环节
                    if (node.PlanRoute.RouteType == (int)PlanRouteTypeEnum.Return)//返程节点上个节点从当前@目标,如果当前节点是主环节，上个节点是0
                    {
                        // On a return route, when the route has no earlier non-transport node, the
                        // route's BeginNodeId node becomes the start.
                        PlanNodes beginNode = plan.PlanNodes.Where(x => x.OrderNum < node.OrderNum && x.PlanRouteId == node.PlanRouteId && x.NodeType != 2).OrderByDescending(x => x.OrderNum).FirstOrDefault();
                        if (beginNode == null)
                        {
                            beginNode = plan.PlanNodes.Where(x => x.Id == node.PlanRoute.BeginNodeId).FirstOrDefault();
                        }
                        if (beginNode != null)
                        {
                            startName = beginNode.NodeName;
                            beginSubId = subList.Where(x => x.NodeId == beginNode.Id).FirstOrDefault().Id;
                        }
                    }
                    else if (node.PlanRoute.RouteType == (int)PlanRouteTypeEnum.Go)
                    {
                        // On a go route, the node can name a branch route in OtherRouteIds. When
                        // that branch ends at this node, an extra task is added for the leg coming
                        // from the branch, in addition to the main task added after the type
                        // checks.
                        if (node.PlanRoute.RouteType == (int)PlanRouteTypeEnum.Go && !string.IsNullOrEmpty(node.OtherRouteIds) && node.OtherRouteIds.Length > 0)//如果当前节点是分支计划 找另外计划
                        {
                            // Guid.Parse requires OtherRouteIds to hold exactly one Guid. The
                            // branch route object is read from the first plan node that belongs to
                            // it.
                            PlanRoute otherRouter = plan.PlanNodes.Where(x => x.PlanRouteId == Guid.Parse(node.OtherRouteIds)).FirstOrDefault().PlanRoute;
                            if (otherRouter.EndNodeId == node.Id)
                            {
                                PlanNodes otherBeginNode = plan.PlanNodes.Where(x => x.Id == otherRouter.BeginNodeId).FirstOrDefault();
                                // The branch begin node sits more than two places before this
                                // node, for example OrderNum 4 against 7 (difference 3). If the
                                // branch also has exactly one node and that node is a transport
                                // node, the extra leg starts at the branch's begin node.
                                if (plan.PlanNodes.Where(x => x.PlanRouteId == otherRouter.Id).Count() == 1 && node.OrderNum - otherBeginNode.OrderNum > 2)
                                {
                                    if (plan.PlanNodes.Where(x => x.PlanRouteId == otherRouter.Id).FirstOrDefault().NodeType == 2)
                                    {
                                        PlanNodesSub otherBeginSub = subList.Where(x => x.NodeId == otherBeginNode.Id).FirstOrDefault();
                                        list.Add(new AgentTaskDto
                                        {
                                            Id = item.Id,
                                            PlanId = item.PlanId,
                                            PlanCode = plan.PlanCode,
                                            NodeId = item.NodeId,
                                            NodeSubId = item.NodeSubId,
                                            BeginSubId = otherBeginSub.Id,
                                            EndSubId = endSub.Id,
                                            ContractNo = plan.ContractNo,
                                            HandoverType = plan.HandoverType,
                                            NodeName = nodeName,
                                            NodeType = node.NodeType,
                                            ProductName = plan.ProductName,
                                            PlanAmount = plan.PlanAmount,
                                            routeType = 2,
                                            StartName = otherBeginNode.NodeName,
                                            EndName = node.NodeName,
                                            IsHandover = node.IsHandover,
                                            IsDestination = node.NodeType == (int)PlanNodeType.Destination,
                                            AgentType = item.AgentType,
                                            RelaUnit = relaUnit,
                                            BusinessTypes = item.BusinessTypes,
                                            BusinessContent = item.BusinessContent,
                                            CreationTime = item.CreationTime,
                                            AgentState = item.AgentState,
                                            IsMarkingTask = false,
                                        });
                                    }
                                }
                                else
                                {
                                    // In the other case the extra leg starts at the branch's last
                                    // non-transport node. No extra task is added when the branch
                                    // has none.
                                    PlanNodes otherLastNode = plan.PlanNodes.Where(x => x.PlanRouteId == otherRouter.Id && x.NodeType != 2).OrderByDescending(x => x.OrderNum).FirstOrDefault();
                                    if (otherLastNode != null)
                                    {
                                        PlanNodesSub otherLastSub = subList.Where(x => x.NodeId == otherLastNode.Id).FirstOrDefault();
                                        list.Add(new AgentTaskDto
                                        {
                                            Id = item.Id,
                                            PlanId = item.PlanId,
                                            PlanCode = plan.PlanCode,
                                            NodeId = item.NodeId,
                                            NodeSubId = item.NodeSubId,
                                            BeginSubId = otherLastSub?.Id,
                                            EndSubId = endSub.Id,
                                            ContractNo = plan.ContractNo,
                                            HandoverType = plan.HandoverType,
                                            NodeName = nodeName,
                                            NodeType = node.NodeType,
                                            ProductName = plan.ProductName,
                                            PlanAmount = plan.PlanAmount,
                                            routeType = 2,
                                            StartName = otherLastNode.NodeName,
                                            EndName = node.NodeName,
                                            AgentType = item.AgentType,
                                            RelaUnit = relaUnit,
                                            IsHandover = node.IsHandover,
                                            IsDestination = node.NodeType == (int)PlanNodeType.Destination,
                                            BusinessTypes = item.BusinessTypes,
                                            BusinessContent = item.BusinessContent,
                                            CreationTime = item.CreationTime,
                                            AgentState = item.AgentState,
                                            IsMarkingTask = false
                                        });
                                    }
                                }
                            }
                        }

                        // The main task's start is still searched on the node's own route only,
                        // whatever the branch produced.
                        PlanNodes beginNode = plan.PlanNodes.Where(x => x.OrderNum < node.OrderNum && x.PlanRouteId == node.PlanRouteId && x.NodeType != 2).OrderByDescending(x => x.OrderNum).FirstOrDefault();
                        if (beginNode != null)
                        {
                            startName = beginNode.NodeName;
                            beginSubId = subList.Where(x => x.NodeId == beginNode.Id).FirstOrDefault().Id;
                        }
                    }
                    // For receiving types the leg always ends at the agent's own node.
                    endName = node.NodeName;
                }
                else if (item.BusinessTypes == "1-2" || item.BusinessTypes == "4-2")//发货数据 发货化验
                {
                    //下一环节
                    beginSubId = endSub.Id;
                    // Sending types look forward. On a return route both paths below end up using
                    // the route's EndNodeId node, so the end is that node whether or not a later
                    // non-transport node exists.
                    if (node.PlanRoute.RouteType == (int)PlanRouteTypeEnum.Return)//返程节点下个节点是计划目标
                    {
                        PlanNodes endNode = plan.PlanNodes.Where(x => x.OrderNum > node.OrderNum && x.NodeType != 2).OrderBy(x => x.OrderNum).FirstOrDefault();
                        if (endNode == null)
                        {
                            endNode = plan.PlanNodes.Where(x => x.Id == node.PlanRoute.EndNodeId).FirstOrDefault();
                            endName = endNode.NodeName;
                            endSubId = subList.Where(x => x.NodeId == endNode.Id).FirstOrDefault().Id;
                        }
                        else
                        {
                            endNode = plan.PlanNodes.Where(x => x.Id == node.PlanRoute.EndNodeId).FirstOrDefault();
                            endName = endNode.NodeName;
                            PlanNodesSub endNodeSub = subList.Where(x => x.NodeId == endNode.Id).FirstOrDefault();
                            endSubId = endNodeSub.Id;
                        }
                    }
                    else
                    {
                        // On a go route a NodeType 4 node gets an empty end name and no end
                        // sub-node. Any other node ends at the next non-transport node on its
                        // route, if one exists.
                        if (node.NodeType == 4)
                        {
                            endName = "";
                        }
                        else
                        {
                            PlanNodes begin = plan.PlanNodes.Where(x => x.OrderNum > node.OrderNum && x.PlanRouteId == node.PlanRouteId && x.NodeType != 2).OrderBy(x => x.OrderNum).FirstOrDefault();
                            if (begin != null)
                            {
                                endName = begin.NodeName;
                                endSubId = subList.Where(x => x.NodeId == begin.Id).FirstOrDefault().Id;
                            }
                        }
                    }

                    //如果当前节点是分支计划 找另外计划
                    if (node.PlanRoute.RouteType == (int)PlanRouteTypeEnum.Go && !string.IsNullOrEmpty(node.OtherRouteIds) && node.OtherRouteIds.Length > 0)
                    {
                        // This mirrors the receiving case from the other side: the branch counts
                        // when it begins at this node, and the extra leg runs from this node into
                        // the branch.
                        PlanRoute otherRouter = plan.PlanNodes.Where(x => x.PlanRouteId == Guid.Parse(node.OtherRouteIds)).FirstOrDefault().PlanRoute;
                        if (otherRouter.BeginNodeId == node.Id)
                        {
                            PlanNodes otherEndNode = plan.PlanNodes.Where(x => x.Id == otherRouter.EndNodeId).FirstOrDefault();
                            //如果另外计划只有一个环节，并且这个节点与主环节节点间隔超过2，说明主环节中有节点已经结束了
                            if (plan.PlanNodes.Where(x => x.PlanRouteId == otherRouter.Id).Count() == 1 && otherEndNode.OrderNum - node.OrderNum > 2)
                            {
                                //如果优惠环节是运输环节
                                if (plan.PlanNodes.Where(x => x.PlanRouteId == otherRouter.Id).FirstOrDefault().NodeType == 2)
                                {
                                    PlanNodesSub otherEndSub = subList.Where(x => x.NodeId == otherEndNode.Id).FirstOrDefault();
                                    list.Add(new AgentTaskDto
                                    {
                                        Id = item.Id,
                                        PlanId = item.PlanId,
                                        PlanCode = plan.PlanCode,
                                        NodeId = item.NodeId,
                                        NodeSubId = item.NodeSubId,
                                        BeginSubId = endSub.Id,
                                        EndSubId = otherEndSub.Id,
                                        ContractNo = plan.ContractNo,
                                        HandoverType = plan.HandoverType,
                                        NodeName = nodeName,
                                        NodeType = node.NodeType,
                                        ProductName = plan.ProductName,
                                        PlanAmount = plan.PlanAmount,
                                        routeType = 2,
                                        StartName = node.NodeName,
                                        EndName = otherEndNode.NodeName,
                                        AgentType = item.AgentType,
                                        RelaUnit = relaUnit,
                                        IsHandover = node.IsHandover,
                                        IsDestination = node.NodeType == (int)PlanNodeType.Destination,
                                        BusinessTypes = item.BusinessTypes,
                                        BusinessContent = item.BusinessContent,
                                        CreationTime = item.CreationTime,
                                        AgentState = item.AgentState,
                                        IsMarkingTask = false
                                    });
                                }
                            }
                            else
                            {
                                // Otherwise the extra leg ends at the first non-transport node of
                                // the branch. Nothing is added when the branch has none.
                                PlanNodes otherFirstNode = plan.PlanNodes.Where(x => x.PlanRouteId == otherRouter.Id && x.NodeType != 2).OrderBy(x => x.OrderNum).FirstOrDefault();
                                if (otherFirstNode != null)
                                {
                                    PlanNodesSub otherFirstSub = subList.Where(x => x.NodeId == otherFirstNode.Id).FirstOrDefault();
                                    list.Add(new AgentTaskDto
                                    {
                                        Id = item.Id,
                                        PlanId = item.PlanId,
                                        PlanCode = plan.PlanCode,
                                        NodeId = item.NodeId,
                                        NodeSubId = item.NodeSubId,
                                        BeginSubId = endSub.Id,
                                        EndSubId = otherFirstSub?.Id,
                                        ContractNo = plan.ContractNo,
                                        HandoverType = plan.HandoverType,
                                        NodeName = nodeName,
                                        NodeType = node.NodeType,
                                        ProductName = plan.ProductName,
                                        PlanAmount = plan.PlanAmount,
                                        routeType = 2,
                                        StartName = node.NodeName,
                                        EndName = otherFirstNode.NodeName,
                                        AgentType = item.AgentType,
                                        RelaUnit = relaUnit,
                                        IsHandover = node.IsHandover,
                                        IsDestination = node.NodeType == (int)PlanNodeType.Destination,
                                        BusinessTypes = item.BusinessTypes,
                                        BusinessContent = item.BusinessContent,
                                        CreationTime = item.CreationTime,
                                        AgentState = item.AgentState,
                                        IsMarkingTask = false
                                    });
                                }
                            }
                        }
                    }
                    // For sending types the displayed node name switches to the agent's sub-node
                    // name, and the node's own name moves to the start.
                    nodeName = subList.Where(x => x.Id == item.NodeSubId).FirstOrDefault().SubName;
                    startName = node.NodeName;
                }
                else if (item.BusinessTypes == "2-1")//场地
                {
                    //下一环节
                    if (node.PlanRoute.RouteType == (int)PlanRouteTypeEnum.Return)//返程节点下个节点是计划目标
                    {
                        // Site rows use the same forward search as sending, but always restricted
                        // to the node's route. A return route falls back to its EndNodeId node
                        // when no later node exists.
                        PlanNodes endNode = plan.PlanNodes.Where(x => x.OrderNum > node.OrderNum && x.NodeType != 2 && x.PlanRouteId == node.PlanRouteId).OrderBy(x => x.OrderNum).FirstOrDefault();
                        if (endNode == null)
                        {
                            endNode = plan.PlanNodes.Where(x => x.Id == node.PlanRoute.EndNodeId).FirstOrDefault();
                        }
                        if (endNode != null)
                        {
                            PlanNodesSub endNodeSub = subList.Where(x => x.NodeId == endNode.Id).FirstOrDefault();
                            endName = endNode.NodeName;
                            endSubId = endNodeSub.Id;
                        }
                    }
                    else if (node.PlanRoute.RouteType == (int)PlanRouteTypeEnum.Go)
                    {
                        // On a go route with no later non-transport node, the end stays empty.
                        PlanNodes nextNode = plan.PlanNodes.Where(x => x.OrderNum > node.OrderNum && x.NodeType != 2 && x.PlanRouteId == node.PlanRouteId).OrderBy(x => x.OrderNum).FirstOrDefault();
                        if (nextNode != null)
                        {
                            PlanNodesSub endNodeSub = subList.Where(x => x.NodeId == nextNode.Id).FirstOrDefault();
                            endName = nextNode.NodeName;
                            endSubId = endNodeSub.Id;
                        }
                    }
                    nodeName = subList.Where(x => x.Id == item.NodeSubId).FirstOrDefault().SubName;
                    startName = node.NodeName;
                    // The site leg starts at the node's own first sub-node.
                    beginSubId = endSub.Id;
                }
                else if (item.BusinessTypes == "2-2")//车船
                {
                    // Vehicle rows span from the nearest non-transport node at or before this node
                    // to the next one after it. An agent on transport node 2 between nodes 1 and 3
                    // gets 1 to 3. An agent on non-transport node 3 gets 3 to 4.
                    PlanNodes prevNode;
                    PlanNodes nextNode;
                    if (node.PlanRoute.RouteType == (int)PlanRouteTypeEnum.Return)
                    {
                        // The <= lets the node itself be the start when it is not a transport
                        // node. Return routes fall back to the route's begin and end nodes when a
                        // side is missing.
                        prevNode = plan.PlanNodes.Where(x => x.OrderNum <= node.OrderNum && x.NodeType != 2 && x.PlanRouteId == node.PlanRouteId).OrderByDescending(x => x.OrderNum).FirstOrDefault();
                        if (prevNode == null)
                        {
                            prevNode = plan.PlanNodes.Where(x => x.Id == node.PlanRoute.BeginNodeId).FirstOrDefault();
                        }
                        nextNode = plan.PlanNodes.Where(x => x.OrderNum > node.OrderNum && x.NodeType != 2 && x.PlanRouteId == node.PlanRouteId).OrderBy(x => x.OrderNum).FirstOrDefault();
                        if (nextNode == null)
                        {
                            nextNode = plan.PlanNodes.Where(x => x.Id == node.PlanRoute.EndNodeId).FirstOrDefault();
                        }
                    }
                    else
                    {
                        prevNode = plan.PlanNodes.Where(x => x.OrderNum <= node.OrderNum && x.NodeType != 2 && x.PlanRouteId == node.PlanRouteId).OrderByDescending(x => x.OrderNum).FirstOrDefault();
                        nextNode = plan.PlanNodes.Where(x => x.OrderNum > node.OrderNum && x.NodeType != 2 && x.PlanRouteId == node.PlanRouteId).OrderBy(x => x.OrderNum).FirstOrDefault();
                    }
                    startName = prevNode.NodeName;
                    endName = nextNode.NodeName;
                    beginSubId = subList.Where(x => x.NodeId == prevNode.Id).FirstOrDefault().Id;
                    endSubId = subList.Where(x => x.NodeId == nextNode.Id).FirstOrDefault().Id;
                    // The transport type comes from the agent's own sub-node and is null when that
                    // sub-node is not found.
                    transType = subList.Where(x => x.Id == item.NodeSubId).FirstOrDefault()?.TransType;
                }
                else if (item.BusinessTypes == "3")//交割确认
                {
                    //直接环节文本提醒
                    PlanNodesSub subModel = subList.Where(x => x.Id == item.NodeSubId).FirstOrDefault();
                    // Delivery-confirmation rows get no begin or end sub-node. Only the sub name,
                    // the node name as start, and the sub's transport type are set.
                    nodeName = subModel.SubName;
                    startName = node.NodeName;
                    transType = subModel.TransType;
                }
                // Every agent row adds one main task here, including types that matched no branch
                // above, which keep empty leg values. A row that also produced a branch task
                // therefore appears twice with different legs.
                list.Add(new AgentTaskDto
                {
                    Id = item.Id,
                    PlanId = item.PlanId,
                    PlanCode = plan.PlanCode,
                    NodeId = item.NodeId,
                    NodeSubId = item.NodeSubId,
                    BeginSubId = beginSubId,
                    EndSubId = endSubId,
                    routeType = node.PlanRoute.RouteType,
                    ContractNo = plan.ContractNo,
                    ContractId = plan.ContractId,
                    HandoverType = plan.HandoverType,
                    NodeName = nodeName,
                    NodeType = node.NodeType,
                    ProductName = plan.ProductName,
                    PlanAmount = plan.PlanAmount,
                    StartName = startName,
                    EndName = endName,
                    AgentType = item.AgentType,
                    RelaUnit = relaUnit,
                    IsHandover = node.IsHandover,
                    IsDestination = node.NodeType == (int)PlanNodeType.Destination,
                    BusinessTypes = item.BusinessTypes,
                    BusinessContent = item.BusinessContent,
                    CreationTime = item.CreationTime,
                    AgentState = item.AgentState,
                    IsMarkingTask = false,
                    TransType = transType
                });
            }
            // Marking tasks created by the current user are matched on agent id, plan, node,
            // sub-node, type, route type and both leg sub-nodes. A match flags the task and stores
            // the first marking id. Branch tasks carry routeType 2, so they match only marking
            // tasks with that route type.
            List<MarkingTask> markingTasks = _markingTaskRepoistory.GetAll().AsNoTracking().Where(x => x.CreatorUserId == UserService.UserId).ToList();
            foreach (var objItem in list)
            {
                List<MarkingTask> nodeMarkingTasks = markingTasks.Where(x => x.AgentId == objItem.Id && x.PlanId == objItem.PlanId && x.NodeId == objItem.NodeId && x.NodeSubId == objItem.NodeSubId && x.BusinessTypes == objItem.BusinessTypes && x.RouteType == objItem.routeType && x.BeginSubId == objItem.BeginSubId && x.EndSubId == objItem.EndSubId).ToList();
                if (nodeMarkingTasks.Count > 0)
                {
                    objItem.IsMarkingTask = true;
                    objItem.MarkingId = nodeMarkingTasks[0]?.Id;
                }
            }
            return new PagedResultDto<AgentTaskDto>
            {
                TotalCount = count,
                Items = list
            };
        }

        [DisableAuditing]
        public async Task<PagedResultDto<object>> GetAgentHandoverAll(AgentPlanSearchDto input)
        {
            // Only the current user's rows of type "4-3" are listed, with their plan. AgentState
            // null or 3 leaves the state unfiltered.
            var agentQuery = _agentRepoistory.GetAllIncluding(x => x.Plan).AsNoTracking().Where(x => x.AgentUserId == UserService.UserId && x.BusinessTypes == "4-3");
            if (input.AgentState != null && input.AgentState != 3)
            {
                agentQuery = agentQuery.Where(x => x.AgentState == input.AgentState.Value);
            }
            var totalCount = await agentQuery.CountAsync();
            // Paging applies to the agent rows before the join, so TotalCount counts agent rows
            // while Items can be longer when a plan has several handover nodes.
            var list = await agentQuery.Skip(input.SkipCount).Take(input.MaxResultCount).ToListAsync();

            // Because list is already in memory, this is a LINQ-to-objects left join. The handover
            // repository query is enumerated and matched on PlanId equal to HandoverId, and a plan
            // with no handover node still yields one item with null handover fields.
            var query = from main in list
                        join sub in _handoverNodesRepository.GetAll().AsNoTracking()
                        on main.PlanId equals sub.HandoverId into grouping
                        from t in grouping.DefaultIfEmpty()
                        select new
                        {
                            // HandoverType is Destination when DeliveryTypeManage.IsPortClosure
                            // accepts the plan's code or the code is "0101", and Middle otherwise.
                            // NodesName is split on "--": "A--B" gives area A and repertory B,
                            // while "A" gives area A and an empty repertory.
                            main.PlanId,
                            main.Plan.PlanCode,
                            main.NodeId,
                            main.NodeSubId,
                            HandoverType = DeliveryTypeManage.IsPortClosure(main.Plan.HandoverType) || main.Plan.HandoverType == "0101" ? (int)RecOrSend.Destination : (int)RecOrSend.Middle,
                            Id = t?.Id,
                            main.Plan.ContractNo,
                            main.Plan.ContractId,
                            NodeName = t?.NodesName,
                            RepertoryName = t != null && t.NodesName.Split("--").Length == 2 ? t.NodesName.Split("--")[1] : "",
                            AreaName = t?.NodesName.Split("--")[0],
                            main.Plan.ProductName,
                            main.Plan.PlanAmount,
                            main.AgentType,
                            RelaUnit = main.Plan.DemanderOrgName,
                            main.BusinessTypes,
                            main.CreationTime,
                            main.AgentState,
                            TransType = t?.TransType
                        };
            return new PagedResultDto<object>
            {
                Items = query.ToList(),
                TotalCount = totalCount
            };
        }
        #endregion

        /// <summary>
        /// 获取节点代理
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public PlanNodesAgentDto GetAgentInfo(EntityDto<Guid> input)
        {
            // Includes node and sub-node before mapping. A missing id makes FirstOrDefault return
            // null, and that null is what gets mapped.
            PlanNodesAgent entity = _agentRepoistory.GetAll().AsNoTracking().Include(x => x.PlanNode).Include(x => x.PlanNodesSub).Where(x => x.Id == input.Id).FirstOrDefault();

            return ObjectMapper.Map<PlanNodesAgentDto>(entity);
        }

        /// <summary>
        /// 获取节点计划
        /// </summary>
        /// <param name="planId"></param>
        /// <returns></returns>
        [DisableAuditing]
        public object GetAgentPlanInfo(Guid planId)
        {
            // Assembles one plan together with the nodes surrounding each of the current user's
            // agent rows on it.
            var plan = _planRepoistory.GetAll().AsNoTracking().Where(x => x.Id == planId).FirstOrDefault();
            var nodes = _nodesRepoistory.GetAll().AsNoTracking().Where(x => x.PlanId == planId).ToList();
            var subList = _subRepoistory.GetAll().AsNoTracking().Where(x => x.PlanId == planId).ToList();
            // This filter uses AbpSession.UserId, while the list methods use UserService.UserId.
            var agentList = _agentRepoistory.GetAll().AsNoTracking().Include(x => x.PlanNode).Where(x => x.PlanId == planId && x.AgentUserId == AbpSession.UserId).ToList();

            // Nodes and sub-nodes are mapped to DTOs once. The loop below sets fields on those DTO
            // instances directly.
            var nodeListDto = ObjectMapper.Map<List<PlanNodesDto>>(nodes);
            var subListDto = ObjectMapper.Map<List<PlanNodesSubDto>>(subList);

            var list = new List<PlanNodesDto>();
            foreach (var item in agentList)
            {
                // Each agent row contributes its node's OrderNum and one place either side. An
                // agent on node 4 brings in nodes 3, 4 and 5, across every route of the plan.
                List<int> nodeOrders = new List<int> { item.PlanNode.OrderNum, (item.PlanNode.OrderNum + 1), (item.PlanNode.OrderNum - 1) };
                var node = nodeListDto.Where(x => nodeOrders.Contains(x.OrderNum)).ToList();
                foreach (var nodeItem in node.OrderBy(x => x.OrderNum))
                {
                    // A node is added only once, even when several agent rows share neighbours, so
                    // its sub-nodes are filled a single time.
                    if (list.Where(x => x.Id == nodeItem.Id).Count() == 0)
                    {
                        // Sub-nodes are attached in creation order.
                        nodeItem.PlanNodesSubs = subListDto.Where(x => x.NodeId == nodeItem.Id).OrderBy(x => x.CreationTime).ToList();
                        foreach (var itemSubDto in nodeItem.PlanNodesSubs)
                        {
                            // A sub-node holding any of the user's rows gets their merged types
                            // and contents, without repeats, and is marked IsAgent.
                            List<PlanNodesAgent> subAgents = agentList.Where(x => x.NodeSubId == itemSubDto.Id).ToList();
                            if (subAgents.Count > 0)
                            {
                                List<string> businessTypes = new List<string>();
                                List<string> businessConents = new List<string>();
                                foreach (PlanNodesAgent sub in subAgents)
                                {
                                    var filterBusinessTypes = sub.BusinessTypes.Split(',').ToList().Except(businessTypes).ToList();
                                    var filterBusinessConents = sub.BusinessContent.Split(',').ToList().Except(businessConents).ToList();
                                    if (filterBusinessTypes.Count > 0)
                                    {
                                        businessTypes.AddRange(filterBusinessTypes);
                                    }
                                    if (filterBusinessConents.Count > 0)
                                    {
                                        businessConents.AddRange(filterBusinessConents);
                                    }
                                }
                                itemSubDto.BusinessContent = string.Join(',', businessConents);
                                itemSubDto.BusinessTypes = string.Join(',', businessTypes);
                                itemSubDto.IsAgent = true;
                            }
                        }
                        list.Add(nodeItem);
                    }
                }
            }
            // The second OrderBy re-sorts the whole sequence and replaces the first ordering. The
            // chosen row is therefore the earliest created one whose AgentState is not 2.
            var mainAgent = agentList.Where(x => x.AgentState != 2).OrderBy(x => x.AgentState).OrderBy(x => x.CreationTime).FirstOrDefault();

            // RelaUnit is the supplier name when the supplier organisation created the plan, and
            // the demander name otherwise. The agent fields are null when no qualifying row
            // exists.
            var planInfo = new
            {
                plan.Id,
                plan.ContractNo,
                plan.PlanCode,
                plan.CreationTime,
                plan.ProductName,
                plan.Origin,
                plan.Destination,
                plan.PlanAmount,
                OrgId = plan.CreateOrgId,
                RelaUnit = plan.SuppOrgId == plan.CreateOrgId ? plan.SuppOrgtName : plan.DemanderOrgName,
                AgentState = mainAgent?.AgentState,
                BusinessTypes = mainAgent?.BusinessTypes,
                AgentUserId = mainAgent?.AgentUserId,
                BusinessContent = mainAgent?.BusinessContent
            };
            // Nodes are returned in route order by OrderNum, whatever order the agent rows added
            // them in.
            object result = new
            {
                Plan = planInfo,
                Nodes = list.OrderBy(x => x.OrderNum).ToList()
            };
            return result;
        }

        [HttpPost]
        public async Task<PlanNodesSubDto> UpdatePlanByNodeAsync(PlanNodesSubDto input)
        {
            // Get throws for an unknown sub-node id before the permission check runs.
            PlanNodesSub entity = _subRepoistory.Get(input.Id);
            // Only a user holding an agent row on this sub-node may update it. Anyone else gets an
            // authorization exception, and nothing is changed.
            if (!_agentRepoistory.GetAll().Any(x => x.NodeSubId == input.Id && x.AgentUserId == AbpSession.UserId)) throw new AbpAuthorizationException("无权操作该单据");
            // Maps the input onto the loaded entity, overwriting every field the mapping covers,
            // and then saves it through UpdateAsync.
            ObjectMapper.Map<PlanNodesSubDto, PlanNodesSub>(input, entity);
            entity = await _subRepoistory.UpdateAsync(entity);
            return ObjectMapper.Map<PlanNodesSubDto>(entity);
        }

        [HttpPost]
        public async Task AgentReceive(EntityDto<Guid> input)
        {
            // input.Id is a plan id here. All of the current user's Await rows on that plan move
            // to Received; rows in other states stay untouched.
            List<PlanNodesAgent> entities = _agentRepoistory.GetAll().Where(x => x.PlanId == input.Id && x.AgentUserId == AbpSession.UserId.Value && x.AgentState == (int)AgentStateEnum.Await).ToList();
            foreach (PlanNodesAgent item in entities)
            {
                item.AgentState = (int)AgentStateEnum.Received;
            }
            // The rows are tracked, so saving the unit of work writes the new states. With no
            // matching rows nothing is written.
            await CurrentUnitOfWork.SaveChangesAsync();
        }

        /// <summary>
        /// 获取指定节点子计划列表
        /// </summary>
        /// <param name="subId"></param>
        /// <returns></returns>
        public PlanNodesSubDto GetAgentPlanNode(Guid subId)
        {
            // Get throws when the sub-node does not exist.
            var entity = _subRepoistory.Get(subId);
            return ObjectMapper.Map<PlanNodesSubDto>(entity);
        }

        /// <summary>
        /// 获取节点交割数据
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [DisableAuditing]
        public async Task<PagedResultDto<PlanNodesTransDataDto>> GetTransDataDtoAsync(NodeSubSearchDto input)
        {
            var transDataQuery = _transDataRepoistory.GetAll().AsNoTracking();
            if (input.NodeSubId != default(Guid))
            {
                // SendOrReceive 1 matches rows where the sub-node is the sender, and any other
                // value matches rows where it is the receiver. An empty NodeSubId returns all
                // trans data.
                transDataQuery = transDataQuery.Where(x => input.SendOrReceive == 1 ? x.SendNodeId == input.NodeSubId : x.RecNodeId == input.NodeSubId);
            }
            // The count runs before sorting and paging, so TotalCount covers every matching row.
            var count = await transDataQuery.CountAsync();
            // input.Sorting is a dynamic LINQ string. Paging then uses SkipCount and
            // MaxResultCount as given.
            transDataQuery = transDataQuery.OrderBy(input.Sorting).Skip(input.SkipCount).Take(input.MaxResultCount);
            var entities = transDataQuery.ToList();
            return new PagedResultDto<PlanNodesTransDataDto>
            {
                TotalCount = count,
                Items = ObjectMapper.Map<IReadOnlyList<PlanNodesTransDataDto>>(entities)
            };
        }
        #endregion
    }
}
