using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using Abp.Application.Services;
using Abp.Authorization;
using Abp.AutoMapper;
using Abp.Auditing;
using Abp.UI;
using DALREREL.TORNEVEL.SI.Domain.Entities;
using DALREREL.TORNEVEL.SI.Application.Dtos;
using DALREREL.TORNEVEL.Contract.Domain.Entities;
using Abp.Domain.Repositories;
using Abp.Application.Services.Dto;
using System.Linq.Expressions;
using DALREREL.TORNEVEL.Pub.Domain.Service;
using Abp.EntityFrameworkCore.Repositories;
using DALREREL.TORNEVEL.Pub.Domain.Entities;
using DALREREL.TORNEVEL.Core.Extension;
using DALREREL.TORNEVEL.Notifications;
using Abp.Domain.Uow;
using DALREREL.TORNEVEL.Core.DbConfig;
using DALREREL.TORNEVEL.TM.Domain.Entities;
using DALREREL.TORNEVEL.Core.Application;
using Microsoft.EntityFrameworkCore;
using Abp.EntityFrameworkCore;
using Abp.Linq.Extensions;

namespace DALREREL.TORNEVEL.SI.Application.Services
{
    [AbpAuthorize]
    public partial class AssaySubAppService : AsyncCrudAppService<AssaySub, AssaySubDto, Guid, AssayInputDto>, IAssaySubAppService
    {
        private readonly IRepository<Plan, Guid> _planRepository;
        public AttachmentManage attachmentManage { get; set; }
        private readonly IRepository<AssayMain, Guid> _assayMainRespository;
        private readonly IRepository<ContractMain, Guid> _contractMainRespository;
        private readonly IRepository<ContractSub, Guid> _contractSubRespository;
        private readonly IRepository<AssaySampleRange, Guid> _assaySampleRangeRespository;
        private readonly IRepository<AssayRange, Guid> _assayRangeRespository;
        private readonly IRepository<AssayLabReport, Guid> _assayLabReportRespository;
        private readonly IRepository<Attachments, Guid> _pubAttRespository;
        public AbpSessionExtension AbpSession { get; set; }
        public UserService _userService { get; set; }
        public NotificationService _notificationService { get; set; }
        public AssaySubAppService(IRepository<AssaySub, Guid> respository,
            IRepository<AssayMain, Guid> assayMainRespository,
            IRepository<ContractMain, Guid> contractMainRespository, IRepository<ContractSub, Guid> contractSubRespository,
            IRepository<AssayLabReport, Guid> assayLabReportRespository, IRepository<AssaySampleRange, Guid> assaySampleRangeRespository,
            IRepository<Attachments, Guid> pubAttRespository, IRepository<AssayRange, Guid> assayRangeRespository, IRepository<Plan, Guid> planRepository)
            : base(respository)
        {
            _assayMainRespository = assayMainRespository;
            _contractMainRespository = contractMainRespository;
            _contractSubRespository = contractSubRespository;
            _assayLabReportRespository = assayLabReportRespository;
            _assaySampleRangeRespository = assaySampleRangeRespository;
            _pubAttRespository = pubAttRespository;
            _assayRangeRespository = assayRangeRespository;
            _planRepository = planRepository;
        }
#if OLD_SCHEMA //旧表结构的化验列表(AssayDate、AssayPlace、JoinWorkName等字段已不存在)，不编译
        /// <summary>
        /// 获取化验集合列表
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [DisableAuditing]
        public async Task<PagedResultDto<object>> GetAssayList(AssayInputDto input)
        {
            var tempOrder = string.Empty;
            switch (input.Sorting)
            {
                case "assaySub.state":
                    tempOrder = "main.states";
                    break;
                case "assaySub.assayInfo":
                    tempOrder = "sub.CreationTime";
                    break;
                case "assaySub.entrustOrg":
                    tempOrder = "sub.CreationTime";
                    break;
                case "assayMain.entrustOrgName":
                    tempOrder = "sub.CreationTime";
                    break;
                case "assayMain.confirmOrgName":
                    tempOrder = "sub.CreationTime";
                    break;
                default:
                    tempOrder = "sub." + input.Sorting;
                    break;
            }
            input.Sorting = tempOrder;

            try
            {
                //作为化验单接收方
                input.IsSender = false;
                var query = (from main in _assayMainRespository.GetAll()
                             join con in _contractMainRespository.GetAll() on main.ConMainId equals con.Id
                             join sub in _contractSubRespository.GetAll() on main.ConSubId equals sub.Id
                             join plan in _planRepository.GetAll() on main.PlanId equals plan.Id
                             join sub2 in GetAssayListNew(input) on main.Id equals sub2.AssayMainId
                             where !main.IsDeleted
                               && main.PlanId == input.PlanId
                               && main.ConSubId == input.ConSubId
                               && sub2.State == input.State
                             select new
                             {
                                 assaySub = new
                                 {
                                     sub2.UpdationTime,
                                     sub2.Id,
                                     sub2.State,
                                     sub2.EntrustOrg,
                                     sub2.EntrustUser,
                                     sub2.Mobile,
                                     sub2.AssayInfo,
                                     sub2.EntrustOrgId,
                                     sub2.EntrustOrgId2,
                                     sub2.ConfirmDepId,
                                     sub2.ConfirmOrgId,
                                     CreationTime = sub2.CreationTime,
                                     IsSender = false,
                                     sub2.BatchNo
                                 },
                                 assayMain = new {
                                     main.AssayDate,
                                     main.AssayMode,
                                     main.AssayNo,
                                     main.AssayPlace,
                                     main.ConSubId,
                                     main.Id,
                                     main.IsCustomer,
                                     main.ConMainId,
                                     main.JoinWorkName,
                                     main.Samplers,
                                     main.AssignedSite,
                                     main.AssignedSiteAddress
                                 },
                                 contractMain = new {
                                     con.RecUnitName,
                                     con.SplUnitName
                                 },
                                 contractSub = new {
                                     sub.BuyName,
                                     sub.SaleName
                                 }
                             }).OrderBy(input.Sorting).ThenByDescending(x => x.assaySub.CreationTime);

                var result = query.ToList().GroupBy(t => new
                {
                    t.assayMain.AssayDate,
                    t.assayMain.AssayMode,
                    t.assayMain.AssayNo,
                    t.assayMain.AssayPlace,
                    t.assayMain.ConSubId,
                    t.assayMain.Id,
                    t.assayMain.IsCustomer,
                    t.assayMain.ConMainId,
                    t.assayMain.JoinWorkName,
                    t.assayMain.Samplers,
                    t.assayMain.AssignedSite,
                    t.assayMain.AssignedSiteAddress,
                    t.contractMain.RecUnitName,
                    t.contractMain.SplUnitName,
                    t.contractSub.BuyName,
                    t.contractSub.SaleName
                }).Select(a => new
                {
                    a.Key.AssayDate,
                    a.Key.AssayMode,
                    a.Key.ConSubId,
                    a.Key.Id,
                    a.Key.IsCustomer,
                    a.Key.ConMainId,
                    a.Key.JoinWorkName,
                    a.Key.Samplers,
                    a.Key.AssignedSite,
                    a.Key.AssignedSiteAddress,
                    a.Key.RecUnitName,
                    a.Key.SplUnitName,
                    a.Key.BuyName,
                    a.Key.SaleName,
                    assayMain = new
                    {
                        a.Key.AssayDate,
                        a.Key.AssayMode,
                        a.Key.AssayNo,
                        a.Key.AssayPlace,
                        a.Key.ConSubId,
                        a.Key.Id,
                        a.Key.IsCustomer,
                        a.Key.ConMainId,
                        a.Key.JoinWorkName,
                        a.Key.Samplers,
                        a.Key.AssignedSite,
                        a.Key.AssignedSiteAddress
                    },
                    contractMain = new
                    {
                        a.Key.RecUnitName,
                        a.Key.SplUnitName
                    },
                    contractSub = new
                    {
                        a.Key.BuyName,
                        a.Key.SaleName
                    },
                    subList = a.Select(t =>
                    {
                        bool IsAgent = GetIsAgent(t.assaySub.BatchNo, t.assayMain.Id);
                        return new
                        {
                            t.assaySub.Id,
                            t.assaySub.State,
                            t.assaySub.EntrustOrg,
                            t.assaySub.EntrustUser,
                            t.assaySub.Mobile,
                            t.assaySub.AssayInfo,
                            t.assaySub.EntrustOrgId,
                            t.assaySub.EntrustOrgId2,
                            t.assaySub.ConfirmDepId,
                            StateName = GetStateName(t.assaySub.State, assayMode: t.assayMain.AssayMode, t.assaySub.ConfirmOrgId, IsAgent),
                            ConfirmOrgName = GetConfirmOrgName(t.assaySub.ConfirmOrgId, t.assaySub.State),
                            CreationTime = t.assaySub.CreationTime,
                            IsSender = false,
                            t.assaySub.UpdationTime,
                            t.assaySub.BatchNo
                        };
                    }).ToList()
                }).Skip(input.SkipNum).Take(input.MaxResultCount).ToList();

                return new PagedResultDto<object>(result.Count, result);
            }
            catch (Exception re)
            {
                throw re;
            }
        }
#endif




        /// <summary>
        /// 处理化验单状态（名）
        /// </summary>
        /// <param name="state"></param>
        /// <param name="assayMode"></param>
        /// <param name="confirmOrgId">确认方</param>
        /// <returns></returns>
        private string GetStateName(short? state, short? assayMode, Guid? confirmOrgId, bool isAgent = false)
        {
            var stateName = string.Empty;
            switch (state)
            {
                case -1:
                    stateName = "暂存";
                    break;
                case 0:
                    stateName = "待化验";
                    break;
                case 1:
                    stateName = "未绑定(已化验)";
                    break;
                case 2:
                    stateName = "已化验";
                    break;
                case 3:
                    if (confirmOrgId == _userService.OrgId)//如果是待我确认
                    { stateName = "待我确认"; }
                    else
                    {
                        stateName = "已确认(待对方确认)";
                    }
                    break;
                case 4:
                    if (confirmOrgId != _userService.OrgId || isAgent)
                    { stateName = "有异议（被驳回）"; }
                    else
                    {
                        stateName = "有异议（已驳回）";
                    }
                    break;
                case 5:
                    stateName = "作废";
                    break;
                case 6:
                    stateName = "生效中";
                    break;
                case 7:
                    if (!isAgent && confirmOrgId == _userService.OrgId)//如果是待我确认
                    { stateName = "待我确认"; }
                    else
                    {
                        stateName = "已确认(待货主确认)";
                    }
                    break;
            }
            return stateName;
        }
#if OLD_SCHEMA //旧表结构的化验列表，当前列表见 GetAll(AssayInputDto)

        /// <summary>
        /// 获取化验单列表
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [DisableAuditing]
        public override async Task<PagedResultDto<AssaySubDto>> GetAll(AssayInputDto input)
        {
            input.IsSender = false;

            var query = GetAssayListNew(input)
          .WhereIf(input.PlanId != null, x => x.AssayMain.PlanId == input.PlanId)
          .WhereIf(input.ConSubId != null, x => x.AssayMain.ConSubId == input.ConSubId)
          .WhereIf(input.AssayMode != null, x => x.AssayMain.AssayMode == input.AssayMode)
          .WhereIf(input.State != null, x => x.State == input.State);

            var queryList = await query.ToListAsync();

            var result = queryList.GroupBy(x => new AssayMainDto
            {
                AssayDate = x.AssayMain.AssayDate,
                AssayMode = x.AssayMain.AssayMode,
                AssayNo = x.AssayMain.AssayNo,
                AssayPlace = x.AssayMain.AssayPlace,
                ConSubId = x.AssayMain.ConSubId,
                Id = x.AssayMain.Id,
                ConMainId = x.AssayMain.ConMainId,
                JoinWorkName = x.AssayMain.JoinWorkName,
                Samplers1 = x.AssayMain.Samplers1,
                AssignedSite = x.AssayMain.AssignedSite,
                AssignedSiteAddress = x.AssayMain.AssignedSiteAddress,
                IsCustomer = x.AssayMain.IsCustomer,
                RecUnitName = x.ContractMain.RecUnitName,
                SplUnitName = x.ContractMain.SplUnitName,
                BuyName = x.ContractSub.BuyName,
                SaleName = x.ContractSub.SaleName,
                IsDeleted = x.AssayMain.IsDeleted
            }).Select(g => new AssayDto
            {
                AssayDate = g.Key.AssayDate,
                AssayMode = g.Key.AssayMode,
                ConSubId = g.Key.ConSubId,
                Id = g.Key.Id,
                ConMainId = g.Key.ConMainId,
                JoinWorkName = g.Key.JoinWorkName,
                Samplers1 = g.Key.Samplers1,
                AssignedSite = g.Key.AssignedSite,
                AssignedSiteAddress = g.Key.AssignedSiteAddress,
                IsCustomer = g.Key.IsCustomer,
                RecUnitName = g.Key.RecUnitName,
                SplUnitName = g.Key.SplUnitName,
                BuyName = g.Key.BuyName,
                SaleName = g.Key.SaleName,
                AssayMain = g.Key,
                IsDeleted = g.Key.IsDeleted,
                SubList = g.Select(t =>
                {
                    bool IsAgent = GetIsAgent(t.BatchNo, g.Key.Id);
                    AssaySubDto temp = ObjectMapper.Map<AssaySubDto>(t);
                    temp.StateName = GetStateName(t.State, g.Key.AssayMode, t.ConfirmOrgId, IsAgent);
                    temp.ConfirmOrgName = GetConfirmOrgName(t.ConfirmOrgId, t.State);
                    return temp;
                }).OrderBy(o => o.BatchNo).ToList()
            });
            return new PagedResultDto<AssaySubDto>(result.Count(), result.ToList());
        }
        /// <summary>
        /// 买卖方代理化验查询
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [DisableAuditing]
        public async Task<PagedResultDto<object>> GetAgentAssayList(AssayInputDto input)
        {
            var tempOrder = string.Empty;
            switch (input.Sorting)
            {
                case "assaySub.state":
                    tempOrder = "main.states";
                    break;
                case "assaySub.assayInfo":
                    tempOrder = "sub.CreationTime";
                    break;
                case "assaySub.entrustOrg":
                    tempOrder = "sub.CreationTime";
                    break;
                case "assayMain.entrustOrgName":
                    tempOrder = "sub.CreationTime";
                    break;
                case "assayMain.confirmOrgName":
                    tempOrder = "sub.CreationTime";
                    break;
                default:
                    tempOrder = "sub." + input.Sorting;
                    break;
            }
            input.Sorting = tempOrder;
            //作为化验单发起方
            input.IsSender = true;
            var query = (from main in _assayMainRespository.GetAll()
                         join con in _contractMainRespository.GetAll() on main.ConMainId equals con.Id
                         join sub in _contractSubRespository.GetAll() on main.ConSubId equals sub.Id
                         join plan in _planRepository.GetAll() on main.PlanId equals plan.Id
                         where !main.IsDeleted && main.PlanId == input.PlanId
                             && main.ConSubId == input.ConSubId
                             && main.AssayMode==input.AssayMode
                         select new { main, sub, con, plan }).IfNotNull(input.PlanNo, (q, o) => q.plan.PlanNo.Contains(o))
                         .IfNotNull(input.AssayDate, (q, o) => q.main.AssayDate.Date == o.Date)
                        .IfNotNull(input.AssayNo, (q, o) => q.main.AssayNo.Contains(o))
                         .Select(x => new
                         {
                             assayMain = new
                             {
                                 x.main.AssayDate,
                                 x.main.AssayMode,
                                 x.main.AssayNo,
                                 x.main.AssayPlace,
                                 x.main.ConSubId,
                                 x.main.Id,
                                 x.main.IsCustomer,
                                 x.main.ConMainId,
                                 x.main.JoinWorkName,
                                 x.main.Samplers,
                                 x.main.AssignedSite,
                                 x.main.AssignedSiteAddress,
                                 x.con.RecUnitName,
                                 x.con.SplUnitName,
                                 x.sub.BuyName,
                                 x.sub.SaleName,
                                 principalType = x.plan.PrincipalType
                             },
                             assaySub = (from sub in GetAssayListNew(input)
                                        .IfNotNull(input.State, (q, o) => q.State==o)
                                         where sub.AssayMainId==x.main.Id
                                         select new
                                         {
                                             sub.Id,
                                             sub.State,
                                             sub.EntrustOrg,
                                             sub.EntrustUser,
                                             sub.Mobile,
                                             sub.AssayInfo,
                                             sub.EntrustOrgId,
                                             sub.EntrustOrgId2,
                                             sub.ConfirmOrgId,
                                             sub.ConfirmDepId,
                                             sub.CreationTime,
                                             sub.UpdationTime,
                                             sub.BatchNo
                                         }).ToList()

                         }).ToList().GroupBy(t => new
                         {
                             t.assayMain.AssayDate,
                             t.assayMain.AssayMode,
                             t.assayMain.AssayNo,
                             t.assayMain.AssayPlace,
                             t.assayMain.ConSubId,
                             t.assayMain.Id,
                             t.assayMain.IsCustomer,
                             t.assayMain.ConMainId,
                             t.assayMain.JoinWorkName,
                             t.assayMain.Samplers,
                             t.assayMain.AssignedSite,
                             t.assayMain.AssignedSiteAddress,
                             t.assayMain.RecUnitName,
                             t.assayMain.SplUnitName,
                             t.assayMain.BuyName,
                             t.assayMain.SaleName,
                             t.assayMain.principalType
                         })
                      .Select(a => new
                      {
                          a.Key.AssayDate,
                          a.Key.AssayMode,
                          a.Key.ConSubId,
                          a.Key.Id,
                          a.Key.IsCustomer,
                          a.Key.ConMainId,
                          a.Key.JoinWorkName,
                          a.Key.Samplers,
                          a.Key.AssignedSite,
                          a.Key.AssignedSiteAddress,
                          a.Key.RecUnitName,
                          a.Key.SplUnitName,
                          a.Key.BuyName,
                          a.Key.SaleName,
                          assayMain = new
                          {
                              a.Key.AssayDate,
                              a.Key.AssayMode,
                              a.Key.AssayNo,
                              a.Key.AssayPlace,
                              a.Key.ConSubId,
                              a.Key.Id,
                              a.Key.IsCustomer,
                              a.Key.ConMainId,
                              a.Key.JoinWorkName,
                              a.Key.Samplers,
                              a.Key.AssignedSite,
                              a.Key.AssignedSiteAddress,
                              a.Key.principalType,
                          },
                          contractMain = new
                          {
                              a.Key.RecUnitName,
                              a.Key.SplUnitName
                          },
                          contractSub = new
                          {
                              a.Key.BuyName,
                              a.Key.SaleName
                          },
                          subList = a.SelectMany(x => x.assaySub).Select(t =>
                          {
                              bool IsAgent = GetIsAgent(t.BatchNo, a.Key.Id);
                              return new
                              {
                                  t.Id,
                                  t.State,
                                  t.EntrustOrg,
                                  t.EntrustUser,
                                  t.Mobile,
                                  t.AssayInfo,
                                  t.EntrustOrgId,
                                  t.EntrustOrgId2,
                                  t.ConfirmDepId,
                                  StateName = GetStateName(t.State, a.Key.AssayMode, t.ConfirmOrgId, IsAgent),
                                  ConfirmOrgName = GetConfirmOrgName(t.ConfirmOrgId, t.State),
                                  t.CreationTime,
                                  IsSender = true,
                                  t.UpdationTime,
                                  t.BatchNo
                              };
                          }).ToList()
                      }).Skip(input.SkipNum).Take(input.MaxResultCount).OrderBy(x=>x.AssayMode).ToList();

            return new PagedResultDto<object>(0, query);
        }
#endif




        /// <summary>
        /// 化验修改
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public override async Task<AssaySubDto> UpdateAsync(AssaySubDto input)
        {
            //将dto转换为对象
            var pla = ObjectMapper.Map<AssaySub>(input);
            Repository.GetDbContext().Attach(pla);


            if (pla.State == 1 || pla.State == 2)
            {
                pla.ConfirmOrgId = pla.EntrustOrgId;
            }

            AssayMain assayMain = _assayMainRespository.Get(pla.AssayMainId);

            if (pla.State == 3)
            {
                if (assayMain.AssayMode == 3)
                {
                    pla.ConfirmOrgId = pla.EntrustOrgId2;
                }
            }
            if (pla.State == 7 )
            {
                pla.ConfirmOrgId = GetAgentOrgId(assayMain.PlanId.Value);
            }

            if (assayMain.AssayMode == 3)
            {
                UpdateAssayInfo(pla.AssayMainId, assayMain.ConSubId, assayMain.AssayMode);
            }
            if (assayMain.AssayMode == 3)
            {
                pla.State = 6;
            }
            List<AssayLabReport> assayLabReports = _assayLabReportRespository.GetAll().Where(x => x.AssaySubId == input.Id).ToList();
            List<AssaySampleRange> assaySampleRanges = _assaySampleRangeRespository.GetAll().Where(x => x.AssaySubId == input.Id).ToList();
            #region 发送通知
            var notifyData = GetNotifyData(pla.Id, pla.AssayNo, "0401", "commit");

            await _notificationService.SendMessageAsync(notifyData, _userService.GetSendUsersId());
            #endregion

            if (input.AttFiles?.Count > 0)
            {
                //上传附件
                var pubAtts = ObjectMapper.Map<List<Attachments>>(input.AttFiles);
                attachmentManage.BatchUpdate(pubAtts, "SI_AssaySub", input.Id.ToString());
            }

            if (assayLabReports.Count > 0)
            {
                //批量修改检验报告
                _assayLabReportRespository.UpdateState(input.AssayLabReports.Select(x => x.Id).ToList(), assayLabReports);
                foreach (var item in pla.AssayLabReports.Where(x => input.AssayLabReports.Select(m => m.Id).Contains(x.Id)))
                {
                    Repository.GetDbContext().Entry(item).State = EntityState.Modified;
                }
            }
            if (assaySampleRanges.Count > 0)
            {
                //批量修改质量信息
                _assaySampleRangeRespository.UpdateState(input.AssaySampleRanges.Select(x => x.Id).ToList(), assaySampleRanges);
                foreach (var item in pla.AssaySampleRanges.Where(x => input.AssaySampleRanges.Select(m => m.Id).Contains(x.Id)))
                {
                    Repository.GetDbContext().Entry(item).State = EntityState.Modified;
                }
            }



            //修改化验单
            Repository.GetDbContext().Entry(pla).State = EntityState.Modified;

            CurrentUnitOfWork.SaveChanges();
            return input;
        }
        /// <summary>
        /// 提交获取确认方id
        /// </summary>
        /// <param name="entrustOrgId"></param>
        /// <param name="entrustOrgId2"></param>
        /// <returns></returns>
        private Guid? GetConfirmedDeptId(Guid? entrustOrgId, Guid? entrustOrgId2)
        {
            Guid? result = null;
            if (entrustOrgId == _userService.OrgId)
            {
                result = entrustOrgId2;
            }
            else if (entrustOrgId2 == _userService.OrgId)
            {
                result = entrustOrgId;
            }
            return result;
        }
        /// <summary>
        /// 删除化验单个人
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public Task DeleteAssaySub(EntityDto<Guid> input, Guid AssayMainId)
        {
            using (var uow = UnitOfWorkManager.Begin())
            {
                var count = Repository.GetAll().Where(x => x.AssayMainId == AssayMainId).Count();
                if (count == 1)
                {
                    _assayMainRespository.Delete(AssayMainId);
                }
                attachmentManage.BatchUpdate(new List<Attachments>(), "SI_AssaySub", input.Id.ToString());
                var assaySubList = Repository.GetAll().Where(x => x.AssayMainId == AssayMainId && x.Id != input.Id).OrderBy(x => x.CreationTime).ToList();
                for (int i = 0; i < assaySubList.Count; i++)
                {
                    assaySubList[i].BatchNo = (i + 1);
                    Repository.Update(assaySubList[i]);
                }
                var task = base.DeleteAsync(input);
                uow.Complete();
                return task;

            }
        }


        private void UpdateAssayInfo(Guid assayMainId, Guid conSubId, short assayMode)
        {
            var conSub = _contractSubRespository.Get(conSubId);
            bool hasAssay = Repository.GetAll().Where(x => x.AssayMainId == assayMainId && x.State == 6).Count() > 0;
            if (conSub != null && !hasAssay)
            {
                var assayRanges = _assayRangeRespository.GetAllIncluding(x=>x.HandoverNodesTransData,y=>y.PlanNodesTransData).Where(x => x.AssayMainId == assayMainId).ToList();
                conSub.AssayCount = conSub.AssayCount == null ? assayRanges.Sum(x => assayMode == 3 ? x.HandoverNodesTransData.SendSuttle : x.PlanNodesTransData.SendSuttle) : conSub.AssayCount + assayRanges.Sum(x => assayMode == 3 ? x.HandoverNodesTransData.SendSuttle : x.PlanNodesTransData.SendSuttle);
            }

        }

        private NotifyData GetNotifyData(Guid id, string assayNo, string msgCode, string optType)
        {
            var notifyData = new NotifyData()
            {
                MsgCode = msgCode,
                SendUserId = AbpSession.UserId.Value,
                UserName = _userService.UserName
            };
            var properties = new Dictionary<string, object>();
            properties.Add("id", id);
            properties.Add("state", 1);
            properties.Add("listUrl", "/si/entrustOrg");
            notifyData.Title = "化验消息提醒";
            notifyData.Properties = properties;
            switch (optType)
            {
                case "commit":
                case "committoagent":
                    notifyData.Content = string.Format("【{0}】化验单已提交,请及时查看处理！", assayNo);
                    break;
                case "confirm":
                    notifyData.Content = "对方已确认化验信息,化验单已生效！";
                    break;
                case "reject":
                    notifyData.Content = "化验单被驳回,请及时处理！";
                    break;
            }
            return notifyData;
        }

    }
}
