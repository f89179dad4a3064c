/*
 * Builds, for one transport plan, the list of transport sections shown either to an agent or to
 * the plan's other party, split into rail or sea direction. The plan is loaded once with its
 * nodes, routes and node subs. The node set is then narrowed to the current user's agent
 * assignments, or to every node except type 2, and extended with copied boundary nodes so that
 * branch routes connect to the nodes around them. Nodes are grouped by route, and each kept node
 * is paired with its nearest upstream (rail) or downstream (sea) non-transport neighbour. A node
 * pair that is reached again is merged into its existing section instead of being added twice.
 */
using Abp.Authorization;
using Abp.Domain.Entities;
using Abp.Domain.Repositories;
using Abp.Linq.Extensions;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using DALREREL.TORNEVEL.Core.Extension;
using DALREREL.TORNEVEL.Pub.Domain.Service;
using DALREREL.TORNEVEL.TM.Application.Dtos;
using DALREREL.TORNEVEL.TM.Domain.Entities;

namespace DALREREL.TORNEVEL.TM.Application.Services
{
    public partial class PlanAppService : Abp.Application.Services.ApplicationService
    {
        /// <summary>
        /// 获取口岸和铁路 船 的计划信息和明细
        /// </summary>
        /// <param name="Id"></param>
        /// <param name="IsAgent"></param>
        /// <param name="BusinessTypesStr"></param>
        /// <returns></returns>
        private dynamic GetAgentByTypePlanInfo(Guid Id, bool IsAgent, string BusinessTypesStr)
        {
            // Takes the number after the first '-', so "A-3" gives 3. A string with no '-', or a
            // second part that is not a number, throws before the plan is read. Only the rail and
            // sea values below find neighbours and section names; any other value adds one unnamed
            // section per node.
            var businessType = int.Parse(BusinessTypesStr.Split("-")[1]);//运输方式取值

            // The plan is read without tracking, and each node's route and subs are loaded because
            // the grouping and the transport-node mapping need them. The plan is used right away,
            // so the id must exist.
            var plan = _planRepository
                 .GetAll()
                 .AsNoTracking()
                 .Include(x => x.PlanNodes)
                 .ThenInclude(t => t.PlanRoute)
                 .Include(x => x.PlanNodes)
                 .ThenInclude(t => t.PlanNodesSubs)
                 .Where(x => x.Id == Id)
                 .FirstOrDefault();
            List<TransportSectionDto> transportSectionList = new List<TransportSectionDto>();
            List<PlanNodesAgent> agentNodeList = null;
            List<PlanNodes> nodeList = null;
            //返回供方或需方
            string OrgName = "";
            // Collects nodes on a branch route (RouteType 2). Only the route of the first such
            // node is used in the boundary step below.
            var branchRoute = plan.PlanNodes.Where(x => x.PlanRoute.RouteType == 2).ToList();
            //区分是需方还是供方
            if (IsAgent)
            {
                // Assignments must match both the logged-in user and the whole BusinessTypesStr,
                // so assignments made under another mode string are ignored.
                agentNodeList = _planNodesAgentRepository
                   .GetAll()
                   .AsNoTracking()
                   .Where(x => x.AgentUserId == AbpSession.UserId.Value && x.BusinessTypes == BusinessTypesStr)
                   .ToList();
                var nodeListIds = agentNodeList.Select(x => x.NodeId).ToList();
                // Only nodes assigned to this user are kept, so an agent with no assignments gets
                // an empty section list.
                nodeList = plan.PlanNodes.Where(x => nodeListIds.Contains(x.Id)).OrderBy(x => x.OrderNum).ToList();
                // When the plan creator is the supplier, the agent sees the supplier name; the
                // non-agent branch picks the opposite party.
                OrgName = plan.CreateOrgId == plan.SuppOrgId ? plan.SuppOrgtName : plan.DemanderOrgName;//区分是供方还是需方
            }
            else
            {
                OrgName = plan.CreateOrgId == plan.SuppOrgId ? plan.DemanderOrgName : plan.SuppOrgtName;//区分是供方还是需方
                nodeList = plan.PlanNodes.Where(x => x.NodeType != 2).OrderBy(x => x.OrderNum).ToList();//不取照付不议的节点
            }

            //判断分支路由 物理节点问题
            if (branchRoute.Count >= 1)
            {
                PlanNodes _planNode = null;
                // For rail, a kept node that ends the branch route is copied onto the branch
                // route, with index and order one past the branch's maximum, so it also becomes
                // the branch's last stop. Example: branch nodes with NodeIndex 1..3 give the copy
                // NodeIndex 4.
                if (businessType == (int)RecOrSend.ByLand)//铁路
                {
                    if (nodeList.Where(x => x.Id == branchRoute[0].PlanRoute.EndNodeId).Count() > 0)
                    {
                        _planNode = nodeList.Where(x => x.Id == branchRoute[0].PlanRoute.EndNodeId).FirstOrDefault();
                        _planNode = (PlanNodes)_planNode.Clone();
                        _planNode.NodeIndex = plan.PlanNodes.Where(x => x.PlanRouteId == branchRoute[0].PlanRouteId).Max(x => x.NodeIndex) + 1;
                        _planNode.OrderNum = plan.PlanNodes.Where(x => x.PlanRouteId == branchRoute[0].PlanRouteId).Max(x => x.OrderNum) + 1;
                        _planNode.PlanRoute = branchRoute[0].PlanRoute;
                        _planNode.PlanRouteId = branchRoute[0].PlanRouteId;
                    }
                }    
                else if(businessType == (int)RecOrSend.BySea)
                {
                    if (nodeList.Where(x => x.Id == branchRoute[0].PlanRoute.BeginNodeId).Count() > 0)
                    {
                        // For sea, the branch's begin node is copied to the front of the branch
                        // route (NodeIndex 1, OrderNum 0), so the branch starts from it.
                        _planNode = nodeList.Where(x => x.Id == branchRoute[0].PlanRoute.BeginNodeId).FirstOrDefault();
                        _planNode = (PlanNodes)_planNode.Clone();
                        _planNode.NodeIndex = 1;
                        _planNode.OrderNum = 0;
                        _planNode.PlanRoute = branchRoute[0].PlanRoute;
                        _planNode.PlanRouteId = branchRoute[0].PlanRouteId;
                    }
                }
                // The copy joins nodeList only when the boundary node was among the kept nodes;
                // otherwise the list stays as it was.
                if (_planNode != null) nodeList.Add(_planNode);
            }

            // Groups come out in ascending RouteType order, because GroupBy keeps the order in
            // which each route is first met.
            var dataByRoute = nodeList
                 .OrderBy(x => x.PlanRoute.RouteType)
                 .GroupBy(x => x.PlanRoute)
                 .ToList();
            foreach (var agentNodes in dataByRoute)
            {
                // OrderBy is stable, so sorting by OrderNum and then by NodeIndex leaves nodes
                // ordered by NodeIndex, with OrderNum breaking ties. Example: (index 2, order 5)
                // and (index 2, order 3) end up with order 3 first.
                var agentNodOrder = agentNodes.OrderBy(x => x.OrderNum).ToList();
                agentNodOrder = agentNodOrder.OrderBy(x => x.NodeIndex).ToList();
                List<PlanNodes> pns = null;
                if (agentNodes.Key.RouteType == (int)PlanRouteTypeEnum.Physical)
                {
                    // Neighbour lookups search every plan node on this route, not only the kept
                    // ones, so a neighbour can be a node the user is not assigned.
                    pns = plan.PlanNodes.Where(x => x.PlanRouteId == agentNodes.Key.Id).ToList();
                }
                else //判断是分支路由 口岸=铁路  船=口岸， 需要把起始节点与终节点 小于起始节点的铁路  大于终节点的码头 给插入到集合里面去
                {
                    pns = plan.PlanNodes.Where(x => x.PlanRouteId == agentNodes.Key.Id).ToList();
                    //插入到集合里面去
                    var beginNodes = plan.PlanNodes.Where(x => x.Id == agentNodes.Key.BeginNodeId).FirstOrDefault();
                    var endNodes = plan.PlanNodes.Where(x => x.Id == agentNodes.Key.EndNodeId).FirstOrDefault();
                    // A branch route also gets copies of its begin node placed first and its end
                    // node placed last, so its outer nodes can find a neighbour on the route they
                    // join.
                    PlanNodes _planNodes = (PlanNodes)beginNodes.Clone();
                    _planNodes.NodeIndex = 1; _planNodes.OrderNum = 0;
                    PlanNodes _planNodes2 = (PlanNodes)endNodes.Clone();
                    // The end copy's index and order are one past the branch's maximum; both are
                    // read before the copies are added to pns.
                    _planNodes2.NodeIndex = plan.PlanNodes.Where(x => x.PlanRouteId == agentNodes.Key.Id).Max(x => x.NodeIndex) + 1;
                    _planNodes2.OrderNum = plan.PlanNodes.Where(x => x.PlanRouteId == agentNodes.Key.Id).Max(x => x.OrderNum) + 1;
                    pns.Add(_planNodes);
                    pns.Add(_planNodes2);
                }
                foreach (var item in agentNodOrder)
                {
                    PlanNodes upOrLowItem = null;
                    string SectionName = "";
                    PlanNodes transNodes = null;
                    if (businessType == (int)RecOrSend.ByLand)//铁路
                    {
                        // A rail section ends at its node, so a begin node has no incoming
                        // section.
                        if (item.NodeType == (int)PlanNodeType.BeginNode) continue;
                        // The upstream neighbour is the non-transport node with the highest
                        // OrderNum among those with a lower NodeIndex. For an item at NodeIndex 4,
                        // nodes at indexes 1 to 3 are compared.
                        upOrLowItem = pns.Where(x => x.NodeIndex <= item.NodeIndex - 1 && x.NodeType != (int)PlanNodeType.TransNode).OrderByDescending(x => x.OrderNum).FirstOrDefault();//上行
                        SectionName = (upOrLowItem != null ? upOrLowItem.NodeName : "") + "--" + item.NodeName;//上行
                        // For rail, the transport node is the one sharing the upstream neighbour's
                        // NodeIndex.
                        transNodes = pns.Where(x => x.NodeIndex == upOrLowItem?.NodeIndex && x.NodeType == (int)PlanNodeType.TransNode).FirstOrDefault();//运输环节的对象
                    }
                    else if (businessType == (int)RecOrSend.BySea)//船
                    {
                        //船的业务类型，船是不需要码头的。上一程的下一程，如果endnode是码头就不需要了
                        if((plan.PlanType == (int)PlanType.One && item.NodeType == (int)PlanNodeType.Berthing) ||
                            (item.IsHandover && !DeliveryTypeManage.IsPortClosure(plan.HandoverType)) ||
                            (item.NodeType == (int)PlanNodeType.Berthing && plan.HandoverType == DeliveryTypeManage.ZhaoShunYi)
                            )
                        {
                            // These nodes open no sea section: berthing nodes on plans of type
                            // One, handover nodes unless the handover type is a port closure, and
                            // berthing nodes under ZhaoShunYi.
                            continue;
                        }
                        if (agentNodes.Key.RouteType == 2)
                        {
                            if (item.Id == agentNodes.Key.EndNodeId) continue;//判断改节点是否是分支路由的终节点则跳过
                        }
                        // The downstream neighbour is the non-transport node with the lowest
                        // OrderNum among those with a higher NodeIndex. Sea names use three
                        // dashes, rail names use two.
                        upOrLowItem = pns.Where(x => x.NodeIndex >= item.NodeIndex + 1 && x.NodeType != (int)PlanNodeType.TransNode).OrderBy(x => x.OrderNum).FirstOrDefault();//下行
                        SectionName = item.NodeName + "---" + upOrLowItem?.NodeName;//下行
                        // For sea, the transport node shares the item's own NodeIndex, whereas
                        // rail uses the neighbour's index.
                        transNodes = pns.Where(x => x.NodeIndex == item.NodeIndex && x.NodeType == (int)PlanNodeType.TransNode).FirstOrDefault();//运输环节的对象
                        // At the end of a physical route under a port-closure handover, the item
                        // itself serves as the transport node. Its first sub is relabelled as rail
                        // for LongKouLongShunYi and as sea otherwise. This changes the loaded
                        // entity, and it needs at least one sub.
                        if(agentNodes.Key.RouteType == 1 && agentNodes.Key.EndNodeId == item.Id && DeliveryTypeManage.IsPortClosure(plan.HandoverType))
                        {
                            item.PlanNodesSubs[0].TransType = plan.HandoverType == DeliveryTypeManage.LongKouLongShunYi ? (int)PlanTransType.IsRail : (int)PlanTransType.IsSea;
                            item.PlanNodesSubs[0].SubName = plan.HandoverType == DeliveryTypeManage.LongKouLongShunYi ? "火运" : "船运";
                            transNodes = item;
                        }
                    }

                    //是分支路由 口岸-铁路适用 pass
                    if(transportSectionList.Where(x=>x.ValueNodeId == item.Id && x.UpAndLowNodeId == upOrLowItem?.Id).Count() == 1)
                    {
                        // A node pair already present means the same section was reached again,
                        // for example through a branch copy, so its transport data is merged
                        // instead of adding a duplicate.
                        var _node = transportSectionList.Where(x => x.ValueNodeId == item.Id && x.UpAndLowNodeId == upOrLowItem?.Id).FirstOrDefault();
                        var subNode = transNodes != null ? ObjectMapper.Map<List<PlanNodesSubDto>>(transNodes.PlanNodesSubs) : new List<PlanNodesSubDto>();
                        // A section first stored without a transport node takes this one.
                        // Otherwise only the subs are combined through Union, which drops entries
                        // that compare equal.
                        if (_node.TransNodes == null)
                        _node.TransNodes = transNodes != null ? ObjectMapper.Map<PlanNodesDto>(transNodes) : null;
                        else
                        _node.TransNodes.PlanNodesSubs = _node.TransNodes.PlanNodesSubs.Union(subNode).ToList();
                    }
                    else
                    {
                        // New sections orient names by direction: rail runs from neighbour to
                        // item, and sea runs from item to neighbour. The ids of each node's first
                        // sub are recorded.
                        transportSectionList.Add(new TransportSectionDto
                        {
                            NodeType = item.NodeType,
                            SectionName = SectionName,
                            UpAndLowNodeId = upOrLowItem?.Id,
                            UpAndLowNodeSubId = upOrLowItem?.PlanNodesSubs?[0].Id,
                            ValueNodeId = item.Id,
                            ValueNodeSubId = item.PlanNodesSubs?[0].Id,
                            IsHandover = item.IsHandover,
                            BeginNodeName = businessType == (int)RecOrSend.ByLand ? upOrLowItem?.NodeName : item.NodeName,
                            EndNodeName = businessType == (int)RecOrSend.ByLand ? item.NodeName : upOrLowItem?.NodeName,
                            TransNodes = transNodes != null ? ObjectMapper.Map<PlanNodesDto>(transNodes) : null,
                        });
                    }
                }
            }
            // Returned as an anonymous object, so callers read its fields by these names.
            return new
            {
                plan.ContractNo,
                PlanCode=plan.PlanCode,//合同计划号
                ProductName = plan.ProductName,//品种
                OrgName = OrgName,//供方或需方
                plan.HandoverType,
                plan.BusinessType,
                transportSectionList
            };
        }
    }
}
