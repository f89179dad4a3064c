/*
 * Reads and updates waybill records tied to plan nodes and handover nodes. It loads weigh-bill
 * attachments that are not yet linked to a waybill, keeps a history row before a waybill is
 * overwritten, and confirms waybills one at a time or in bulk. It also lists confirmed waybills
 * for a contract. Every query runs with AsNoTracking, so changes are written back through
 * UpdateAsync, or through SaveChangesAsync on an entity loaded with Get. Single confirmation
 * updates the handover waybill first, then the plan waybill with the same Id, and then notifies
 * the agent.
 */
using Abp.Application.Services;
using Abp.Application.Services.Dto;
using Abp.Auditing;
using Abp.Authorization;
using Abp.Dapper;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using Abp.Json;
using Abp.UI;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using NPOI.SS.Formula;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using DALREREL.TORNEVEL.Core;
using DALREREL.TORNEVEL.Pub.Application.Dtos;
using DALREREL.TORNEVEL.TM.Application.Dtos;
using DALREREL.TORNEVEL.TM.Domain.Entities;

namespace DALREREL.TORNEVEL.TM.Application.Services
{
    /// <summary>
    /// 运单及审核/变更
    /// </summary>
    public partial class TransDataAppService : ApplicationService
    {
        /// <summary>
        /// 获取通知单各节点对应的运单附件
        /// </summary>
        /// <param name="nodeSubId"></param>
        /// <param name="recOrSend"></param>
        /// <returns></returns>
        public TrainBill GetTrainBillAttrs(Guid nodeSubId, int recOrSend)
        {
            TrainBill trainBill = new TrainBill();
            // Only bills with a null TransDataId are taken, meaning bills attached to the node sub
            // but not yet bound to a waybill. BillType is compared directly with recOrSend.
            var list = _billRepository.GetAll().AsNoTracking().Where(x => x.NodeSubId == nodeSubId && x.TransDataId == null && x.BillType == recOrSend).ToList();
            // When nothing matches, an empty TrainBill comes back, with default PlanId and
            // NodeSubId and null Attachments.
            if (list.Count > 0)
            {
                var attrIds = list.Select(x => x.AttrId).ToList();
                var attrList = _attrRepository.GetAll().AsNoTracking().Where(x => attrIds.Contains(x.Id)).ToList();
                // The plan id is read from the first matching bill only.
                trainBill.PlanId = list[0].PlanId;
                trainBill.NodeSubId = nodeSubId;
                trainBill.BillType = recOrSend;
                trainBill.Attachments = ObjectMapper.Map<IList<AttachmentsDto>>(attrList);
            }

            return trainBill;
        }

        /// <summary>
        /// 运单变更
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [HttpPost]
        public async Task<PlanNodesTransDataDto> Change(PlanNodesTransDataDto input)
        {
            var entity = _repository.Get(input.Id);
            // The snapshot copies the current entity values before the input is mapped over them.
            // Remark is the exception: it comes from the input, so it records the reason for the
            // change rather than the old remark.
            PlanNodesVVInfoHis planVVInfoHis = new PlanNodesVVInfoHis();
            planVVInfoHis.PlanId = entity.PlanId;
            planVVInfoHis.TransDataId = entity.Id;
            planVVInfoHis.VVCode = entity.VVCode;
            planVVInfoHis.UnitId = entity.UnitId;
            planVVInfoHis.UnitName = entity.UnitName;
            planVVInfoHis.LoadWeight = entity.LoadWeight;
            planVVInfoHis.Driver = entity.Driver;
            planVVInfoHis.DriverTel = entity.DriverTel;
            planVVInfoHis.Remark = input.Remark;
            await _vvInfoHisRepository.InsertAsync(planVVInfoHis);
            // This must run after the snapshot is built. If the order were swapped, the history
            // row would hold the new values instead of the old ones.
            ObjectMapper.Map(input, entity);
            entity.IsChange = true;
            
            // A single save flushes both the history insert and the changes to the tracked
            // waybill.
            await CurrentUnitOfWork.SaveChangesAsync();
            return ObjectMapper.Map<PlanNodesTransDataDto>(entity);
        }

        /// <summary>
        /// 通过Id，获取运单变更信息
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public ListResultDto<PlanNodesVVInfoHisDto> GetTransDataChangeList(Guid id)
        {
            var entityQuery = _vvInfoHisRepository.GetAll().AsNoTracking().Where(x => x.TransDataId == id);
            // Changes are listed oldest first.
            entityQuery = entityQuery.OrderBy(x=>x.CreationTime);
            var entityList = entityQuery.ToList();

            return new ListResultDto<PlanNodesVVInfoHisDto>(ObjectMapper.Map<List<PlanNodesVVInfoHisDto>>(entityList));
        }

        /// <summary>
        /// 汽运运单确认
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [HttpPost]
        public async Task<int> DataConfirm(ConfirmData input)
        {
            // The handover waybill is looked up by the same input.Id that is later used for the
            // plan waybill. Reading input.Id.Value or ConfirmState.Value throws
            // InvalidOperationException when either one is null.
            var hansoverTransData = _handoverNodesTransDataRepoistory.GetAll().AsNoTracking().Where(x => x.Id == input.Id.Value).ToList().FirstOrDefault();
            hansoverTransData.ConfirmState = input.ConfirmState.Value;
            hansoverTransData.Remark = input.Remark;
            // The record was loaded untracked, so UpdateAsync is what attaches it and marks it
            // modified.
            await _handoverNodesTransDataRepoistory.UpdateAsync(hansoverTransData);//修改交接的运单状态
            if (input.PlanId.HasValue)
            {
                // The plan waybill is touched only when PlanId is supplied, and it is skipped
                // without error when no row has that Id.
                var transData = _repository.GetAll().AsNoTracking().Where(x => x.Id == input.Id.Value).ToList().FirstOrDefault();
                if (transData != null)
                {
                    transData.ConfirmState = input.ConfirmState.Value;
                    transData.Remark = input.Remark;
                    await _repository.UpdateAsync(transData);//修改通知单的运单状态
                }
            }

            // A null or false IsAgent skips the notification entirely.
            if (input.IsAgent == true)//表示是托收托收通知角色
            {
                // The lookup matches on the plan, the current user and BusinessTypes "3".
                var agent = _agentRepoistory.GetAll().AsNoTracking().Where(x => x.PlanId == input.PlanId && x.AgentUserId == UserService.UserId && x.BusinessTypes == "3").FirstOrDefault();//找到当前操作人的托收托收通知角色
                var handoverNode = _handoverNodesRepoistory.GetAll().Include(x => x.Handover).Where(x => x.Id == hansoverTransData.HandoverNodesId).FirstOrDefault();//找到交接节点
                if (agent != null)
                {
                    // The message goes to the creator of the agent record, not to the current
                    // user. The label is the node name, then a transport word chosen by TransType
                    // (1, 2, or any other value), then the node index. For example, node "A" with
                    // TransType 2 and index 3 gives "A(火运3)".
                    TMPublicService.SendMessage(new Plan() { Id = handoverNode.Handover.Id, PlanCode = handoverNode.Handover.HandoverCode }, null, (int)PlanNodeMessageState.BillConfirm, handoverNode.NodesName + "(" + (handoverNode.TransType == 1 ? "汽运" : (handoverNode.TransType == 2 ? "火运" : "船运")) + handoverNode.NodeIndex + ")", true, new long[] { agent.CreatorUserId.Value }, hansoverTransData.VVCode);
                }
            }

            // The method always returns 1 when it completes. Problems surface as exceptions
            // instead.
            return 1;
        }

        /// <summary>
        /// 批量确认
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [HttpPost]
        [UnitOfWork]
        public async Task<int> DataAllConfirm(ConfirmData input)
        {
            // Every handover waybill of the node is set to state 1, whatever input.ConfirmState
            // holds.
            var handoverTransList = _handoverNodesTransDataRepoistory.GetAll().AsNoTracking().Where(x => x.HandoverNodesId == input.HandoverNodeId).ToList();
            foreach (var item in handoverTransList)
            {
                item.ConfirmState = 1;
                await _handoverNodesTransDataRepoistory.UpdateAsync(item);
            }
            // Plan waybills are updated only when both PlanId and PlanNodeSubId are present. They
            // are matched through TransNodeId.
            if (input.PlanId.HasValue && input.PlanNodeSubId.HasValue)
            {
                var planTransList = _repository.GetAll().AsNoTracking().Where(x => x.PlanId == input.PlanId && x.TransNodeId == input.PlanNodeSubId).ToList();
                foreach (var item in planTransList)
                {
                    item.ConfirmState = 1;
                    await _repository.UpdateAsync(item);
                }
            }
            return 1;
        }


        /// <summary>
        /// 确认的过磅单列表
        /// </summary>
        /// <param name="id"></param>
        /// <param name="recOrSend"></param>
        /// <returns></returns>
        [DisableAuditing]
        public List<PlanNodesTransBill> GetTransDataBillList(Guid id, int recOrSend)
        {
            var entity = _repository.GetAll().Where(x => x.Id == id).AsNoTracking().FirstOrDefault();
            var query = _billRepository.GetAll().AsNoTracking();
            query = query.Where(x=>x.TransDataId == id);
            // With recOrSend 1, bills from both the send and the receive node subs are returned.
            // Any other value returns only send-node bills.
            if (recOrSend == 1)
            {
                query = query.Where(x => x.NodeSubId == entity.SendNodeId || x.NodeSubId == entity.RecNodeId);
            }
            else
            {
                query = query.Where(x => x.NodeSubId == entity.SendNodeId);
            }

            var entityList = query.ToList();


            return entityList;
        }

        /// <summary>
        /// 根据合同Id，获取运单
        /// </summary>
        /// <param name="keyWord"></param>
        /// <param name="begin"></param>
        /// <param name="end"></param>
        /// <param name="contractId"></param>
        /// <returns></returns>
        [DisableAuditing]
        public ListResultDto<PlanNodesTransDataDto> GetTransDataList(string keyWord, string begin, string end, Guid contractId)
        {
            List<PlanNodesTransData> transDataList = new List<PlanNodesTransData>();
            // The lookup chain runs from contract to plans, to handovers, to nodes, to node subs,
            // and finally to confirmed waybills.
            var entityList = _planRepository.GetAll().AsNoTracking().Where(x => x.ContractId == contractId).ToList();
            Guid[] planIds = entityList.Select(x => x.Id).ToArray();

            var handoverList = _handoverRepoistory.GetAll().AsNoTracking().Where(x => planIds.Contains(x.PlanId.Value)).ToList();
            if (handoverList.Count > 0)
            {
                // The HandoverType of the first plan alone decides receive or send mode for all
                // plans of the contract.
                var planEntity = entityList[0];
                List<Domain.Entities.PlanNodes> nodes = _nodesRepository.GetAll().AsNoTracking().Where(x => planIds.Contains(x.PlanId)).ToList();
                List<Guid> nodeIds = new List<Guid>();

                foreach(var item in handoverList)
                {
                    var node = nodes.Where(x => x.Id == item.PlanNodeId)?.FirstOrDefault();
                    // A handover node with NodeType 1 is replaced by the next node in the same
                    // plan, the one whose OrderNum is one higher. If no such node exists, the
                    // handover adds no id.
                    if (node != null && node.NodeType == 1)
                    {
                        node = nodes.Where(x => x.PlanId == item.PlanId && x.OrderNum == node.OrderNum + 1)?.FirstOrDefault();
                    }
                    if (node != null)
                    {
                        nodeIds.Add(node.Id);
                    }      
                }

                // This value chooses between the receive fields (RecNodeId, RecTime) and the send
                // fields (SendNodeId, SendTime) for filtering, ordering and projection.
                int recOrSend = DeliveryTypeManage.RecOrSend(planEntity.HandoverType);
                var nodeSubIds = _nodeSubRepository.GetAll().AsNoTracking().Where(x => nodeIds.Contains(x.NodeId)).Select(x => x.Id).ToArray();
                if (nodeSubIds.Length > 0)
                {
                    // Only waybills with ConfirmState 1 are listed, which is the state set by the
                    // bulk confirmation.
                    var query = _repository.GetAll().AsNoTracking().Where(x => x.ConfirmState == 1);
                    query = recOrSend == 1 ? query.Where(x => nodeSubIds.Contains(x.RecNodeId.Value)) : query.Where(x => nodeSubIds.Contains(x.SendNodeId));

                    if (!string.IsNullOrEmpty(keyWord)) query = query.Where(x => x.VVCode.Contains(keyWord));
                    // Dates that cannot be parsed are ignored rather than rejected.
                    if (!string.IsNullOrEmpty(begin) && DateTime.TryParse(begin, out DateTime beginDate))
                    {
                        if (recOrSend == 1) query = query.Where(x => x.RecTime >= beginDate);
                        else query = query.Where(x => x.SendTime >= beginDate);
                    }
                    if (!string.IsNullOrEmpty(end) && DateTime.TryParse(end, out DateTime endDate))
                    {
                        // A parsed end date sits at midnight. Adding one day and subtracting one
                        // second moves it to 23:59:59 of the same day, so the whole end day is
                        // included.
                        endDate = endDate.AddDays(1).AddSeconds(-1);
                        if (recOrSend == 1) query = query.Where(x => x.RecTime <= endDate);
                        else query = query.Where(x => x.SendTime <= endDate);
                    }

                    query = recOrSend == 1 ? query.OrderByDescending(x => x.RecTime) : query.OrderByDescending(x => x.SendTime);
                    var list = query.ToList();
                    // In send mode the send time and send weight are copied into RecTime and
                    // RecSuttle. This lets callers always read the same pair of fields.
                    transDataList = list.Select(x => new PlanNodesTransData()
                    {
                        Id = x.Id,
                        RecTime = recOrSend == 1 ? x.RecTime : x.SendTime,
                        RecSuttle = recOrSend == 1 ? x.RecSuttle : x.SendSuttle,
                        VVCode = x.VVCode
                    }).ToList();
                }
            }

            // The result is an empty list when the contract has no handovers or no matching node
            // subs.
            return new ListResultDto<PlanNodesTransDataDto>(ObjectMapper.Map<List<PlanNodesTransDataDto>>(transDataList));
        }
    }
}
