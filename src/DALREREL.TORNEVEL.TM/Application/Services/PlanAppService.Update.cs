/*
 * Saves an edited plan in one unit of work. It maps the incoming plan onto the stored entity and
 * creates, updates or deletes the side route. It then deletes stored nodes the input no longer
 * lists and inserts or updates main-line and side-line nodes with their sub items, checking each
 * node's summed amount against the plan amount. Cloned node copies are gathered into two lists
 * that feed handover creation at the end. Approval, sub item change and apply-flag change messages
 * are sent to agents before the changes are saved and the mapped DTO is returned.
 */
using Abp.Application.Services;
using Abp.Application.Services.Dto;
using Abp.Authorization;
using Abp.Domain.Uow;
using Abp.Linq.Extensions;
using Abp.UI;
using Microsoft.EntityFrameworkCore;
using DALREREL.TORNEVEL.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using DALREREL.TORNEVEL.TM.Application.Dtos;
using DALREREL.TORNEVEL.TM.Domain.Entities;

namespace DALREREL.TORNEVEL.TM.Application.Services
{
    /// <summary>
    /// 方案服务类
    /// </summary>
    public partial class PlanAppService : ApplicationService
    {
        #region 编辑、审核方案
        /// <summary>
        /// 保存方案
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [UnitOfWork]
        public async Task<PlanDto> Update(PlanDataDto input)
        {
            //主干线结点列表
            var mainPlanNodes = new List<PlanNodes>();
            //支线结点列表
            var subPlanNodes = new List<PlanNodes>();
            var entity = _planRepository.Get(input.Plan.Id);
            // The state is read before mapping overwrites it, so an UnConfirm to Approved
            // transition in this call can be detected when messages are sent.
            int oldState = entity.PlanState;
            ObjectMapper.Map(input.Plan, entity);
            //计划类型为关联合同，则需要进行交接确认
            entity.IsHandoverConfirm = entity.PlanType == 1 && !string.IsNullOrEmpty(entity.ContractNo);
            entity = await _planRepository.UpdateAsync(entity);
            // Routes, nodes and agent records are loaded untracked after the plan update. The
            // agent list is pruned in memory as nodes are removed, so later messages skip agents
            // of deleted nodes.
            var routeList = _planRouteRepository.GetAll().AsNoTracking().Where(x => x.PlanId == entity.Id).ToList();
            var nodesList = _planNodesRepository.GetAll().AsNoTracking().Where(x => x.PlanId == entity.Id).OrderBy(x => x.OrderNum).ToList();
            var planAgentList = _planNodesAgentRepository.GetAll().AsNoTracking().Where(x => x.PlanId == entity.Id).ToList();

            //主干线与支线
            PlanRoute mainRoute = routeList.Where(x => x.RouteType == 1).ToList().FirstOrDefault();
            // Only the first route of each type is used. The main route's Id is assigned to every
            // main-line node below.
            PlanRoute sideRoute = routeList.Where(x => x.RouteType == 2).ToList().FirstOrDefault();

            //处理支线情况
            if (input.SideNodeList != null && input.SideNodeList.Count > 0)
            {
                //如果支线PlanRoute不存在则新增
                if (sideRoute == null)
                {
                    // A new side route keeps Guid.Empty as its Id until the insert below assigns
                    // it, which is how the insert-or-update choice recognises it.
                    sideRoute = new PlanRoute();
                    sideRoute.PlanId = entity.Id;
                    sideRoute.RouteType = 2;
                    sideRoute.OrderNum = 2;
                    sideRoute.RouteState = (int)PlanRouteState.UnConfirm;
                }

                //支线起点、终点结点
                var beginNode = input.NodeList.Where(x => x.isStart).FirstOrDefault();
                // The side route begins and ends at the main-line nodes flagged isStart and isEnd.
                // A new node gets its Guid here, and the main loop later finds no stored node with
                // that Id and inserts one carrying it, so the route and the node share the Id.
                beginNode.Id = beginNode.Id != Guid.Empty ? beginNode.Id : Guid.NewGuid();
                var endNode = input.NodeList.Where(x => x.isEnd).FirstOrDefault();
                endNode.Id = endNode.Id != Guid.Empty ? endNode.Id : Guid.NewGuid();

                sideRoute.BeginNodeId = beginNode.Id;
                // The route is inserted while its Id is still Guid.Empty and updated otherwise.
                sideRoute.EndNodeId = endNode.Id;

                //新增或更新支线
                sideRoute = (sideRoute == null || sideRoute.Id == Guid.Empty) ?
                            await _planRouteRepository.InsertAsync(sideRoute) :
                            await _planRouteRepository.UpdateAsync(sideRoute);
            }

            //支线删除情况
            if (input.SideNodeList == null || input.SideNodeList.Count == 0)
            {
                // With no side nodes in the input, an existing side route is removed through
                // DeleteSideRoute, and its nodes' agents are dropped from the in-memory list. The
                // stored side nodes are also missing from the input Ids, so the deletion loop
                // below removes them too.
                if (sideRoute != null)
                {
                    //删除支线
                    await DeleteSideRoute(sideRoute.Id);

                    var sideNodeList = nodesList.Where(x => x.PlanRouteId == sideRoute.Id).ToList();
                    foreach (var item in sideNodeList)
                    {
                        planAgentList.RemoveAll(x => x.NodeId == item.Id);
                    }
                    // Clearing the route makes main nodes get a null OtherRouteIds and keeps it
                    // out of handover creation.
                    sideRoute = null;
                }
            }

            //处理主干线和支线结点;
            var inputNodeIds = input.NodeList.Where(x => x.Id != Guid.Empty).Select(x => x.Id).ToList();

            if (input.SideNodeList != null && input.SideNodeList.Count > 0)
            {
                inputNodeIds = inputNodeIds.Union(input.SideNodeList.Where(x => x.Id != Guid.Empty).Select(x => x.Id)).ToList();
            }

            //根据传入结点判断是否删除数据库结点（前端删除现有结点）
            var delNodeList = nodesList.Where(x => !inputNodeIds.Contains(x.Id)).ToList();

            // Every stored node, main or side, that the input no longer lists is deleted. For
            // example, stored A, B, C with input A, C deletes B. DeleteNode receives the agent
            // list before B's agents are removed from it.
            foreach (var item in delNodeList)
            {
                //删除结点
                await DeleteNode(item, planAgentList, entity);
                planAgentList.RemoveAll(x => x.NodeId == item.Id);
            }

            // These variables are shared by both node loops. nodeSumAmount and isApplyChange are
            // reset at the start of each node.
            PlanNodeData nodeData = null;
            bool isNewNode = false;
            decimal nodeSumAmount = 0;
            //变化数据
            List<PlanNodesSub> changeNodeSubList = new List<PlanNodesSub>();
            List<PlanNodesSub> applyedSubList = new List<PlanNodesSub>();
            bool isApplyChange = false;
            //主干线结点
            for (var i = 0; i < input.NodeList.Count; i++)
            {
                isNewNode = false;
                nodeData = input.NodeList[i];
                // An empty Id means a new node. An Id not found among the stored nodes, such as a
                // begin or end node given a Guid above, yields null and is created with that Id.
                // Both cases are inserted.
                var node = nodeData.Id != Guid.Empty ? nodesList.Where(x => x.Id == nodeData.Id).ToList().FirstOrDefault() : new PlanNodes();
                if (node == null || nodeData.Id == Guid.Empty) isNewNode = true;

                if (node == null)
                {
                    node = new PlanNodes { Id = nodeData.Id };
                }

                node.PlanId = entity.Id;
                node.PlanRouteId = mainRoute.Id;
                node.NodeIndex = nodeData.Index;
                node.NodeName = nodeData.Name;
                node.NodeType = nodeData.Type;
                node.NodeState = nodeData.State;
                node.IsHandover = nodeData.IsHandover;
                // Only the begin and end nodes of the main line record the side route's Id, and
                // only while a side route exists.
                node.OtherRouteIds = (sideRoute != null && (nodeData.isStart || nodeData.isEnd)) ? sideRoute.Id.ToString() : null;
                // OrderNum follows the 1-based position in the input list, replacing any stored
                // order.
                node.OrderNum = i + 1;
                node = !isNewNode? await _planNodesRepository.UpdateAsync(node) : await _planNodesRepository.InsertAsync(node);

                nodeSumAmount = 0;
                isApplyChange = false;

                //克隆进行修改，该实体作为消息中数据源
                var planNode = (PlanNodes)node.Clone();
                //运输或库存的明细
                planNode.PlanNodesSubs = new List<PlanNodesSub>();

                int index = 1;
                foreach (var item in nodeData.Data)
                {
                    PlanNodesSub nodesSub = null;
                    //修改现有的子项
                    if (item.Id.ToString() != "00000000-0000-0000-0000-000000000000")
                    {
                        // An existing sub item is reloaded so its stored IsApply can be compared
                        // with the incoming flag before mapping overwrites it.
                        nodesSub = _planNodesSubRepository.GetAll().AsNoTracking().Where(x => x.Id == item.Id).FirstOrDefault();
                        isApplyChange = nodesSub.IsApply != item.IsApply;
                        ObjectMapper.Map(item, nodesSub);
                    }
                    else//添加新的子项
                    {
                        nodesSub = ObjectMapper.Map<PlanNodesSub>(item);
                    }

                    nodesSub.PlanId = entity.Id;
                    nodesSub.NodeId = node.Id;

                    //运输数据类型
                    if (node.NodeType == (int)PlanNodeType.Transport)
                    {
                        // Transport sub items are named by transport type plus a counter that only
                        // transport items advance. For example, a vehicle item and then a ship
                        // item become 汽运1 and 船运2. Any type other than Vehicle or FireWater is
                        // named 船运.
                        nodesSub.SubName = (string.Format("{0}{1}", item.TransType == (int)PlanTransType.Vehicle ? "汽运" : item.TransType == (int)PlanTransType.FireWater ? "火运" : "船运", index));
                        nodesSub.SubIndex = index;
                        index++;
                        // Transport nodes sum planned send amounts, while InvOut and Destination
                        // nodes sum planned receive amounts. Other node types keep a sum of 0 and
                        // are never checked.
                        if (nodesSub.PlanSendAmount != null) nodeSumAmount += (decimal)nodesSub.PlanSendAmount;
                    }
                    //库存或目的地结点
                    else if (node.NodeType == (int)PlanNodeType.InvOut || node.NodeType == (int)PlanNodeType.Destination)
                    {
                        if (nodesSub.PlanRecAmount != null) nodeSumAmount += (decimal)nodesSub.PlanRecAmount;
                    }

                    // The insert-or-update choice uses the same empty-Id test as the lookup above.
                    nodesSub = item.Id.ToString() == "00000000-0000-0000-0000-000000000000" ? await _planNodesSubRepository.InsertAsync(nodesSub) : await _planNodesSubRepository.UpdateAsync(nodesSub);
                    //是否是变化数据
                    if (item.IsChange)
                    {
                        // Items the caller marks as changed drive the change message. InvOut or
                        // Destination items whose apply flag flipped also get an apply-change
                        // message.
                        changeNodeSubList.Add(nodesSub);
                        //判断是否撤销或重新应用
                        if ((node.NodeType == (int)PlanNodeType.InvOut || node.NodeType == (int)PlanNodeType.Destination) && isApplyChange)
                        {
                            applyedSubList.Add(nodesSub);
                        }
                    }
                    planNode.PlanNodesSubs.Add(nodesSub);
                }

                // With PlanAmount 100, transport items of 60 and 50 sum to 110 and throw. The
                // exception leaves the unit of work uncompleted, so this call's changes are not
                // committed.
                if (nodeSumAmount > 0 && nodeSumAmount > entity.PlanAmount)
                {
                    // The message names the node kind and adds the node index for transport and
                    // InvOut nodes, but not for destinations.
                    throw new UserFriendlyException(string.Format("{0}{1}下计划量超限！", node.NodeType == (int)PlanNodeType.Transport ? "运输" : node.NodeType == (int)PlanNodeType.InvOut ? "结点" : "目的地", node.NodeType == (int)PlanNodeType.Transport || node.NodeType == (int)PlanNodeType.InvOut ? node.NodeIndex.ToString() : ""));
                }

                mainPlanNodes.Add(planNode);
            }

            //支线结点
            for (var i = 0; input.SideNodeList != null && i < input.SideNodeList.Count; i++)
            {
                // This loop mirrors the main-line loop. Side nodes never set IsHandover or
                // OtherRouteIds, and the Id alone chooses between insert and update.
                nodeData = input.SideNodeList[i];
                var node = nodeData.Id != Guid.Empty ? nodesList.Where(x => x.Id == nodeData.Id).ToList().FirstOrDefault() : new PlanNodes();

                node.PlanId = entity.Id;
                // sideRoute is set here because a non-empty side list made the earlier branch
                // create or keep it.
                node.PlanRouteId = sideRoute.Id;
                node.NodeIndex = nodeData.Index;
                node.NodeName = nodeData.Name;
                node.NodeType = nodeData.Type;
                node.NodeState = nodeData.State;
                node.IsHandover = false;
                // Side-line OrderNum restarts at 1, independent of the main line.
                node.OrderNum = i + 1;
                node = nodeData.Id != Guid.Empty ? await _planNodesRepository.UpdateAsync(node) : await _planNodesRepository.InsertAsync(node);

                nodeSumAmount = 0;
                isApplyChange = false;

                var planNode = (PlanNodes)node.Clone();
                planNode.PlanNodesSubs = new List<PlanNodesSub>();

                int index = 1;
                foreach (var item in nodeData.Data)
                {
                    PlanNodesSub nodesSub = null;
                    if (item.Id.ToString() != "00000000-0000-0000-0000-000000000000")
                    {
                        nodesSub = _planNodesSubRepository.GetAll().AsNoTracking().Where(x => x.Id == item.Id).FirstOrDefault();
                        isApplyChange = nodesSub.IsApply != item.IsApply;
                        ObjectMapper.Map(item, nodesSub);
                    }
                    else
                    {
                        nodesSub = ObjectMapper.Map<PlanNodesSub>(item);
                    }
                    nodesSub.PlanId = entity.Id;
                    nodesSub.NodeId = node.Id;

                    //运输数据类型
                    if (node.NodeType == (int)PlanNodeType.Transport)
                    {
                        nodesSub.SubName = (string.Format("{0}{1}", item.TransType == (int)PlanTransType.Vehicle ? "汽运" : item.TransType == (int)PlanTransType.FireWater ? "火运" : "船运", index));
                        nodesSub.SubIndex = index;
                        index++;
                        if (nodesSub.PlanSendAmount != null) nodeSumAmount += (decimal)nodesSub.PlanSendAmount;
                    }
                    //库存或目的地结点
                    else if (node.NodeType == (int)PlanNodeType.InvOut || node.NodeType == (int)PlanNodeType.Destination)
                    {
                        if (nodesSub.PlanRecAmount != null) nodeSumAmount += (decimal)nodesSub.PlanRecAmount;
                    }

                    nodesSub = item.Id.ToString() == Guid.Empty.ToString() ? await _planNodesSubRepository.InsertAsync(nodesSub) : await _planNodesSubRepository.UpdateAsync(nodesSub);
                    //是否是变化数据
                    if (item.IsChange)
                    {
                        changeNodeSubList.Add(nodesSub);
                        //判断是否撤销或重新应用
                        if ((node.NodeType == (int)PlanNodeType.InvOut || node.NodeType == (int)PlanNodeType.Destination) && isApplyChange)
                        {
                            applyedSubList.Add(nodesSub);
                        }
                    }
                    planNode.PlanNodesSubs.Add(nodesSub);
                }

                if (nodeSumAmount > 0 && nodeSumAmount > entity.PlanAmount)
                {
                    // The same limit check as the main line, with the message prefixed to mark the
                    // side line.
                    throw new UserFriendlyException(string.Format("支线{0}{1}下计划量超限！", node.NodeType == (int)PlanNodeType.Transport ? "运输" : node.NodeType == (int)PlanNodeType.InvOut ? "结点" : "目的地", node.NodeType == (int)PlanNodeType.Transport || node.NodeType == (int)PlanNodeType.InvOut ? node.NodeIndex.ToString() : ""));
                }

                subPlanNodes.Add(planNode);
            }

            //审核通过消息
            if (oldState == (int)PlanState.UnConfirm && entity.PlanState == (int)PlanState.Approved)
            {
                // On the approval transition, each agent record not belonging to the current user
                // gets one message. A user with several records receives several.
                var agentList = planAgentList.Where(x => x.AgentUserId != UserService.UserId).ToList();
                foreach (var item in agentList)
                {
                    TMPublicService.SendMessage(entity, item, (int)PlanNodeMessageState.PlanApproved, "");
                }
            }

            //方案变动消息
            if (entity.PlanState == (int)PlanState.Approved && changeNodeSubList.Count > 0)
            {
                var changeIds = changeNodeSubList.Select(x => x.Id).ToList();
                //先获取当前方案结点代理给我的数据
                var agentList = planAgentList.Where(x => x.AgentState == 1 && x.AgentUserId != UserService.UserId && changeIds.Contains(x.NodeSubId)).ToList()
                                             .GroupBy(x => new { x.NodeSubId, x.AgentUserId })//获取代理人中不重复的代理数据
                                             .Select(x => new PlanNodesAgent { NodeSubId = x.Key.NodeSubId, AgentUserId = x.Key.AgentUserId }).ToList();

                //给这些代理人发送变化数据信息
                foreach (var item in agentList)
                {
                    TMPublicService.SendMessage(entity, item, (int)PlanNodeMessageState.PlanChange, changeNodeSubList.Where(x => x.Id == item.NodeSubId).FirstOrDefault().SubName);
                }

                if (applyedSubList.Count > 0)
                {
                    // The recipients are every distinct active agent user on the plan except the
                    // current user, not only those tied to the flipped items.
                    long[] userIds = planAgentList.Where(x => x.AgentState == 1 && x.AgentUserId != UserService.UserId).Select(x => x.AgentUserId.Value).ToList().Distinct().ToArray();
                    //给这些审核通过的代理人发送撤销或重新应用信息
                    foreach (var item in applyedSubList)
                    {
                        // One message goes out per flipped sub item, carrying its new IsApply and
                        // the whole recipient array.
                        TMPublicService.SendMessage(entity, null, (int)PlanNodeMessageState.ApplyChange, item.SubName, item.IsApply, userIds);
                    }
                }
            }

            //方案交接（只有已审核才能进行交接）
            if (entity.PlanState == (int)PlanState.Approved && entity.IsHandoverConfirm)
            {
                // Handover data is built only for approved plans that need handover confirmation,
                // meaning plan type 1 with a contract number. The side route is passed only when
                // side nodes were submitted.
                var handoverId = await CreateHandoverData(entity, mainPlanNodes, subPlanNodes, mainRoute, input.SideNodeList != null && input.SideNodeList.Count > 0 ? sideRoute : null);
            }

            // Pending inserts and updates are flushed before the entity is mapped to the returned
            // DTO.
            CurrentUnitOfWork.SaveChanges();
            return ObjectMapper.Map<PlanDto>(entity);
        }

        #endregion
    }
}
