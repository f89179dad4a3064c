/*
 * Records one consignment of goods sent from a sender node. The input is mapped to a transport
 * record, and the sent weight is added to the sender node's running sent quantity. For
 * port-closure destination handovers, the same weight is also added to the plan's real quantity,
 * and these updates happen before the record is inserted. Each uploaded attachment is stored and
 * linked to the new record as a send bill. When the input marks a handover, the record, its bills,
 * the node and the plan total go on to SyscHandoverTransData. An outbound store entry is then
 * written, and notices go to the sender's agent and to the receiving node's agents.
 */
using Abp.Application.Services;
using Abp.Authorization;
using Abp.Domain.Repositories;
using Abp.Extensions;
using Abp.UI;
using DALREREL.TORNEVEL.TM.Application.Dtos;
using DALREREL.TORNEVEL.TM.Domain.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using System.Linq.Expressions;
using DALREREL.TORNEVEL.TM.Domain.Service;
using DALREREL.TORNEVEL.Pub.Domain.Service;

using DALREREL.TORNEVEL.Pub.Domain.Entities;
using DALREREL.TORNEVEL.Contract.Domain.Service;
using Microsoft.EntityFrameworkCore;
using Abp.AutoMapper;

namespace DALREREL.TORNEVEL.TM.Application.Services
{
    [AbpAuthorize]
    public partial class TransDataAppService : ApplicationService
    {
        /// <summary>
        /// 流通筹划报价交接单托运 TM-4255 托运方调度员操作通知承运方调度员接单
        /// </summary>
        /// <param name="input">前端入参对象</param>
        /// <returns>托运数据</returns>
        public async Task<PlanNodesTransDataDto> Create(PlanNodesTransDataDto input)
        {
            //映射
            var transData = ObjectMapper.Map<PlanNodesTransData>(input);
            //获取托运方之后节点
            var nodeSub = _nodeSubRepository.GetAll().Include(x => x.PlanNode).Where(x => x.Id == input.SendNodeId).ToList().FirstOrDefault();
            //托运数量
            nodeSub.RealSendAmount = (nodeSub.RealSendAmount == null ? input.SendSuttle : nodeSub.RealSendAmount + input.SendSuttle);
            // A quality record is marked as registered (state 1) only when an id is given, and
            // Guid.Empty counts as no id.
            if (input.VVInfoId != null && input.VVInfoId != Guid.Empty)
            {
                //质量信息状态：1 已登记
                PlanNodesVVInfo vVInfo = _vvInfoRepository.Get(input.VVInfoId.Value);
                vVInfo.VVState = 1;
            }
            //是否已经确认
            bool isConfirm = true;
            //已托/送数量
            decimal? shipping = null;
            //校验计划是否转出:如果是目的地交接暂时只处理港口的  端口对调度员无意义
            if (input.IsDestination)
            {
                var plan = _planRepository.Get(input.PlanId);
                // Only port-closure handover types change the plan total and the confirm state.
                // Other destination handovers leave isConfirm true and shipping null.
                if (DeliveryTypeManage.IsPortClosure(plan.HandoverType))
                {
                    //计划实际数量累加
                    plan.RealAmount = (plan.RealAmount == null ? input.SendSuttle : plan.RealAmount + input.SendSuttle);
                    // A null RealAmount counts as zero. For example, a first send of 30 gives 30
                    // and a later send of 20 gives 50. This total goes to the handover step as the
                    // shipped quantity.
                    shipping = plan.RealAmount;

                    if (plan.ContractId != null)
                    {
                        // Confirmation is checked against the plan's contract for the current
                        // user's organisation under the "TM" key. A plan without a contract counts
                        // as unconfirmed.
                        isConfirm = confirmedValidation.IsValidConfirmed(plan.ContractId.Value, UserService.OrgId.Value, "TM");
                    }
                    else
                    {
                        isConfirm = false;
                    }
                    //计划未转出时，更新托运单为未确认状态
                    if (!isConfirm)
                    {
                        // ConfirmState 1 marks the record as unconfirmed. A confirmed record keeps
                        // the state mapped from the input.
                        transData.ConfirmState = 1;
                    }
                }
            }
            //托运方调度员ID
            transData.SendUserName = UserService.UserName;
            transData.SendUserId = UserService.UserId;
            // The record is inserted before the attachments are handled so that its generated Id
            // can key the stored attachments and the bills.
            transData = await _repository.InsertAsync(transData);
            //单据附件
            List<PlanNodesTransBill> transBills = new List<PlanNodesTransBill>();
            if (input.Attachments != null && input.Attachments.Count > 0)
            {
                var attachments = ObjectMapper.Map<List<Attachments>>(input.Attachments);
                // Attachments are stored under the table name and the new record's Id. The
                // returned list supplies the Id and Url that each bill copies.
                attachments = _attachmentManage.BatchInsert(attachments, "TM_PlanNodesTransData", transData.Id.ToString());
                PlanNodesTransBill transBill = null;
                foreach (var attr in attachments)
                {
                    transBill = new PlanNodesTransBill();
                    //计划ID
                    transBill.PlanId = transData.PlanId;
                    //托运方节点ID
                    transBill.NodeSubId = input.SendNodeId;
                    //托运数据ID
                    transBill.TransDataId = transData.Id;
                    //单据类型 ：据类型：1货物磅码单，2质量单
                    transBill.BillType = Core.TORNEVELConsts.BillType.SEND;
                    //附件Id
                    transBill.AttrId = attr.Id;
                    //单据URL
                    transBill.BillUrl = attr.Url;
                    // One bill is made per stored attachment, every one of type SEND, and all are
                    // collected for the handover step.
                    transBill = _billRepository.Insert(transBill);
                    transBills.Add(transBill);
                }
            }
            //是否转出成功
            if (input.IsHandover)
            {
                // The handover uses the bills built above and the accumulated plan total, so it
                // has to run after the insert and attachment steps.
                SyscHandoverTransData(transData, transBills, nodeSub, 2, shipping);
            }
            //发送消息
            var plan1 = _planRepository.GetAll().AsNoTracking().Where(x => x.Id == input.PlanId).FirstOrDefault();
            // The plan is re-read without change tracking. The outbound store entry is written
            // even when that plan is not found.
            CreateOrUpdateStoreData((int)RecOrSend.Out, transData, nodeSub, plan1, 1, input.SectionName);
            if (plan1 != null)
            {
                #region 发送消息 20200831(注：在SyscHandover中发送转出消息，此处只发送代理审核消息）
                if (input.IsAgent)
                {
                    //托运方代理
                    long sendAgentId = 0;
                    if (plan1.ContractId != null)
                    {
                        // The sender's agent is the contract user in the Finish role when the
                        // plan's creating organisation is also its supplier/customer, and in the
                        // Trunk role otherwise. Without a contract it is the plan creator. An id
                        // of 0 sends nothing.
                        sendAgentId = confirmedValidation.GetContractUserId(plan1.ContractId.Value, (plan1.CreateOrgId == plan1.SuppCustomerId ? (int)BusinessAgent.Finish : (int)BusinessAgent.Trunk));
                    }
                    else
                    {
                        sendAgentId = plan1.CreatorUserId.Value;
                    }
                    if (sendAgentId != 0)
                    {
                        TMPublicService.SendMessage(plan1, null, (int)PlanNodeMessageState.AgentExamine, nodeSub.SubName, true, new long[] { sendAgentId }, transData.VVCode);
                    }
                }
                // 接收方代理集合
                var agentLock = from x in _agentRepoistory.GetAll().AsNoTracking()
                                where ((x.PlanId == input.PlanId && x.NodeSubId == input.RecNodeId && x.BusinessTypes == "1-1") && x.AgentUserId != null)
                                select x;
                // Receiver agents are those on the receiving node with business type "1-1". When
                // the sender acts as agent, the current user is dropped, so that user gets no
                // receive-check notice.
                if (input.IsAgent) agentLock = agentLock.Where(x => x.AgentUserId != UserService.UserId);
                var recAgentIdArray = agentLock.ToList().Select(x => x.AgentUserId).ToList();
                if (recAgentIdArray.Count() > 0)
                {
                    var checkedUids = recAgentIdArray.Select(x => x.Value).ToArray();
                    TMPublicService.SendMessage(plan1, null, (int)PlanNodeMessageState.AgentReceiveCheck, nodeSub.SubName, true, checkedUids, transData.VVCode);
                }
                #endregion
            }
            // The result is mapped from the inserted entity, so it carries the stored Id, the
            // sender user and the confirm state.
            return ObjectMapper.Map<PlanNodesTransDataDto>(transData);
        }

    }
}
