/*
 * Serves assay sub-records for a contract. Three read methods run inside AsyncHelper.TryCatchRun
 * and return the newest sub-record with its main record, all sub-records with a count, or one page
 * of a sub-record's sample ranges. GetModel assembles one record's detail from several untracked
 * queries: attachments, range data with plan and handover nodes, a state name and an edit flag.
 * ChangeState moves a tracked record to a numeric state inside a unit of work. For assay mode 3 it
 * may first notify the main user of the confirming department. The private helpers supply the
 * agent org and reject rows for it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using Abp.Application.Services;
using Abp.Application.Services.Dto;
using Microsoft.EntityFrameworkCore;
using Abp.Domain.Repositories;
using Abp.Auditing;
using Abp.Authorization;
using DALREREL.TORNEVEL.SI.Application.Dtos;
using DALREREL.TORNEVEL.SI.Domain.Entities;
using DALREREL.TORNEVEL.Core.Application;
using DALREREL.TORNEVEL.Contract.Domain.Entities;
using Abp.UI;
using DALREREL.TORNEVEL.Core.ObjectMapping;
using DALREREL.TORNEVEL.Notifications;
using DALREREL.TORNEVEL.TM.Domain.Entities;

namespace DALREREL.TORNEVEL.SI.Application.Services
{
    public partial class AssaySubAppService : AsyncCrudAppService<AssaySub, AssaySubDto, Guid, AssayInputDto>, IAssaySubAppService
    {
        #region 接口服务
        /// <summary>
        ///根据ID 获取该合同下的委托信息主表+子表信息列表
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [DisableAuditing]
        public async Task<object> GetAllAssayByConId(EntityDto<Guid> input)
        {
            return await AsyncHelper.TryCatchRun(async () =>
            {
                // Only the newest sub-record for the contract, ordered by CreationTime, is taken.
                // The single entity is wrapped in a one-element list so the mapper yields a List,
                // so AssaySubs holds zero or one item.
                var entity = await Repository.GetAllIncluding(x => x.AssayMain, x => x.AssaySampleRanges, x => x.AssayLabReports).Where(x => x.AssayMain.ConId == input.Id).OrderByDescending(x => x.CreationTime).FirstOrDefaultAsync();
                var assaySubDtoList = new List<AssaySubDto>();
                if (entity != null)
                {
                    assaySubDtoList = ObjectMapper.Map<List<AssaySubDto>>(new List<AssaySub> { entity });
                }
                // When no record matches, AssayMain is null and AssaySubs is an empty list.
                return new
                {
                    AssayMain = entity?.AssayMain,
                    AssaySubs = assaySubDtoList
                };
            });
        }

        /// <summary>
        /// 根据ID 获取该合同下的委托信息主表+子表信息列表
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [DisableAuditing]
        public async Task<PagedResultDto<AssaySubDto>> GetAssayListByConId(EntityDto<Guid> input)
        {
            return await AsyncHelper.TryCatchRun(async () =>
            {
                // Every sub-record of the contract is loaded without paging.
                var entitys = await Repository.GetAll().AsNoTracking().Where(x => x.AssayMain.ConId == input.Id).OrderByDescending(x => x.CreationTime).ToListAsync();
                var dtoDatas = ObjectMapper.Map<List<AssaySubDto>>(entitys);
                // A second query with the same filter supplies TotalCount, so it matches the Items
                // count unless data changes between the two queries.
                int Count = await Repository.CountAsync(x => x.AssayMain.ConId == input.Id);
                return new PagedResultDto<AssaySubDto>
                {
                    Items = dtoDatas,
                    TotalCount = Count
                };
            });
        }


        /// <summary>
        /// 获取该合同下的委托抽制组列表
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [DisableAuditing]
        public async Task<PagedResultDto<object>> GetAssaySampleRangesView(AssayRangeInputDto input)
        {
            return await AsyncHelper.TryCatchRun(async () =>
            {
                var query = _assaySampleRangeRespository.GetAll().AsNoTracking().Where(x => x.AssaySubId == input.AssaySubId);
                // The count is taken before ordering and paging, so TotalCount covers every range
                // of the sub-record, not just the returned page.
                var resultCount = await query.CountAsync();
                // Ordering comes before paging so page boundaries follow the requested sort.
                var result = await query.ApplyOrder(input).ApplyPage(input).ToListAsync();
                return new PagedResultDto<object>(
                    resultCount,
                    ObjectMapper.Map<List<AssaySampleRangeDto>>(result));
            });
        }

        #endregion


        #region 实现

        /// <summary>
        /// 根据ID 获取某个委托的详细信息
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [DisableAuditing]
        public async Task<object> GetModel(EntityDto<Guid> input)
        {
            // Loaded with AsNoTracking, so the later assignment to entity.AssayMain.AssayRanges is
            // never saved and only shapes the returned object.
            var entity = await Repository.GetAllIncluding(x => x.AssayLabReports, x => x.AssaySampleRanges, x => x.AssayMain, x=>x.AssayMain.ContractMain).AsNoTracking().Where(x => x.Id == input.Id).FirstOrDefaultAsync();
            // Attachments are matched on FunctionId, which holds the sub-record Id as a string.
            var attFiles = await _pubAttRespository.GetAll().AsNoTracking().Where(x => x.FunctionId == input.Id.ToString()).ToListAsync();
            var subDto = ObjectMapper.Map<AssaySubDto>(entity);
            subDto.AttFiles = ObjectMapper.Map<IList<DALREREL.TORNEVEL.Pub.Application.Dtos.AttachmentsDto>>(attFiles);
            // 根据状态更新编辑状态
            subDto.StateName = GetStateName(entity.State, entity.AssayMain.AssayMode, entity.ConfirmOrgId, false);
            // Editing is allowed only for the user who created the record.
            subDto.CanEdit = entity.CreatorUserId == _userService.UserId;
            // Ranges of the main record are loaded with their plan and handover node data and hung
            // on the untracked AssayMain, so the anonymous result carries them.
            var assayRanges = _assayRangeRespository.GetAllIncluding(x=>x.PlanNodesTransData,x=>x.HandoverNodesTransData).AsNoTracking().Where(x => x.AssayMainId == subDto.AssayMainId).ToList();
            entity.AssayMain.AssayRanges = assayRanges;
            // Sample ranges are queried again with node data. Their mapping replaces the one
            // produced from the Include above.
            var assaySampleRanges = _assaySampleRangeRespository.GetAllIncluding(x=>x.PlanNodesTransData,x=>x.HandoverNodesTransData).AsNoTracking().Where(x => x.AssaySubId == subDto.Id).ToList();
            subDto.AssaySampleRanges = ObjectMapper.Map<IList<AssaySampleRangeDto>>(assaySampleRanges);
            return new
            {
                AssayMain = entity.AssayMain,
                AssaySub = subDto,
            };
        }
        
        /// <summary>
        /// 变更状态
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public async Task<bool> ChangeState(EntityDto<Guid> input, string optType, string rejectCon)
        {
            // Changes to the tracked record are saved only by CompleteAsync. The catch returns
            // false without completing, so state changes are dropped. A notification already sent
            // is not undone.
            using (var unitOfWork = UnitOfWorkManager.Begin())
            {
                try
                {
                    // This query is tracked, unlike the reads above, so setting State and adding
                    // to AssayRejects persist on completion.
                    var assay = await Repository.GetAllIncluding(x => x.AssayRejects,x=>x.AssayMain).Where(x => x.Id == input.Id).FirstOrDefaultAsync();
                    if (assay == null) return false;
                    //委托方、托运方 or 接收方 or 检测机构 or 见证方  发送消息
                    if (assay.AssayMain.AssayMode == 3 &&
                        (optType == "commit" || optType == "confirm" ||
                         optType == "reject"))
                    {
                        Guid? confirmedDeptId = GetConfirmedDeptId(assay.EntrustOrgId, assay.EntrustOrgId2);
                        //SI合同调用
                        ContractMain contractModel = _contractMainRespository.Get(assay.AssayMain.ConId);
                        // If the computed department is the contract's supplier department, the
                        // supplier's confirmed string is checked; otherwise the demander's. For
                        // example, confirmedDeptId equal to SuppDeptId selects SuppDeptConfirmed.
                        string confiremdData = confirmedDeptId.HasValue && confirmedDeptId.Value == contractModel.SuppDeptId.Value ? contractModel.SuppDeptConfirmed : contractModel.DemanderConfirmed;
                        // A message goes out only when a department was found and the chosen
                        // string contains "SI". When the department's main user is null, nothing
                        // is sent.
                        if (confirmedDeptId.HasValue && confiremdData.Contains("SI"))
                        {
                            //找到要发送的人员
                            var confirmOrgMainUser = _userService.GetOrgMainUser((Guid)confirmedDeptId);
                            if (confirmOrgMainUser != null)
                            {
                                var notifyData = GetNotifyData(input.Id, assay.AssayNo, "0401", optType);
                                await _notificationService.SendMessageAsync(notifyData, confirmOrgMainUser.Id);
                            }
                        }
                    }

                    // An optType not listed here changes nothing, yet the unit of work still
                    // completes and the method returns true.
                    switch (optType)
                    {
                        case "commit":
                            assay.State = 3;
                            //联合商检，需要自动填充确认单位
                            if (assay.AssayMain.AssayMode == 3)
                            {
                                // For mode 3 the confirming org is computed the same way as the
                                // notified department above.
                                assay.ConfirmOrgId = GetConfirmedDeptId(assay.EntrustOrgId, assay.EntrustOrgId2);
                            }
                            break;
                        case "confirm":
                            assay.State = 6;
                            // Confirm also calls UpdateAssayInfo with the main id, ConSubId and
                            // mode inside the same unit of work.
                            UpdateAssayInfo(assay.AssayMainId, assay.AssayMain.ConSubId, assay.AssayMain.AssayMode);
                            break;
                        case "cancellation":
                            assay.State = 5;
                            break;
                        case "reject":
                            // Each reject kind records its own RejectMode: 1, 2 or 3.
                            // rejecttoassay sends the record back to state 0, while the other two
                            // set 4.
                            assay.AssayRejects.Add(GetRejectEntity(assay, rejectCon, 1));
                            assay.State = 4;
                            break;
                        case "rejecttoassay":
                            assay.AssayRejects.Add(GetRejectEntity(assay, rejectCon, 2));
                            assay.State = 0;
                            break;
                        case "rejecttoagent":
                            assay.AssayRejects.Add(GetRejectEntity(assay, rejectCon, 3));
                            assay.State = 4;
                            break;
                        case "bind":
                            // In mode 3 binding stops at state 2. Otherwise the entrust org
                            // becomes the confirmer and the record goes straight to state 3.
                            if (assay.AssayMain.AssayMode == 3)
                            {
                                assay.State = 2;
                            }
                            else
                            {
                                assay.ConfirmOrgId = assay.EntrustOrgId;//接收方即确认方
                                assay.State = 3;
                            }
                            break;
                        case "committoagent":
                            //检测机构状态为“7已发出”，代理记录的流程仍走（提交-->确认-->已循环）
                            assay.State = 7;
                            // If PlanId is null, Value throws and the catch makes ChangeState
                            // return false.
                            assay.ConfirmOrgId = GetAgentOrgId(assay.AssayMain.PlanId.Value);//代理记录的确认方默认是委托发送单位(委托计划单位)
                            break;
                    }
                    
                    await unitOfWork.CompleteAsync();
                    return true;
                }
                catch (Exception)
                {
                    // Every exception is swallowed, so the caller sees only false.
                    return false;
                }
            }
        }

        /// <summary>
        /// 获取委托计划单位
        /// </summary>
        /// <param name="planId"></param>
        /// <returns></returns>
        private Guid GetAgentOrgId(Guid planId)
        {
            var plan = _planRepository.GetAll().AsNoTracking().Where(x => x.Id == planId).FirstOrDefault();
            // If the creating org differs from the supplier org, the demander org is returned;
            // otherwise the supplier org. For example, CreateOrgId equal to SuppOrgId returns
            // SuppOrgId.Value.
            return plan.CreateOrgId != plan.SuppOrgId ? plan.DemanderOrgId.Value : plan.SuppOrgId.Value;
        }

        /// <summary>
        /// 获取回退对象实体
        /// </summary>
        /// <param name="assaySub"></param>
        /// <param name="con"></param>
        /// <param name="rejectMode"></param>
        /// <returns></returns>
        private AssayReject GetRejectEntity(AssaySub assaySub, string con, short rejectMode)
        {
            // Only content, sub-record id and mode are set. ChangeState adds the row to the
            // tracked AssayRejects so it is saved together with the state change.
            var assayReject = new AssayReject();
            assayReject.RejectCon = con;
            assayReject.AssaySubId = assaySub.Id;
            assayReject.RejectMode = rejectMode;
            return assayReject;
        }
        #endregion
    }
}
