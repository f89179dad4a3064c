/*
 * Records the receipt of a transport data entry for a plan node. It loads the stored entry and its
 * receiving node sub, overwrites the entry from the input, and adds the received net amount to the
 * node's total. For a destination receipt outside port closure, it also adds the amount to the
 * plan's total and checks contract confirmation. It then marks the entry received, closes its
 * voyage, books profit and turns uploaded attachments into receive bills. It syncs a handover when
 * asked, updates stock, notifies the vessel side and the agents, and commits all tracked changes
 * in one save at the end. The Allot, TrainBill and ConfirmData classes carry input data for
 * related operations.
 */
using Abp.Application.Services;
using Abp.Authorization;
using Abp.Auditing;
using Abp.Dapper.Repositories;
using Abp.Dependency;
using Abp.Domain.Entities;
using Abp.IO.Extensions;
using Abp.Runtime.Caching;
using Abp.Timing;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using DALREREL.TORNEVEL.TM.Domain.Entities;
using DALREREL.TORNEVEL.TM.Application.Dtos;
using DALREREL.TORNEVEL.Pub.Domain.Entities;
using Abp.Domain.Repositories;
using DALREREL.TORNEVEL.Pub.Application.Dtos;
using Abp.IO;
using NPOI.XSSF.UserModel;
using DALREREL.TORNEVEL.Pub.Domain.Service;
using DALREREL.TORNEVEL.Contract.Application.Dtos;
using DALREREL.TORNEVEL.Contract.Domain.Service;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

using DALREREL.TORNEVEL.TM.Domain.Service;
using Abp.Application.Services.Dto;

namespace DALREREL.TORNEVEL.TM.Application.Services
{
    /// <summary>
    /// 运输能力数据录入.
    /// </summary>
    /// <remarks>
    /// 逻辑：录入数据--》 1、数据添加 2、计划更新 ，--》 生成接收过磅单or发出运输作业单（如果是港内交接 则无）-->生成处理日志-->生成库存数据--》发消息
    /// </remarks>
    public partial class TransDataAppService : ApplicationService
    {
        /// <summary>
        /// 添加信息.
        /// </summary>
        /// <param name="input">添加时的传入数据.</param>
        /// <returns>添加的数据实体.</returns>
        public async Task<PlanNodesTransDataDto> Receive(PlanNodesTransDataDto input)
        {
            // Loaded as a tracked entity so that the mapping below and every later field change
            // are written by the final SaveChangesAsync.
            var entity = _repository.Get(input.Id);
            var planNodeSub = _nodeSubRepository.GetAll().Include(x => x.PlanNode).Where(x => x.Id == input.RecNodeId).FirstOrDefault(); //获取计划节点子表
            // A null running total counts as zero: null + 30 gives 30, and 20 + 30 gives 50.
            // Because the nullable operator is lifted, a null input.RecSuttle added to 20 makes
            // the total null.
            planNodeSub.RealRecAmount = planNodeSub.RealRecAmount == null ? input.RecSuttle : planNodeSub.RealRecAmount + input.RecSuttle;//增加事实量--收货方

            // Mapping into the existing instance keeps it tracked, unlike mapping to a new object.
            entity = ObjectMapper.Map<PlanNodesTransDataDto, PlanNodesTransData>(input, entity);
            // This stays null unless the destination, non-port-closure branch runs, and it is
            // passed on to the handover sync.
            decimal? department_amount = null;
            // Plan totals move only for a destination receipt where both the receiving and the
            // sending node are set.
            if (input.IsDestination && input.RecNodeId != Guid.Empty && entity.SendNodeId != Guid.Empty)
            {
                var plan = _planRepository.Get(input.PlanId);
                // Port-closure handovers leave the plan amount and the confirm state as they are.
                if (!DeliveryTypeManage.IsPortClosure(plan.HandoverType))//非港内交接
                {
                    plan.RealAmount = plan.RealAmount == null ? input.RecSuttle : plan.RealAmount + input.RecSuttle;
                    department_amount = plan.RealAmount;

                    var isConfirmed = false;
                    // A plan with no ContractId is treated as unconfirmed.
                    isConfirmed = plan.ContractId != null ? confirmedValidation.IsValidConfirmed(plan.ContractId.Value, UserService.OrgId.Value, "TM") : false; //判断当前合同是否已经确认

                    // Only the unconfirmed case is written here; otherwise ConfirmState keeps the
                    // value mapped from input.
                    if (!isConfirmed)
                        entity.ConfirmState = (int)ConfirmStateType.UnConfirmed;
                }
            }

            entity.ReceiveUserName = UserService.UserName;//更新接收人,取当前登陆人
            entity.ReceiveUserId = UserService.UserId;
            entity.DataState = (int)DataStateType.ReceiveDone; //更新数据状态
            if (entity.VVInfoId != null && entity.VVInfoId != Guid.Empty)
            {
                var value = _vvInfoRepository.Get(input.VVInfoId.Value);
                value.VVState = (int)VVStateType.Dried;//更新船次状态为已完工
            }
            // Profit is set only when both sides are positive: received 105 and sent 100 give 5.
            // Otherwise Profit keeps its mapped value.
            if (entity.RecSuttle > 0 && entity.SendSuttle > 0) entity.Profit = entity.RecSuttle - entity.SendSuttle;//核算利润

            List<PlanNodesTransBill> _bills = new List<PlanNodesTransBill>();
            if (input.Attachments != null && input.Attachments.Count > 0)//产生单据
            {
                var attar = ObjectMapper.Map<List<Attachments>>(input.Attachments);
                // Attachments are stored against this entry's table name and Id, and each stored
                // attachment becomes one receive bill.
                var _attachments = _attachmentManage.BatchInsert((IList<Attachments>)attar, "TM_PlanNodesTransData", entity.Id.ToString());
                PlanNodesTransBill bill = null;
                foreach (var item in _attachments)
                {
                    bill = new PlanNodesTransBill();
                    bill.PlanId = entity.PlanId;
                    // RecNodeId must have a value whenever attachments are supplied.
                    bill.NodeSubId = input.RecNodeId.Value;
                    bill.TransDataId = entity.Id;
                    bill.BillType = Core.TORNEVELConsts.BillType.RECEIVE;

                    bill.AttrId = item.Id;
                    bill.BillUrl = item.Url;
                    bill = await _billRepository.InsertAsync(bill);
                    _bills.Add(bill);
                }
            }
            if (input.IsHandover)
            {
                // The bills just created and the plan total from the destination branch are handed
                // to the handover sync.
                SyscHandoverTransData(entity, _bills, planNodeSub, (int)RecOrSend.接收, department_amount);
            }
            // This is an untracked read from the database, so it does not see the RealAmount
            // change made above, which is not saved yet.
            var plan1 = _planRepository.GetAll().AsNoTracking().Where(x => x.Id == input.PlanId).FirstOrDefault();
            CreateOrUpdateStoreData((int)RecOrSend.接收, entity, planNodeSub, plan1, (int)PlanType.TransPlan, input.SectionName);//更新库存数据


            //发送运力企业任务通知
            if (plan1 != null)
            {
                if (input.IsAgent)//如果是船代接收，则只由船代接收的时候推送消息给船方
                {
                    long userId = 0;
                    //获取船方企业的用户Id
                    if (plan1.ContractId != null)
                    {
                        // The second argument is 1 when the plan's creating org is its supplier
                        // customer, and 2 otherwise.
                        userId = confirmedValidation.GetContractUserId(plan1.ContractId.Value, plan1.CreateOrgId == plan1.SuppCustomerId ? 1 : 2);
                    }
                    else
                        userId = plan1.CreatorUserId.Value;

                    // A userId of 0 means no recipient was found, so no message is sent.
                    if (userId != 0)
                    {
                        TMPublicService.SendMessage(plan1, null, 7, planNodeSub.SubName, false, new long[] { userId }, entity.VVCode);
                    }
                }
                //获取船代企业的Id
                /********推送消息给船代企业***/
                var agents = _agentRepoistory.GetAll().AsNoTracking().Where(x => x.PlanId == input.PlanId && x.NodeSubId == input.SendNodeId && x.BusinessTypes == "1-2"
                                    && x.AgentUserId != null);
                // When an agent does the receiving, that agent is excluded from its own
                // notification.
                if (input.IsAgent)
                    agents = agents.Where(x => x.AgentUserId != UserService.UserId);
                // The query already excludes null AgentUserId values, so each Value read in the
                // next step has a value.
                var _userIds = agents.ToList().Select(x => x.AgentUserId).ToList();
                if (_userIds.Count > 0)
                {
                    var _userId = _userIds.Select(x => x.Value).ToArray();
                    TMPublicService.SendMessage(plan1, null, 6, planNodeSub.SubName, false, _userId, entity.VVCode);
                }
            }
            // This single commit covers the entry, node sub, plan, voyage and bills changed above.
            await CurrentUnitOfWork.SaveChangesAsync();//提交数据

            return ObjectMapper.Map<PlanNodesTransDataDto>(entity);
        }

    }

    /// <summary>
    /// 调拨数据.
    /// </summary>
    public class Allot
    {
        public List<Guid> IdList { get; set; }

        public int RecOrSend { get; set; }

        public Guid? WHAreaId { get; set; }

        public string WHAreaName { get; set; }
    }

    /// <summary>
    /// 火车单据.
    /// </summary>
    public class TrainBill
    {
        public Guid PlanId { get; set; }

        public Guid NodeSubId { get; set; }

        public int BillType { get; set; }

        public IList<AttachmentsDto> Attachments { get; set; }

        public IList<string> TransDataIds { get; set; }
    }

    /// <summary>
    /// 确认数据.
    /// </summary>
    public class ConfirmData
    {
        public Guid? Id { get; set; }

        public Guid? HandoverNodeId { get; set; }

        public Guid? PlanId { get; set; }

        public Guid? PlanNodeSubId { get; set; }

        public int? ConfirmState { get; set; }

        public bool IsAgent { get; set; }

        public string Remark { get; set; }
    }
}
