/*
 * Serves the transport plan screens. It checks whether plan nodes and subs can be removed given
 * recorded transport data, deletes and edits subs, and moves a sub's send or receive state through
 * apply, reject, revoke and confirm. It also moves handover nodes through their confirm states and
 * builds section options, map routes and today's sign-in list. Each method reads rows through the
 * injected repositories, mostly untracked, and writes changes back explicitly with UpdateAsync or
 * DeleteAsync. Notices and plan logs go through TMPublicService, the current user and org come
 * from UserService, and confirming a sub can open or stop its linked handover node.
 */
using Abp.Authorization;
using Abp.Domain.Repositories;
using Abp.Domain.Services;
using Abp.UI;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.Linq;
using DALREREL.TORNEVEL.TM.Application.Dtos;
using Abp.Domain.Uow;
using System.Threading.Tasks;
using DALREREL.TORNEVEL.TM.Domain.Entities;
using AutoMapper.Internal;
using System.Linq.Expressions;
using DALREREL.TORNEVEL.Core.Application;
using Abp.Application.Services;
using Abp.Application.Services.Dto;
using Microsoft.EntityFrameworkCore;
using Abp.Linq;
using DALREREL.TORNEVEL.TM.Domain.Service;
using Newtonsoft.Json;
using NPOI.SS.Formula;
using Abp.Localization;
using DALREREL.TORNEVEL.Pub.Application.Dtos;
using DALREREL.TORNEVEL.Authorization.Users;
using Abp.Runtime.Validation;
using DALREREL.TORNEVEL.Contract.Domain.Service;

namespace DALREREL.TORNEVEL.TM.Application.Services
{
   
    /// <summary>
    /// Class-level AbpAuthorize with no permission names, so each method requires only an
    /// authenticated user.
    /// </summary>
    [AbpAuthorize]
    public class PlanNodeAppService : ApplicationService
    {
        /// <summary>
        /// These public settable services are filled by ABP property injection, not by the
        /// constructor. UserService supplies UserId, OrgId and GetOrgMainUser; TMPublicService
        /// supplies SendMessage, WritePlanLog and GetNodeName.
        /// </summary>
        public UserService UserService { get; set; }
        public TMPublicService TMPublicService { get; set; }

        /// <summary>
        /// IsPortClosure on a plan's HandoverType decides which confirm branch UpdateNodeSubState
        /// takes and which sub is linked to a handover node.
        /// </summary>
        public DALREREL.TORNEVEL.Pub.Domain.Service.DeliveryTypeManage DeliveryTypeManage { get; set; }

        /// <summary>
        /// When IsValidConfirmed(contractId, orgId, "TM") returns false, UpdateNodeSubState stops
        /// the linked handover node (NodeState 3) instead of opening it.
        /// </summary>
        public ConConfirmedValidation ConfirmedValidation { get; set; }


        /// <summary>
        /// Most reads below use AsNoTracking, so the entities they return are detached and every
        /// change to them has to be written back with UpdateAsync.
        /// </summary>
        private readonly IRepository<Plan, Guid> _planRepository;
        private readonly IRepository<PlanRoute, Guid> _planRouteRepository;
        private readonly IRepository<PlanNodes, Guid> _planNodesRepository;
        private readonly IRepository<PlanNodesSub, Guid> _planNodesSubRepository;
        private readonly IRepository<PlanNodesTransData, Guid> _tranDataRepository;
        private readonly IRepository<PlanNodesAgent, Guid> _planNodesAgentRepoistory;
        private readonly IRepository<PlanNodesVVInfo, Guid> _planNodesVVInfoRepository;
        private readonly IRepository<PlanNodesWHAreas, Guid> _planNodesWHAreaRepository;
        private readonly IRepository<Handover, Guid> _handoverRepository;
        private readonly IRepository<HandoverNodes, Guid> _handoverNodesRepository;
        private readonly IRepository<HandoverNodesTransData, Guid> _handoverTransDataRepoistory;
        private readonly IRepository<DALREREL.TORNEVEL.Pub.Domain.Entities.Sign, Guid> _signRepository;
        private readonly IRepository<SysUser, long> _sysUserRepository;

        /// <summary>
        /// Parameters arrive in a different order from the fields; each is assigned by name, so the
        /// order of either list does not matter.
        /// </summary>
        public PlanNodeAppService(IRepository<Plan, Guid> planRepository,
            IRepository<DALREREL.TORNEVEL.Pub.Domain.Entities.Sign, Guid> signRepository,
            IRepository<SysUser, long> userRepository,
            IRepository<PlanRoute, Guid> planRouteRepository,
            IRepository<PlanNodes, Guid> planNodesRepository,
            IRepository<PlanNodesSub, Guid> planNodesSubRepository,
            IRepository<PlanNodesTransData, Guid> tranDataRepository,
            IRepository<PlanNodesAgent, Guid> planNodesAgentRepoistory,
            IRepository<PlanNodesVVInfo, Guid> planNodesVVInfoRepository,
            IRepository<PlanNodesWHAreas, Guid> planNodesWHAreaRepository,
            IRepository<Handover, Guid> handoverRepository,
            IRepository<HandoverNodes, Guid> handoverNodesRepository,
            IRepository<HandoverNodesTransData, Guid> handoverTransDataRepoistory
            )
        {
            _planRepository = planRepository;
            _planRouteRepository = planRouteRepository;
            _planNodesRepository = planNodesRepository;
            _planNodesSubRepository = planNodesSubRepository;
            _tranDataRepository = tranDataRepository;
            _planNodesAgentRepoistory = planNodesAgentRepoistory;
            _handoverRepository = handoverRepository;
            _planNodesVVInfoRepository = planNodesVVInfoRepository;
            _planNodesWHAreaRepository = planNodesWHAreaRepository;
            _handoverNodesRepository = handoverNodesRepository;
            _handoverTransDataRepoistory = handoverTransDataRepoistory;
            _signRepository = signRepository;
            _sysUserRepository = userRepository;
        }
        /// <summary>
        /// Returns 1 when transport data already points at one of the node's subs. Returns 2 when
        /// the node is the begin or end of the plan's side route and transport data exists on any
        /// sub of that route. Returns 0 when neither holds.
        /// </summary>
        [HttpPost]
        public int CheckNodeTransData(EntityDto<Guid> input)
        {
            int flag = 0;
            PlanNodes entity = _planNodesRepository.GetAll().AsNoTracking().Where(x => x.Id == input.Id).ToList().FirstOrDefault();
            // Transport data references subs, not nodes, so the node's sub Ids are collected first
            // and matched against the data.
            List<Guid> subIdList = _planNodesSubRepository.GetAll().AsNoTracking().Where(x => x.NodeId == input.Id).Select(x => x.Id).ToList();
            List<PlanNodesTransData> transList = null;
            // For a node of NodeType 2 the data is matched through TransNodeId; for every other
            // type it is matched as sender (SendNodeId) or receiver (RecNodeId). An empty
            // subIdList matches nothing and falls through to the side-route check.
            var iii = _tranDataRepository.GetAll().AsNoTracking(); if (entity.NodeType == 2) transList = iii.Where(x => subIdList.Contains(x.TransNodeId.Value)).ToList(); else transList = iii.Where(x => subIdList.Contains(x.SendNodeId) || subIdList.Contains(x.RecNodeId.Value)).ToList();
            if (transList.Count > 0)
            {
                return 1;
            }
            else
            {
                //如果删除节点对应路线只有一个支线组
                PlanRoute sideRoute = _planRouteRepository.GetAll().AsNoTracking().Where(x => x.PlanId == entity.PlanId && x.RouteType == 2).ToList().FirstOrDefault();
                // Only the first RouteType 2 route found for the plan is considered. The wider
                // check runs only when this node is that route's BeginNodeId or EndNodeId.
                if (sideRoute != null && (entity.Id == sideRoute.BeginNodeId || entity.Id == sideRoute.EndNodeId))
                {
                    // Collects the subs of every node on the side route and matches them only as
                    // sender or receiver, whatever their NodeType.
                    List<Guid> nodeIdList = _planNodesRepository.GetAll().AsNoTracking().Where(x => x.PlanRouteId == sideRoute.Id).Select(x => x.Id).ToList();
                    subIdList = _planNodesSubRepository.GetAll().AsNoTracking().Where(x => nodeIdList.Contains(x.NodeId)).Select(x => x.Id).ToList();
                    transList = _tranDataRepository.GetAll().AsNoTracking().Where(x => subIdList.Contains(x.SendNodeId) || subIdList.Contains(x.RecNodeId.Value)).ToList();
                    if (transList.Count > 0)
                    {
                        return 2;
                    }
                }
                return flag;
            }
        }

        /// <summary>
        /// Returns 1 and deletes nothing while transport data still names this sub as its
        /// TransNodeId. Otherwise it notifies the agents, removes the sub's agent, warehouse area
        /// and VVInfo rows and then the sub itself, and returns 0.
        /// </summary>
        [UnitOfWork]
        public async Task<int> DeleteNodeSub(EntityDto<Guid> input)
        {
            List<PlanNodesTransData> transList = _tranDataRepository.GetAll().AsNoTracking().Where(x => x.TransNodeId == input.Id).ToList();
            if (transList.Count > 0)
            {
                return 1;
            }

            // Agent rows without an AgentUserId are skipped, and Distinct keeps one entry per
            // user, so a user delegated twice receives one notice.
            var agentUserIdList = _planNodesAgentRepoistory.GetAll().AsNoTracking().Where(x => x.NodeSubId == input.Id && x.AgentUserId != null).Select(x => x.AgentUserId.Value).Distinct().ToArray();
            if (agentUserIdList.Length > 0)
            {
                // Plan and PlanNode are included because the notice needs the plan and a text
                // built from NodeIndex and SubName; node index 3 and sub "A" give "运输3：A".
                PlanNodesSub entity = _planNodesSubRepository.GetAll().Include(x => x.Plan).Include(x => x.PlanNode).AsNoTracking().Where(x => x.Id == input.Id).ToList().FirstOrDefault();
                //如果有委托对象，删除节点时发送消息通知
                TMPublicService.SendMessage(entity.Plan, null, 15, $"运输{entity.PlanNode.NodeIndex}：{entity.SubName}", true, agentUserIdList);
            }

            // Rows keyed by NodeSubId are deleted before the sub row itself, and all four deletes
            // run in the method's unit of work.
            await _planNodesAgentRepoistory.DeleteAsync(x => x.NodeSubId == input.Id);
            await _planNodesWHAreaRepository.DeleteAsync(x => x.NodeSubId == input.Id);
            await _planNodesVVInfoRepository.DeleteAsync(x => x.NodeSubId == input.Id);
            await _planNodesSubRepository.DeleteAsync(x => x.Id == input.Id);
            return 0;

        }
        /// <summary>
        /// Maps the DTO onto the stored sub and saves it. When input.IsChange is set it sends a
        /// change notice, and if IsApply flipped it also notifies the plan's active agents and its
        /// creator.
        /// </summary>
        public async Task<PlanNodesSubDto> UpdateNodeSub(PlanNodesSubDto input)
        {
            bool isApplyChange = false;
            // Loaded with PlanNode included, because GetNodeName below reads NodeType and
            // NodeIndex from it.
            PlanNodesSub entity = _planNodesSubRepository.GetAll().Include(x => x.PlanNode).Where(x => x.Id == input.Id).ToList().FirstOrDefault();
            // The comparison must run before ObjectMapper.Map, which copies input.IsApply onto the
            // entity and would make both sides equal.
            isApplyChange = input.IsApply != entity.IsApply;
            ObjectMapper.Map(input, entity);
            entity = await _planNodesSubRepository.UpdateAsync(entity);
            if (input.IsChange)
            {
                //变更通知
                var plan = _planRepository.GetAll().AsNoTracking().Where(x => x.Id == entity.PlanId).ToList().FirstOrDefault();
                string nodeNames = TMPublicService.GetNodeName(entity.PlanNode.NodeType, entity.PlanNode.NodeIndex) + "-" + entity.SubName;
                TMPublicService.SendMessage(plan, null, 3, nodeNames);

                if (isApplyChange)
                {
                    // Only agents with AgentState 1 are notified, and the current user is left out
                    // of the list.
                    var agentList = _planNodesAgentRepoistory.GetAll().AsNoTracking().Where(x => x.PlanId == entity.PlanId && x.AgentState == 1 && x.AgentUserId != UserService.UserId).ToList();
                    var userIdList = agentList.Select(x => x.AgentUserId.Value).Distinct().ToList();
                    // The plan creator is added only when absent, so the list holds no duplicate;
                    // agents {5, 7} with creator 7 stay {5, 7}.
                    if (!userIdList.Contains(plan.CreatorUserId.Value))
                    {
                        userIdList.Add(plan.CreatorUserId.Value);
                    }
                    TMPublicService.SendMessage(plan, null, 4, entity.SubName, entity.IsApply, userIdList.ToArray());
                }
            }

            return ObjectMapper.Map<PlanNodesSubDto>(entity);
        }

        /// <summary>
        /// input.Id is the sub whose state changes (transNode) and input.NodeId is the sub holding
        /// the stored info. RecOrSend 1 means receive and 2 means send. States 1, 3, 4 and 2 mean
        /// apply, reject, revoke and confirm, as the log texts show. Returns 0 only when the
        /// receive check blocks; otherwise it saves and returns 1.
        /// </summary>
        [UnitOfWork]
        public async Task<int> UpdateNodeSubState(NodeSubTemp input)
        {
            //状态信息对象
            PlanNodesSub transNode = _planNodesSubRepository.GetAll().Include(x => x.PlanNode).Include(x => x.Plan).AsNoTracking().Where(x => x.Id == input.Id).ToList().FirstOrDefault();
            //存储信息节点
            PlanNodesSub storeNodeSub = _planNodesSubRepository.GetAll().Include(x => x.PlanNode).AsNoTracking().Where(x => x.Id == input.NodeId).ToList().FirstOrDefault();

            // Read separately from transNode.Plan and used only for the contract checks in the
            // confirm branch.
            Plan plan = _planRepository.GetAll().AsNoTracking().Where(x => x.Id == transNode.PlanId).ToList().FirstOrDefault();
            // A receive apply or confirm is refused, with nothing changed, while any transport
            // data from transNode to the receiving sub still has DataState 0.
            if (input.RecOrSend == 1 && (input.State == 1 || input.State == 2))
            {
                //是否还有物流未录入接收信息
                var list = _tranDataRepository.GetAll().AsNoTracking().Where(x => x.TransNodeId == transNode.Id && x.RecNodeId == input.NodeId && x.DataState == 0).ToList();
                if (list.Count > 0)
                {
                    return 0;
                }
            }

            // Agents are matched by a BusinessTypes value built from the direction; RecOrSend 2
            // gives "1-2". This list supplies recipients and is reset in the revoke and confirm
            // branches.
            var agentList = _planNodesAgentRepoistory.GetAll().AsNoTracking().Where(x => x.NodeSubId == input.NodeId && x.BusinessTypes == "1" + "-" + input.RecOrSend).ToList();


            // Only the state field for the chosen direction changes, and the other keeps its
            // stored value. The remark replaces StateExplain only when it is non-empty.
            transNode.RecState = input.RecOrSend == 1 ? Convert.ToInt32(input.State) : transNode.RecState;
            transNode.SendState = input.RecOrSend == 2 ? Convert.ToInt32(input.State) : transNode.SendState;
            transNode.StateExplain = !string.IsNullOrEmpty(input.Remark) ? input.Remark : transNode.StateExplain;

            if (input.State == 1 || input.State == 3)
            {
                //申请完成或驳回时记录流程信息,确认时满足任何条件记录信息
                TMPublicService.WritePlanLog(transNode.PlanId, storeNodeSub.NodeId, transNode.Id, input.RecOrSend, input.State == 1 ? "申请完成" : "驳回申请", input.Remark);
                // An apply (State 1) goes to the plan creator alone. A reject (State 3) goes to
                // the distinct agent users, with the first agent row also passed to SendMessage.
                var userIds = input.State == 1 ? new long[] { transNode.Plan.CreatorUserId.Value } : agentList.Select(x => x.AgentUserId.Value).Distinct().ToArray();
                if (input.State == 1)
                    TMPublicService.SendMessage(transNode.Plan, null, 8, transNode.SubName, input.State == 1, userIds);
                else
                    TMPublicService.SendMessage(transNode.Plan, agentList.FirstOrDefault(), 8, transNode.SubName, input.State == 1, userIds);
            }
            else if (input.State == 4)
            {
                //撤销
                PlanNodes planNodeTrans = input.Id != input.NodeId ? _planNodesRepository.GetAll().AsNoTracking().First(x => x.Id == transNode.NodeId) : storeNodeSub.PlanNode;
                // Revoke sets the node of transNode back to NodeState 1; that node is saved at the
                // end of the method together with transNode.
                transNode.PlanNode.NodeState = 1;
                // When the stored-info sub is a different sub, its node is reset and saved here,
                // because only transNode.PlanNode is written at the end.
                if (transNode.Id != storeNodeSub.Id)
                {
                    storeNodeSub.PlanNode.NodeState = 1;
                    await _planNodesRepository.UpdateAsync(storeNodeSub.PlanNode);
                }
                // Agents return to AgentState 1, the value that the confirm branch moves to 2.
                if (agentList.Count > 0)
                {
                    foreach (var agent in agentList)
                    {
                        agent.AgentState = 1;
                        await _planNodesAgentRepoistory.UpdateAsync(agent);
                    }
                }
                //记录操作日志信息
                TMPublicService.WritePlanLog(transNode.PlanId, storeNodeSub.PlanNode.Id, transNode.Id, input.RecOrSend, "撤销完成", input.Remark);

                //发送消息通知

                var userIds = agentList.Where(x => x.NodeSubId == transNode.Id && x.BusinessTypes == "1" + "-" + input.RecOrSend).Select(x => x.AgentUserId.Value).Distinct().ToArray();
                // agentList was filtered by NodeSubId == input.NodeId, so this filter keeps users
                // only when input.Id equals input.NodeId; otherwise userIds is empty.
                TMPublicService.SendMessage(transNode.Plan, null, 9, transNode.SubName, false, userIds);
                //发送消息通知end
            }
            else if (input.State == 2)
            {
                //部分节点物流信息待录入全部录入完成后需要处理方可确认完成
                var allPlanNodes = _planNodesRepository.GetAll().Include(x => x.PlanNodesSubs).AsNoTracking().Where(x => x.PlanId == transNode.PlanId).ToList();
                // The node that owns transNode, loaded with its subs so that totalCount below can
                // inspect the sibling subs.
                var planNodesTrans = allPlanNodes.Where(x => x.Id == transNode.NodeId).FirstOrDefault();//端节点才会存在询价物流不一致情况
                //检查合同是否变更
                if (input.RecOrSend == 2 && DeliveryTypeManage.IsPortClosure(transNode.Plan.HandoverType)&& planNodesTrans.IsHandover && input.Id == input.NodeId)
                {
                    //首段发送节点通知执行
                    transNode.SendState = 2;
                    // First-segment send confirm. For a send on a port-closure handover type, from
                    // a handover node, where the trans and stored-info subs are the same, the sub
                    // and its node complete at once without the count checks below.
                    transNode.PlanNode.NodeState = 2;
                    // When the plan has a contract that fails IsValidConfirmed for the current
                    // org, the handover node for this sub goes to NodeState 3 and its handover to
                    // HandoverState 2.
                    if (plan != null && plan.ContractId.HasValue)
                    {
                        if (!this.ConfirmedValidation.IsValidConfirmed(plan.ContractId.Value, UserService.OrgId.Value, "TM"))
                        {
                            //合同已变更阻止节点处理完成
                            var handoverNodes = _handoverNodesRepository.GetAll().AsNoTracking().Where(x => x.PlanNodeSubId == transNode.Id).FirstOrDefault();
                            handoverNodes.NodeState = 3;
                            var handover = _handoverRepository.GetAll().AsNoTracking().Where(x => x.Id == handoverNodes.HandoverId).FirstOrDefault();
                            handover.HandoverState = 2;
                            await _handoverNodesRepository.UpdateAsync(handoverNodes);
                            await _handoverRepository.UpdateAsync(handover);
                        }
                    }
                }
                else
                {
                    // Holds the PlanNodes that owns sub input.NodeId, not a sub; the completion
                    // branches below set its NodeState.
                    var nodeSub = allPlanNodes.Where(x => x.PlanNodesSubs.Any(b => b.Id == input.NodeId)).FirstOrDefault();
                    PlanNodes otherPlanNodes = null;
                    // With OtherRouteIds set, the other route is OtherRouteIds parsed as one Guid
                    // when the trans node and this node share a route, and this node's own route
                    // otherwise. Guid.Parse throws FormatException for text that is not a single
                    // Guid.
                    if (nodeSub.OtherRouteIds != null)
                    {
                        // new Guid() is Guid.Empty, and both branches replace it before use.
                        Guid oatherRouteId = new Guid();
                        if (planNodesTrans.PlanRouteId == nodeSub.PlanRouteId)
                        {
                            oatherRouteId = Guid.Parse(nodeSub.OtherRouteIds);
                        }
                        else
                        {
                            oatherRouteId = nodeSub.PlanRouteId;
                        }
                        if (input.RecOrSend == 2)
                        {
                            // For a send, the counterpart is the NodeType 2 node on the other
                            // route at the same NodeIndex. For a receive, it is the first such
                            // node in load order with NodeIndex at most NodeIndex - 1.
                            otherPlanNodes = allPlanNodes.Where(x => x.PlanRouteId == oatherRouteId).Where(x => x.NodeIndex == nodeSub.NodeIndex && x.NodeType == 2).FirstOrDefault();
                        }
                        else
                        {
                            otherPlanNodes = allPlanNodes.Where(x => x.PlanRouteId == oatherRouteId).Where(x => x.NodeIndex <= (nodeSub.NodeIndex - 1) && x.NodeType == 2).FirstOrDefault();
                        }
                    }
                    // Counts sibling subs of transNode's node that are not yet at both SendState 2
                    // and RecState 2. transNode is excluded because its new state exists only in
                    // memory. If subs A and B are done and transNode is now 2/2, totalCount is 0
                    // and the node becomes NodeState 2.
                    var totalCount = planNodesTrans.PlanNodesSubs.Where(x => !(x.SendState == 2 && x.RecState == 2) && x.Id != transNode.Id).Count();
                    if (totalCount == 0 && transNode.SendState == 2 && transNode.RecState == 2)
                    {
                        //所有节点物流信息录入完成
                        transNode.PlanNode.NodeState = 2;
                    }

                    // sendCount counts NodeType 2 nodes at this node's NodeIndex that have any sub
                    // not yet sent. recCount counts those at NodeIndex - 1 that have any sub not
                    // yet received. Both read stored rows, so this call's change is not reflected
                    // in them.
                    int sendCount = allPlanNodes.Where(x => x.NodeIndex == nodeSub.NodeIndex && x.NodeType == 2 && x.PlanNodesSubs.Any(b => b.SendState != 2)).Count();
                    int recCount = allPlanNodes.Where(x => x.NodeIndex == (nodeSub.NodeIndex - 1) && x.NodeType == 2 && x.PlanNodesSubs.Any(b => b.RecState != 2)).Count();
                    int otherCount = 0;
                    // otherCount is the number of subs on the counterpart node still pending in
                    // the same direction; it stays 0 when there is no counterpart.
                    if (otherPlanNodes != null)
                    {
                        if (input.RecOrSend == 1)
                            otherCount = otherPlanNodes.PlanNodesSubs.Where(x => x.RecState != 2).Count();
                        else if (input.RecOrSend == 2)
                            otherCount = otherPlanNodes.PlanNodesSubs.Where(x => x.SendState != 2).Count();
                    }
                    //情形0: 物流信息一致或有一个物流信息未一致的情况下，完成发送物流信息录入时，将节点置为接收物流信息状态
                    //情形1：物流信息未完成核对的情况下，完成发送物流信息录入时，将节点置为接收物流信息状态；当所有物流信息完成核对，且信息一致或有一个物流信息未一致的情况下，节点才变为确认完成状态
                    if (input.RecOrSend == 2 && nodeSub.NodeType == 1 && sendCount == 1 && otherCount == 0 && transNode.SendState == 2)
                    {
                        // A send on a NodeType 1 node completes it when sendCount is 1, the
                        // counterpart has nothing pending and transNode is now sent.
                        nodeSub.NodeState = 2;
                        // When the completed node is transNode's own node, the change goes onto
                        // transNode.PlanNode, which is saved at the end, so that row is written
                        // through a single instance.
                        if (nodeSub.Id == transNode.NodeId) transNode.PlanNode.NodeState = 2; else await _planNodesRepository.UpdateAsync(nodeSub);
                    }
                    else if (input.RecOrSend == 1 && nodeSub.NodeType == 4 && recCount == 1 && otherCount == 0 && !DeliveryTypeManage.IsPortClosure(transNode.Plan.HandoverType))
                    {
                        // A receive on a NodeType 4 node completes it when recCount is 1, nothing
                        // is pending on the counterpart and the handover type is not port closure.
                        nodeSub.NodeState = 2;
                        if (nodeSub.Id == transNode.NodeId) transNode.PlanNode.NodeState = 2; else await _planNodesRepository.UpdateAsync(nodeSub);
                    }
                    else if (!(sendCount > 1 || recCount != 0) || (sendCount == 0 && recCount <= 1 && otherCount == 0))
                    {
                        // Otherwise completion needs either sendCount ≤ 1 and recCount 0, or
                        // sendCount 0, recCount ≤ 1 and otherCount 0. sendCount 1 with recCount 0
                        // completes even with otherCount 2, while sendCount 0 with recCount 1
                        // needs otherCount 0.
                        nodeSub.NodeState = 2;
                        if (nodeSub.Id == transNode.NodeId) transNode.PlanNode.NodeState = 2; else await _planNodesRepository.UpdateAsync(nodeSub);
                    }
                    // Agents move to AgentState 2. The "确认完成" log and the notice are written only
                    // when matching agents exist.
                    if (agentList.Count > 0)
                    {
                        foreach (var agent in agentList)
                        {
                            agent.AgentState = 2;
                            await _planNodesAgentRepoistory.UpdateAsync(agent);
                        }

                        TMPublicService.WritePlanLog(transNode.PlanId, storeNodeSub.NodeId, transNode.Id, input.RecOrSend, "确认完成", input.Remark);

                        var userIds = agentList.Select(x => x.AgentUserId.Value).Distinct().ToList();
                        TMPublicService.SendMessage(transNode.Plan, null, 9, transNode.SubName, true, userIds.ToArray());
                    }
                    //处理首段启运卸船信息
                    if (nodeSub.IsHandover)
                    {
                        // The handover node is looked up by transNode's Id. For port-closure
                        // handover types the first sub of nodeSub in load order is used instead,
                        // so nodeSub must then have at least one sub.
                        var handOverSubById = transNode.Id;
                        if (nodeSub.IsHandover && DeliveryTypeManage.IsPortClosure(transNode.Plan.HandoverType))
                        {
                            handOverSubById = nodeSub.PlanNodesSubs[0].Id;
                        }
                        if (handOverSubById != Guid.Empty)
                        {
                            // Handover is included because its state and DemanderDeptId are used
                            // below; when no handover node exists for that sub, nothing further
                            // happens.
                            var handOverSub = _handoverNodesRepository.GetAll().Include(x=>x.Handover).AsNoTracking().Where(x => x.PlanNodeSubId == handOverSubById).FirstOrDefault();
                            if (handOverSub != null)
                            {
                                if (plan !=null && plan.ContractId.HasValue)
                                {
                                    // A failing contract check stops the handover node (NodeState
                                    // 3). The whole handover moves to HandoverState 2 only when
                                    // nodeSub's NodeState is 2 at this point.
                                    if (!this.ConfirmedValidation.IsValidConfirmed(plan.ContractId.Value, UserService.OrgId.Value, "TM"))
                                    {
                                        //合同变更影响首段节点下节点
                                        handOverSub.NodeState = 3;
                                        await _handoverNodesRepository.UpdateAsync(handOverSub);
                                        //首端主节点确认完成时为真实变更，影响后续继续操作，订单只确认了一个节点不能中止
                                        if (nodeSub.NodeState == 2)
                                        {
                                            handOverSub.Handover.HandoverState = 2;
                                            await _handoverRepository.UpdateAsync(handOverSub.Handover);
                                        }           
                                    }
                                    else
                                    {
                                        // A passing check opens the handover node (NodeState 1).
                                        // It then notifies the main user of the handover's
                                        // demander department, followed by any agents with
                                        // BusinessTypes "3" on input.Id.
                                        handOverSub.NodeState = 1;
                                        await _handoverNodesRepository.UpdateAsync(handOverSub);
                                        //通知需求端负责人
                                        TMPublicService.SendMessage(transNode.Plan, null, 13, transNode.SubName, false, new long[] { UserService.GetOrgMainUser(handOverSub.Handover.DemanderDeptId.Value).Id });

                                        var agentUserIds= _planNodesAgentRepoistory.GetAll().AsNoTracking().Where(x => x.NodeSubId== input.Id && x.BusinessTypes == "3").Select(x => x.AgentUserId.Value).ToList();
                                        if (agentUserIds.Count>0) {
                                            TMPublicService.SendMessage(transNode.Plan, null, 13, transNode.SubName, true, agentUserIds.ToArray());
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Every branch that does not return early ends here. transNode and its PlanNode are
            // written, and SaveChanges flushes the unit of work before 1 is returned. In the apply
            // and reject branches the node is written unchanged.
            await _planNodesSubRepository.UpdateAsync(transNode);
            await _planNodesRepository.UpdateAsync(transNode.PlanNode);
            CurrentUnitOfWork.SaveChanges();
            return 1;
        }

        /// <summary>
        /// input.Id is a HandoverNodes Id. Returns 0 when a confirm or send-back is blocked.
        /// Otherwise it sets the node to input.State, runs the follow-up for that state and returns
        /// 1; states without a branch only update the node.
        /// </summary>
        [UnitOfWork]
        public async Task<int> UpdateNodeSubConfirmState(NodeSubTemp input)
        {
            if (input.State == 2 || input.State == 3)
            {
                // States 2 and 3 are refused while any transport data of the handover node has a
                // ConfirmState other than 1.
                int count = _handoverTransDataRepoistory.GetAll().AsNoTracking().Where(x => x.HandoverNodesId == input.Id && x.ConfirmState != 1).Count();
                if (count > 0)
                {
                    return 0;
                }
            }
            HandoverNodes handoverNode = _handoverNodesRepository.GetAll().AsNoTracking().Where(x => x.Id == input.Id).ToList().FirstOrDefault();
            Handover handover = _handoverRepository.GetAll().AsNoTracking().Where(x => x.Id == handoverNode.HandoverId).ToList().FirstOrDefault();
            List<HandoverNodes> handoverNodesList = _handoverNodesRepository.GetAll().AsNoTracking().Where(x => x.HandoverId == handover.Id).ToList();
            PlanNodesSub nodeSub = null;
            // The linked sub is loaded only when the handover has a PlanId and the node has a
            // PlanNodeSubId. Without it, the notices for states 2, 4 and 5 are skipped.
            if (handover.PlanId.HasValue && handoverNode.PlanNodeSubId.HasValue) nodeSub = _planNodesSubRepository.GetAll().AsNoTracking().Where(x => x.Id == handoverNode.PlanNodeSubId).ToList().FirstOrDefault();
            // Agents with BusinessTypes "3" on the linked sub supply the recipients and are reset
            // on a send-back.
            List<PlanNodesAgent> agentList = _planNodesAgentRepoistory.GetAll().AsNoTracking().Where(x => x.NodeSubId == handoverNode.PlanNodeSubId && x.BusinessTypes == "3").ToList();
            // State and remark overwrite the node every time, even with an empty remark, unlike
            // the remark handling in UpdateNodeSubState.
            handoverNode.NodeState = input.State;
            handoverNode.StateExplain = input.Remark;
            handoverNode = await _handoverNodesRepository.UpdateAsync(handoverNode);
            // State 2 notifies only the creator of the first agent row (Take(1)), while State 4
            // notifies every distinct agent user. The Plan argument carries the handover's Id and
            // HandoverCode.
            if ((input.State == 2 || input.State == 4) && nodeSub != null)
            {
                //确认完成或撤销时发送消息通知变更任务负责人
                var userIds = input.State == 2 ? agentList.Select(x => x.CreatorUserId.Value).Take(1).ToArray() : agentList.Select(x => x.AgentUserId.Value).Distinct().ToArray();
                TMPublicService.SendMessage(new Plan() { Id = handover.Id, PlanCode = handover.HandoverCode }, null, 10, nodeSub.SubName, input.State == 2, userIds);
            }
            else if (input.State == 5 && nodeSub != null)
            {
                //拒绝
                nodeSub.ConfirmState = 2;
                // A refusal (State 5) sets the sub's ConfirmState to 2 with the remark, then
                // notifies the agents and the handover creator, passing the remark along.
                nodeSub.StateExplain = input.Remark;
                await _planNodesSubRepository.UpdateAsync(nodeSub);
                //发送消息通知变更任务负责人
                var userIdList = agentList.Select(x => x.AgentUserId.Value).Distinct().ToList();
                TMPublicService.SendMessage(new Plan() { Id = handover.Id, PlanCode = handover.HandoverCode }, null, 11, nodeSub.SubName, true, agentList.Select(x => x.AgentUserId.Value).Distinct().ToArray(), input.Remark);
                TMPublicService.SendMessage(new Plan() { Id = handover.Id, PlanCode = handover.HandoverCode }, null, 11, nodeSub.SubName, false, new long[] { handover.CreatorUserId.Value }, input.Remark);

            }
            else if (input.State == 3)
            {
                //打回重做
                if (nodeSub != null)
                {
                    // A send-back (State 3) returns the sub to ConfirmState 1 and its agents to
                    // AgentState 2.
                    nodeSub.ConfirmState = 1;
                    await _planNodesSubRepository.UpdateAsync(nodeSub);
                }
                foreach (var agent in agentList)
                {
                    agent.AgentState = 2;
                    await _planNodesAgentRepoistory.UpdateAsync(agent);
                }

                // handoverNodesList was read before this node changed, so this node is excluded by
                // Id. When every other node is at 3, or there is no other node, the handover moves
                // to 2; three nodes with the other two at 3 give a count of 0.
                int count = handoverNodesList.Where(x => x.Id != handoverNode.Id && x.NodeState != 3).Count();
                if (count == 0)
                {
                    handover.HandoverState = 2;
                    await _handoverRepository.UpdateAsync(handover);
                }
                var userIdList = agentList.Select(x => x.AgentUserId.Value).Distinct().ToList();
                if (nodeSub != null)
                {
                    TMPublicService.SendMessage(new Plan() { Id = handover.Id, PlanCode = handover.HandoverCode }, null, 12, nodeSub.SubName, true, agentList.Select(x => x.AgentUserId.Value).Distinct().ToArray());
                    TMPublicService.SendMessage(new Plan() { Id = handover.Id, PlanCode = handover.HandoverCode }, null, 12, nodeSub.SubName, false, new long[] { handover.CreatorUserId.Value });
                }

            }
            return 1;
        }

        /// <summary>
        /// Reads one sub without tracking and maps it to the DTO.
        /// </summary>
        public async Task<PlanNodesSubDto> GetPlanNodeSubInfo(Guid Id)
        {
            var model = await _planNodesSubRepository.GetAll().AsNoTracking().Where(x => x.Id == Id).FirstOrDefaultAsync();
            return ObjectMapper.Map<PlanNodesSubDto>(model);
        }
        /// <summary>
        /// ABP input validation is switched off for this method. It finds the transport node
        /// between the section's start sub and optional end sub and returns that node's subs as
        /// options. When the section spans the side route, the side route's subs are added.
        /// </summary>
        [DisableValidation]
        public ListResultDto<object> GetSectionTransSubList(NodeSubTemp input)
        {
            // Nodes are loaded with PlanRoute, and subs with PlanNode and PlanRoute, because the
            // selection below compares RouteType and OrderNum on both.
            var allNodeList = _planNodesRepository.GetAll().AsNoTracking().Include(x => x.PlanRoute).Where(x => x.PlanId == input.PlanId.Value).ToList();
            var allSubList = _planNodesSubRepository.GetAll().AsNoTracking().Where(x => x.PlanId == input.PlanId.Value).Include(x => x.PlanNode).ThenInclude(x => x.PlanRoute).ToList();
            //最新调整只有首端卸船、装卸船操作分别归类属于哪个区段
            PlanNodes startNode = allSubList.Where(x => x.Id == input.StartSubId.Value).ToList().FirstOrDefault().PlanNode;
            // EndSubId is optional. Without it endNode is null, which the send-on-main-route case
            // treats as the last main-route section. A receive needs EndSubId, because endNode is
            // dereferenced there.
            PlanNodes endNode = input.EndSubId.HasValue ? allSubList.Where(x => x.Id == input.EndSubId.Value).ToList().FirstOrDefault().PlanNode : null;
            PlanNodes transNode = null;
            if (input.RecOrSend == 2)
            {
                //发送物流信息时
                if (input.RouteType == 1)//主航线
                {
                    // Send on the main route picks the next main-route node after the start; start
                    // OrderNum 3 gives OrderNum 4. Without an end sub it picks the start node
                    // itself.
                    if (endNode != null)
                    {
                        //不是最后一段主航线
                        transNode = allNodeList.Where(x => x.PlanRoute.RouteType == 1 && x.OrderNum == startNode.OrderNum + 1).ToList().FirstOrDefault();
                    }
                    else
                    {
                        transNode = startNode;//最后一段卸船
                    }
                }
                else//支航线运抵节点
                {
                    // Send to a side route picks the first side node (OrderNum 1) when the start
                    // is on the main route, and the side node after the start otherwise.
                    if (startNode.PlanRoute.RouteType == 1)//发车
                    {
                        transNode = allNodeList.Where(x => x.PlanRoute.RouteType == 2 && x.OrderNum == 1).ToList().FirstOrDefault();
                    }
                    else
                    {
                        transNode = allNodeList.Where(x => x.PlanRoute.RouteType == 2 && x.OrderNum == startNode.OrderNum + 1).ToList().FirstOrDefault();
                    }
                }
            }
            else
            {
                //接收物流信息时
                if (input.RouteType == 1)//主航线
                {
                    // Receive on the main route picks the main-route node just before the end; end
                    // OrderNum 5 gives OrderNum 4.
                    transNode = allNodeList.Where(x => x.PlanRoute.RouteType == 1 && x.OrderNum == endNode.OrderNum - 1).ToList().FirstOrDefault();
                }
                else//支航线运抵节点
                {
                    // Receive from a side route picks the side node with the highest OrderNum when
                    // the end is on the main route, and the side node just before the end
                    // otherwise.
                    if (endNode.PlanRoute.RouteType == 1)//发车
                    {
                        transNode = allNodeList.Where(x => x.PlanRoute.RouteType == 2).OrderByDescending(x => x.OrderNum).ToList().FirstOrDefault();
                    }
                    else
                    {
                        transNode = allNodeList.Where(x => x.PlanRoute.RouteType == 2 && x.OrderNum == endNode.OrderNum - 1).ToList().FirstOrDefault();
                    }
                }
            }
            // transNode must have been found. Its subs are projected to anonymous objects holding
            // Id, SubName, SubIndex and TransType.
            var list = allSubList.Where(x => x.NodeId == transNode.Id).ToList().Select(item => new { Id = item.Id, SubName = item.SubName, SubIndex = item.SubIndex, TransType = item.TransType }).ToList();
            if (endNode != null)
            {
                //增加支线组选项
                var sideNodeList = allNodeList.Where(x => x.PlanRoute.RouteType == 2).ToList();
                // Side-route options are appended only when the plan has exactly one side-route
                // node and the section runs from that route's begin node to its end node.
                if (sideNodeList.Count == 1)
                {
                    PlanRoute sideRoute = sideNodeList[0].PlanRoute;
                    if (startNode.Id == sideRoute.BeginNodeId && endNode.Id == sideRoute.EndNodeId)
                    {
                        var temp1 = allSubList.Where(x => x.NodeId == sideNodeList[0].Id).ToList();
                        {
                            foreach (var tt in temp1)
                            {
                                list.Add(new { Id = tt.Id, SubName = tt.SubName, SubIndex = tt.SubIndex, TransType = tt.TransType });
                            }
                        }
                    }
                }

            }
            ListResultDto<object> uu = new ListResultDto<object>(list);
            return uu;
        }
        /// <summary>
        /// Builds one display object for sub input.Id. Dates are shown as yyyy-MM-dd or "", missing
        /// strings as "" and missing amounts as 0. Sending reads the real sent amount from the
        /// StartSubId sub. Receiving reads the planned and real received amounts and the receiver
        /// contact from the EndSubId sub. The other fields come from input.Id.
        /// </summary>
        [DisableValidation]
        //现物流核对信息发送和接收分开处理后不需要此模块
        public object GetSectionNodeInfo(NodeSubTemp input)
        {
            // All subs of the plan are loaded once, and both subs are then picked from memory.
            List<PlanNodesSub> allSubList = _planNodesSubRepository.GetAll().AsNoTracking().Where(x => x.PlanId == input.PlanId).ToList();
            var objList = allSubList.Where(x => x.Id == input.Id).ToList();
            PlanNodesSub thisSub = objList.FirstOrDefault();
            PlanNodesSub thatSub = null;
            object sub = null;
            if (input.RecOrSend == 2)
            {
                thatSub = allSubList.Where(x => x.Id == input.StartSubId.Value).ToList().FirstOrDefault();
                //转换为实际控制港到分港
                sub = new
                {
                    SendTime = thisSub.SendTime == null ? "" : thisSub.SendTime.Value.ToString("yyyy-MM-dd"),
                    RecTime = thisSub.RecTime == null ? "" : thisSub.RecTime.Value.ToString("yyyy-MM-dd"),
                    PlanSendAmount = thisSub.PlanSendAmount != null ? thisSub.PlanSendAmount : 0,
                    RealSendAmount = thatSub.RealSendAmount != null ? thatSub.RealSendAmount : 0,
                    Consignor = thisSub.Consignor == null ? "" : thisSub.Consignor,
                    Carrier = thisSub.Carrier == null ? "" : thisSub.Carrier,
                    SendPerson = thisSub.SendPerson == null ? "" : thisSub.SendPerson,
                    SendPersonTel = thisSub.SendPersonTel == null ? "" : thisSub.SendPersonTel,
                    SendState = thisSub.SendState,
                    StateExplain = thisSub.StateExplain

                };
            }
            else
            {
                thatSub = allSubList.Where(x => x.Id == input.EndSubId.Value).ToList().FirstOrDefault();
                sub = new
                {
                    SendTime = thisSub.SendTime == null ? "" : thisSub.SendTime.Value.ToString("yyyy-MM-dd"),
                    RecTime = thisSub.RecTime == null ? "" : thisSub.RecTime.Value.ToString("yyyy-MM-dd"),
                    PlanRecAmount = thatSub.PlanRecAmount != null ? thatSub.PlanRecAmount : 0,
                    RealRecAmount = thatSub.RealRecAmount != null ? thatSub.RealRecAmount : 0,
                    Consignor = thisSub.Consignor == null ? "" : thisSub.Consignor,
                    Carrier = thisSub.Carrier == null ? "" : thisSub.Carrier,
                    RecPerson = thatSub.RecPerson == null ? "" : thatSub.RecPerson,
                    RecPersonTel = thatSub.RecPersonTel == null ? "" : thatSub.RecPersonTel,
                    RecState = thisSub.RecState,
                    StateExplain = thisSub.StateExplain
                };
            }

            return sub;
        }
        /// <summary>
        /// For the current org's plans with BusinessType 2 and PlanType 1, returns one map route
        /// per plan. Each route holds the contract Id, the first and last node names as
        /// "first-&gt;last", and the coordinate pairs of its nodes other than NodeType 2.
        /// </summary>
        public object GetNodeSubIndexList()
        {
            var objs = new List<object>();
            var planList = _planRepository.GetAll().AsNoTracking().Where(x => x.CreateOrgId == UserService.OrgId.Value && x.BusinessType == 2 && x.PlanType == 1).Select(x => new { Id = x.Id, ContractId = x.ContractId }).ToList();
            List<Guid> planIdList = planList.Select(x => x.Id).ToList();
            var nodeList = _planNodesRepository.GetAll().Include(x => x.PlanNodesSubs).AsNoTracking().Where(x => planIdList.Contains(x.PlanId) && x.NodeType != 2).ToList();
            //通过节点获取节点的区段信息
            var objList = new List<dynamic>();

            foreach (var item in nodeList)
            {
                // Each node uses only its first sub, so every such node needs at least one sub.
                // The send coordinate is used when non-empty, and the receive coordinate
                // otherwise.
                objList.Add(new
                {
                    CoordinateTemp = string.IsNullOrEmpty(item.PlanNodesSubs[0].SendCoordinate) ? item.PlanNodesSubs[0].RecAddress : item.PlanNodesSubs[0].SendAddress,
                    coordinate = string.IsNullOrEmpty(item.PlanNodesSubs[0].SendCoordinate) ? item.PlanNodesSubs[0].RecCoordinate : item.PlanNodesSubs[0].SendCoordinate,
                    PlanId = item.PlanId,
                    NodeName = item.NodeName,
                    NodeId = item.Id,
                    NodeIndex = item.NodeIndex
                });
            }
            foreach (var itemId in planIdList)
            {
                Guid? idtemp = planList.Where(m => m.Id == itemId).Select(m => m.ContractId).FirstOrDefault();
                // Nodes without a coordinate are dropped and the rest are ordered by NodeIndex, so
                // the first and last entries give the ends of the route.
                var objTemp = objList.Where(x => x.PlanId == itemId && x.coordinate != null).OrderBy(x => x.NodeIndex).ToList();
                if (objTemp != null)
                {
                    //发车、运抵节点条数不少于2
                    if (objTemp.Count >= 2)
                    {
                        // A plan appears only with at least two located nodes; with fewer it is
                        // left out.
                        List<object> tempList = new List<object>();
                        foreach (var obj in objTemp)
                        {
                            List<object> tempList1 = new List<object>();
                            // Each coordinate is split on the comma into two strings; "120.1,30.2"
                            // gives ["120.1", "30.2"]. Text without a comma throws
                            // IndexOutOfRangeException at index 1.
                            tempList1.Add(obj.coordinate.Split(',')[0]);
                            tempList1.Add(obj.coordinate.Split(',')[1]);
                            tempList.Add(tempList1);
                        }

                        // FromToDis joins the first and last node names, for example "A->B".
                        var bifa = objTemp.FirstOrDefault();
                        var yunDiao = objTemp.LastOrDefault();
                        objs.Add(new
                        {
                            PlanId = itemId,
                            ContractId = idtemp,//合同编号
                            FromToDis = bifa.NodeName + "->" + yunDiao.NodeName,
                            Coordinates = tempList
                        });
                    }
                }
            }
            return objs;
        }

        /// <summary>
        /// Returns one entry per user who signed in today in the current org, with location, avatar
        /// and a flag. The flag tells whether the sign lies within range of any sub of the org's
        /// plans with PlanState 1.
        /// </summary>
        public List<object> GetSingListByOrgId()
        {
            // The day's window runs from 00:00:00 to 23:59:59 local time. The comparisons are
            // strict, so signs stamped exactly at either bound are left out.
            string today = System.DateTime.Now.ToString("yyyy-MM-dd");
            DateTime begin = DateTime.Parse(string.Format("{0} 00:00:00", today));
            DateTime end = DateTime.Parse(string.Format("{0} 23:59:59", today));
            var signsList = _signRepository.GetAll().AsNoTracking().Where(x => x.OrgId.Value == UserService.OrgId.Value && (x.CreationTime > begin && x.CreationTime < end)).ToList();
            // All users are loaded so that each creator's HeadPortrait can be looked up in memory.
            var userList = _sysUserRepository.GetAll().ToList();
            // Signs are grouped by creator and one is kept per user: the one with the greatest Id
            // under Guid comparison, not by CreationTime.
            var objList = signsList.GroupBy(x => x.CreatorUserId).Select(group => new { Id = group.Key, HeadPortrait = userList.Where(x => x.Id == group.Key).FirstOrDefault().HeadPortrait, ItemId = group.Max(x => x.Id) }).ToList();
            List<Guid> items = objList.Select(x => x.ItemId).ToList();

            List<Guid> localPlanIdList = _planRepository.GetAll().Where(x => x.CreateOrgId == UserService.OrgId && x.PlanState == 1).Select(x => x.Id).ToList();
            // Only nodes other than NodeType 2 of those plans supply the coordinates that each
            // sign is checked against.
            List<Guid> llocalPlanNodeIdList = _planNodesRepository.GetAll().Where(x => localPlanIdList.Contains(x.PlanId) && x.NodeType != 2).Select(x => x.Id).ToList();
            List<PlanNodesSub> localPlanNodesSubList = _planNodesSubRepository.GetAll().Where(x => llocalPlanNodeIdList.Contains(x.NodeId)).ToList();
            // Each kept sign is joined to its group by Id. FlagToL checks "longitude,latitude"
            // against every local sub through IsRangeFlag.
            var objs = from a in signsList.Where(x => items.Contains(x.Id)) join b in objList on a.Id equals b.ItemId select new { Latitude = a.Latitude, Longitude = a.Longitude, ReadPersonId = a.CreatorUserId, ReadPersonName = a.CreationUserName, Address = a.Adress, HeadPortrait = b.HeadPortrait, FlagToL = IsRangeFlag(localPlanNodesSubList, $"{a.Longitude},{a.Latitude}") };
            return ObjectMapper.Map<List<object>>(objs);
        }

        /// <summary>
        /// Returns true at the first sub whose send coordinate lies strictly inside its radius, or
        /// whose receive coordinate does when no send coordinate is set. Returns false when none
        /// does or the list is empty.
        /// </summary>
        private bool IsRangeFlag(List<PlanNodesSub> list, string coordinate)
        {
            bool flagTemp = false;
            foreach (var item in list)
            {
                if (item.SendCoordinate != null)
                {
                    if (item.SendRadius == null)
                    {
                        // A missing radius defaults to 500 and is written onto the sub object
                        // itself, so later checks of the same item see 500.
                        item.SendRadius = 500;
                    }
                    //判断sign是否在SendCoordinate,sendradius范围之内
                    double? result = (double?)item.SendRadius - Program.getDistance(item.SendCoordinate, coordinate);
                    // Inside means radius minus distance is positive: radius 500 and distance 320
                    // give 180, which is true, while 500 and 500 give 0, which is false. A null
                    // result compares as false.
                    if (result > 0)
                    {
                        flagTemp = true; break;
                    }
                }
                else if (item.RecCoordinate != null)
                {
                    // The receive coordinate is checked only when the send coordinate is null; a
                    // send coordinate that is set but out of range does not fall back to it.
                    if (item.RecRadius == null)
                    {
                        item.RecRadius = 500;
                    }
                    //判断sign是否在RecCoordinate,recradius范围之内
                    double? result = (double?)item.RecRadius - Program.getDistance(item.RecCoordinate, coordinate);
                    if (result > 0)
                    {
                        flagTemp = true; break;
                    }
                }
            }
            return flagTemp;
        }
    }
}
