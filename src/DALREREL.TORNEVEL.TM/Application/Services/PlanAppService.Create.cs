/*
 * Builds shipping plans and reads them back for the mobile view. GetAgentReplenishPlanInfo loads
 * one plan with its nodes and the current user's agent assignments. For each assigned node it
 * returns a label that joins the node's name to the next later node that is not a transport step.
 * Create inserts the plan, a main route and an optional side route, then each route's nodes and
 * their sub-records, and checks each node's summed amounts against the plan amount. When the plan
 * is executing and needs handover confirmation, it passes the cloned node lists and both routes to
 * CreateHandoverData before saving.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DALREREL.TORNEVEL.TM.Application.Dtos;
using Abp.Application.Services;
using DALREREL.TORNEVEL.Core.Application;
using Abp.Domain.Uow;
using System.Linq.Dynamic.Core;
using Abp.Domain.Repositories;
using DALREREL.TORNEVEL.Core.Extension;
using Abp.Authorization;
using DALREREL.TORNEVEL.TM.Domain.Entities;
using Abp.Runtime.Session;
using Microsoft.EntityFrameworkCore;
using Abp.UI;

namespace DALREREL.TORNEVEL.TM.Application.Services
{
    public partial class PlanAppService : ApplicationService
    {
        #region mobile
        //代储计划详情
        public object GetAgentReplenishPlanInfo(Guid Id)
        {
            // Loads the plan read-only with its nodes and each node's route; the lookup expects an
            // existing plan, since plan.Id is read right after.
            var plan = _planRepository.GetAll().AsNoTracking().Include(x => x.PlanNodes).ThenInclude(t => t.PlanRoute)
                .Where(x => x.Id == Id).FirstOrDefault();

            List<PlanNodeData> nodes = new List<PlanNodeData>();
            // Only assignment rows for the logged-in user, this plan and business type "2-1"
            // count; UserId.Value needs an authenticated session.
            var agentNodeList = _planNodesAgentRepository.GetAll().AsNoTracking().Where(x => x.AgentUserId == AbpSession.UserId.Value && x.PlanId == plan.Id && x.BusinessTypes == "2-1").ToList();
            var nodeListIds = agentNodeList.Select(x => x.NodeId).ToList();

            // Keeps the plan's nodes that the user is assigned to, in route order.
            var nodeList = plan.PlanNodes.Where(x => nodeListIds.Contains(x.Id)).OrderBy(x => x.OrderNum).ToList();
            foreach (var item in nodeList)
            {
                //拆分单独计划时查询后置要装车结点
                var targetNode = plan.PlanNodes.Where(x => x.OrderNum > item.OrderNum && x.NodeType != (int)PlanNodeType.Transport).OrderBy(x => x.OrderNum)
                .FirstOrDefault();
                // The label pairs the node with the next later non-transport node. With nodes
                // A(1), transport(2), B(3) and A assigned, the name is "A--B"; a node with no
                // later non-transport node keeps just its own name.
                nodes.Add(new PlanNodeData()
                {
                    Name = $"{item.NodeName}{(targetNode == null ? "" : "--" + targetNode.NodeName)}",
                    Index = item.NodeIndex,
                    Id = item.Id
                });
            }

            return nodes;
        }
        #endregion

        [UnitOfWork]
        public async Task<PlanDto> Create(PlanDataDto input)
        {
            List<Domain.Entities.PlanNodes> mainPlanNodes = new List<Domain.Entities.PlanNodes>();
            List<Domain.Entities.PlanNodes> subPlanNodes = new List<Domain.Entities.PlanNodes>();
            // The plan entity comes from input.Plan; routes and nodes are built by hand below.
            var entity = ObjectMapper.Map<Plan>(input.Plan);

            //抽取起点终点
            var beginNode = input.NodeList.Where(x => x.Type == (int)PlanNodeType.Start).FirstOrDefault();
            // The start and end nodes get fresh ids before any insert, so the main route can point
            // at them. The node loop later keeps these ids because they are no longer Guid.Empty.
            beginNode.Id = Guid.NewGuid();

            var endNode = input.NodeList.Where(x => x.Type == (int)PlanNodeType.End).FirstOrDefault();
            endNode.Id = Guid.NewGuid();

            // Origin and destination come from the first data row of the start and end nodes.
            entity.Origin = beginNode != null ? beginNode.Data[0].SendAddress : "";
            entity.Destination = endNode != null ? endNode.Data[0].RecAddress : "";

            //计划权属设置
            entity.CreateOrgId = UserService.OrgId.Value;
            // Handover confirmation applies only to a main plan that has a contract number.
            entity.IsHandoverConfirm = entity.PlanType == (int)PlanType.MainPlan && !string.IsNullOrEmpty(entity.ContractNo);
            // Inserting first gives entity.Id, which every route, node and sub-record below refers
            // to.
            entity = await _planRepository.InsertAsync(entity);

            //主线
            PlanRoute route = new PlanRoute();
            route.PlanId = entity.Id;
            route.RouteType = (int)PlanRouteTypeEnum.Main;
            route.BeginNodeId = beginNode.Id;
            route.EndNodeId = endNode.Id;
            route.OrderNum = 1;
            route.RouteState = 1;
            route = await _planRouteRepository.InsertAsync(route);

            //支线
            PlanRoute sideRoute = null;

            if (input.SideNodeList != null && input.SideNodeList.Count > 0)
            {
                // The side route's ends are main-list nodes flagged isStart and isEnd. A
                // client-supplied id is kept; an empty one gets a new id, which the node loop then
                // reuses.
                beginNode = input.NodeList.Where(x => x.isStart).FirstOrDefault();
                beginNode.Id = beginNode.Id == Guid.Empty ? Guid.NewGuid() : beginNode.Id;
                endNode = input.NodeList.Where(x => x.isEnd).FirstOrDefault();
                endNode.Id = endNode.Id == Guid.Empty ? Guid.NewGuid() : endNode.Id;

                sideRoute = new PlanRoute();
                sideRoute.PlanId = entity.Id;
                sideRoute.RouteType = (int)PlanRouteTypeEnum.Side;
                sideRoute.BeginNodeId = beginNode.Id;
                sideRoute.EndNodeId = endNode.Id;
                sideRoute.OrderNum = 2;
                sideRoute.RouteState = 1;

                // Inserting gives sideRoute.Id, which the main loop writes into OtherRouteIds on
                // the main nodes where the side route starts and ends.
                sideRoute = await _planRouteRepository.InsertAsync(sideRoute);
            }
            decimal nodeSumAmount = 0;
            for (var i = 0; i < input.NodeList.Count; i++)
            {
                var nodeData = input.NodeList[i];
                var node = new Domain.Entities.PlanNodes();
                // Nodes with a client id, or one set above, keep it, so route begin and end ids
                // match the inserted nodes.
                node.Id = nodeData.Id == Guid.Empty ? Guid.NewGuid() : nodeData.Id;
                node.PlanId = entity.Id;
                node.PlanRouteId = route.Id;
                node.NodeIndex = nodeData.Index;
                node.NodeName = nodeData.Name;
                node.NodeType = nodeData.Type;
                node.NodeState = nodeData.State;
                node.IsHandover = nodeData.IsHandover;
                node.OtherRouteIds = (sideRoute != null && (nodeData.isStart || nodeData.isEnd)) ? sideRoute.Id.ToString() : null;//关联支线
                // OrderNum follows list position, starting at 1, and is what
                // GetAgentReplenishPlanInfo sorts by.
                node.OrderNum = i + 1;
                node = await _planNodesRepository.InsertAsync(node);

                // The clone gets its own sub list, so the handover step receives each node with
                // its saved sub-records attached.
                var planNode = (Domain.Entities.PlanNodes)node.Clone();
                planNode.PlanNodesSubs = new List<PlanNodesSub>();
                // The total is reset for each node, so the limit applies per node, not across the
                // route.
                nodeSumAmount = 0;
                var index = 1;
                foreach (var item in nodeData.Data)
                {
                    var nodesSub = ObjectMapper.Map<PlanNodesSub>(item);
                    nodesSub.PlanId = entity.Id;
                    nodesSub.NodeId = node.Id;
                    if (node.NodeType == (int)PlanNodeType.Transport)
                    {
                        // Transport subs are named by mode plus a running count, e.g. a train sub
                        // in second place becomes "火运2"; any mode other than car or train is named
                        // as ship.
                        nodesSub.SubName = $"{(item.TransType == (int)PlanTransType.Car ? "汽运" : (item.TransType == (int)PlanTransType.Train ? "火运" : "船运"))}{index}";
                        nodesSub.SubIndex = index;
                        index++;
                        // Transport nodes total their planned send amounts; intermediate and end
                        // nodes total planned receive amounts; start nodes add nothing.
                        if (nodesSub.PlanSendAmount.HasValue)
                            nodeSumAmount += nodesSub.PlanSendAmount.Value;
                    }
                    else if (node.NodeType == (int)PlanNodeType.Node || node.NodeType == (int)PlanNodeType.End)
                    {
                        if (nodesSub.PlanRecAmount.HasValue)
                            nodeSumAmount += nodesSub.PlanRecAmount.Value;
                    }
                    nodesSub = await _planNodesSubRepository.InsertAsync(nodesSub);
                    planNode.PlanNodesSubs.Add(nodesSub);
                }
                mainPlanNodes.Add(planNode);
                //检验连续的两个运输或计划量的总和大于主计划的计划
                if (nodeSumAmount > decimal.Zero && nodeSumAmount > entity.PlanAmount)
                {
                    // With PlanAmount 100 and transport subs of 60 and 50, the total 110 exceeds
                    // the limit. The message then names the transport and its NodeIndex; an end
                    // node gets no index. A zero total is never checked.
                    throw new UserFriendlyException(string.Format("主线{0}{1}下计划量超限！", node.NodeType == (int)PlanNodeType.Transport ? "运输" : (node.NodeType == (int)PlanNodeType.Node ? "结点" : "目的地"), node.NodeType == (int)PlanNodeType.Transport || node.NodeType == (int)PlanNodeType.Node ? node.NodeIndex.ToString() : ""));
                }
            }
            //支线
            if (input.SideNodeList != null && input.SideNodeList.Count > 0)
            {
                // Side nodes always get new ids, are never handover nodes, and belong to the side
                // route; their OrderNum restarts at 1.
                for (var i = 0; i < input.SideNodeList.Count; i++)
                {
                    var nodeData = input.SideNodeList[i];
                    var node = new Domain.Entities.PlanNodes();
                    node.Id = Guid.NewGuid();
                    node.PlanId = entity.Id;
                    node.PlanRouteId = sideRoute.Id;
                    node.NodeIndex = nodeData.Index;
                    node.NodeName = nodeData.Name;
                    node.NodeType = nodeData.Type;
                    node.NodeState = nodeData.State;
                    node.IsHandover = false;
                    node.OrderNum = i + 1;
                    node = await _planNodesRepository.InsertAsync(node);

                    var planNode = (Domain.Entities.PlanNodes)node.Clone();
                    planNode.PlanNodesSubs = new List<PlanNodesSub>();
                    nodeSumAmount = 0;
                    var index = 1;
                    foreach (var item in nodeData.Data)
                    {
                        var nodesSub = ObjectMapper.Map<PlanNodesSub>(item);
                        nodesSub.PlanId = entity.Id;
                        nodesSub.NodeId = node.Id;
                        if (node.NodeType == (int)PlanNodeType.Transport)
                        {
                            nodesSub.SubName = $"{(item.TransType == (int)PlanTransType.Car ? "汽运" : (item.TransType == (int)PlanTransType.Train ? "火运" : "船运"))}{index}";
                            nodesSub.SubIndex = index;
                            index++;
                            if (nodesSub.PlanSendAmount.HasValue)
                                nodeSumAmount += nodesSub.PlanSendAmount.Value;
                        }
                        else if (node.NodeType == (int)PlanNodeType.Node || node.NodeType == (int)PlanNodeType.End)
                        {
                            if (nodesSub.PlanRecAmount.HasValue)
                                nodeSumAmount += nodesSub.PlanRecAmount.Value;
                        }
                        nodesSub = await _planNodesSubRepository.InsertAsync(nodesSub);
                        planNode.PlanNodesSubs.Add(nodesSub);
                    }
                    //检验连续的两个运输或计划量的总和大于主计划的计划
                    if (nodeSumAmount > decimal.Zero && nodeSumAmount > entity.PlanAmount)
                    {
                        // Same per-node limit as the main route, reported with a side-route
                        // prefix.
                        throw new UserFriendlyException(string.Format("支线{0}{1}下计划量超限！", node.NodeType == (int)PlanNodeType.Transport ? "运输" : (node.NodeType == (int)PlanNodeType.Node ? "结点" : "目的地"), node.NodeType == (int)PlanNodeType.Transport || node.NodeType == (int)PlanNodeType.Node ? node.NodeIndex.ToString() : ""));
                    }
                    subPlanNodes.Add(planNode);
                }
            }

            //执行状态计划生成交接数据
            if (entity.PlanState == (int)PlanState.Execute && entity.IsHandoverConfirm)
            {
                // Receives the clone lists built above and both routes; sideRoute is null when no
                // side nodes were sent.
                var handoverId = await CreateHandoverData(entity, mainPlanNodes, subPlanNodes, route, sideRoute);
            }

            // Flushes the pending inserts in this unit of work before the plan is mapped to the
            // returned dto.
            await CurrentUnitOfWork.SaveChangesAsync();
            return ObjectMapper.Map<PlanDto>(entity);
        }
    }
}
