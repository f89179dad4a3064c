/*
 * Builds the view of one plan for the current user acting as agent. It loads the plan, its nodes,
 * sub-items, supplier links, warehouse-area links and the user's agent assignments, each filtered
 * by plan id without change tracking. Nodes are narrowed to those at, just before or just after an
 * order number the user is assigned to, and each kept node is reshaped into PlanNodeData. Assigned
 * nodes are editable and carry only the user's own sub-items, enriched with suppliers, warehouse
 * areas and merged business types. All other kept nodes carry every sub-item.
 */
using Abp.Domain.Repositories;
using DALREREL.TORNEVEL.TM.Application.Dtos;
using DALREREL.TORNEVEL.TM.Domain.Entities;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using Abp.Application.Services;
using DALREREL.TORNEVEL.Core.Application;
using System.Collections.Generic;


namespace DALREREL.TORNEVEL.TM.Application.Services
{
    public partial class PlanAppService : ApplicationService
    {
        /// <summary>
        /// 查询计划节点信息
        /// </summary>
        /// <returns></returns>
        public PlanDataDto GetAgentPlanInfo(System.Guid Id)
        {
            //查询计划基本信息
            var plan = _planRepository.GetAll().AsNoTracking().Where(x => x.Id == Id).FirstOrDefault();
            //转换
            var planDto = this.ObjectMapper.Map<PlanDto>(plan);
            //查询计划事项
            var PlanNodes = _planNodesRepository.GetAll().AsNoTracking().Where(x => x.PlanId == Id).OrderBy(x => x.OrderNum).ToList();
            //查询计划事项子表信息
            var PlanNodesSubs = _planNodesSubRepository.GetAll().AsNoTracking().Where(x => x.PlanId == Id).OrderBy(x => x.CreationTime).ToList();
            //转换
            var PlanNodesSubsDtos = this.ObjectMapper.Map<List<PlanNodesSubDto>>(PlanNodesSubs);

            //查询计划事项-供应商信息
            var PlanNodesVVInfos = _planNodesVVInfoRepository.GetAll().AsNoTracking().Where(x => x.PlanId == Id).OrderBy(x => x.CreationTime).ToList();
            //转换
            List<PlanNodesVVInfoDto> planNodesVVInfos = PlanNodesVVInfos.Count > 0 ? this.ObjectMapper.Map<List<PlanNodesVVInfoDto>>(PlanNodesVVInfos) : new List<PlanNodesVVInfoDto>();

            //查询计划事项-仓库库区关联信息
            var PlanNodesWHAreas = _planNodesWHAreaRepository.GetAll().AsNoTracking().Where(x => x.PlanId == Id).OrderBy(x => x.CreationTime).ToList();
            //转换
            List<PlanNodesWHAreasDto> whAreasInfos = PlanNodesWHAreas.Count > 0 ? this.ObjectMapper.Map<List<PlanNodesWHAreasDto>>(PlanNodesWHAreas) : new List<PlanNodesWHAreasDto>();

            //查询当前用户的物流责任人信息
            List<PlanNodesAgent> agentPlanNodes = _planNodesAgentRepository.GetAll().AsNoTracking().Include(x => x.PlanNode)
                .Where(x => x.PlanId == Id && x.AgentUserId == UserService.UserId).OrderBy(x => x.CreationTime).ToList();
            // Gathers each assigned node's order number plus its two neighbours, so the user also
            // sees the nodes around their own. Example: assignments at orders 3 and 4 give [2, 3,
            // 4, 5]. The Contains checks store each number once.
            List<int> nodeOrderList = new List<int>();
            foreach (var item in agentPlanNodes)
            {
                //前序节点编码
                if (!nodeOrderList.Contains(item.PlanNode.OrderNum - 1))
                {
                    // For the first node this yields an order number with no matching node, so the
                    // filter below simply keeps nothing for it.
                    nodeOrderList.Add(item.PlanNode.OrderNum - 1);
                }
                //当前编码
                if (!nodeOrderList.Contains(item.PlanNode.OrderNum))
                {
                    nodeOrderList.Add(item.PlanNode.OrderNum);
                }
                //后置编码
                if (!nodeOrderList.Contains(item.PlanNode.OrderNum + 1))
                {
                    nodeOrderList.Add(item.PlanNode.OrderNum + 1);
                }
            }

            //过滤前中后，三个节点
            PlanNodes = PlanNodes.Where(x => nodeOrderList.Contains(x.OrderNum)).OrderBy(x => x.OrderNum).ToList();

            //用来标识该节点是否可编辑 true 可编辑 false 不可编辑
            List<int> editList = agentPlanNodes.Select(x => x.PlanNode.OrderNum).ToList();
            //可编辑节点
            List<System.Guid> editSubIdList = agentPlanNodes.Select(x => x.NodeSubId).ToList();
            //重新整理数据
            List<PlanNodeData> newNodes = new List<PlanNodeData>();
            // These variables are reused across iterations. transType deliberately carries over
            // from the previous node and starts as "".
            PlanNodeData newItem = null;
            List<PlanNodesSubDto> subList = null;
            List<PlanNodesAgent> agents = null;
            string transType = "";
            List<string> businessTypeList = null;
            List<string> newBusinessTypeList = null;
            foreach (var item in PlanNodes)
            {
                newItem = new PlanNodeData();
                newItem.Id = item.Id;
                newItem.Type = item.NodeType;
                newItem.Index = item.NodeIndex;
                newItem.Name = item.NodeName;
                newItem.State = item.NodeState;
                newItem.IsHandover = item.IsHandover;
                // Editability is matched by order number, not by node id.
                newItem.IsEdit = editList.Contains(item.OrderNum); //是否可编辑 true 可编辑 false 不可编辑
                if (newItem.IsEdit)
                {
                    //过滤可编辑节点子项
                    subList = PlanNodesSubsDtos.Where(x => x.NodeId == item.Id && editSubIdList.Contains(x.Id)).ToList();
                    // With no matching assigned sub-item, SubType is left unset and Data becomes
                    // the empty list.
                    if (subList.Count > 0)
                    {
                        //设置类型区间
                        newItem.SubType = item.NodeType == 2 //目前只有物流时设置类型区间
                            ? string.Join(',', subList.Select(x => x.TransType).Distinct().ToArray()) : transType;
                        // transType is updated only after SubType has been assigned, so the next
                        // node sees this node's types.
                        transType = string.Join(',', subList.Select(x => x.TransType).Distinct().ToArray());
                        //关联供应商等信息
                        foreach (var subItem in subList)
                        {
                            //可编辑节点子项关联供应商信息
                            subItem.VVList = planNodesVVInfos.Where(x => x.NodeSubId != null && x.NodeSubId == subItem.Id).OrderBy(x => x.CreationTime).ToList();
                            //可编辑节点子项关联仓库库区信息
                            subItem.WAreaList = whAreasInfos.Where(x => x.NodeSubId != null && x.NodeSubId == subItem.Id).OrderBy(x => x.CreationTime).ToList();

                            //关联业务类型
                            agents = agentPlanNodes.Where(x => x.NodeSubId == subItem.Id).ToList();
                            // Merges the comma-separated business types of every assignment on
                            // this sub-item, keeping first-seen order. Example: "A,B" and "B,C"
                            // give "A,B,C".
                            newBusinessTypeList = new List<string>();
                            foreach (var itemAgent in agents)
                            {
                                // Except also drops duplicates within a single assignment's list,
                                // because it returns distinct elements.
                                businessTypeList = itemAgent.BusinessTypes.Split(',').ToList().Except(newBusinessTypeList).ToList();
                                if (businessTypeList.Count > 0)
                                {
                                    newBusinessTypeList.AddRange(businessTypeList);
                                }
                            }
                            // A sub-item with no matching assignment gets an empty string.
                            subItem.BusinessTypes = string.Join(',', newBusinessTypeList);
                        }
                    }
                }
                else
                {
                    //过滤不可编辑节点子项
                    subList = PlanNodesSubsDtos.Where(x => x.NodeId == item.Id)
                        .OrderBy(x => x.CreationTime).ToList();
                    //设置类型区间
                    transType = string.Join(',', subList.Select(x => x.TransType).Distinct().ToArray());
                }
                // This is either the filtered, enriched list of the user's sub-items or the full
                // list ordered by creation time.
                newItem.Data = subList;
                newNodes.Add(newItem);
            }
            if (agentPlanNodes.Count > 0)
            {
                // agentPlanNodes is ordered by creation time, so the earliest assignment's agent
                // state replaces the plan's own state. Without any assignment, the mapped plan
                // state is kept.
                planDto.PlanState = agentPlanNodes[0].AgentState;
            }
            return new PlanDataDto()
            {
                Plan = planDto,
                NodeList = newNodes
            };
        }
    }
}
