/*
 * Reads weighbridge transfer records for a plan and sub-node, filters them by the caller's node,
 * day, vehicle code and confirm state, and returns pages, sums or single records with their
 * attachment DTOs. The two paged queries and the sum build the same filter chain on _repository.
 * The paged queries then fetch one page and, for each row, look up bill rows in _billRepository
 * and attachment rows in _attrRepository. A private sync method copies one transfer record and its
 * bills into the handover tables, using the RecOrSend flag to pick which side's weights are
 * written as the sent values.
 */
using Abp.Authorization;
using Abp.Application.Services;
using System;
using System.Collections.Generic;
using DALREREL.TORNEVEL.Core;
using DALREREL.TORNEVEL.TM.Application.Dtos;
using System.Threading.Tasks;
using Abp.Domain.Repositories;
using DALREREL.TORNEVEL.TM.Domain.Entities;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using AutoMapper.Configuration;
using Abp.Runtime.Session;
using static DALREREL.TORNEVEL.Core.TORNEVELConsts;
using Abp.Auditing;
using Abp.Linq.Extensions;
using DALREREL.TORNEVEL.Pub.Domain.Entities;
using DALREREL.TORNEVEL.Pub.Application.Dtos;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace DALREREL.TORNEVEL.TM.Application.Services
{
    /// <summary>
    /// 交接单过磅数据服务
    /// </summary>
    public partial class TransDataAppService : ApplicationService
    {
        /// <summary>
        /// 获取过磅过磅数据
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [DisableAuditing]
        public async Task<TransDataPagedResultDto<PlanNodesTransDataDto>> GetTransDataAll(PlanSubSearchDto input)
        {
            //接收对象
            var dataQuery = _repository.GetAll().AsNoTracking().Where(x => x.PlanId == input.PlanId && x.TransNodeId == input.NodesSubId);
            // Receipt sub-nodes see records where the node is either receiver or sender; in the
            // else branch a node sees only records it sent.
            if (input.NodesSubType == (int)NodeType.CONSIGNAMENT_RECEIPT)
            {
                dataQuery = dataQuery.Where(x => x.RecNodeId == input.NodeId || x.SendNodeId == input.NodeId);//可看发接
            }
            else
            {
                dataQuery = dataQuery.Where(x => x.SendNodeId == input.NodeId);//只看发
            }
            if (!string.IsNullOrEmpty(input.TransDate))
            {
                // The day window is built by appending times to the text, so TransDate must be a
                // date string DateTime.Parse accepts, or the call throws FormatException. The
                // window runs from midnight to 23:59:59 inclusive, so a time with a fractional
                // second after 23:59:59 falls outside it.
                var begin = DateTime.Parse($"{input.TransDate} 00:00:00");
                var end = DateTime.Parse($"{input.TransDate} 23:59:59");
                // Receipt nodes filter the day on RecTime and others on SendTime, matching the
                // side of the record each node type can see.
                if (input.NodesSubType == (int)NodeType.CONSIGNAMENT_RECEIPT)
                {
                    dataQuery = dataQuery.Where(x => x.RecTime >= begin && x.RecTime <= end);
                }
                else
                {
                    dataQuery = dataQuery.Where(x => x.SendTime >= begin && x.SendTime <= end);
                }
            }
            if (!string.IsNullOrEmpty(input.Keyword))
            {
                // Keeps records whose VVCode contains the keyword as a substring.
                dataQuery = dataQuery.Where(x => x.VVCode.Contains(input.Keyword));//车型
            }

            //最终查询
            var getQuery = from x in dataQuery
                           select new PlanNodesTransDataDto
                           {
                               // The projection is part of the query, so only these columns are
                               // read. BillList stays null, and Attachments is filled in
                               // afterwards for each row.
                               Id = x.Id,
                               BillList = null,
                               ConfirmState = x.ConfirmState,
                               Driver = x.Driver,
                               DriverTel = x.DriverTel,
                               PlanId = x.PlanId,
                               Profit = x.Profit,
                               RecGross = x.RecGross,
                               RecSuttle = x.RecSuttle,
                               RecTare = x.RecTare,
                               RecTime = x.RecTime,
                               ReceiveUserId = x.ReceiveUserId,
                               ReceiveUserName = x.ReceiveUserName,
                               RecNodeId = x.RecNodeId,
                               RecWHAreaId = x.RecWHAreaId,
                               RecWHAreaName = x.RecWHAreaName,
                               SendGross = x.SendGross,
                               SendSuttle = x.SendSuttle,
                               SendTare = x.SendTare,
                               SendTime = x.SendTime,
                               SendUserId = x.SendUserId,
                               SendUserName = x.SendUserName,
                               SendNodeId = x.SendNodeId,
                               TransNodeId = x.TransNodeId,
                               UnitId = x.UnitId,
                               UnitName = x.UnitName,
                               VVCode = x.VVCode,
                               VVInfoId = x.VVInfoId,
                               VVModel = x.VVModel,
                               VVType = x.VVType,
                               WHAreaId = x.WHAreaId,
                               WHAreaName = x.WHAreaName,
                           };

            // Orders by newest RecTime, then newest SendTime, before PageBy applies the skip and
            // max count from input, so each page is cut from that ordering.
            var pageResult = await getQuery.OrderByDescending(x => x.RecTime).ThenByDescending(x => x.SendTime).PageBy(input).ToListAsync();

            var output = new TransDataPagedResultDto<PlanNodesTransDataDto>();
            if (pageResult != null)
            {
                var baseRes = new List<PlanNodesTransDataDto>();
                foreach (var it in pageResult)
                {
                    // Each row costs two more queries: bills of type SEND or BOTH for this record
                    // give attachment ids, and those ids select the attachment entities. A page of
                    // 10 rows therefore issues 20 extra queries.
                    var attrIds = _billRepository.GetAll().AsNoTracking().Where(x => x.TransDataId == it.Id && (x.BillType == BillType.SEND || x.BillType == BillType.BOTH)).Select(x => x.AttrId).ToList();
                    var attrs = _attrRepository.GetAll().AsNoTracking().Where(x => attrIds.Contains(x.Id)).ToList();
                    // Converts the attachment entities to DTOs through the configured ObjectMapper
                    // and sets them on the projected row.
                    it.Attachments = ObjectMapper.Map<IList<AttachmentsDto>>(attrs.ToList());
                    baseRes.Add(it);
                }
                output.Items = baseRes;
            }
            else
                output.Items = new List<PlanNodesTransDataDto>();

            // TotalCount counts the whole filtered query, not the page, in a separate synchronous
            // query. For example, 45 matches with a page size of 10 give 10 items and a TotalCount
            // of 45.
            output.TotalCount = getQuery.Count();
            return output;
        }

        /// <summary>
        /// 获取过磅过磅数据
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [DisableAuditing]
        public async Task<TransDataPagedResultDto<PlanNodesTransDataDto>> GetAll(PlanSubSearchDto input)
        {
            //接收对象
            var dataQuery = _repository.GetAll().AsNoTracking().Where(x => x.PlanId == input.PlanId && x.TransNodeId == input.NodesSubId);
            // The node and day filters below repeat GetTransDataAll exactly, so a change to one
            // should be mirrored in the other.
            if (input.NodesSubType == (int)NodeType.CONSIGNAMENT_RECEIPT)
            {
                dataQuery = dataQuery.Where(x => x.RecNodeId == input.NodeId || x.SendNodeId == input.NodeId);//可看发接
            }
            else
            {
                dataQuery = dataQuery.Where(x => x.SendNodeId == input.NodeId);//只看发
            }
            if (!string.IsNullOrEmpty(input.TransDate))
            {
                var begin = DateTime.Parse($"{input.TransDate} 00:00:00");
                var end = DateTime.Parse($"{input.TransDate} 23:59:59");
                if (input.NodesSubType == (int)NodeType.CONSIGNAMENT_RECEIPT)
                {
                    dataQuery = dataQuery.Where(x => x.RecTime >= begin && x.RecTime <= end);
                }
                else
                {
                    dataQuery = dataQuery.Where(x => x.SendTime >= begin && x.SendTime <= end);
                }
            }
            if (!string.IsNullOrEmpty(input.Keyword))
            {
                dataQuery = dataQuery.Where(x => x.VVCode.Contains(input.Keyword));//车型
            }
            // A null ConfirmState or the value -1 means no state filter. Any other value keeps
            // only records with exactly that state.
            if (input.ConfirmState != null && input.ConfirmState != -1)
            {
                dataQuery = dataQuery.Where(x => x.ConfirmState == input.ConfirmState.Value);//状态
            }

            //最终查询
            var getQuery = from x in dataQuery
                           select new PlanNodesTransDataDto
                           {
                               Id = x.Id,
                               BillList = null,
                               ConfirmState = x.ConfirmState,
                               Driver = x.Driver,
                               DriverTel = x.DriverTel,
                               PlanId = x.PlanId,
                               Profit = x.Profit,
                               RecGross = x.RecGross,
                               RecSuttle = x.RecSuttle,
                               RecTare = x.RecTare,
                               RecTime = x.RecTime,
                               ReceiveUserId = x.ReceiveUserId,
                               ReceiveUserName = x.ReceiveUserName,
                               RecNodeId = x.RecNodeId,
                               RecWHAreaId = x.RecWHAreaId,
                               RecWHAreaName = x.RecWHAreaName,
                               SendGross = x.SendGross,
                               SendSuttle = x.SendSuttle,
                               SendTare = x.SendTare,
                               SendTime = x.SendTime,
                               SendUserId = x.SendUserId,
                               SendUserName = x.SendUserName,
                               SendNodeId = x.SendNodeId,
                               TransNodeId = x.TransNodeId,
                               UnitId = x.UnitId,
                               UnitName = x.UnitName,
                               VVCode = x.VVCode,
                               VVInfoId = x.VVInfoId,
                               VVModel = x.VVModel,
                               VVType = x.VVType,
                               WHAreaId = x.WHAreaId,
                               WHAreaName = x.WHAreaName,
                           };

            // No ordering is applied before PageBy here, so row order within and across pages is
            // whatever the database returns.
            var pageResult = await getQuery.PageBy(input).ToListAsync();

            var output = new TransDataPagedResultDto<PlanNodesTransDataDto>();
            if (pageResult != null)
            {
                var baseRes = new List<PlanNodesTransDataDto>();
                foreach (var it in pageResult)
                {
                    // Attachments are loaded the same way as in GetTransDataAll: only SEND or BOTH
                    // bills, with two queries per row.
                    var attrIds = _billRepository.GetAll().AsNoTracking().Where(x => x.TransDataId == it.Id && (x.BillType == BillType.SEND || x.BillType == BillType.BOTH)).Select(x => x.AttrId).ToList();
                    var attrs = _attrRepository.GetAll().AsNoTracking().Where(x => attrIds.Contains(x.Id)).ToList();
                    it.Attachments = ObjectMapper.Map<IList<AttachmentsDto>>(attrs.ToList());
                    baseRes.Add(it);
                }
                output.Items = baseRes;
            }
            else
                output.Items = new List<PlanNodesTransDataDto>();

            // This is the unpaged count of the filtered query, including the state filter.
            output.TotalCount = getQuery.Count();
            return output;
        }


        /// <summary>
        /// 获取过磅数据总和
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [DisableAuditing]
        public decimal GetTransDataSumSuttle(PlanSubSearchDto input)
        {
            //接收对象
            var dataQuery = _repository.GetAll().AsNoTracking().Where(x => x.PlanId == input.PlanId && x.TransNodeId == input.NodesSubId);
            // The node type is compared with the literal 1 here, not with the NodeType constant
            // the paged queries use.
            if (input.NodesSubType == 1)
            {
                dataQuery = dataQuery.Where(x => x.RecNodeId == input.NodeId || x.SendNodeId == input.NodeId);//可看发接
            }
            else
            {
                dataQuery = dataQuery.Where(x => x.SendNodeId == input.NodeId);//只看发
            }
            if (!string.IsNullOrEmpty(input.TransDate))
            {
                var begin = DateTime.Parse($"{input.TransDate} 00:00:00");
                var end = DateTime.Parse($"{input.TransDate} 23:59:59");
                // The day window is applied to RecTime when NodesSubType is 1 and to SendTime
                // otherwise.
                if (input.NodesSubType == 1)
                {
                    dataQuery = dataQuery.Where(x => x.RecTime >= begin && x.RecTime <= end);
                }
                else
                {
                    dataQuery = dataQuery.Where(x => x.SendTime >= begin && x.SendTime <= end);
                }
            }
            if (!string.IsNullOrEmpty(input.Keyword))
            {
                dataQuery = dataQuery.Where(x => x.VVCode.Contains(input.Keyword));//车型
            }
            // Here a null ConfirmState or the value 2 skips the state filter, while GetAll skips
            // on -1, so the same input can select different rows in the two methods. Afterwards
            // the sum is taken over RecSuttle when NodesSubType is 1 and over SendSuttle
            // otherwise, matching the column the day filter used.
            if (input.ConfirmState != null && input.ConfirmState != 2)
            {
                dataQuery = dataQuery.Where(x => x.ConfirmState == input.ConfirmState.Value);//状态
            }

            //最终查询
            if (input.NodesSubType == 1)
                return dataQuery.Sum(x => x.RecSuttle);
            else
                return dataQuery.Sum(x => x.SendSuttle);

        }

        /// <summary>
        /// 获取过磅数据
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        [DisableAuditing]
        public PlanNodesTransDataDto Get(Guid Id, int recOrSend)
        {
            // entity is null when no record has this Id.
            var entity = _repository.GetAll().AsNoTracking().Where(x => x.Id == Id).FirstOrDefault();

            var res = ObjectMapper.Map<PlanNodesTransDataDto>(entity);
            // A recOrSend of zero or less returns the record without attachments. A positive value
            // is compared directly with BillType, so only bills of that exact type are used,
            // unlike the paged queries, which take SEND or BOTH.
            if (recOrSend > 0)
            {
                var attrIds = _billRepository.GetAll().AsNoTracking().Where(x => x.TransDataId == Id && x.BillType == recOrSend).Select(x => x.AttrId).ToList();
                var attrs = _attrRepository.GetAll().AsNoTracking().Where(x => attrIds.Contains(x.Id)).ToList();
                res.Attachments = ObjectMapper.Map<IList<AttachmentsDto>>(attrs.ToList());
            }
            return res;
        }

        /// <summary>
        /// Sums Profit over every record whose receiving node is id. Matching entities are loaded
        /// into memory first and summed there.
        /// </summary>
        [DisableAuditing]
        [HttpGet]
        public decimal GetRecNodeProfit(Guid id)
        {
            decimal benefit = 0;

            var list = _repository.GetAll().AsNoTracking().Where(x => x.RecNodeId == id).ToList();
            // With no matching records, benefit keeps its starting value of 0.
            if (list.Count > 0)
            {
                benefit = list.Select(x => x.Profit).Sum();
            }

            return benefit;
        }

        /// <summary>
        /// 同步过磅交接单数据
        /// </summary>
        /// <param name="transData"></param>
        /// <param name="transBills"></param>
        /// <param name="nodeSub"></param>
        /// <param name="RecOrSend"></param>
        /// <param name="relaAmount"></param>
        private void SyscHandoverTransData(PlanNodesTransData transData, List<PlanNodesTransBill> transBills, PlanNodesSub nodeSub, int RecOrSend, decimal? relaAmount)
        {

            // Holds the handover node the copied record is attached to, either found among the
            // loaded nodes or newly inserted.
            HandoverNodes handoverNodes = null;

            // Only the first handover for the plan is used, with its nodes eagerly loaded. If the
            // plan has no handover, nothing is written.
            var handover = _handoverRepoistory.GetAll().AsNoTracking().Include(x => x.HandoverNodes)
                       .Where(x => x.PlanId == transData.PlanId).FirstOrDefault();

            if (handover != null)
            {
                //1.根据是收还是发查询出子节点服务属性关系
                if (RecOrSend == 2)
                {
                    // When RecOrSend is 2, the node is matched by the passed sub-node's Id.
                    handoverNodes = handover.HandoverNodes.Where(x => x.PlanNodeSubId == nodeSub.Id).FirstOrDefault();
                }
                else
                {
                    // For any other RecOrSend value, the node is matched by the record's
                    // TransNodeId.
                    handoverNodes = handover.HandoverNodes.Where(x => x.PlanNodeSubId == transData.TransNodeId).FirstOrDefault();
                }

                //2.为空,新增一条新的对应子节点服务的信息
                if (handoverNodes == null)
                {
                    handoverNodes = new HandoverNodes();
                    // This branch tests RecOrSend == 1, while the lookup above tested == 2, so a
                    // value other than 1 or 2 is looked up by TransNodeId but a new node is built
                    // as in the else branch.
                    if (RecOrSend == 1)
                    {
                        // The send sub-node is fetched by the record's SendNodeId together with
                        // its PlanNode. Both results are dereferenced below without a null check,
                        // so a missing sub-node throws NullReferenceException, as does a nodeSub
                        // whose PlanNode is not loaded.
                        var sendnodesub = _nodeSubRepository.GetAll().Include(x => x.PlanNode).Where(x => x.Id == transData.SendNodeId).FirstOrDefault();
                        var recnodesub = _nodeSubRepository.GetAll().Where(x => x.Id == transData.TransNodeId).FirstOrDefault();

                        handoverNodes.TransType = recnodesub.TransType;         //收发货类型  传递普通节点的服务属性
                        handoverNodes.PlanNodeSubId = recnodesub.Id;         //接收子节点ID   子节点Id
                        // Joins the sender's node name and nodeSub's node name with "--"; for
                        // example, nodes A and B give "A--B".
                        handoverNodes.NodesName = sendnodesub.PlanNode.NodeName + "--" + nodeSub.PlanNode.NodeName;        //名称
                    }
                    else
                    {
                        // plan is dereferenced directly, so a missing plan throws
                        // NullReferenceException.
                        var plan = _planRepository.GetAll().Where(x => x.Id == nodeSub.PlanId).FirstOrDefault();

                        //3.一定要根据计划的类型做判断  
                        if (plan.HandoverType == "0104")
                            handoverNodes.TransType = 3;
                        else if (plan.HandoverType == "0106")
                            handoverNodes.TransType = 2;

                        handoverNodes.NodesName = nodeSub.PlanNode.NodeName;      //名称
                        handoverNodes.PlanNodeSubId = nodeSub.Id;         //接收子节点ID   子节点Id
                    }


                    //4.通用数据传入
                    handoverNodes.HandoverId = handover.Id;           //交接单ID
                    // A new node starts in state 0.
                    handoverNodes.NodeState = 0;          //状态
                    // NodeIndex is one more than the number of nodes loaded with the handover; for
                    // example, 3 existing nodes give index 4.
                    handoverNodes.NodeIndex = handover.HandoverNodes.Count() + 1;        //顺序编号

                    // The returned entity's Id links the transfer copy and the bill copies below.
                    handoverNodes = _handoverNodesRepoistory.Insert(handoverNodes);
                }

                //5.组合交接单过磅数据，并插入数据库
                var transDataModel = new HandoverNodesTransData();
                // The copy takes the source record's Id, so the handover record and the transfer
                // record share one key.
                transDataModel.Id = transData.Id; //设置与原来的ID一致
                transDataModel.HandoverId = handover.Id;
                transDataModel.HandoverNodesId = handoverNodes.Id;
                transDataModel.Driver = transData.Driver;
                transDataModel.DriverTel = transData.DriverTel;
                transDataModel.UnitId = transData.UnitId;
                transDataModel.UnitName = transData.UnitName;
                transDataModel.VVCode = transData.VVCode;
                transDataModel.VVInfoId = transData.VVInfoId;
                transDataModel.VVModel = transData.VVModel;
                transDataModel.VVType = transData.VVType;
                transDataModel.ConfirmState = transData.ConfirmState;
                #region 发
                // When RecOrSend is 1, the receive-side weights, user, warehouse area and time are
                // written into the send fields of the copy.
                if (RecOrSend == 1)
                {
                    transDataModel.SendGross = transData.RecGross;
                    transDataModel.SendSuttle = transData.RecSuttle;
                    transDataModel.SendTare = transData.RecTare;
                    transDataModel.SendUserName = transData.ReceiveUserName;
                    transDataModel.SendUserId = transData.ReceiveUserId;
                    transDataModel.WHAreaId = transData.RecWHAreaId;
                    transDataModel.WHAreaName = transData.RecWHAreaName;
                    // RecTime.Value throws InvalidOperationException if RecTime is null.
                    transDataModel.SendTime = transData.RecTime.Value;
                }

                #endregion

                #region 收

                else
                {
                    // Any other RecOrSend value copies the send-side values unchanged.
                    transDataModel.SendGross = transData.SendGross;
                    transDataModel.SendSuttle = transData.SendSuttle;
                    transDataModel.SendTare = transData.SendTare;
                    // SendTime.Value throws InvalidOperationException if SendTime is null.
                    transDataModel.SendTime = transData.SendTime.Value;
                    transDataModel.SendUserName = transData.SendUserName;
                    transDataModel.SendUserId = transData.SendUserId;
                    transDataModel.WHAreaId = transData.WHAreaId;
                    transDataModel.WHAreaName = transData.WHAreaName;
                }
                #endregion

                // PlanSendAmount is overwritten with relaAmount, including when relaAmount is
                // null.
                handover.PlanSendAmount = relaAmount;
                // handover was read with AsNoTracking, so the explicit Update call is what marks
                // it for saving.
                _handoverRepoistory.Update(handover);
                // The inserted copy's Id is used as TransDataId for every bill copied below.
                transDataModel = _handoverNodesTransDataRepoistory.Insert(transDataModel);

                //6.设置子节点交付的数据单据
                foreach (var transbill in transBills)
                {
                    var handoverNodesBill = new HandoverNodesTransBill();
                    // Each bill copy keeps the source bill's Id and points at the new transfer
                    // copy, the handover and the handover node.
                    handoverNodesBill.Id = transbill.Id;
                    handoverNodesBill.TransDataId = transDataModel.Id;
                    handoverNodesBill.HandoverId = handover.Id;
                    handoverNodesBill.HandoverNodesId = handoverNodes.Id;
                    handoverNodesBill.AttrId = transbill.AttrId;
                    handoverNodesBill.BillType = transbill.BillType;
                    handoverNodesBill.BillUrl = transbill.BillUrl;
                    handoverNodesBill.Remark = transbill.Remark;
                    // One handover bill is inserted per entry in transBills; an empty list inserts
                    // none.
                    _handBillRepoistory.Insert(handoverNodesBill);
                }
            }

        }
    }
}
