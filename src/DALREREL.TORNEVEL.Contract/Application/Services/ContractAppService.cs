/*
 * Serves contracts through ABP's CRUD application service: each contract has party organisations,
 * confirmation settings and sub lines (product, quantities, prices), with product standards and
 * attachments hung off them. Writes go through the EF Core repositories and are saved in the
 * ambient unit of work. Some reads use raw SQL through the Dapper repository. ConState drives a
 * lifecycle that ChangeConState moves forward. GetChangeStateErrorMsg's texts label the states: 0
 * not submitted, 1 submitted, 2 in effect, 3 transport done, 4 terminated, 5 settled. Creation,
 * editing and state changes send reminders built by GetNotifyData, and most list queries restrict
 * rows to contracts where the user's organisation is supplier or demander.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Abp.Application.Services;
using Abp.Application.Services.Dto;
using Abp.Authorization;
using Abp.Dapper.Repositories;
using Abp.Domain.Repositories;
using Abp.EntityFrameworkCore.Repositories;
using Microsoft.AspNetCore.Mvc;

using DALREREL.TORNEVEL.Contract.Application.Dtos;
using DALREREL.TORNEVEL.Contract.Domain.Entities;

using DALREREL.TORNEVEL.Core;
using DALREREL.TORNEVEL.Core.Application;
using DALREREL.TORNEVEL.Core.Extension;
using DALREREL.TORNEVEL.Notifications;
using DALREREL.TORNEVEL.Organizations;
using DALREREL.TORNEVEL.Pub.Application.Dtos;
using DALREREL.TORNEVEL.Pub.Domain.Entities;
using DALREREL.TORNEVEL.Pub.Domain.Service;
using DALREREL.TORNEVEL.Extension;
using Microsoft.EntityFrameworkCore;
using Abp.Auditing;
using Abp.Domain.Uow;
using Abp.Linq.Extensions;

namespace DALREREL.TORNEVEL.Contract.Application.Services
{
    /// <summary>
    /// Every public method requires an authenticated caller, because the attribute sits on the
    /// class.
    /// </summary>
    [AbpAuthorize]
    public class ContractAppService : AsyncCrudAppService<ContractMain, ContractMainDto, Guid, ContractInputDto>, IContractAppService
    {
        private readonly IRepository<ContractSub, Guid> _conSubRespository;
        private readonly IRepository<OrganizationUnit, Guid> _organizationUnitRespository;
        private readonly IRepository<PubProduct, Guid> _pubProductRespository;
        private readonly IRepository<DictData, Guid> _pubDictDataRespository;
        private readonly IRepository<CustomerBank, Guid> _organizationBankRespository;
        private readonly IRepository<Warehouse, Guid> _pubWarehouseRespository;
        private readonly IRepository<Area, string> _pubAreaRespository;
        private readonly IRepository<Attachments, Guid> _pubAttRespository;
        /// <summary>
        /// Runs the hand-written SQL in GetUserContratList, CheckTMExist and CheckTMState, which
        /// read tables outside the contract entity set.
        /// </summary>
        private readonly IDapperRepository<ContractMain, Guid> _dapperRepository;
        /// <summary>
        /// Product standards belong to one sub line through ConSubId; UpdateAsync deletes them per
        /// sub line, and GetModel and GetConProductStandardList read them.
        /// </summary>
        private readonly IRepository<Con_ProductStandard, Guid> _conProductStandardRespository;

        /// <summary>
        /// These public settable properties are filled by ABP's property injection. This AbpSession
        /// uses the base class's member name, so code in this class reads the AbpSessionExtension,
        /// which supplies OrgId, DeptId, UserId, DataRange and MangerDeptIds.
        /// </summary>
        public AbpSessionExtension AbpSession { get; set; }
        public UserService _userService { get; set; }
        public NotificationService _notificationService { get; set; }
        public AttachmentManage attachmentManage { get; set; }
        public BillNumberManage billNumberManage { get; set; }
        public SettingService SettingService { get; set; }

        /// <summary>
        /// The contract repository goes to the base CRUD service and becomes Repository; the others
        /// are kept in fields for the sub-line, product, attachment and standard lookups below.
        /// </summary>
        public ContractAppService(IRepository<ContractMain, Guid> respository,
                IRepository<ContractSub, Guid> conSubRespository,
                IRepository<OrganizationUnit, Guid> organizationUnitRespository,
                IRepository<PubProduct, Guid> pubProductRespository,
                IRepository<DictData, Guid> pubDictDataRespository,
                IRepository<CustomerBank, Guid> organizationBankRespository,
                IRepository<Warehouse, Guid> pubWarehouseRespository,
                IRepository<Area, string> pubAreaRespository,
                IDapperRepository<ContractMain, Guid> dapperRepository,
                IRepository<Attachments, Guid> pubAttRespository,
                  IRepository<Con_ProductStandard, Guid> conProductStandardRespository
            ) : base(respository)
        {
            _conSubRespository = conSubRespository;
            _organizationUnitRespository = organizationUnitRespository;
            _pubProductRespository = pubProductRespository;
            _pubDictDataRespository = pubDictDataRespository;
            _organizationBankRespository = organizationBankRespository;
            _pubWarehouseRespository = pubWarehouseRespository;
            _pubAreaRespository = pubAreaRespository;
            _pubAttRespository = pubAttRespository;
            _dapperRepository = dapperRepository;
            _conProductStandardRespository = conProductStandardRespository;
        }

        /// <summary>
        ///  获取本年度的总运输量
        /// </summary>
        /// <returns></returns>
        [DisableAuditing]
        public Dictionary<string, object> GetYearContractCount()
        {
            // Uses the server's local clock, so the year boundary follows server time.
            int year = DateTime.Now.Year;
            // Keeps contracts of this year that were created by the session's organisation, with
            // state 2 or above but not 4. Sub lines are loaded so their quantities can be summed
            // in memory.
            List<ContractMain> mainList = Repository.GetAllIncluding(x => x.ContractSubs)
                    .Where(x => x.ConState >= 2 && x.ConState != 4 && x.SigningDate.Value.Year == year && x.CreateOrgId == AbpSession.OrgId).ToList();
            Dictionary<string, object> d = new Dictionary<string, object>();
            // Only the first sub line's Count of each contract is summed, so every matching
            // contract must have at least one sub line. SuppCount covers contracts where the
            // user's organisation is the supplier; DemanderCount covers those where it is the
            // demander.
            d.Add("SuppCount", mainList.Where(x => x.SuppDeptId == _userService.OrgId).Sum(x => x.ContractSubs[0].Count));
            d.Add("DemanderCount", mainList.Where(x => x.DemanderDeptId == _userService.OrgId).Sum(x => x.ContractSubs[0].Count));
            return d;
        }

        /// <summary>
        /// 新增
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public override async Task<ContractMainDto> CreateAsync(ContractMainDto input)
        {
            try
            {
                var context = Repository.GetDbContext();
                // Stamps the payment tip with the user's organisation before mapping, so the
                // inserted tip always carries the creator's OrgId; this needs _userService.OrgId
                // to have a value.
                if (input.ConPaymentTip != null)
                    input.ConPaymentTip.OrgId = _userService.OrgId.Value;

                // The entity is mapped outside the unit of work; the insert, attachments and
                // notification below all run inside it.
                var entity = MapToEntity(input);
                using (var unitOfWork = UnitOfWorkManager.Begin())
                {
                    billNumberManage.GetNewBillNumber("ConNo", true);

                    // The returned entity's Id is what the attachments are linked to, so the
                    // insert must come before BatchInsert.
                    entity = await Repository.InsertAsync(entity);

                    //附件处理
                    if (input.AttFiles?.Count > 0)
                    {
                        // Attachments are stored against the table name and the new contract's Id
                        // as a string; GetModel and GetAttList later find them by that Id string
                        // in FunctionId.
                        var attFiles = ObjectMapper.Map<List<Attachments>>(input.AttFiles);
                        attachmentManage.BatchInsert(attFiles, "Con_ContractMain", entity.Id.ToString());
                    }

                    //提交消息提醒
                    if (entity.ConState == 2)
                    {
                        // The code is picked from the session organisation's side of the contract.
                        // If it is the supplier, "0201" is chosen, which GetNotifyData turns into
                        // a sales-contract reminder with type 2; otherwise "0101" gives a
                        // purchase-contract reminder with type 1.
                        var msgCode = AbpSession.OrgId.Value == entity.SuppDeptId ? "0201" : "0101";
                        var notifyData = GetNotifyData(entity, msgCode, "commit");
                        await _notificationService.SendMessageAsync(notifyData, _userService.GetSendUsersId());
                    }

                    unitOfWork.Complete();
                    CurrentUnitOfWork.SaveChanges();
                }
                return MapToEntityDto(entity);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Checks whether optType is allowed from state: "commit" only from 0 and "confirm" only
        /// from 1. Any other optType returns true whatever the state.
        /// </summary>
        private bool CheckConState(string optType, int state)
        {
            bool result = true;
            switch (optType)
            {
                case "commit":
                    if (state != 0) { result = false; }
                    break;
                case "confirm":
                    if (state != 1) { result = false; }
                    break;
            }
            return result;
        }

        /// <summary>
        /// 编辑
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public override async Task<ContractMainDto> UpdateAsync(ContractMainDto input)
        {
            // Maps the DTO to a new, untracked entity graph; the Update call below attaches it to
            // the context.
            var pla = ObjectMapper.Map<ContractMain>(input);
            // Same OrgId stamping as in CreateAsync, so an edited tip is re-owned by the editing
            // user's organisation.
            if (pla.ConPaymentTip != null)
                pla.ConPaymentTip.OrgId = _userService.OrgId.Value;

            //附件处理
            if (input.AttFiles?.Count > 0)
            {
                // Attachments are updated only when the DTO carries some; an empty or null
                // AttFiles leaves the stored attachments as they are.
                var attFiles = ObjectMapper.Map<List<Attachments>>(input.AttFiles);
                attachmentManage.BatchUpdate(attFiles, "Con_ContractMain", input.Id.ToString());
            }
            // Clears the stored product standards of every incoming sub line before the graph is
            // saved, so the standards sent in the DTO replace the old ones and are not added
            // beside them.
            foreach (var item in pla.ContractSubs)
            {
                // Loading with StandardDeductions brings each standard's deduction rows into the
                // context together with the standard that is then deleted.
                var productStandards = _conProductStandardRespository.GetAllIncluding(x => x.StandardDeductions).Where(x => x.ConSubId == item.Id).ToList();
                foreach (var ps in productStandards)
                {
                    await _conProductStandardRespository.DeleteAsync(ps);
                }
            }

            //提交消息提醒
            if (pla.ConState == 2)
            {
                // Same supplier/demander choice of message code as in CreateAsync; the reminder is
                // sent before the changes are saved.
                var msgCode = AbpSession.OrgId.Value == pla.SuppDeptId ? "0201" : "0101";
                var notifyData = GetNotifyData(pla, msgCode, "commit");
                await _notificationService.SendMessageAsync(notifyData, _userService.GetSendUsersId());
            }

            // A tip with a non-empty Id already exists, so it is marked Modified and written as an
            // update; a tip with an empty Id is left to the graph handling of Update.
            if (pla.ConPaymentTip != null && pla.ConPaymentTip.Id != Guid.Empty)
            {
                var context = Repository.GetDbContext();
                context.Entry(pla.ConPaymentTip).State = EntityState.Modified;
            }
            base.Repository.Update(pla);
            // Any sub line the context still reports as Unchanged after Update is forced to
            // Modified, so its columns are written too.
            foreach (var item in pla.ContractSubs.Where(x => Repository.GetDbContext().Entry(x).State == EntityState.Unchanged))
                Repository.GetDbContext().Entry(item).State = EntityState.Modified;
            // Saves the deletions, the contract, the tip and the sub lines in one SaveChanges.
            CurrentUnitOfWork.SaveChanges();
            // Returns the incoming DTO, not the saved entity, so values set during saving do not
            // reach the caller.
            return input;
        }

        /// <summary>
        /// 获取当前登录人合同
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [DisableAuditing]
        public override async Task<PagedResultDto<ContractMainDto>> GetAllAsync(ContractInputDto input)
        {
            // Lists only contracts past state 1 (state 2 and above), with sub lines loaded.
            // AddQueryWhere gets the session and an empty prefix, while the other list methods
            // pass "Con".
            var query = Repository.GetAllIncluding(y => y.ContractSubs).Where(x => x.ConState > 1)
                                    .AddQueryWhere(AbpSession, prefix: "");

            // The product filter matches a contract when any of its sub lines has the text in its
            // product name or product code.
            if (!string.IsNullOrEmpty(input.ProductName))
                query = query.Where(x => x.ContractSubs.Any(y => y.ProductInfo.ProductName.Contains(input.ProductName) || y.ProductInfo.ProductCode.Contains(input.ProductName)));

            query = query.WhereIf(!string.IsNullOrEmpty(input.ConName), x => x.ConName.Contains(input.ConName));

            // The total is counted before paging, so it covers all filtered rows and not just the
            // returned page.
            var count = await query.CountAsync();
            // Sorts newest first, then PageBy applies the input's skip and page size.
            var list = await query.OrderByDescending(x => x.CreationTime).PageBy(input).ToListAsync();
            var dtoList = ObjectMapper.Map<List<ContractMainDto>>(list);
            return new PagedResultDto<ContractMainDto>(count, dtoList);
        }

        /// <summary>
        /// 获取当前登录人合同
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public object GetUserContratList(ContractInputDto input)
        {
            // Returns at most 30 rows of state-2 contracts, one row per sub line because of the
            // join, so a contract with three sub lines takes three of the 30. The inner joins drop
            // contracts missing a product or a WAOD type record, and the warehouse join keeps
            // them. Type 1 filters on the user's organisation as demander, 2 as supplier, and any
            // other value as creating organisation. DataRange 2 limits rows to the managed
            // departments, and 3 to the user's own department and own records.
            string sql = $@"select top 30 a.Id,a.ConState,ConNo,ConName,SuppCustomerId,SuppDeptId,SuppDeptName,DemanderCustomerId,DemanderDeptId,DemanderDeptName,
                d.DataCode,WAODStationId,e.WHName,WAODStationAddr,b.ProductId,c.ProductName,b.Count,a.CreationTime,SigningDate,EffectiveDate
                from Con_ContractMain a
                inner join Con_ContractSub b on a.Id=b.ConId
                inner join Pub_Product c on b.ProductId=c.Id
                inner join Pub_DictData d on a.WAODTypeId=d.Id
                left join Pub_Warehouse e on a.WAODStationId=e.Id
                where a.IsDeleted=0 and  a.ConState=2 and {(input.Type == 1 ? $" DemanderDeptId='{_userService.OrgId}'" : (input.Type == 2 ? $" SuppDeptId='{_userService.OrgId}'" : $"CreateOrgId='{_userService.OrgId}'"))} {(!string.IsNullOrEmpty(input.ConNo) ? " and ConNo like @ConNo " : "")} {(AbpSession.DataRange == 2 ? $@" and CreateDeptId in('" + string.Join("','", AbpSession.MangerDeptIds) + "')" : (AbpSession.DataRange == 3 ? $" and CreateDeptId='{AbpSession.DeptId.Value}' and a.CreatorUserId={AbpSession.UserId.Value} " : ""))} 
                order by a.CreationTime desc ";
            // The @ConNo parameter is always wrapped in % wildcards; it only affects the query
            // when the ConNo clause was added above.
            var list = _dapperRepository.Query<object>(sql, new { ConNo = "%" + input.ConNo + "%" });
            return new { data = list.ToList() };
        }

        /// <summary>
        /// 获取合同详情
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [DisableAuditing]
        public async Task<object> GetModel(EntityDto<Guid> input)
        {
            // Read without tracking, since this method only builds a response. Sub lines, payment
            // tip and WAOD type record are included for the flattened fields below.
            var entity = await Repository.GetAllIncluding(x => x.ContractSubs, x => x.ConPaymentTip, x => x.WAODTypeInfo).AsNoTracking().Where(x => x.Id == input.Id).FirstOrDefaultAsync();
            // Attachments are found by the contract Id string, the same key CreateAsync and
            // UpdateAsync pass to the attachment manager.
            var attFiles = await _pubAttRespository.GetAll().AsNoTracking().Where(x => x.FunctionId == input.Id.ToString()).ToListAsync();
            var model = MapToEntityDto(entity);
            model.AttFiles = ObjectMapper.Map<IList<AttachmentsDto>>(attFiles);

            // Only the first sub line's product is looked up. When the contract has no sub lines,
            // the captured Count > 0 is false, so the query returns null and the product fields
            // become empty strings.
            var product = _pubProductRespository.GetAll().AsNoTracking().Where(x => model.ContractSubs.Count > 0 && x.Id == model.ContractSubs[0].ProductId).FirstOrDefault();

            // Standards, with their deductions, are likewise read only for the first sub line,
            // giving an empty list when there is none.
            IList<Con_ProductStandard> productStandards = await _conProductStandardRespository.GetAllIncluding(x => x.StandardDeductions).AsNoTracking().Where(x => model.ContractSubs.Count > 0 && x.ConSubId == model.ContractSubs[0].Id).ToListAsync();
            // Flattens the contract and its first sub line into one object. Dates become
            // yyyy-MM-dd strings or null, and sub-line fields become null (ConChangesState 0,
            // ConSubId Guid.Empty) when there are no sub lines. DataProvider gives the supplier
            // department name when DataProviderId equals SuppCustomerId, otherwise the demander
            // department name, and an empty string when no provider is set.
            return new
            {
                Id = model.Id,
                ConId = model.Id,
                model.ConNo,
                model.ConName,
                model.ConState,
                AcceptanceAmt = model.AcceptanceAmt,
                model.AcceptanceAmtUpper,
                model.SpotAmt,
                model.SpotAmtUpper,
                DeliveryTime = model.DeliveryTime.HasValue ? model.DeliveryTime.Value.ToString("yyyy-MM-dd") : null,
                model.SuppCustomerId,
                model.SuppDeptConfirmed,
                model.SuppDeptId,
                model.SuppDeptName,
                model.SuppHeadId,
                SuppHeadName = entity.SuppHeadName,
                model.SuppTelphone,
                model.DemanderCustomerId,
                model.DemanderConfirmed,
                model.DataProviderId,
                model.CreatorUserId,
                model.DemanderDeptId,
                model.DemanderDeptName,
                model.DemanderHeadId,
                DemanderHeadName = entity.DemanderHeadName,
                model.DemanderTelphone,
                model.WAODTypeId,
                WAODTypeName = entity.WAODTypeInfo != null ? entity.WAODTypeInfo.DataName : "",
                model.WAODStationId,
                model.WAODStationAddr,
                model.PayConDesc,
                model.PayName,
                model.PayBankName,
                model.PayBankAccount,
                model.PayTaxNum,
                model.ReceiptName,
                model.ReceiptBankName,
                model.ReceiptBankAccount,
                model.ReceiptTaxNum,
                SigningDate = model.SigningDate.HasValue ? model.SigningDate.Value.ToString("yyyy-MM-dd") : null,
                model.SigningStation,
                EffectiveDate = model.EffectiveDate.HasValue ? model.EffectiveDate.Value.ToString("yyyy-MM-dd") : null,
                ExpiryDate = model.ExpiryDate.HasValue ? model.ExpiryDate.Value.ToString("yyyy-MM-dd") : null,
                model.ConfirmedDeptId,
                ConSubId = model.ContractSubs.Count > 0 ? model.ContractSubs[0].Id : Guid.Empty,
                OriginPlace = model.ContractSubs.Count > 0 ? model.ContractSubs[0].OriginPlace : null,
                ProductId = model.ContractSubs.Count > 0 ? model.ContractSubs[0].ProductId : (Guid?)null,
                SpotPrice = model.ContractSubs.Count > 0 ? model.ContractSubs[0].SpotPrice : (decimal?)null,
                AcceptancePrice = model.ContractSubs.Count > 0 ? model.ContractSubs[0].AcceptancePrice : (decimal?)null,
                Count = model.ContractSubs.Count > 0 ? model.ContractSubs[0].Count : (float?)null,
                CountExt = model.ContractSubs.Count > 0 ? model.ContractSubs[0].CountExt : (float?)null,
                TaxRate = model.ContractSubs.Count > 0 ? model.ContractSubs[0].TaxRate : (float?)null,
                RecipientCount = model.ContractSubs.Count > 0 ? model.ContractSubs[0].RecipientCount : (decimal?)null,
                SendCount = model.ContractSubs.Count > 0 ? model.ContractSubs[0].SendCount : (decimal?)null,
                IsCreater = model.CreatorUserId == _userService.UserId ? true : false,
                ConPaymentTip = model.ConPaymentTip,
                ConChangesState = model.ContractSubs.Count > 0 ? model.ContractSubs[0].ConChangesState : (short?)0,
                DataProvider = model.DataProviderId != null ? (model.DataProviderId == model.SuppCustomerId ? model.SuppDeptName : model.DemanderDeptName) : "",
                //通过产品Id查询产品数据
                ProductName = product == null ? "" : product.ProductName,
                ProductCode = product == null ? "" : product.ProductCode,
                ProductModel = product == null ? "" : product.ProductModel,
                AttFiles = ObjectMapper.Map<IList<AttachmentsDto>>(attFiles),
                ProductStandards = ObjectMapper.Map<IList<ConProductStandardDto>>(productStandards)
            };
        }

        /// <summary>
        ///  乙方销售  或者甲方采购确认合同
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public bool UpdateConfirmed(ConfrimedDto confrimedDto)
        {
            // Both confirmation settings are overwritten with the DTO's values; the method returns
            // true whenever no exception occurs.
            var contract = Repository.Get(confrimedDto.ConId);
            if (contract != null)
            {
                contract.DemanderConfirmed = confrimedDto.DemanderConfirmed;
                contract.SuppDeptConfirmed = confrimedDto.SuppDeptConfirmed;
            }
            Repository.Update(contract);

            return true;

        }

        /// <summary>
        /// Returns the counterparty of the user's organisation. Example: supplier A, demander B,
        /// user organisation A gives B; user organisation B gives A. When the user's organisation
        /// is neither party, the result stays Guid.Empty, not null.
        /// </summary>
        private Guid? GetConfirmedDeptId(Guid? demanderDeptId, Guid? suppDeptId)
        {
            Guid? result = new Guid();
            if (suppDeptId == _userService.OrgId)
            {
                result = demanderDeptId;
            }
            else if (demanderDeptId == _userService.OrgId)
            {
                result = suppDeptId;
            }
            return result;
        }

        /// <summary>
        /// Builds the reminder from the current session user. Properties carry the contract id, a
        /// fixed state of 1, and for the two known codes a type (1 or 2) and the list page path. An
        /// unknown msgCode leaves Title, type and listUrl unset, and an optType other than commit,
        /// stop or recovery leaves Content unset. AbpSession.UserId must have a value.
        /// </summary>
        private NotifyData GetNotifyData(ContractMain entity, string msgCode, string optType)
        {
            var notifyData = new NotifyData
            {
                MsgCode = msgCode,
                SendUserId = AbpSession.UserId.Value,
                UserName = _userService.UserName,
            };

            var properties = new Dictionary<string, object>();
            properties.Add("id", entity.Id);
            properties.Add("state", 1);
            switch (msgCode)
            {
                case "0101":
                    properties.Add("type", 1);
                    properties.Add("listUrl", "/contract/procon");
                    notifyData.Title = "采购合同消息提醒";
                    break;
                case "0201":
                    properties.Add("type", 2);
                    properties.Add("listUrl", "/contract/salescon");
                    notifyData.Title = "销售合同消息提醒";
                    break;
            }
            notifyData.Properties = properties;

            switch (optType)
            {
                case "commit":
                    notifyData.Content = "【" + entity.ConName + "】合同已提交执行,请查看详情！";
                    break;
                case "stop":
                    notifyData.Content = "【" + entity.ConName + "】合同已终止！";
                    break;
                case "recovery":
                    notifyData.Content = "【" + entity.ConName + "】合同已恢复！";
                    break;

            }
            return notifyData;
        }

        /// <summary>
        /// 修改合同状态
        /// </summary>
        /// <param name="input">合同Id</param>
        /// <param name="optType">操作方式 (commit、stop、change、recovery、complete、finish)</param>
        /// <returns></returns>
        public async Task<object> ChangeConState(EntityDto<Guid> input, string optType)
        {
            try
            {
                // Loaded without tracking and then modified; Repository.Update at the end attaches
                // this copy so the changes are saved with the method's unit of work.
                var conMain = Repository.GetAll().Where(x => x.Id == input.Id).AsNoTracking().FirstOrDefault();
                // An unknown contract Id returns failure with an empty message.
                if (conMain == null) return new { success = false, msg = "" };

                bool result = true;
                string errorMsg = string.Empty;
                switch (optType)
                {
                    // Commit moves 0 to 1 and records the counterparty as the organisation that
                    // must confirm. The contract goes straight to 2 when there is no counterparty,
                    // or when the counterparty's confirmation setting is empty or lacks "Con".
                    // Example: the user is the supplier and DemanderConfirmed is empty, so the
                    // state becomes 2; if DemanderConfirmed contains "Con", it stays 1 awaiting
                    // the demander.
                    case "commit":
                        if (conMain.ConState == 0)
                        {
                            conMain.ConState = 1;
                            conMain.ConfirmedDeptId = GetConfirmedDeptId(conMain.DemanderDeptId, conMain.SuppDeptId);
                            // The demander's setting is read when the confirming organisation is
                            // the demander, and the supplier's setting otherwise, including when
                            // the confirming organisation is Guid.Empty.
                            var confirmedData = (conMain.ConfirmedDeptId == conMain.DemanderDeptId) ? conMain.DemanderConfirmed : conMain.SuppDeptConfirmed;
                            if (conMain.ConfirmedDeptId == null || string.IsNullOrEmpty(confirmedData) || !confirmedData.Contains("Con"))
                            {
                                conMain.ConState = 2;
                            }
                        }
                        else { result = false; }
                        break;
                    // Stop is allowed only from state 2 and moves to 4; recovery is its reverse, 4
                    // back to 2.
                    case "stop":
                        if (conMain.ConState == 2) { conMain.ConState = 4; }
                        else { result = false; }
                        break;
                    // Change resets the state to 2 from any state, with no check and no reminder.
                    case "change":
                        conMain.ConState = 2;
                        break;
                    case "recovery":
                        if (conMain.ConState == 4) { conMain.ConState = 2; }
                        else { result = false; }
                        break;
                    // Complete moves 2 to 3 only when the contract has at least one plan or
                    // handover row and none of them is unfinished. Either check failing returns at
                    // once with an empty message, before any update or state error text.
                    case "complete":
                        {
                            if (conMain.ConState == 2)
                            {
                                if (CheckTMExist(conMain.Id))
                                {
                                    if (CheckTMState(conMain.Id))
                                    {
                                        conMain.ConState = 3;
                                    }
                                    else
                                    {
                                        return new { success = false, msg = "" };
                                    }
                                }
                                else
                                {
                                    return new { success = false, msg = "" };
                                }
                            }
                            else { result = false; }
                        }
                        break;
                    // Finish moves 5 to 6. An optType matching no case leaves result true, changes
                    // nothing, sends no reminder, and still calls Update.
                    case "finish":
                        {
                            if (conMain.ConState == 5) { conMain.ConState = 6; }
                            else { result = false; }
                        }
                        break;
                }

                // On success the reminder is sent before Update; on failure nothing is saved and
                // the message describes the unchanged current state.
                if (result)
                {
                    //提交的消息提醒
                    if (optType == "commit" || optType == "stop" || optType == "recovery")
                    {
                        // For commit, a reminder saying the contract was submitted for execution
                        // is sent both when the state ends at 1 and when it ends at 2.
                        var msgCode = AbpSession.OrgId.Value == conMain.SuppDeptId ? "0201" : "0101";
                        var notifyData = GetNotifyData(conMain, msgCode, optType);
                        await _notificationService.SendMessageAsync(notifyData, _userService.GetSendUsersId());
                    }
                    Repository.Update(conMain);
                }
                else
                {
                    errorMsg = GetChangeStateErrorMsg(conMain.ConState);
                }
                return new { success = result, msg = errorMsg };
            }
            catch (Exception)
            {
                // Any exception, from the notification or the SQL checks, is turned into a failure
                // result with an empty message instead of being thrown.
                return new { success = false, msg = "" };
            }
        }

        /// <summary>
        /// Sums the rows of TM_Plan and TM_Handover that reference the contract, deleted or not. It
        /// is true when the sum is above zero; a value that does not parse as an int gives false.
        /// </summary>
        private bool CheckTMExist(Guid contractId)
        {
            // The contract Guid is placed directly into the SQL text, so the quotes around it are
            // part of the query.
            var sql = $@"SELECT SUM(NotFinishCount) FROM (
                                                                    SELECT COUNT(1) AS NotFinishCount FROM TM_Plan WHERE ContractId='{contractId}'
                                                                    UNION ALL
                                                                    SELECT COUNT(1) AS NotFinishCount FROM TM_Handover WHERE ContractId='{contractId}'
                                                                    ) AS tm  ";
            int result = 0;
            var countStr = _dapperRepository.Query<string>(sql).FirstOrDefault();
            if (int.TryParse(countStr, out result))
            {
                return result > 0;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Counts unfinished work: plans not yet handover-updated with PlanState other than 2, and
        /// handovers with HandoverState other than 2, both excluding deleted rows. Example: three
        /// plans, all with PlanState 2 and no handovers, count 0, so this returns true and complete
        /// succeeds.
        /// </summary>
        private bool CheckTMState(Guid contractId)
        {
            var sql = $@"SELECT SUM(NotFinishCount) FROM (
                                                                    SELECT COUNT(1) AS NotFinishCount FROM TM_Plan WHERE ContractId='{contractId}'and IsHandoverUpdata=0 AND PlanState!=2 And IsDeleted=0
                                                                    UNION ALL
                                                                    SELECT COUNT(1) AS NotFinishCount FROM TM_Handover WHERE ContractId='{contractId}' AND HandoverState!=2 And IsDeleted=0
                                                                    ) AS tm  ";
            int result = 0;
            var countStr = _dapperRepository.Query<string>(sql).FirstOrDefault();
            if (int.TryParse(countStr, out result))
            {
                // True only when the unfinished count is zero or less; a value that does not parse
                // as an int returns false and blocks completion.
                return result <= 0;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Gives the reason a transition was refused from the current state: 0 "not submitted
        /// (withdrawn by the other party)", 1 "already submitted", 2 "already in effect", 3
        /// "transport completed", 4 "terminated", 5 "settled". Any other state, such as 6 or 7,
        /// gives an empty string.
        /// </summary>
        private string GetChangeStateErrorMsg(int state)
        {
            string result = "";
            switch (state)
            {
                case 0:
                    result = "合同未提交（对方已撤回）！"; break;
                case 1:
                    result = "合同已提交！"; break;
                case 2:
                    result = "合同已生效！"; break;
                case 3:
                    result = "合同已完成运输！"; break;
                case 4:
                    result = "合同已终止！"; break;
                case 5:
                    result = "合同已结算！"; break;
            }
            return result;
        }

        /// <summary>
        /// 判断合同编号是否存在重复
        /// </summary>
        /// <param name="conNo">合同编号</param>
        /// <returns></returns>
        public bool GetConNoIsExit(string conNo)
        {
            try
            {
                // Loads the whole contract list and compares numbers in memory with exact,
                // case-sensitive string equality.
                return Repository.GetAllList().Where(x => x.ConNo == conNo).Count() > 0;
            }
            catch (Exception)
            {
                // Any error is reported as "no duplicate".
                return false;
            }

        }

        /// <summary>
        /// Replaces the received quantity of the first sub line matching the contract and product.
        /// It returns false when no line matches, when saving fails, or when SaveChangesAsync
        /// writes no rows, which includes setting the value already stored.
        /// </summary>
        public async Task<bool> ChangeRecipientCount(string conId, string productId, decimal count)
        {
            try
            {
                // conId is lower-cased on both sides so its case does not matter; productId is
                // compared to the Guid's string form as given.
                var conSub = _conSubRespository.FirstOrDefault(x => x.ConId.ToString().ToLower() == conId.ToLower() && x.ProductId.ToString() == productId);
                if (conSub == null)
                {
                    return false;
                }
                conSub.RecipientCount = count;
                // Saves through the repository's DbContext right away instead of waiting for the
                // unit of work, so the result can tell whether a row was written.
                return (await Repository.GetDbContext().SaveChangesAsync()) > 0;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Same lookup and save as ChangeRecipientCount, but sets the sent quantity.
        /// </summary>
        public async Task<bool> ChangeSendCount(string conId, string productId, decimal count)
        {
            try
            {
                var conSub = _conSubRespository.FirstOrDefault(x => x.ConId.ToString().ToLower() == conId.ToLower() && x.ProductId.ToString() == productId);
                if (conSub == null)
                {
                    return false;
                }
                conSub.SendCount = count;
                return (await Repository.GetDbContext().SaveChangesAsync()) > 0;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Unlike the two methods above, this adds to the assay quantity, with null counted as 0.
        /// Example: 2.5 stored plus count 1.5 gives 4.0. A count of 0 changes nothing, so it
        /// returns false.
        /// </summary>
        public async Task<bool> ChangeAssayCount(string conId, string productId, decimal count)
        {
            try
            {
                var conSub = _conSubRespository.FirstOrDefault(x => x.ConId.ToString().ToLower() == conId.ToLower() && x.ProductId.ToString() == productId);
                if (conSub == null)
                {
                    return false;
                }
                conSub.AssayCount = (conSub.AssayCount ?? 0) + count;
                return (await Repository.GetDbContext().SaveChangesAsync()) > 0;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 获取附件信息
        /// </summary>
        /// <param name="conId"></param>
        /// <returns></returns>
        [DisableAuditing]
        public IList<Attachments> GetAttList(string conId)
        {
            // Returns the raw attachment entities whose FunctionId equals the given contract Id
            // string, untracked.
            var list = _pubAttRespository.GetAll().Where(x => x.FunctionId == conId).AsNoTracking().ToList();
            return list;
        }

        /// <summary>
        /// 获取合同清单信息
        /// </summary>
        /// <param name="keyWord"></param>
        /// <returns></returns>
        [DisableAuditing]
        public object GetConListDto(string keyWord)
        {
            // Keeps contracts where the user's organisation is a party, and either the user
            // created it or its state is above 1, so only the creator sees contracts in states 0
            // and 1. Sub lines and data authorities are included, and the result is unpaged.
            var query = Repository.GetAllIncluding(x => x.ContractSubs, x => x.ConDataAuthorities).AsNoTracking().Where(x => (x.DemanderDeptId == _userService.OrgId || x.SuppDeptId == _userService.OrgId) && (x.CreatorUserId == _userService.UserId || x.ConState > 1))
                .AddQueryWhere(AbpSession, prefix: "Con");
            if (!string.IsNullOrWhiteSpace(keyWord))
            {
                // The keyword matches inside either the contract number or the name.
                query = query.Where(x => x.ConNo.Contains(keyWord) || x.ConName.Contains(keyWord));
            }
            return new ListResultDto<ContractMainDto>(ObjectMapper.Map<List<ContractMainDto>>(query.OrderByDescending(x => x.CreationTime).ToList()));
        }

        /// <summary>
        /// 获取合同清单信息(采购结算弹出窗使用)
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [DisableAuditing]
        public async Task<PagedResultDto<ContractMainDto>> GetSelectionAll(ContractInputDto input)
        {
            // Unlike GetAllAsync there is no state filter here: every contract where the user's
            // organisation is a party is eligible, filtered by product text and contract number
            // and then paged.
            var query = Repository.GetAllIncluding(y => y.ContractSubs).Where(x => x.DemanderDeptId == _userService.OrgId || x.SuppDeptId == _userService.OrgId)
                .AddQueryWhere(AbpSession, prefix: "Con");

            if (!string.IsNullOrEmpty(input.ProductName))
                query = query.Where(x => x.ContractSubs.Any(y => y.ProductInfo.ProductName.Contains(input.ProductName) || y.ProductInfo.ProductCode.Contains(input.ProductName)));

            query = query.WhereIf(!string.IsNullOrEmpty(input.ConNo), x => x.ConNo.Contains(input.ConNo));

            var count = await query.CountAsync();
            var list = await query.OrderByDescending(x => x.CreationTime).PageBy(input).ToListAsync();
            var dtoList = ObjectMapper.Map<List<ContractMainDto>>(list);
            return new PagedResultDto<ContractMainDto>(count, dtoList);
        }

        /// <summary>
        /// 获取合同清单详细
        /// </summary>
        /// <param name="keyWord"></param>
        /// <param name="conId"></param>
        /// <returns></returns>
        [DisableAuditing]
        public object GetConSubListDto(string keyWord, Guid? conId)
        {
            // Lists a contract's sub lines with their product and standards, optionally narrowed
            // by product name or code.
            var query = _conSubRespository.GetAllIncluding(x => x.ProductStandards, x => x.ProductInfo).AsNoTracking()
              .Where(x => x.ConId == conId);
            if (!string.IsNullOrWhiteSpace(keyWord))
            {
                query = query.Where(x => x.ProductInfo.ProductName.Contains(keyWord) || x.ProductInfo.ProductCode.Contains(keyWord));
            }
            return new ListResultDto<ContractSubDto>(ObjectMapper.Map<List<ContractSubDto>>(query.ToList()));
        }

        /// <summary>
        /// 获取产品标准列表
        /// </summary>
        /// <param name="conSubId"></param>
        /// <returns></returns>
        [DisableAuditing]
        public object GetConProductStandardList(Guid? conSubId, string conNo)
        {
            // When no sub-line Id is given, it is resolved from the trimmed contract number as the
            // first sub line of the first matching contract. That needs a non-null conNo matching
            // a contract with at least one sub line.
            if (conSubId == null) conSubId = Repository.GetAllIncluding(x => x.ContractSubs).AsNoTracking().Where(x => x.ConNo == conNo.Trim()).ToList()[0].ContractSubs[0].Id;
            // Standards are returned ordered by RowNum, together with the resolved conSubId so the
            // caller learns which sub line was used.
            var query = _conProductStandardRespository.GetAllIncluding(x => x.Standard).AsNoTracking().Where(x => x.ConSubId == conSubId);

            return new
            {
                data = query.OrderBy(x => x.RowNum).ToList(),
                conSubId = conSubId
            };
        }

        /// <summary>
        /// 获取合同规格项列表
        /// </summary>
        /// <param name="keyWord"></param>
        /// <returns></returns>
        [DisableAuditing]
        public ListResultDto<ContractMainDto> GetConListByFlag(string keyWord, string flag, bool isSettle)
        {
            // Sub lines and their products are included so the mapped DTOs carry product data.
            // This query applies no AddQueryWhere session filter.
            var query = Repository.GetAll().Include(x => x.ContractSubs).ThenInclude(m => m.ProductInfo).AsNoTracking();
            if (!string.IsNullOrEmpty(keyWord)) query = query.Where(x => x.ConNo.Contains(keyWord) || x.ConName.Contains(keyWord));
            // flag "1" keeps contracts where the user's organisation is the supplier, "2" where it
            // is the demander; any other flag applies no party filter.
            if (flag == "1") query = query.Where(x => x.SuppDeptId == _userService.OrgId);
            else if (flag == "2") query = query.Where(x => x.DemanderDeptId == _userService.OrgId);

            // Outside settlement, states 2, 3, 5 and 7 are offered; for settlement, only state 7.
            if (!isSettle)
                query = query.Where(x => x.ConState == 3 || x.ConState == 2 || x.ConState == 5 || x.ConState == 7);
            else
            {
                query = query.Where(x => x.ConState == 7);
            }
            query = query.OrderByDescending(x => x.CreationTime);
            var entityList = query.ToList();
            return new ListResultDto<ContractMainDto>(ObjectMapper.Map<List<ContractMainDto>>(entityList));
        }

        /// <summary>
        /// 获取合同待办信息
        /// </summary>
        /// <returns></returns>
        [DisableAuditing]
        public object GetIndexCon()
        {
            // Amounts are divided by 10000 for display. Example: AcceptanceAmt totals of 250000
            // give 25.
            int convert = 10000;
            // Party and session filters first, then states 0, 1 and 4 are dropped; the counts and
            // sums below all work on this in-memory list.
            var conList = Repository.GetAllIncluding(x => x.ContractSubs).AsNoTracking().Where(x => x.DemanderDeptId == _userService.OrgId || x.SuppDeptId == _userService.OrgId)
                .AddQueryWhere(AbpSession, prefix: "Con")
                .Where(x => x.ConState != 0 && x.ConState != 1 && x.ConState != 4).ToList();

            // Contracts in states 2, 5 or 7 count as waiting for supply; contracts in state 6
            // count as waiting for demand-side changes.
            int supplyWait = conList.Where(x => x.ConState == 2 || x.ConState == 5 || x.ConState == 7).Count();

            int demandChangeWait = conList.Where(x => x.ConState == 6).Count();
            // The supply and demand figures split the list by which side the user's organisation
            // is on; the All figures cover the whole list. Counts sum every sub line's Count, and
            // _userService.OrgId must have a value.
            var result = new
            {
                SupplyWait = supplyWait,
                DemandChangeWait = demandChangeWait,
                SupplyAmt = conList.Where(x => x.SuppDeptId == _userService.OrgId.Value).Sum(x => x.AcceptanceAmt) / convert,
                DemandAmt = conList.Where(x => x.DemanderDeptId == _userService.OrgId.Value).Sum(x => x.AcceptanceAmt) / convert,
                AllAmt = conList.Sum(x => x.AcceptanceAmt) / convert,
                SupplyCount = conList.Where(x => x.SuppDeptId == _userService.OrgId.Value).Sum(x => x.ContractSubs.Sum(y => y.Count)),
                DemandCount = conList.Where(x => x.DemanderDeptId == _userService.OrgId.Value).Sum(x => x.ContractSubs.Sum(y => y.Count)),
                AllCount = conList.Sum(x => x.ContractSubs.Sum(y => y.Count))
            };
            return result;
        }

        /// <summary>
        /// 获取合同列表
        /// </summary>
        /// <param name="keyWord"></param>
        /// <returns></returns>
        [DisableAuditing]
        public ListResultDto<ContractMainDto> GetConList(string keyWord)
        {
            // The party and session filters match GetIndexCon; sub lines are not loaded here.
            var query = Repository.GetAll().AsNoTracking().Where(x => x.DemanderDeptId == _userService.OrgId || x.SuppDeptId == _userService.OrgId)
                .AddQueryWhere(AbpSession, prefix: "Con")
                .Where(x => x.ConState > -1);
            if (!string.IsNullOrEmpty(keyWord)) query = query.Where(x => x.ConNo.Contains(keyWord) || x.ConName.Contains(keyWord));
            query = query.OrderByDescending(x => x.CreationTime);
            // Together with ConState > -1 above, excluding 0 and 1 leaves contracts in state 2 or
            // higher, newest first.
            var entityList = query.Where(x => x.ConState != 0 && x.ConState != 1).ToList();
            return new ListResultDto<ContractMainDto>(ObjectMapper.Map<List<ContractMainDto>>(entityList));
        }

    }
}
