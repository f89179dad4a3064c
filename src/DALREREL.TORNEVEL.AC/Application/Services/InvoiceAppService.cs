/*
 * Provides invoice create, read, update, review and lookup operations on top of ABP repositories,
 * where each invoice has line items (InvoiceSub) and links to payments (PaymentInvoice). Create
 * and Update recompute the invoice total from its line items, keep attachments stored under the
 * key "AC_Invoice" plus the invoice id, and send a notification when the saved state is 1.
 * GetEntity loads the child rows and records the first view by the counterpart organization.
 * AuditInvoice sets a new state, stores an opinion for states 2 and 3, and may notify. GetMsgCode
 * builds the notification payload used by all three paths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Abp.Application.Services;
using Abp.Application.Services.Dto;
using Abp.Domain.Repositories;
using DALREREL.TORNEVEL.AC.Application.Dtos;
using DALREREL.TORNEVEL.AC.Domain.Entities;
using DALREREL.TORNEVEL.AC.Domain.Service;
using Abp.AutoMapper;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using System.Linq.Expressions;
using Abp.EntityFrameworkCore.Repositories;
using Abp.Authorization;
using Abp.UI;
using Abp.Runtime.Session;
using DALREREL.TORNEVEL.Core.Extension;
using DALREREL.TORNEVEL.Core.DbConfig;
using DALREREL.TORNEVEL.Pub.Domain.Service;
using DALREREL.TORNEVEL.Pub.Application.Dtos;
using DALREREL.TORNEVEL.Pub.Domain.Entities;
using DALREREL.TORNEVEL.Core.Application;
using DALREREL.TORNEVEL.Contract.Domain.Service;
using Abp.Auditing;
using Abp.Linq.Extensions;

namespace DALREREL.TORNEVEL.AC.Application.Services
{
    /// <summary>
    /// AbpAuthorize applies to every method here, so each call needs an authenticated caller.
    /// </summary>
    [AbpAuthorize]
    public class InvoiceAppService : CrudAppService<Invoice, InvoiceDto, Guid, ACQueryDto>, IInvoiceAppService
    {
        /// <summary>
        /// These public properties are filled by property injection rather than the constructor;
        /// userService supplies the caller's OrgId and UserId, which the filters, view tracking and
        /// review checks compare against.
        /// </summary>
        public AbpSessionExtension AbpSession { get; set; }
        public AttachmentManage _attachmentManage { get; set; }
        public UserService userService { get; set; }
        public ACManage acManage { get; set; }
        public BillNumberManage billNumberManage { get; set; }
        public ConConfirmedValidation contractValidation { get; set; }
        /// <summary>
        /// Child repositories used to load line items, payment links and review records, which are
        /// not loaded with the invoice itself.
        /// </summary>
        private readonly IRepository<InvoiceSub, Guid> _subRespository;
        private readonly IRepository<PaymentInvoice, Guid> _piRespository;
        private readonly IRepository<ACAuditInfo, Guid> _auditRepository;
        public InvoiceAppService(
            IRepository<Invoice, Guid> respository,
            IRepository<InvoiceSub, Guid> subRespository,
            IRepository<PaymentInvoice, Guid> piRespository,
            IRepository<ACAuditInfo, Guid> auditRepository
            )
            : base(respository)
        {
            _subRespository = subRespository;
            _piRespository = piRespository;
            _auditRepository = auditRepository;
        }
        /// <summary>
        /// 列表查询条件（Flag 1:供方单据 2:需方单据，对方单据不含草稿）
        /// </summary>
        protected override IQueryable<Invoice> CreateFilteredQuery(ACQueryDto input)
        {
            // WhereIf adds a condition only when its flag is true, so an input Flag other than 1
            // or 2 adds no organization filter. The end-date test uses less than EndDate plus one
            // day, so invoices at any time on the end day still match.
            return Repository.GetAllIncluding(x => x.Contract)
                .WhereIf(input.Flag == 1, x => x.SuppDeptId == userService.OrgId && (x.Flag == 1 || x.InvoiceState != 0))
                .WhereIf(input.Flag == 2, x => x.DemanderDeptId == userService.OrgId && (x.Flag == 2 || x.InvoiceState != 0))
                .WhereIf(input.ContractId.HasValue, x => x.ContractId == input.ContractId)
                .WhereIf(!string.IsNullOrEmpty(input.ContractNo), x => x.ContractNo.Contains(input.ContractNo))
                .WhereIf(input.BillState.HasValue, x => x.InvoiceState == input.BillState)
                .WhereIf(input.StartDate.HasValue, x => x.InvoiceDate >= input.StartDate)
                .WhereIf(input.EndDate.HasValue, x => x.InvoiceDate < input.EndDate.Value.AddDays(1))
                .WhereIf(input.SuppDeptId.HasValue, x => x.SuppDeptId == input.SuppDeptId)
                .WhereIf(input.DemanderDeptId.HasValue, x => x.DemanderDeptId == input.DemanderDeptId);
        }

        public override InvoiceDto Create(InvoiceDto input)
        {
            Invoice model = ObjectMapper.Map<Invoice>(input);
            model.InvoiceCode = billNumberManage.GetNewBillNumber("FP", true);
            // The header total is the sum of the line items; for example, lines of 100 and 250
            // give 350.
            model.InvoiceMoney = model.InvoiceSubs.Sum(x => x.InvoiceMoney);
            model = Repository.Insert(model);
            // Attachments are keyed by table name and the id returned from Insert, which is why
            // this step follows the insert.
            _attachmentManage.BatchInsert(ObjectMapper.Map<List<Attachments>>(input.Attachmentss), "AC_Invoice", model.Id.ToString());
            // Only state 1 triggers a notification here; drafts are saved without one.
            if (model.InvoiceState == 1)
                acManage.SendNotification(GetMsgCode(model.Id, model.InvoiceState, model.Flag), model.InvoiceState);
            // Flushes pending changes before the result is mapped back to a DTO.
            CurrentUnitOfWork.SaveChanges();
            return ObjectMapper.Map<InvoiceDto>(model);
        }
        [DisableAuditing]
        public async Task<InvoiceDto> GetEntity(EntityDto<Guid> input, string isSee)
        {
            var entity = Repository.GetAllIncluding(x => x.Contract).Where(x => x.Id == input.Id).FirstOrDefault();
            // Line items and payment links are loaded explicitly, and each payment link includes
            // its Payment.
            entity.InvoiceSubs = _subRespository.GetAll().Where(x => x.InvoiceId == input.Id).ToList();
            entity.PaymentInvoices = _piRespository.GetAllIncluding(x => x.Payment).Where(x => x.InvoiceId == input.Id).ToList();
            // A view is recorded only when isSee is "Y", no viewer is stored yet, and the caller's
            // organization is the counterpart: the demander for Flag 1 invoices, or the supplier
            // for Flag 2 invoices.
            if (isSee != null && isSee == "Y" && !entity.SeeUserId.HasValue)
                if (((entity.Flag == 1 && entity.DemanderDeptId == userService.OrgId) || (entity.Flag == 2 && entity.SuppDeptId == userService.OrgId)))
                {
                    entity.SeeUserId = userService.UserId;
                    // Uses local server time.
                    entity.SeeTime = System.DateTime.Now;
                    await Repository.UpdateAsync(entity);
                }
            var dto = ObjectMapper.Map<InvoiceDto>(entity);
            // Attachments and the review opinion are kept outside the entity, so they are added to
            // the DTO after mapping.
            dto.Attachmentss = ObjectMapper.Map<List<AttachmentsDto>>(_attachmentManage.GetList("AC_Invoice", entity.Id.ToString()));
            dto.CheckOpinion = acManage.GetChekOpinion("AC_Invoice", entity.Id);
            return dto;
        }
        public override InvoiceDto Update(InvoiceDto input)
        {
            var entity = Repository.Get(input.Id);
            // The current child rows are loaded so that UpdateState can receive both the ids kept
            // in the input and the rows already stored.
            entity.InvoiceSubs = _subRespository.GetAll().Where(x => x.InvoiceId == input.Id).ToList();
            entity.PaymentInvoices = _piRespository.GetAll().Where(x => x.InvoiceId == input.Id).ToList();
            ObjectMapper.Map(input, entity);
            // The total is recomputed from the submitted line items, not from the stored ones.
            entity.InvoiceMoney = input.InvoiceSubs.Sum(x => x.InvoiceMoney);
            // Clearing the viewer means the counterpart's next view with isSee "Y" is recorded
            // again.
            entity.SeeTime = null;
            entity.SeeUserId = null;
            _subRespository.UpdateState(input.InvoiceSubs.Select(x => x.Id).ToList(), entity.InvoiceSubs.ToList());
            _piRespository.UpdateState(input.PaymentInvoices.Select(x => x.Id).ToList(), entity.PaymentInvoices.ToList());
            // Marks the whole entity as modified so all mapped fields are written.
            Repository.GetDbContext().Entry(entity).State = EntityState.Modified;
            // A non-empty list goes to BatchUpdate; a null or empty list deletes every attachment
            // of this invoice.
            if (input.Attachmentss != null && input.Attachmentss.Count > 0)
                _attachmentManage.BatchUpdate(ObjectMapper.Map<List<Attachments>>(input.Attachmentss), "AC_Invoice", entity.Id.ToString());
            else
                _attachmentManage.BatchDelete("AC_Invoice", entity.Id.ToString());
            if (entity.InvoiceState == 1)
                acManage.SendNotification(GetMsgCode(entity.Id, entity.InvoiceState, entity.Flag), entity.InvoiceState);
            CurrentUnitOfWork.SaveChanges();
            return ObjectMapper.Map<InvoiceDto>(entity);
        }
        [DisableAuditing]
        private Dictionary<string, object> GetMsgCode(Guid id, int state, int flag)
        {
            // Any flag other than 1 takes the second branch. For example, flag 1 with state 3
            // gives "0502", flag 1 with any other state gives "0501", and flag 2 with state 3
            // gives "0503".
            var dic = new Dictionary<string, object>();
            dic.Add("id", id);
            if (flag == 1)
            {
                dic.Add("msgCode", state == 3 ? "0502" : "0501");
                dic.Add("title", "开票");
                dic.Add("flag", "1");
                dic.Add("isAdd", false);
                dic.Add("listUrl", "/ac/invoice1");
            }
            else
            {
                dic.Add("msgCode", state == 3 ? "0503" : "0504");
                dic.Add("title", "收票");
                dic.Add("flag", "2");
                dic.Add("isAdd", false);
                dic.Add("listUrl", "/ac/invoice2");
            }
            return dic;
        }
        public async Task AuditInvoice(InvoiceDto input)
        {
            var entity = Repository.Get(input.Id);
            // int.Parse throws if the state string is null or not numeric, and this happens before
            // anything is saved.
            entity.InvoiceState = int.Parse(input.InvoiceState);
            // A review record with the opinion is stored only for states 2 and 3.
            if (input.InvoiceState == "2" || input.InvoiceState == "3")
                acManage.Add("AC_Invoice", input.InvoiceState, input.Id, input.CheckOpinion);
            // The notification depends on IsValidConfirmed for the invoice's contract and the
            // caller's organization; OrgId.Value throws if the caller has no organization.
            if (contractValidation.IsValidConfirmed(entity.ContractId, userService.OrgId.Value, "AC"))
                acManage.SendNotification(GetMsgCode(entity.Id, entity.InvoiceState, entity.Flag), entity.InvoiceState);
            await CurrentUnitOfWork.SaveChangesAsync();
        }
        [DisableAuditing]
        public ListResultDto<InvoiceDto> GetInvoiceList(string keyWord, Guid? contractId)
        {
            // Only invoices in state 2 are listed, optionally limited to one contract, with the
            // highest invoice code first.
            var query = Repository.GetAll().Where(x => x.InvoiceState == 2);
            if (contractId.HasValue)
                query = query.Where(x => x.ContractId == contractId);
            query = query.OrderByDescending(x => x.InvoiceCode);
            return new ListResultDto<InvoiceDto>(ObjectMapper.Map<List<InvoiceDto>>(query.ToList()));
        }
        [DisableAuditing]
        public ListResultDto<ACAuditInfoDto> GetOpinionAll(Guid? tableId, string tableName)
        {
            // Only review records with BillState 3 are returned; the id and table-name filters are
            // optional, and the newest records come first.
            var query = _auditRepository.GetAll().Where(x => x.BillState == 3);
            if (tableId.HasValue)
                query = query.Where(x => x.TableId == tableId.Value);
            if (!string.IsNullOrEmpty(tableName))
                query = query.Where(x => x.TableName == tableName);
            query = query.OrderByDescending(x => x.CreationTime);
            return new ListResultDto<ACAuditInfoDto>(ObjectMapper.Map<List<ACAuditInfoDto>>(query.ToList()));
        }
    }
}
