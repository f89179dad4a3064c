/*
 * Application service for assay main records and their sub records, built on the ABP CRUD base
 * service. CreateAsync and Add map the incoming DTO to an entity and save it inside a unit of
 * work. Each then walks the entity's subs to set the batch number, a new assay number, the entrust
 * time and the creation org name, and stores any attachments under the sub's Id. When AssayMode is
 * 3, each sub also gets counterpart org details from the contract found by ConId. GetSecTestModel
 * and GetModel read a main record without tracking and attach its ranges before mapping it to a
 * DTO.
 */
using Abp.Application.Services;
using Abp.Domain.Repositories;
using Abp.UI;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Abp.Application.Services.Dto;
using DALREREL.TORNEVEL.SI.Domain.Entities;
using DALREREL.TORNEVEL.SI.Application.Dtos;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using DALREREL.TORNEVEL.Pub.Domain.Service;
using static DALREREL.TORNEVEL.BaseArchives.ModelCode;
using DALREREL.TORNEVEL.Contract.Domain.Entities;
using DALREREL.TORNEVEL.TM.Domain.Entities;
using DALREREL.TORNEVEL.Pub.Domain.Entities;
using Abp.Domain.Uow;
using Abp.Authorization;
using Abp.Auditing;
using DALREREL.TORNEVEL.Core.Application;
using Abp.Notifications;
using DALREREL.TORNEVEL.Notifications;

namespace DALREREL.TORNEVEL.SI.Application.Services
{

    /// <summary>
    /// 化验主表(化验通知单) 应用层服务的接口实现方法
    ///</summary>
    [AbpAuthorize]
    public class AssayMainAppService : AsyncCrudAppService<AssayMain, AssayMainDto, Guid, AssayInputDto>, IAssayMainAppService
    {
        /// <summary>
        /// Public settable service, filled by the framework's property injection rather than
        /// through the constructor.
        /// </summary>
        public BillNumberManage billNumberManage { get; set; }

        public AttachmentManage attachmentManage { get; set; }
        public UserService _userService { get; set; }
        public NotificationService _notificationService { get; set; }


		/// <summary>
		/// The contract repository supplies the supplier and demander details copied onto subs in
		/// mode 3; the sub and range repositories serve batch counting and the read methods.
		/// </summary>
		private readonly IRepository<ContractMain, Guid> _contractMainRespository;
        private readonly IRepository<AssaySub, Guid> _assaySubRespository;
        private readonly IRepository<AssayRange, Guid> _assayRangeRespository;
        private readonly IRepository<ContractSub, Guid> _contractSubRespository;
        private readonly IRepository<HandoverNodesTransData, Guid> _handoverTransDataRespository;
        private readonly IRepository<Handover, Guid> _handoverRespository;

        /// <summary>
        ///构造函数
        ///</summary>
        public AssayMainAppService(
            IRepository<AssayMain, Guid> respository,
			IRepository<ContractMain, Guid> contractMainRespository,
            IRepository<AssaySub, Guid> assaySubRespository,
            IRepository<AssayRange, Guid> assayRangeRespository,
            IRepository<ContractSub, Guid> contractSubRespository,
            IRepository<HandoverNodesTransData, Guid> handoverTransDataRespository,
            IRepository<Handover, Guid> handoverRespository
            )
            : base(respository)
        {
			_contractMainRespository = contractMainRespository;
            _assaySubRespository = assaySubRespository;
            _assayRangeRespository = assayRangeRespository;
            _contractSubRespository = contractSubRespository;
            _handoverTransDataRespository = handoverTransDataRespository;
            _handoverRespository = handoverRespository;
        }

        /// <summary>
        /// 新增化验主表(化验通知单),重写
        /// </summary>
        public override async Task<AssayMainDto> CreateAsync(AssayMainDto input)
        {
            var entity = MapToEntity(input);
            // Falls back to an empty string when the current user has no org info, so the field is
            // never null.
            entity.CreationOrgName = _userService.OrgInfo != null ? _userService.OrgInfo.OrgName :"";
            using (var unitOfWork = UnitOfWorkManager.Begin())
            {
                // The loop below edits the subs of the entity returned here, so those edits are
                // written when the unit of work completes.
                entity = await Repository.InsertOrUpdateAsync(entity);

				// Batch numbers start at 1 and rise by one per sub in list order; three subs get
				// 1, 2 and 3.
				var batchNo = 1;
				// The contract is read without tracking because its values are only copied onto
				// the subs.
				var contractModel = _contractMainRespository.GetAll().AsNoTracking().Where(x=>x.Id==input.ConId).FirstOrDefault();

                foreach (var sub in entity.AssaySubs)
                {
					if(input.AssayMode == 3)
					{
						// Picks the counterpart side: if the sub's entrusting org is the contract
						// supplier, the demander's id, name, contact and phone are copied;
						// otherwise the supplier's are.
						if(contractModel.SuppDeptId == sub.EntrustOrgId)//卖方
						{
							sub.EntrustOrgId2 = contractModel.DemanderDeptId;//委托对方单位
							sub.EntrustCustomerName2 = contractModel.DemanderDeptName;
							sub.EntrustOrgContactName2 = contractModel.DemanderHeadName;
							sub.EntrustOrgContactTel2 = contractModel.DemanderTelphone;
						}
						else
						{
							sub.EntrustOrgId2 = contractModel.SuppDeptId;//委托对方单位
							sub.EntrustCustomerName2 = contractModel.SuppDeptName;
							sub.EntrustOrgContactName2 = contractModel.SuppHeadName;
							sub.EntrustOrgContactTel2 = contractModel.SuppTelphone;
						}

                        // Only a sub in the 一级质量化验确认 state is moved on to 二级质量化验确认; subs in any
                        // other state keep theirs.
                        if (sub.State == (short)EnumState.一级质量化验确认)
                        {
                            sub.State = (short)EnumState.二级质量化验确认;
                        }
					}

					sub.BatchNo = batchNo;
                // Every sub draws a fresh number from the "AssayNo" sequence, so subs in one call
                // never share a number.
                sub.AssayNo = billNumberManage.GetNewBillNumber("AssayNo", true);
					sub.EntrustDatetime = DateTime.Now;
                    sub.CreationOrgName = _userService.OrgInfo != null ? _userService.OrgInfo.OrgName : "";
                    // The null-conditional check treats a null AttFiles list as having no files.
                    // Mapped attachments are stored under the "SI_AssaySub" key and the sub's Id,
                    // which exists by now because the insert above has run.
                    if (sub.AttFiles?.Count > 0)
                    {
                        var file = ObjectMapper.Map<List<Attachments>>(sub.AttFiles);
                        attachmentManage.BatchInsert(file, "SI_AssaySub", sub.Id.ToString());
                    }

					batchNo ++;
                }

                //发送通知
                var notify = new NotifyData
                {
                    MsgCode = "0402",
                    SendUserId = AbpSession.UserId.Value,
                    UserName = _userService.UserName
                };
                // notifyData refers to the same object as notify, so the properties added below
                // also land on notify.
                var notifyData = notify;
                notifyData.Properties.Add("id", entity.Id);
                // subId is added only when at least one sub exists. The state property is always
                // second-level confirmation, whatever state each sub ended in.
                if (entity.AssaySubs.Count > 0)
                    notifyData.Properties.Add("subId", entity.AssaySubs[0].Id);
                notifyData.Properties.Add("state", (int)EnumState.二级质量化验确认);
                notifyData.Properties.Add("listUrl", "/contract/prochangecon");
                notifyData.Title = "化验通知";
                notifyData.Content = string.Format("【{0}】物流计划创建化验单,请及时查收！", entity.PlanCode);
                // Recipients come from _userService.GetSendUsersId; the message is sent inside the
                // unit of work, before it completes.
                await _notificationService.SendMessageAsync(notifyData, _userService.GetSendUsersId());

                unitOfWork.Complete();
                CurrentUnitOfWork.SaveChanges();
            }

            // The returned DTO reflects the sub fields set in the loop.
            return MapToEntityDto(entity);
        }

        /// <summary>
        /// 更新化验主表(化验通知单)
        /// </summary>
        public async Task<AssayMainDto> Add(AssayMainDto input)
        {
            // Updates an existing main record and renumbers the subs it carries; unlike
            // CreateAsync, it sends no notification.
            var entity = MapToEntity(input);

            using (var unitOfWork = UnitOfWorkManager.Begin())
            {
                entity = await Repository.UpdateAsync(entity);

				//批次号处理
			    var batchNo = await _assaySubRespository.CountAsync(x => x.AssayMain.Id == input.Id);

				var contractModel = _contractMainRespository.GetAll().AsNoTracking().Where(x=>x.Id==input.ConId).FirstOrDefault();

                foreach (var sub in entity.AssaySubs)
                {
					if(input.AssayMode == 3)
					{
						if(contractModel.SuppDeptId == sub.EntrustOrgId)//卖方
						{
							sub.EntrustOrgId2 = contractModel.DemanderDeptId;//委托对方单位
							sub.EntrustCustomerName2 = contractModel.DemanderDeptName;
							sub.EntrustOrgContactName2 = contractModel.DemanderHeadName;
							sub.EntrustOrgContactTel2 = contractModel.DemanderTelphone;
						}
						else
						{
							sub.EntrustOrgId2 = contractModel.SuppDeptId;//委托对方单位
							sub.EntrustCustomerName2 = contractModel.SuppDeptName;
							sub.EntrustOrgContactName2 = contractModel.SuppHeadName;
							sub.EntrustOrgContactTel2 = contractModel.SuppTelphone;
						}

                        if (sub.State == (short)EnumState.一级质量化验确认)
                        {
                            sub.State = (short)EnumState.二级质量化验确认;
                        }
					}

					// Pre-increment continues after the stored count: with 2 subs stored, the loop
					// assigns 3, then 4, and so on.
					sub.BatchNo = ++batchNo;
                sub.AssayNo = billNumberManage.GetNewBillNumber("AssayNo", true);
					sub.EntrustDatetime = DateTime.Now;
                    sub.CreationOrgName = _userService.OrgInfo != null ? _userService.OrgInfo.OrgName : "";
                    if (sub.AttFiles?.Count > 0)
                    {
                        var file = ObjectMapper.Map<List<Attachments>>(sub.AttFiles);
                        attachmentManage.BatchInsert(file, "SI_AssaySub", sub.Id.ToString());
                    }
                }

                unitOfWork.Complete();
            }

            return MapToEntityDto(entity);
        }

        /// <summary>
        /// 复核模块(获取完整化验单)
        /// </summary>
        [DisableAuditing]
        public async Task<object> GetSecTestModel(EntityDto<Guid> input)
        {
            // The main record is loaded untracked, so the range assignment below changes only the
            // returned object and not the database.
            var entity = await Repository.GetAll().Where(x => x.Id == input.Id).AsNoTracking().FirstOrDefaultAsync();

            // Ranges for this main record are loaded with both transport-data navigations eagerly
            // included, so the mapped DTO carries them.
            var ranges = _assayRangeRespository.GetAllIncluding(x => x.PlanNodesTransData, x => x.HandoverNodesTransData)
                .AsNoTracking().Where(x => x.AssayMainId == input.Id).ToList();

            entity.AssayRanges = ranges;
            return MapToEntityDto(entity);
        }

        /// <summary>
        /// 获取完整化验单
        /// </summary>
        [DisableAuditing]
        public AssayMainDto GetModel(EntityDto<Guid> input)
        {
            // Synchronous version of GetSecTestModel that returns the typed DTO rather than
            // object.
            var entity = Repository.GetAll().AsNoTracking()
                .Where(x => x.Id == input.Id).FirstOrDefault();

            var ranges = _assayRangeRespository
                .GetAllIncluding(x => x.PlanNodesTransData, x => x.HandoverNodesTransData)
                .AsNoTracking()
                .Where(x => x.AssayMainId == input.Id).ToList();
            entity.AssayRanges = ranges;

            return MapToEntityDto(entity);
        }
    }
}
