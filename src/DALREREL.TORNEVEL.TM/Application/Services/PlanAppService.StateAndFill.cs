/*
 * Holds two plan operations. UpdatePlanState moves a plan to state 2 once every node has a state
 * of 2 and, if the plan needs a handover confirmation, that handover is also in state 2.
 * FillUpdate applies edited sub-node data under one unit of work and rejects a node whose summed
 * amount exceeds the plan amount. It then sends change messages for the edited sub-nodes, plus
 * apply messages for type 3 or 4 sub-nodes whose IsApply flag flipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using Abp.Application.Services;
using Abp.Application.Services.Dto;
using DALREREL.TORNEVEL.TM.Application.Dtos;
using DALREREL.TORNEVEL.TM.Domain.Entities;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using Abp.UI;
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using DALREREL.TORNEVEL.Core.Application;
using DALREREL.TORNEVEL.TM.Domain.Service;
using Abp.Dapper.Repositories;
namespace DALREREL.TORNEVEL.TM.Application.Services
{
    public partial class PlanAppService : ApplicationService
    {
        /// <summary>
        /// 	1-正常 2-交接确认
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public async Task<int> UpdatePlanState(EntityDto<Guid> input)
        {
            // These are the nodes not yet in state 2; an empty list means every node of the plan
            // has reached state 2.
            List<PlanNodes> nodeList = _planNodesRepository.GetAll().AsNoTracking().Where(x => x.PlanId == input.Id&&x.NodeState!=2).ToList();
            if (nodeList.Count == 0)
            {
                Plan entity = _planRepository.GetAll().AsNoTracking().Where(x => x.Id == input.Id).ToList().FirstOrDefault();
                // A plan that does not need a handover confirmation falls through and returns 0,
                // even when all its nodes are done.
                if (entity.IsHandoverConfirm)
                {
                    Handover handover = _handoverRepository.GetAll().AsNoTracking().Where(x => x.PlanId == input.Id).ToList().FirstOrDefault();
                    // A missing handover record does not block the change. Only an existing
                    // handover that is not in state 2 returns 1 and leaves the plan state
                    // untouched.
                    if (handover != null&&handover.HandoverState!=2)
                    {
                        return 1;
                    }
                    // The plan was read with AsNoTracking, so UpdateAsync is the call that sends
                    // the new state to the repository.
                    entity.PlanState = 2;
                    await _planRepository.UpdateAsync(entity);
                    return 2;
                }
            }
            return 0;
        }

        /// <summary>
        /// 计划变更
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [UnitOfWork]
        public async Task<PlanDto> FillUpdate(PlanDataDto input)
        {
            // Each edited sub-node is checked against this plan's Id, so data from another plan is
            // rejected.
            Plan entity = _planRepository.Get(input.Plan.Id);
            decimal nodeSumAmount = 0;
            List<Guid> changeNodeSubIds = new List<Guid>();
            List<PlanNodesSub> applyedSubList = new List<PlanNodesSub>();
            bool isApplyChange = false;
            for (int i = 0; i < input.NodeList.Count; i++)
            {
                PlanNodeData nodeData = input.NodeList[i];
                // The sum and the flag are reset for each node, so the limit check below covers
                // one node at a time.
                nodeSumAmount = 0;
                isApplyChange = false;
                if (nodeData.IsEdit)
                {
                    foreach (var item in nodeData.Data)
                    {
                        PlanNodesSub nodesSub = _planNodesSubRepository.GetAll().Include(x => x.PlanNode).FirstOrDefault(x => x.Id == item.Id);
                        if (nodesSub == null || nodesSub.PlanNode == null || nodesSub.PlanNode.PlanId != entity.Id)
                        {
                            throw new UserFriendlyException("计划结点数据不存在！");
                        }
                        // This must run before Map overwrites IsApply, since it compares the
                        // stored flag with the incoming one.
                        isApplyChange = nodesSub.IsApply != item.IsApply;
                        ObjectMapper.Map(item, nodesSub);
                        // Type 2 nodes sum the planned send amount, while type 3 and 4 nodes sum
                        // the planned receive amount; null amounts add nothing.
                        if (nodeData.Type == 2)
                        {
                            if (nodesSub.PlanSendAmount != null) nodeSumAmount += nodesSub.PlanSendAmount.Value;
                        }
                        else if (nodeData.Type == 3 || nodeData.Type == 4)
                        {
                            if (nodesSub.PlanRecAmount != null) nodeSumAmount += nodesSub.PlanRecAmount.Value;
                        }
                        await _planNodesSubRepository.UpdateAsync(nodesSub);
                        if (item.IsChange)
                        {
                            changeNodeSubIds.Add(nodesSub.Id);
                            if ((nodeData.Type == 3 || nodeData.Type == 4)&&isApplyChange)
                            {
                                applyedSubList.Add(nodesSub);
                            }
                        }
                    }
                    // Example: a plan amount of 100 with edited sub-nodes of 60 and 50 gives 110,
                    // so the whole update throws and nothing is saved.
                    if (nodeSumAmount > 0 && nodeSumAmount > entity.PlanAmount)
                    {
                        throw new UserFriendlyException(string.Format("{0}{1}下计划量超限！", nodeData.Type == 2 ? "运输" : (nodeData.Type == 3 ? "结点" : "目的地"), nodeData.Type == 2 || nodeData.Type == 3 ? nodeData.Index.ToString() : ""));
                    }
                }
            }
            #region 统计变更角色记录
            if (changeNodeSubIds.Count > 0)
            {
                List<PlanNodesAgent> agentList = _planNodesAgentRepository.GetAll().AsNoTracking().Where(x => x.AgentState == 1 && x.AgentUserId != UserService.UserId && changeNodeSubIds.Contains(x.NodeSubId)).ToList().GroupBy(x => new { x.NodeSubId, x.AgentUserId }).Select(x => new PlanNodesAgent { NodeSubId = x.Key.NodeSubId, AgentUserId = x.Key.AgentUserId }).ToList();
                #region 变更信息推送
                List<PlanNodesSub> subList = _planNodesSubRepository.GetAll().AsNoTracking().Include(x => x.PlanNode).Where(x => changeNodeSubIds.Contains(x.Id)).ToList();
                string nodeNames = "";
                foreach (var item in subList)
                {
                    // This builds a comma-separated list of node name and sub-name pairs, ending
                    // with a trailing comma, which is sent as one type 3 message.
                    nodeNames += (TMPublicService.GetNodeName(item.PlanNode.NodeType, item.PlanNode.NodeIndex) + "-" + item.SubName + ",");
                }
                TMPublicService.SendMessage(entity, null, 3, nodeNames,false,null,"");
                if (applyedSubList.Count > 0)
                {
                    // The recipients are the distinct active agents of the whole plan, not only of
                    // the changed sub-nodes, and the current user is left out.
                    List<long> userIds = _planNodesAgentRepository.GetAll().AsNoTracking().Where(x => x.PlanId == entity.Id && x.AgentState == 1 && x.AgentUserId != UserService.UserId).Select(x=>x.AgentUserId.Value).Distinct().ToList();
                    // The creator gets a type 5 message for each flipped sub-node only when not
                    // already among those agents, so no one gets both kinds.
                    if (!userIds.Contains(entity.CreatorUserId.Value))
                    {
                        foreach (var item in applyedSubList)
                        {
                            TMPublicService.SendMessage(entity, null, 5, item.SubName, item.IsApply, new long[] { (long)entity.CreatorUserId }, "");
                        }
                    } 
                    // Each active agent gets one type 4 message per sub-node whose apply flag
                    // flipped.
                    foreach (var item in applyedSubList)
                    {
                        TMPublicService.SendMessage(entity, null, 4, item.SubName, item.IsApply, userIds.ToArray(), "");
                    }
                }
                #endregion
            }
            #endregion
            // Saving here flushes the sub-node updates inside the unit of work before the input
            // plan is returned unchanged.
            await CurrentUnitOfWork.SaveChangesAsync();
            return input.Plan;
        }
    }
}
