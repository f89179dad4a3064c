/*
 * Builds what the current user sees when filling in a plan as an agent: the plan, the nodes
 * assigned to that user, and route sections that group those nodes. Every record is loaded by plan
 * id without change tracking. Nodes are then narrowed to those the agent records link to the
 * current user. Each assigned node gets its assigned sub-records, with VV and warehouse-area lists
 * attached. Sections pair each assigned non-Trans node with the next non-Trans node on its route,
 * and Trans nodes not already paired are added to the section between their neighbouring non-Trans
 * nodes.
 */
using Abp.Application.Services;
using System;
using System.Collections.Generic;
using DALREREL.TORNEVEL.TM.Domain.Entities;
using System.Linq;
using Abp.AutoMapper;
using Abp.BackgroundJobs;
using Abp.Domain.Repositories;
using Microsoft.EntityFrameworkCore;
using System.Linq.Expressions;
using Abp.Application.Services.Dto;
using Abp.Authorization;
using System.Transactions;
using Abp.Dapper.Repositories;
using Dapper;
using Abp.Domain.Uow;
using DALREREL.TORNEVEL.TM.Application.Dtos;

namespace DALREREL.TORNEVEL.TM.Application.Services
{
    /// <summary>
    /// 线路信息
    /// </summary>
    public partial class PlanAppService : ApplicationService
    {
        /// <summary>
        /// 代理商填写计划单暂存数据
        /// </summary>
        /// <param name="Id">线路ID</param>
        /// <returns></returns>
        public PlanDataDto GetAgentFillPlanInfo(Guid Id)
        {
            // Yields null when no plan has this id, and the mapped Plan is passed on as it is.
            var planInfo = _planRepository.GetAll().AsNoTracking().Where(x => x.Id == Id).FirstOrDefault();
            var planDto = ObjectMapper.Map<PlanDto>(planInfo);

            var routeList = _planRouteRepository.GetAll().AsNoTracking().Where(x => x.PlanId == Id).ToList();
            // Each node's PlanRoute is loaded here because later steps read its RouteType.
            var nodeList = _planNodesRepository.GetAllIncluding(x=>x.PlanRoute).AsNoTracking().Where(x => x.PlanId == Id).OrderBy(x => x.OrderNum).ToList();
            var nodeSubList = _planNodesSubRepository.GetAll().AsNoTracking().Where(x => x.PlanId == Id).OrderBy(x => x.CreationTime).ToList();
            var nodeSubDtoList = ObjectMapper.Map<List<PlanNodesSubDto>>(nodeSubList);
            var VVInfoList = _planNodesVVInfoRepository.GetAll().AsNoTracking().Where(x => x.PlanId == Id).OrderBy(x => x.CreationTime).ToList();
            // With no records, an empty list is used instead of mapping, so the sub-record filters
            // below always run on a non-null list.
            var VVInfoDtoList = VVInfoList.Count > 0 ? ObjectMapper.Map<List<PlanNodesVVInfoDto>>(VVInfoList) : new List<PlanNodesVVInfoDto>();
            var WHInfoList = _planNodesWHAreaRepository.GetAll().AsNoTracking().Where(x => x.PlanId == Id).OrderBy(x => x.CreationTime).ToList();
            var WHInfoDtoList = WHInfoList.Count > 0 ? ObjectMapper.Map<List<PlanNodesWHAreasDto>>(WHInfoList) : new List<PlanNodesWHAreasDto>();
            // Keeps only agent assignments belonging to the logged-in user whose BusinessTypes
            // contain "2-". Each of these rows names one node and one sub-record, which together
            // decide what the agent may edit.
            var AgentNodeList = _planNodesAgentRepository.GetAll().AsNoTracking().Include(x => x.PlanNode).Where(x => x.PlanId == Id && x.AgentUserId == UserService.UserId && x.BusinessTypes.Contains("2-")).OrderBy(x => x.CreationTime).ToList();
            // Only the first route of each type is used. A plan without a side route leaves
            // sideRoute null, which skips all the side-route branches below.
            var mainRoute = routeList.Where(x => x.RouteType == (int)PlanRouteTypeEnum.mainRoute).ToList().FirstOrDefault();
            var sideRoute = routeList.Where(x => x.RouteType == (int)PlanRouteTypeEnum.sideRoute).ToList().FirstOrDefault();
            PlanNodeData data;
            List<PlanNodeData> dataList = new List<PlanNodeData>();
            List<PlanNodeData> sideDataList = new List<PlanNodeData>();
            List<PlanNodeData> sectionDataList = new List<PlanNodeData>();
            List<Guid> editOrderList = AgentNodeList.Select(x => x.NodeId).ToList();
            List<Guid> editSubIdList = AgentNodeList.Select(x => x.NodeSubId).ToList();
            // Enumerable.OrderBy is stable and the second OrderBy sets the primary key. The result
            // is therefore ordered by OrderNum, and ties keep RouteType order.
            List<PlanNodes> Trans = nodeList.Where(x => editOrderList.Contains(x.Id)).OrderBy(x => x.PlanRoute.RouteType).OrderBy(x => x.OrderNum).ToList();
            List<PlanNodesSubDto> list = null;
            foreach (PlanNodes item in Trans)
            {
                data = new PlanNodeData();
                data.Id = item.Id;
                data.Type = item.NodeType;
                data.RouteType = item.PlanRoute.RouteType;
                data.Index = item.NodeIndex;
                data.Name = item.NodeName;
                data.State = item.NodeState;
                data.IsHandover = item.IsHandover;
                data.IsEdit = true;
                // Only sub-records assigned to this user are kept, so a node with other
                // sub-records still gets an empty list when none are assigned.
                list = nodeSubDtoList.Where(x => x.NodeId == item.Id && editSubIdList.Contains(x.Id)).ToList();
                if (list.Count > 0)
                {
                    // For a Trans node this joins its distinct TransType values, so sub-records
                    // with types 1, 3, 1 give "1,3". A Warehouse node takes the first sub-record's
                    // WHType, and any other type gets an empty string.
                    data.SubType = item.NodeType == (int)PlanNodeType.Trans ? string.Join<int?>(',', list.Select(x => x.TransType).Distinct().ToArray()) : item.NodeType == (int)PlanNodeType.Warehouse ? list[0].WHType.ToString() : "";
                    foreach (var subItem in list)
                    {
                        // This mutates the DTOs in nodeSubDtoList, so the VV and area lists travel
                        // with each sub-record into data.Data.
                        subItem.VVList = VVInfoDtoList.Where(x => x.NodeSubId == subItem.Id).OrderBy(x => x.CreationTime).ToList();
                        subItem.WAreaList = WHInfoDtoList.Where(x => x.NodeSubId == subItem.Id).OrderBy(x => x.CreationTime).ToList();

                    }
                }
                data.Data = list;
                dataList.Add(data);
            }
            // Sections are built only from assigned nodes, while their end points come from the
            // full node list, so an end node need not be assigned to the agent.
            var Section = Trans.Where(x => x.PlanRouteId == mainRoute.Id).OrderBy(x => x.OrderNum).ToList();
            List<Guid> transIdList = new List<Guid>();
            foreach (PlanNodes item in Section)
            {

                if (item.NodeType != (int)PlanNodeType.Trans)
                {
                    // The section's end is the next non-Trans node on the main route with a higher
                    // OrderNum. For the last such node there is none, so the name has no arrow and
                    // EndId stays unset.
                    var endNode = nodeList.Where(x => x.OrderNum > item.OrderNum && x.NodeType != (int)PlanNodeType.Trans && x.PlanRouteId == mainRoute.Id).OrderBy(x => x.OrderNum).FirstOrDefault();
                    List<Guid> idlist = new List<Guid>();
                    // A Trans node belongs to a section when it shares the start node's OrderNum.
                    // Its id is recorded in transIdList so the final pass does not add it a second
                    // time.
                    var TransInfo = Trans.Where(x => x.OrderNum == item.OrderNum && x.NodeType == (int)PlanNodeType.Trans && x.PlanRouteId == mainRoute.Id).OrderBy(x => x.OrderNum).FirstOrDefault();
                    idlist.Add(item.Id);
                    if (TransInfo != null)
                    {
                        idlist.Add(TransInfo.Id);
                        transIdList.Add(TransInfo.Id);
                    }
                    var node = new PlanNodeData
                    {
                        Name = string.Format("{0}{1}", item.NodeName, endNode == null ? "" : " --->" + endNode.NodeName),
                        NodeIdList = idlist,
                        OrderNum = item.OrderNum,
                        RouteType = (int)PlanRouteTypeEnum.mainRoute,
                        Index = item.NodeIndex,
                        Type = item.NodeType,
                        Id = item.Id
                    };
                    if (endNode != null)
                        node.EndId = endNode.Id;

                    sectionDataList.Add(node);

                }

            }

            if (sideRoute != null)
            {
                List<PlanNodes> sideSection = Trans.Where(x =>  x.PlanRouteId == sideRoute.Id).OrderBy(x => x.OrderNum).ToList();
                foreach (var item in sideSection)
                {

                    if (item.NodeType != (int)PlanNodeType.Trans)
                    {
                        // Like the main route, but a side section with no later non-Trans node
                        // ends at the side route's EndNodeId node.
                        var endNode = nodeList.Where(x => x.OrderNum > item.OrderNum && x.NodeType != (int)PlanNodeType.Trans && x.PlanRouteId == sideRoute.Id).OrderBy(x => x.OrderNum).FirstOrDefault();
                        if (endNode == null)
                            endNode= nodeList.Where(x => x.Id== sideRoute.EndNodeId).FirstOrDefault();
                        var TransInfo = Trans.Where(x => x.OrderNum == item.OrderNum && x.NodeType == (int)PlanNodeType.Trans && x.PlanRouteId == sideRoute.Id).OrderBy(x => x.OrderNum).FirstOrDefault();
                        List<Guid> idlist = new List<Guid>();
                        idlist.Add(item.Id);
                        if (TransInfo != null)
                        {
                            idlist.Add(TransInfo.Id);
                            transIdList.Add(TransInfo.Id);
                        }
                        var node = new PlanNodeData
                        {
                            Name = string.Format("{0}{1}", item.NodeName, endNode == null ? "" : " --->" + endNode.NodeName),
                            NodeIdList = idlist,
                            RouteType = item.PlanRoute.RouteType,
                            OrderNum = item.OrderNum,
                            Index = item.NodeIndex,
                            Type = item.NodeType,
                            Id = item.Id
                        };
                        if (endNode != null)
                            node.EndId = endNode.Id;
                        sectionDataList.Add(node);

                    }
                }
            }
            // Collects assigned Trans nodes whose start node is not assigned to this agent, or
            // that matched no start node by OrderNum.
            var ListTrans = Trans.Where(x => !transIdList.Contains(x.Id) && x.NodeType == (int)PlanNodeType.Trans).ToList();
            foreach (PlanNodes item in ListTrans)
            {
                PlanNodes prev, next;
                // Trans nodes on the side route look up neighbours there, falling back to its
                // BeginNodeId and EndNodeId nodes. Any other Trans node is resolved against the
                // main route.
                if (sideRoute != null && item.PlanRouteId == sideRoute.Id)
                {
                    // Uses <= so that a non-Trans node sharing the Trans node's OrderNum counts as
                    // its start.
                    prev = nodeList.Where(x => x.OrderNum <= item.OrderNum && x.NodeType != (int)PlanNodeType.Trans && x.PlanRouteId == sideRoute.Id).OrderByDescending(x => x.OrderNum).FirstOrDefault();
                    if (prev == null)
                        prev = nodeList.Where(x => x.Id == sideRoute.BeginNodeId).FirstOrDefault();
                    next = nodeList.Where(x => x.OrderNum > item.OrderNum && x.NodeType != (int)PlanNodeType.Trans && x.PlanRouteId == sideRoute.Id).OrderBy(x => x.OrderNum).FirstOrDefault();
                    if (next == null)
                        next = nodeList.Where(x => x.Id == sideRoute.EndNodeId).FirstOrDefault();
                }
                else
                {
                    prev = nodeList.Where(x => x.OrderNum <= item.OrderNum && x.NodeType != (int)PlanNodeType.Trans && x.PlanRouteId == mainRoute.Id).OrderByDescending(x => x.OrderNum).FirstOrDefault();
                    next = nodeList.Where(x => x.OrderNum > item.OrderNum && x.NodeType != (int)PlanNodeType.Trans && x.PlanRouteId == mainRoute.Id).OrderBy(x => x.OrderNum).FirstOrDefault();
                }
                // A section is matched by its start and end ids. Example: main route A(1), T(2),
                // B(3) with only T assigned gives prev A and next B, so a new section "A --->B" is
                // created holding only T.
                if (sectionDataList.Where(x => x.Id == prev.Id && x.EndId == next.Id).Count() == 0)
                {
                    List<Guid> idlist = new List<Guid>();
                    // The start node is added only when it is assigned to this agent, so the ids
                    // in NodeIdList stay within what the agent may edit.
                    if (editOrderList.Contains(prev.Id))
                        idlist.Add(prev.Id);
                    idlist.Add(item.Id);
                    sectionDataList.Add(new PlanNodeData
                    {
                        Name = string.Format("{0} --->{1}", prev.NodeName, next.NodeName),
                        NodeIdList = idlist,
                        OrderNum = prev.OrderNum,
                        RouteType = item.PlanRoute.RouteType,
                        Index = prev.NodeIndex,
                        Type = prev.NodeType,
                        Id = prev.Id
                    });
                }
                else
                {
                    // A section with these ends already exists, from a paired node or an earlier
                    // Trans node, so this Trans node joins its NodeIdList.
                    var nodeF = sectionDataList.Where(x => x.Id == prev.Id && x.EndId == next.Id).FirstOrDefault();
                    nodeF.NodeIdList.Add(item.Id);

                }
            }
            PlanDataDto dataDto = new PlanDataDto();
            dataDto.Plan = planDto;
            dataDto.NodeList = dataList;
            dataDto.SideNodeList = sideDataList;
            // Sections come out ordered by OrderNum, with ties kept in RouteType order by the
            // stable sort.
            dataDto.SectionNodeList = sectionDataList.OrderBy(x => x.RouteType).OrderBy(x => x.OrderNum).ToList();
            return dataDto;
        }
    }
}
