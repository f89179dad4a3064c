/*
 * Part of the plan service that finds the sample-transfer sub-entries next to a given plan node,
 * plus two thin wrappers around GetAgentByTypePlanInfo. GetTransNodes loads the plan, its route of
 * type 2, the plan's nodes ordered by OrderNum and its sub-entries. It then picks the nearest
 * transfer node forward or backward from the current node and hands it to AddNodesSub. AddNodesSub
 * appends id/subName dictionaries to the list that GetTransNodes returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Transactions;
using Microsoft.EntityFrameworkCore;
using Abp.Authorization;
using Abp.Application.Services;
using Abp.Domain.Repositories;
using NPOI.HSSF.UserModel;

using DALREREL.TORNEVEL.TM.Domain.Entities;
using Microsoft.AspNetCore.Mvc;
using Abp.AutoMapper;
using AutoMapper;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Data.Common;
using Dynamic = System.Linq.Dynamic.Core;

namespace DALREREL.TORNEVEL.TM.Application.Services
{
    /// <summary>
    /// 策划信息管理
    /// </summary>
    public partial class PlanAppService : ApplicationService
    {
        /// <summary>
        /// 获取转样节点集合(nodeId：转样节点ID，assayMode：转样模式，routeType：1-送样路线,2-回样路线)
        /// </summary>
        public object GetTransNodes(Guid nodeId, Guid planId, int assayMode, int routeType)
        {
            IList<Dictionary<string, object>> jsonList = new List<Dictionary<string, object>>();

            // Stays 1 with an empty list when assayMode matches neither branch below.
            int type = 1;
            //策划信息
            var plan = _planRepository.GetAll().AsNoTracking().Where(x => x.Id == planId).FirstOrDefault();


            //应按节点次序排序           
            var routeModel = _planRouteRepository.GetAll().AsNoTracking().Where(x => x.PlanId == planId && x.RouteType == 2).FirstOrDefault();

            // PlanRoute is included so that the in-memory filters below can read
            // x.PlanRoute.RouteType and x.PlanRoute.Id.
            var nodesList = _planNodesRepository.GetAllIncluding(x => x.PlanRoute).AsNoTracking().Where(x => x.PlanId == planId)
                .OrderBy(x => x.OrderNum).ToList();

            // Ordered by CreationTime, so sub-entries are added to the result in creation order.
            var nodesSubList = _planNodesSubRepository.GetAll().AsNoTracking().Where(x => x.PlanId == planId).OrderBy(x => x.CreationTime).ToList();

            // Both branches read currentNode.OrderNum and currentNode.Id, so nodeId is expected to
            // be one of this plan's nodes.
            var currentNode = nodesList.Where(x => x.Id == nodeId).FirstOrDefault();

            // Mode 2, or mode 3 with handover type 0101, 0104 or 0106, searches forward (type 2).
            // Modes 1 and 3 otherwise search backward. For example, mode 3 with handover "0102"
            // takes the else branch.
            if (assayMode == 2 || (assayMode == 3 && (plan.HandoverType == "0101" || plan.HandoverType == "0104" || plan.HandoverType == "0106")))
            {
                type = 2;
                // Nearest later node with NodeType 2 on the requested route type. With the current
                // OrderNum at 3 and transfer nodes at 2, 5 and 7, this picks 5.
                var targetNode = nodesList.Where(x => x.OrderNum > currentNode.OrderNum && x.NodeType == 2 && x.PlanRoute.RouteType == routeType)
                    .OrderBy(x => x.OrderNum).FirstOrDefault();

                if (targetNode != null)
                    AddNodesSub(nodesSubList, targetNode.Id, ref jsonList);


                //如果当前节点是回样线路起点，那么取回样线路的第一个转样点
                if (routeType == 1 && routeModel != null && (routeModel.BeginNodeId == currentNode.Id))
                {
                    // On the send route, when the current node is the return route's begin node,
                    // this also adds that route's first transfer node. The list can then hold
                    // sub-entries from two nodes.
                    targetNode = nodesList.Where(x => x.NodeType == 2 && x.PlanRoute.Id == routeModel.Id)
                      .OrderBy(x => x.OrderNum).Take(1).FirstOrDefault();

                    AddNodesSub(nodesSubList, targetNode.Id, ref jsonList);
                }


            }
            else if (assayMode == 1 || assayMode == 3)
            {
                type = 1;
                // Nearest earlier transfer node. With the current OrderNum at 6 and transfer nodes
                // at 2, 5 and 7, this picks 5.
                var targetNode = nodesList.Where(x => x.OrderNum < currentNode.OrderNum && x.NodeType == 2 && x.PlanRoute.RouteType == routeType)
                    .OrderByDescending(x => x.OrderNum).FirstOrDefault();

                if (targetNode != null)
                    AddNodesSub(nodesSubList, targetNode.Id, ref jsonList);


                //如果当前节点是回样线路结束点，那么取回样线路的最后一个转样点
                if (routeType == 1 && routeModel != null && (routeModel.EndNodeId == currentNode.Id))
                {
                    // Mirror of the forward case: the return route's last transfer node when the
                    // current node is its end node.
                    targetNode = nodesList.Where(x => x.NodeType == 2 && x.PlanRoute.Id == routeModel.Id)
                     .OrderByDescending(x => x.OrderNum).Take(1).FirstOrDefault();

                    AddNodesSub(nodesSubList, targetNode.Id, ref jsonList);
                }


            }


            // type tells the caller the search direction: 2 for forward, 1 for backward.
            return new { jsonList = jsonList, type = type };
        }

        //添加子节点
        private void AddNodesSub(List<PlanNodesSub> nodesSubList, Guid nodeId, ref IList<Dictionary<string, object>> list)
        {
            // Filters the preloaded list in memory. A node with no sub-entries adds nothing.
            var subList = nodesSubList.Where(x => x.NodeId == nodeId).ToList();
            foreach (var entity in subList)
            {
                var jobj = new Dictionary<string, object>();
                jobj.Add("id", entity.Id);
                jobj.Add("subName", entity.SubName);
                list.Add(jobj);
            }
        }

        /// <summary>
        /// 获取送样变更中对应的策划集合
        /// </summary>
        /// <returns>The agent updata plan info.</returns>
        /// <param name="Id">Identifier.</param>
        /// <param name="IsAgent">If set to <c>true</c> is agent.指定是否是代收费</param>
        /// <param name="BusinessTypes">Business type.【1:送样，4：分析】指定是送样还是分析</param>
        public object GetAgentUpdataPlanInfo(Guid Id, bool IsAgent, int BusinessTypes)
        {
            // For example, BusinessTypes 4 gives "1-4".
            string setTypes = "1-" + BusinessTypes.ToString();
            return GetAgentByTypePlanInfo(Id, IsAgent, setTypes);
        }

        /// <summary>
        /// 获取结果变更中对应的策划集合
        /// </summary>
        /// <returns>The agent updata plan info.</returns>
        /// <param name="Id">Identifier.</param>
        /// <param name="IsAgent">If set to <c>true</c> is agent.指定是否是代收费</param>
        /// <param name="BusinessTypes">Business type.【1:送样，4：分析】指定是送样还是分析</param>
        public object GetAgentAssayPlanInfo(Guid Id, bool IsAgent, int BusinessTypes)
        {
            // For example, BusinessTypes 1 gives "4-1".
            string setTypes = "4-" + BusinessTypes.ToString();
            return GetAgentByTypePlanInfo(Id, IsAgent, setTypes);
        }



    }
}
