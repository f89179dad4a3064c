/*
 * Deletes approval plans with their node records, deletes side routes and single main-line nodes
 * after notifying the agent users assigned to them, builds plan and transport codes, and reads
 * contract-level figures. Deletion works child-first: agent, warehouse-area and VV-info rows go
 * first, then sub nodes, then nodes, and finally the route or plan. Route and node deletion send
 * their notices before any row is removed, while the node and its plan are still loaded. The code
 * builders join name spellings, a date or city code, a random four-digit number and a letter.
 */
using Castle.Core.Resource;
using Abp.Application.Services;
using Abp.Application.Services.Dto;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Abp.Authorization;
using System.Linq.Dynamic.Core;
using Abp.Auditing;
using DALREREL.TORNEVEL.TM.Application.Dtos;
using DALREREL.TORNEVEL.TM.Domain.Entities;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using Microsoft.EntityFrameworkCore;
using DALREREL.TORNEVEL.Core.Application;
using DALREREL.TORNEVEL.Core;
using DALREREL.TORNEVEL.TM.Domain.Service;

namespace DALREREL.TORNEVEL.TM.Application.Services
{
    public partial class PlanAppService : ApplicationService
    {
        /// <summary>
        /// Deletes every node-related row that carries this plan id, dependents first, and the plan
        /// itself last. The [UnitOfWork] scope lets all six deletes commit together.
        /// </summary>
        [UnitOfWork]
        public async Task Delete(EntityDto<Guid> input)
        {
            //根据批复单ID删除关联的节点
            await _planNodesAgentRepository.DeleteAsync(x => x.PlanId == input.Id);
            await _planNodesWHAreaRepository.DeleteAsync(x => x.PlanId == input.Id);
            await _planNodesVVInfoRepository.DeleteAsync(x => x.PlanId == input.Id);
            await _planNodesSubRepository.DeleteAsync(x => x.PlanId == input.Id);
            await _planNodesRepository.DeleteAsync(x => x.PlanId == input.Id);
            //删除批复单
            await _planRepository.DeleteAsync(x => x.Id == input.Id);
        }

        /// <summary>
        /// 删除支线路线
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [UnitOfWork]
        public async Task<int> DeleteSideRoute(EntityDto<Guid> input)
        {
            // Collects the ids of the route's nodes and then of their sub nodes, read without
            // change tracking, to check whether any transport record still uses them.
            var nodeIdList = _planNodesRepository.GetAll().AsNoTracking().Where(x => x.PlanRouteId == input.Id).Select(x => x.Id).ToList();
            var subIdList = _planNodesSubRepository.GetAll().AsNoTracking().Where(x => nodeIdList.Contains(x.NodeId)).Select(x => x.Id).ToList();
            // A transport record blocks deletion when its transfer, send or receive node id is one
            // of the route's sub nodes.
            var transList = _planNodesTransRepository.GetAll().AsNoTracking().Where(x => subIdList.Contains(x.TransNodeId.Value) || subIdList.Contains(x.SendNodeId) || subIdList.Contains(x.RecNodeId.Value)).ToList();
            if (transList.Count > 0)
            {
                // Returning 1 tells the caller the route is in use and nothing was deleted. The 0
                // below means the route was removed.
                return 1;
            }
            await DeleteSideRoute(input.Id);
            return 0;
        }

        /// <summary>
        /// 删除支线路线
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        private async Task DeleteSideRoute(Guid Id)
        {
            // Plan is included because each notice below is built from the node's plan.
            var nodeList = _planNodesRepository.GetAll().AsNoTracking().Include(x => x.Plan).Where(x => x.PlanRouteId == Id).ToList();
            var nodeIdList = nodeList.Select(x => x.Id).ToList();
            var agentList = _planNodesAgentRepository.GetAll().AsNoTracking().Where(x => nodeIdList.Contains(x.NodeId)).ToList();
            foreach (var node in nodeList)
            {
                // Only agents with a user id are notified, and each user once per node. For
                // example, two agent rows for the same user give one entry.
                var agentUserIds = agentList.Where(x => x.NodeId == node.Id && x.AgentUserId != null).Select(x => x.AgentUserId.Value).Distinct().ToArray();
                // Transport nodes (type 2) are named by their index, such as 运输3, and other nodes
                // by their own name.
                TMPublicService.SendMessage(node.Plan, null, (int)PlanNodeMessageState.PlanRouteDel, node.NodeType == 2? $"运输{node.NodeIndex}" : node.NodeName, true, agentUserIds);
            }
            var subList = _planNodesSubRepository.GetAll().Where(x => nodeIdList.Contains(x.NodeId)).ToList();
            foreach (var item in subList)
            {
                // Rows hanging off each sub node are deleted before the sub node itself.
                await _planNodesAgentRepository.DeleteAsync(x => x.NodeSubId == item.Id);
                await _planNodesWHAreaRepository.DeleteAsync(x => x.NodeSubId == item.Id);
                await _planNodesVVInfoRepository.DeleteAsync(x => x.NodeSubId == item.Id);
                await _planNodesSubRepository.DeleteAsync(item.Id);
            }
            // Nodes are removed only after all their sub nodes, and the route itself goes last.
            await _planNodesRepository.DeleteAsync(x => x.PlanRouteId == Id);
            await _planRouteRepository.DeleteAsync(Id);
        }

        /// <summary>
        /// 删除主线上的节点
        /// </summary>
        /// <param name="node"></param>
        public async Task DeleteNode(PlanNodes node, List<PlanNodesAgent> planNodesAgents, Plan entity)
        {
            // Unlike the side-route path, the caller passes in the agent rows and the plan, so the
            // notice needs no extra query. Only agents of this node that have a user id are used.
            var agentUserIdArr = planNodesAgents.Where(x => x.NodeId == node.Id && x.AgentUserId != null).Select(x => x.AgentUserId.Value).Distinct().ToArray();
            TMPublicService.SendMessage(entity, null, (int)PlanNodeMessageState.PlanRouteDel, node.NodeType == 2? $"运输{node.NodeIndex}" : node.NodeName, true, agentUserIdArr);
            // The node's sub nodes and their agent, warehouse-area and VV-info rows are deleted
            // before the node. The node's route is left in place.
            var subList = _planNodesSubRepository.GetAll().Where(x => x.NodeId == node.Id).ToList();
            foreach(var item in subList)
            {
                await _planNodesAgentRepository.DeleteAsync(x => x.NodeSubId == item.Id);
                await _planNodesWHAreaRepository.DeleteAsync(x => x.NodeSubId == item.Id);
                await _planNodesVVInfoRepository.DeleteAsync(x => x.NodeSubId == item.Id);
                await _planNodesSubRepository.DeleteAsync(item.Id);
            }
            await _planNodesRepository.DeleteAsync(node.Id);
        }

        /// <summary>
        /// 生成批复单编号
        /// </summary>
        /// <param name="conId">合同ID</param>
        /// <param name="suppOrgName">发货方</param>
        /// <param name="demandOrgName">收货方</param>
        /// <returns>批复单编号</returns>
        public string GetNewPlanCode(Guid conId, string suppOrgName, string demandOrgName)
        {
            string str = "";
            // Starts with the first character of the supplier's spelling, then the first character
            // of the receiver's.
            str += (suppOrgName.GetSimpleSpell().First().ToString() + demandOrgName.GetSimpleSpell().First().ToString());
            // Adds today's date as yyyyMMdd, then a random number from 1000 to 9998, since
            // Random.Next excludes its upper bound.
            str += DateTime.Now.ToString("yyyyMMdd");
            Random ro = new Random();
            str += ro.Next(1000, 9999).ToString();
            // The letter is chosen by counting the plans already on the contract. An empty
            // contract id counts as zero.
            var count = conId != default(Guid) ? _planRepository.GetAll().Where(x => x.ContractId == conId).ToList().Count : 0;
            string abc = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
            // The count wraps through the alphabet: 0 gives A, 25 gives Z, and 27 gives B. A
            // result is two characters, eight date digits, four random digits and one letter.
            str += abc.Substring(count % abc.Length, 1);
            return str;
        }

        /// <summary>
        /// 生成运单编码
        /// </summary>
        /// <param name="carrier">承运方</param>
        /// <param name="cityCode">城市代码</param>
        /// <param name="transType">运输类型</param>
        /// <returns>运单编码</returns>
        public string GetNewTransCode(string carrier, string cityCode, int transType)
        {
            //A是独立运输，B是接驳运输，C是陆运
            string str = "";
            // A carrier of four or more characters takes the first four characters of its
            // spelling. A shorter one takes as many characters as the name has, padded with '0' to
            // four, so a two-character name gives two spelling characters followed by 00.
            if (carrier.Length >= 4)
            {
                str += carrier.GetSimpleSpell().Substring(0, 4);
            }
            else
            {
                // 格式化成4位
                str += carrier.GetSimpleSpell().Substring(0, carrier.Length).PadRight(4, '0');
            }
            // The city code and a random number from 1000 to 9998 follow.
            str += cityCode;
            Random ro = new Random();
            str += ro.Next(1000, 9999).ToString();

            // transType 1 gives A, 2 gives B, and any other value gives C.
            str += transType == 1 ? "A" : (transType == 2 ? "B" : "C");
            return str;
        }

        /// <summary>
        /// 获得合同剩余
        /// </summary>
        /// <param name="conId">合同Id</param>
        /// <param name="total">合同计划量</param>
        /// <returns>合同剩余量</returns>
        [DisableAuditing]
        public decimal GetContratSurplus(Guid conId, decimal total)
        {
            decimal surplus = total;
            // Only plans of this contract that were created by the current user's organisation and
            // are not flagged IsHandoverUpdata count against the total.
            var planList = _planRepository.GetAll().AsNoTracking().Where(x => x.ContractId == conId && !x.IsHandoverUpdata && x.CreateOrgId == UserService.OrgId).ToList();
            if (planList.Count > 0)
            {
                // Example: a total of 100 with plans of 30 and 50 leaves 20. Plans that add up to
                // more than the total give a negative result, and with no plans the total comes
                // back unchanged.
                surplus = total - planList.Sum(x => x.PlanAmount);
            }
            return surplus;
        }

        /// <summary>
        /// 获得合同下批复单集合
        /// </summary>
        /// <param name="input">查询条件</param>
        /// <returns>批复单集合</returns>
        [DisableAuditing]
        public ListResultDto<PlanDto> GetContractPlanList(PlanSearchDto input)
        {
            // Only the contract's submitted plans are read, oldest first.
            var query = _planRepository.GetAll().AsNoTracking().Where(x => x.ContractId == input.ConId && x.PlanState == (int)PlanState.Submitted);
            query = query.OrderBy(x => x.CreationTime);
            // Business type 1 shows the purchase label with the supplier as the related unit. Type
            // 2 shows the sales label, and any other value the transfer label; both of these show
            // the receiver as the related unit.
            var results = query.Select(
            item => new PlanDto
            {
                Id = item.Id,
                PlanCode = item.PlanCode,
                ContractId = item.ContractId,
                ContractNo = item.ContractNo,
                ProductId = item.ProductId,
                ProductName = item.ProductName,
                PlanAmount = item.PlanAmount,
                Unit = item.Unit,
                RealAmount = item.RealAmount,
                PlanState = item.PlanState,
                PlanStateStr = TMPublicService.GetPlanState(item.PlanState),
                BusinessTypeStr = item.BusinessType == 1 ? "采购业务" : (item.BusinessType == 2 ? "销售业务" : "调拨业务"),
                RelaUnit = item.BusinessType == 1 ? item.SuppOrgtName : item.DemanderOrgName,
                CreationTime = item.CreationTime
            }).ToList();
            return new ListResultDto<PlanDto>(ObjectMapper.Map<List<PlanDto>>(results));
        }
    }
}
