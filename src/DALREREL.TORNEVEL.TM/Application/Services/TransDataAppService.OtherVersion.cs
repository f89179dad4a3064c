/*
 * Loads, creates, checks and saves transport dispatch records and their bills. Each method works
 * through the manager fields: the transport manager for records, bills and vehicle info, the plan
 * manager for plans and sequence numbers, and the attachment manager for photos and agreements.
 * Creating a record has a strict order. The record is inserted first so it gets an id, and only
 * then is it sent. The bill is linked to that id and inserted. Agreement attachments are then
 * re-pointed to the bill id, changes are flushed, and finally the completion job is queued. Saving
 * repeats only the record update, the bill update and the reference-agreement relinking.
 */
using Abp.Application.Services;
using Abp.Application.Services.Dto;
using Abp.Authorization;
using Abp.Domain.Repositories;
using Abp.Extensions;
using Abp.UI;
using AutoMapper;
using System.Linq.Dynamic.Core;
using DALREREL.TORNEVEL.Authorization.Users;
using DALREREL.TORNEVEL.Core;
using DALREREL.TORNEVEL.Pub.Domain.Entities;
using DALREREL.TORNEVEL.TM.Application.Dtos;
using DALREREL.TORNEVEL.TM.Domain.Entities;
 using DALREREL.TORNEVEL.TM.Domain.Repositories;
 using DALREREL.TORNEVEL.TM.Domain.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Abp.AutoMapper;
using DALREREL.TORNEVEL.Base.Application.Interface;
using System.Security.Claims;
using Abp.Runtime.Session;
using Abp.Runtime.Validation;
using DALREREL.TORNEVEL.Contract.Const;
using DALREREL.TORNEVEL.Pub;
using DALREREL.TORNEVEL.TM.Domain.Const;
using Microsoft.EntityFrameworkCore;
using DALREREL.TORNEVEL.TM.Domain.Manager;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using DALREREL.TORNEVEL.TM.Records;
using Abp.BackgroundJobs;
using Abp.Auditing;
using Abp.Localization;
using Abp.Localization.Sources;
using Microsoft.AspNetCore.Mvc;

namespace DALREREL.TORNEVEL.TM.Application.Services
{
    //调运确认
    [AbpAuthorize()]
    public partial class TransDataAppService : ApplicationService
    {
        /// <summary>
        /// Builds the detail view for one record. It gathers the record, its sub-node plan, the
        /// first bill, the dispatch plan, up to two photo attachments (the record photo first, then
        /// the bill photo) and the weighbridge count from the referenced record.
        /// </summary>
        public async Task<PlanNodesTransDataDto> GetAsync(PlanNodesTransDataDto input)
        {
            var data = await _TransDataManager.GetTransDataAsync(input.Id);
            var dataSub = await _TransDataManager.GetPlanNodesSubAsync(data.PlanSubNodeId);
            // Stays null when there is no referenced record or when its vehicle info is not found,
            // because of the null-conditional access below.
            decimal? outStockWbCount = null;
            var bills = _TransDataManager.GetTransBillsQueryable(input.Id).ToList();

            // A null or unmatched reference id is expected here; the code only reads the
            // weighbridge count when the lookup returns a record.
            var refPlanTransData = await _TransDataManager.GetTransDataAsync(data.RefPlanTransDataId);
            if (refPlanTransData != null)
                outStockWbCount = (await _TransDataManager.GetPlanVVInfoAsync(CacheManager.GetSPlanVeh_N(refPlanTransData.PlanId), refPlanTransData.PlanSubNodeId, refPlanTransData.VehCode))?.SumWbCount;
            //翻译发货计划
            var plan = await _PlanManager.FindAsync(data.PlanId);
            //附加图片信息
            var attachs = new List<Attachments>();
            var attach = await _AttachmentManager.FindAsync(data.Id.ToString(), RecordLinkConst.PlanNodesTransDataPhotoLink);
            if (attach != null)
                attachs.Add(attach);

            // Only the first bill in the list is used. With no bills, an empty PlanNodesTransBill
            // is returned instead of null, and no bill photo is looked up.
            var bill = bills.FirstOrDefault();
            var resultBill = new PlanNodesTransBill();
            if (bill != null)
            {
                // Copies every public property of the bill by reflection. The four time fields are
                // the exception: they are rewritten with their seconds removed.
                foreach (PropertyInfo property in bill.GetType().GetProperties())
                {
                    if (property.Name != "SendTime" && property.Name != "RecTime" && property.Name != "DepartTime" && property.Name != "ArrivalTime")
                    {
                        property.SetValue(resultBill, property.GetValue(bill, null), null);
                    }
                    else if (property.GetValue(bill, null) != null)
                    {
                        // Formatting to minutes and parsing back truncates the time; for example,
                        // 10:25:43 becomes 10:25:00. The DateTime cast works because the property
                        // value is checked for null first.
                        property.SetValue(resultBill, DateTime.Parse(((DateTime)property.GetValue(bill, null)).ToString("yyyy-MM-dd HH:mm")), null);
                    }
                    else
                    {
                        property.SetValue(resultBill, null, null);
                    }
                }

                //附加图片信息
                attach = await _AttachmentManager.FindAsync(bill.Id.ToString(), RecordLinkConst.PlanNodesTransBillPhotoLink);
                if (attach != null)
                    attachs.Add(attach);
            }
            return new PlanNodesTransDataDto
            {
                Data = data,
                Sub = dataSub,
                Bill = resultBill,
                Attachs = attachs,
                OutStockWbCount = outStockWbCount,
                Plan = plan
            };
        }

        /// <summary>
        /// Validates the input, inserts the record, optionally sends it, then inserts the bill,
        /// moves agreement attachments, locks the plan nodes and queues the completion job. The
        /// filled-in input is returned with its Id set.
        /// </summary>
        public async Task<PlanNodesTransDataDto> CreateAsync(PlanNodesTransDataDto input)
        {
            //指标验证
            //可运量验证
            if (input.Data.SendSuttle <= 0) { throw new UserFriendlyException("可运量不得小于0"); }


            // 获取节点子计划信息
            var dataSub = await _PlanManager.GetPlanNodesSubAsync(input.Data.PlanSubNodeId);

            // 信息化子计划必须由专家审核
            if (dataSub.SubType == SubType.Informationization && (input.IsSend && input.Data.Status != ETransDataStatus.Added))
            {
                throw new AbpValidationException("该信息化计划必须由专家审核并分配物资后才可日常发货！");
            }


            #region 指标验证

            var plan = await _PlanManager.FindAsync(input.Data.PlanId);
            // Index checks run only for plans under index control. Both branches call
            // CheckIndexAsync, but the trigger branch runs the permission check first.
            if (plan.IsIndexControl)
            {
                //异常处理开关开启,验证不通过则会抛出异常
                if (plan.IsControlTrigger)
                {
                    //权限判断
                    await _PlanManager.CheckControlAsync();
                    await CheckIndexAsync(input);
                }
                //异常处理开关关闭,验证不通过则不会抛出异常
                else
                {
                    await CheckIndexAsync(input);
                }
            }

            #endregion

            // An empty Guid is normalised to null, so later code treats an empty reference as no
            // reference.
            if (input.RefPlanTransDataId == Guid.Empty)
            {
                input.RefPlanTransDataId = null;
            }


            //计划发货：系统自动生成签单序号
            if (!input.IsSend)
            {
                input.Data.SignNo = await _PlanManager.AutoGenDaySignNoAsync(input.Data.PlanId);
            }
            //指定车辆资源调运：系统自动生成车辆序号
            else if (input.Data.PlanWagonType != Dtos.EPlanWagonType.InsteadVeh)
            {
                input.Data.VehNo = await _PlanManager.AutoGenVehNoAsync(input.Data.PlanId);
            }
            //代储车辆：系统自动生成车辆序号
            else if (input.Data.PlanWagonType == Dtos.EPlanWagonType.InsteadVeh)
            {
                // 指定车辆序号必须填写
                if (string.IsNullOrWhiteSpace(input.Data.VehNo))
                {
                    throw new AbpValidationException("指定车辆序号必须填写");
                }

                // 获取指定车辆序号的计划车辆信息
                var planVVInfo = await _TransDataManager.GetPlanVVInfoAsync(plan.SPlanVehSummaryId.ToString(), input.Data.PlanSubNodeId, input.Data.VehCode);
                if (planVVInfo == null)
                {
                    throw new AbpValidationException("指定车辆序号在该计划子节点下的发货计划车辆信息不存在，请先添加");
                }

                // 若该计划车辆信息已经添加过发货数据，且不是作废的，则不允许重复添加
                var planNodesTransDataDic = await _TransDataManager.GetTransDataDicAsync(input.Data.PlanId, input.Data.PlanSubNodeId, input.Data.VehCode);
                // Records are keyed by vehicle number. A Deprecated record with the same number
                // does not block reuse of that number, but a record in any other status does.
                var existsData = planNodesTransDataDic.GetValueOrDefault(input.Data.VehNo);
                if (existsData != null && existsData.Status != ETransDataStatus.Deprecated)
                {
                    throw new AbpValidationException($"指定的车辆序号 [{input.Data.VehNo}]，该计划车辆信息已添加过发货数据，无法重复添加。");
                }
            }


            //验证是否支持新增
            await _TransDataManager.CheckCanCreateAsync(input.Data);

            // 每次发货默认装载量等于可运量
            input.Data.SendWeight = input.Data.SendSuttle;

            //必须先初始化为添加状态（用于新增扣减预扣量判断）
            if (input.Data.Status == ETransDataStatus.Invalid)
            {
                // An Invalid status is promoted to Added before insertion, so the withholding
                // logic sees a new record. Any other incoming status is kept as given.
                input.Data.Status = ETransDataStatus.Added;
            }
            // Inserting before sending gives the record the id that the send step and the bill
            // link rely on.
            await _TransDataManager.InsertAsync(input.Data);



            if (input.IsSend)
            {
                var sendResult = await _TransDataManager.SendTransDataAsync(input.Data);
                if (!sendResult.Result)
                {
                    // A failed send stops the creation and surfaces the manager's message.
                    throw new AbpValidationException(sendResult.ResultMsg);
                }
                //更新指标预扣量
                if (input.Bill.SendWbCount.HasValue) //只有提报时才更新
                {
                    // The booked amount is updated only when the bill carries a weighbridge count.
                    await _TransDataManager.UpdatePersonPlanBookAsync(input.Data.PlanNodeId, input.Data.PlanSubNodeId, input.Data.SendDeptId, input.Bill.SendWbCount.Value);
                }

            }
            // The bill is tied to the record id assigned at insert and carries the same reference
            // id.
            input.Bill.TransDataId = input.Data.Id;
            input.Bill.RefPlanTransDataId = input.Data.RefPlanTransDataId;

            //处理计量单位转化问题
            _TransDataManager.SetTransBillUnit(input);


            if (input.IsSend)
            {
                //验证发货信息
                _TransDataManager.CheckSendBillValid(input.Bill, plan);
            }

            await _TransDataManager.InsertBillAsync(input.Bill);

            #region 协议保存

            //保存协议
            EPlanAttachType planAttachType = EPlanAttachType.SendAgreement;

            // The agreement type sets the link-type suffix; only ThreePartyTrans operations use
            // the three-party agreement.
            if (input.Data.OperateType == EOperateType.ThreePartyTrans)
            {
                planAttachType = EPlanAttachType.ThreePartyTransAgreement;
            }

            //获取参考计划信息
            if (input.Data.RefPlanTransDataId != null)
            {
                var refPlanTransData = await _TransDataManager.GetTransDataAsync(input.Data.RefPlanTransDataId);
                if (refPlanTransData != null)
                {
                    var refPlan = await _PlanManager.FindAsync(refPlanTransData.PlanId);
                    if (refPlan != null)
                    {
                        // 尝试编辑更新计划附件
                        var attache = await _AttachmentManager.FindAsync(refPlan.Id.ToString(), $"RecordLink_Plan_{refPlan.PlanBillType}_Agreement");
                        if (attache != null)
                        {
                            attache.LinkType = $"RecordLink_PlanNodesTransBill_{planAttachType}";
                            attache.LinkValue = input.Bill.Id.ToString();
                            await _AttachmentManager.UpdateAsync(attache);


                        }

                    }
                }
            }

            #endregion











            //任务锁
            await _TransDataManager.LockPlanNodeTask(input.Data.PlanNodeId);
            // The plan node and then the sub-node are locked after the bill and attachments are in
            // place.
            await _TransDataManager.LockPlanSubNodeTask(input.Data.PlanSubNodeId);

            //移动附加协议图片
            {
                //移动至发货单
                var attache = await _AttachmentManager.FindAsync(input.Data.Id.ToString(), $"RecordLink_PlanNodesTransData_{planAttachType}");
                // An agreement uploaded against the record id is moved to the bill. Only in that
                // case is every attachment still listed under the record id then deleted.
                if (attache != null)
                {
                    attache.LinkType = $"RecordLink_PlanNodesTransBill_{planAttachType}";
                    attache.LinkValue = input.Bill.Id.ToString();
                    await _AttachmentManager.UpdateAsync(attache);

                    // 确保都删除PlanNodesTransData对应附件
                    var delAttaches = await _AttachmentManager.GetListAsync(input.Data.Id.ToString());
                    foreach (var item in delAttaches)
                    {
                        await _AttachmentManager.DeleteAsync(item);
                    }
                }
            }
            // Pending changes are flushed before the status update and before the job is queued
            // with the record id.
            await CurrentUnitOfWork.SaveChangesAsync();
            input.Id = input.Data.Id;

            // 信息化子计划自动通过
            if (dataSub.SubType == SubType.Informationization && input.Data.Status != ETransDataStatus.Added)
            {
                // The record is marked Valified as a specialist addition. A proposal log is then
                // written from the record's planned figures, using the default P090 grid columns
                // for the plan's breed path.
                await _TransDataManager.UpdateStatus(
                    input.Data.Id, ETransDataStatus.Valified, null, false, false, EOptAtion.SpecialistAddIn, "信息化子计划新增添加物资");
                var message = "专家意见：添加物资信息及预计交货日期";
                var note = "";
                string oldPlanBreedPath = await _TransDataManager.GetPlanBreedPath(input.Data.PlanId);
                var P090Structs = await _PlanTableColManager.GetDefaultGridCols(TableIdConst.P090, typeof(PlanNodesTransDataDto), oldPlanBreedPath);
                //原字段内容
                await _PlanNodesVVInfoProposalManager.CreateLog(input.Data.PlanSubNodeId, input.Data.ReceiveDeptEname, message, note, (int)input.Data.PlanWagonCount, (int)input.Data.PlanWagonWeight, input.Data.PlanSuttle, 1, 1, 1, input.Data.PlanWagonType, input.Data.InsteadType, input.Data.InsteadDept, input.Data.InsteadRoadBureau, input.Data.VehNo, P090Structs);

            }
            //任务完成
            BackgroundJob.Enqueue<TransDataTakedJobAppService>(m => m.Excute(input.Data.Id));
            return input;
        }

        private const int Precision = 4;
        /// <summary>
        /// 或者新增发货指标信息
        /// </summary>
        /// <returns></returns>
        [DisableAuditing]
        public async Task<SendRelateIndex> GetSendRelateIndexAsync(PlanNodesTransDataDto input)
        {
            //验证是否支持新增
            await _TransDataManager.CheckCanCreateAsync(input.Data);
            var plan = (await _PlanManager.FindAsync(input.Data.PlanId));

            // The plan must have a configured maximum sendable weight, because reading .Value on a
            // null nullable throws InvalidOperationException.
            var result = new SendRelateIndex()
            {
                PlanSuttle = input.Data.PlanSuttle,
                PlanWagonWeight = (int)input.Data.PlanWagonWeight,
                SendWagonCount = (await _TransDataManager.GetTransDataQueryable(input.Data.PlanSubNodeId).SumAsync(m => m.SendWagonCount)),
                SendSuttle = (await _TransDataManager.GetTransDataQueryable(input.Data.PlanSubNodeId).SumAsync(m => m.SendSuttle)),
                ConfigMaxSendSuttle = plan.ConfigMaxSendSuttle.Value,
            };


            // Pairs the manager's index check result with the detail figures built above.
            return new SendRelateIndex
            {
                IndexResult = await _TransDataManager.CheckSendRelateIndexsAsync(input.Data),
                SendRelateIndexDetail = result
            };
        }

        /// <summary>
        /// Updates the record and its bill in place. It also re-links any agreement from the
        /// referenced plan, but unlike creation it does not send, lock nodes or move the record's
        /// own attachments.
        /// </summary>
        public async Task SaveAsync(PlanNodesTransDataDto input)
        {
            await _TransDataManager.UpdateAsync(input.Data);
            var bill = await _TransDataManager.GetTransBillAsync(input.Id);

            // These seven computed values are captured before unit conversion and written back
            // after the bill update, so whatever the conversion changes in them does not remain on
            // input.Bill.
            var wbalance = input.Bill.WBalance;
            var wloss = input.Bill.WLoss;
            var wwbcount = input.Bill.WWbCount;
            var recspeedmon = input.Bill.RecSpeedMon;
            var recspeedave = input.Bill.RecSpeedAve;
            var recspeedzwb = input.Bill.RecSpeedZWb;
            var uniquenessvalue = input.Bill.UniquenessValue;

            //处理计量单位转化问题
            _TransDataManager.SetTransBillUnit(input);

            await _TransDataManager.UpdateBillAsync(input.Bill);


            input.Bill.WBalance = wbalance;
            input.Bill.WLoss = wloss;
            input.Bill.WWbCount = wwbcount;
            input.Bill.RecSpeedMon = recspeedmon;
            input.Bill.RecSpeedAve = recspeedave;
            input.Bill.RecSpeedZWb = recspeedzwb;
            input.Bill.UniquenessValue = uniquenessvalue;

            //保存协议
            EPlanAttachType planAttachType = EPlanAttachType.SendAgreement;

            // This uses the same agreement-type choice and reference relinking as creation, so an
            // edit can re-point the referenced plan's agreement to this bill.
            if (input.Data.OperateType == EOperateType.ThreePartyTrans)
            {
                planAttachType = EPlanAttachType.ThreePartyTransAgreement;
            }

            //获取参考计划信息
            if (input.Data.RefPlanTransDataId != null)
            {
                var refPlanTransData = await _TransDataManager.GetTransDataAsync(input.Data.RefPlanTransDataId);
                if (refPlanTransData != null)
                {
                    var refPlan = await _PlanManager.FindAsync(refPlanTransData.PlanId);
                    if (refPlan != null)
                    {
                        // 尝试编辑更新计划附件
                        var attache = await _AttachmentManager.FindAsync(refPlan.Id.ToString(), $"RecordLink_Plan_{refPlan.PlanBillType}_Agreement");
                        if (attache != null)
                        {
                            attache.LinkType = $"RecordLink_PlanNodesTransBill_{planAttachType}";
                            attache.LinkValue = input.Bill.Id.ToString();
                            await _AttachmentManager.UpdateAsync(attache);


                        }

                    }
                }
            }
        }
    }
}
