/*
 * Manages payment-apply records: filtered listing by organisation, create and update with their
 * invoice rows, transaction rows and attachments, a detail read that records the first view, and
 * an audit step. Create and Update both store a requested state 1 as 2 when the contract check for
 * the current organisation fails. They notify only when state 1 remains. Attachments and check
 * opinions are keyed by the table name "AC_PaymentApply" plus the record id. GetMsgCode builds the
 * notification payload from the state, which is shared by Create, Update and AuditPaymentApply.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Abp.Application.Services;
using Abp.Application.Services.Dto;
using Abp.Auditing;
using Abp.Authorization;
using Abp.Domain.Repositories;
using Abp.EntityFrameworkCore.Repositories;
using Microsoft.EntityFrameworkCore;
using DALREREL.TORNEVEL.AC.Application.Dtos;
using DALREREL.TORNEVEL.AC.Domain.Entities;
using DALREREL.TORNEVEL.AC.Domain.Service;
using DALREREL.TORNEVEL.Contract.Domain.Service;
using DALREREL.TORNEVEL.Core.Application;
using DALREREL.TORNEVEL.Core.DbConfig;
using DALREREL.TORNEVEL.Core.Extension;
using DALREREL.TORNEVEL.Pub.Domain.Entities;
using DALREREL.TORNEVEL.Pub.Domain.Service;
using Abp.Linq.Extensions;

namespace DALREREL.TORNEVEL.AC.Application.Services
{
    /// <summary>
    /// With no permission names, the attribute only requires a logged-in user for every method.
    /// </summary>
    [AbpAuthorize]
    public class PaymentApplyAppService : CrudAppService<PaymentApply, PaymentApplyDto, Guid, ACQueryDto>, IPaymentApplyAppService
    {
        /// <summary>
        /// Child repositories are queried by PaymentApplyId rather than through navigation loading.
        /// </summary>
        private readonly IRepository<PaymentInvoice, Guid> _piRespository;
        private readonly IRepository<PaymentTrans, Guid> _ptRespository;
        private readonly IRepository<Payment, Guid> _pRespository;
        /// <summary>
        /// These are property-injected; Create, Update and AuditPaymentApply read
        /// userService.OrgId.Value, so they assume the session has an organisation.
        /// </summary>
        public UserService userService { get; set; }
        public ACManage acManage { get; set; }
        public AbpSessionExtension AbpSession { get; set; }
        public BillNumberManage billNumberManage { get; set; }
        public AttachmentManage _attachmentManage { get; set; }
        public ConConfirmedValidation contractValidation { get; set; }

        public PaymentApplyAppService(IRepository<PaymentApply, Guid> respository,
            IRepository<PaymentInvoice, Guid> piRespository,
            IRepository<PaymentTrans, Guid> ptRespository,
            IRepository<Payment, Guid> pRespository)
            : base(respository)
        {
            _piRespository = piRespository;
            _ptRespository = ptRespository;
            _pRespository = pRespository;
        }

        /// <summary>
        /// 列表查询条件（Flag 1:供方单据 2:需方单据，对方单据不含草稿）
        /// </summary>
        protected override IQueryable<PaymentApply> CreateFilteredQuery(ACQueryDto input)
        {
            // If Flag is neither 1 nor 2, no organisation filter is applied. EndDate is compared
            // against the next day with "<", so an EndDate of day D keeps records dated any time
            // on D.
            return Repository.GetAll().Include(x => x.Contract).ThenInclude(m => m.ContractSubs)
                .WhereIf(input.Flag == 1, x => x.SuppDeptId == userService.OrgId)
                .WhereIf(input.Flag == 2, x => x.DemanderDeptId == userService.OrgId && x.PaymentState != 0)
                .WhereIf(input.ContractId.HasValue, x => x.ContractId == input.ContractId)
                .WhereIf(!string.IsNullOrEmpty(input.ContractNo), x => x.ContractNo.Contains(input.ContractNo))
                .WhereIf(input.BillState.HasValue, x => x.PaymentState == input.BillState)
                .WhereIf(input.PaymentType.HasValue, x => x.PaymentType == input.PaymentType)
                .WhereIf(input.PaymentMode.HasValue, x => x.PaymentMode == input.PaymentMode)
                .WhereIf(input.StartDate.HasValue, x => x.PaymentDate >= input.StartDate)
                .WhereIf(input.EndDate.HasValue, x => x.PaymentDate < input.EndDate.Value.AddDays(1))
                .WhereIf(input.SuppDeptId.HasValue, x => x.SuppDeptId == input.SuppDeptId)
                .WhereIf(input.DemanderDeptId.HasValue, x => x.DemanderDeptId == input.DemanderDeptId);
        }

        public override PaymentApplyDto Create(PaymentApplyDto input)
        {
            var entity = ObjectMapper.Map<PaymentApply>(input);
            // The bill number is assigned before insert so the stored row carries it.
            entity.PaymentApplyCode = billNumberManage.GetNewBillNumber("SKSQ", true);
            // A requested state 1 is kept only if the contract passes validation for this
            // organisation; otherwise it is saved as 2. The validation call runs on every create,
            // whatever the state.
            if (!contractValidation.IsValidConfirmed(entity.ContractId, userService.OrgId.Value, "AC") && entity.PaymentState == 1) entity.PaymentState = 2;
            // Attachments are written after the insert because they are keyed by entity.Id.
            entity = Repository.Insert(entity);
            _attachmentManage.BatchInsert(ObjectMapper.Map<List<Attachments>>(input.Attachmentss), "AC_PaymentApply", entity.Id.ToString());
            // Only a record still at state 1 notifies; GetMsgCode then yields the "0511" group
            // with flag "2".
            if (entity.PaymentState == 1)
                acManage.SendNotification(entity.Id, GetMsgCode(entity.Id, entity.PaymentState),entity.PaymentState, entity.DemanderDeptId, entity.SuppDeptId);
            return ObjectMapper.Map<PaymentApplyDto>(entity);
        }

        [DisableAuditing]
        public async Task<PaymentApplyDto> GetEntity(EntityDto<Guid> input, string isSee)
        {
            // The record is loaded with its contract and sub-items, then invoices and transactions
            // are attached from separate queries.
            var entity = Repository.GetAll().Include(x=>x.Contract).ThenInclude(m=>m.ContractSubs).Where(x => x.Id == input.Id).FirstOrDefault();
            entity.PaymentInvoices = _piRespository.GetAllIncluding(x => x.Invoice).Where(x => x.PaymentApplyId == input.Id).ToList();
            var pt = _ptRespository.GetAllIncluding(x=>x.TransData).Where(x => x.PaymentApplyId == input.Id).ToList();
            entity.PaymentTrans = pt;
            var dto = ObjectMapper.Map<PaymentApplyDto>(entity);
            // The first view is stamped only when isSee is "Y", no viewer is recorded yet, and the
            // caller's organisation is the demander. The DTO was mapped before this, so it does
            // not show the new stamp.
            if (isSee == "Y"&& !entity.SeeUserId.HasValue && entity.DemanderDeptId == userService.OrgId)
            {
                entity.SeeUserId = userService.UserId;
                entity.SeeTime = DateTime.Now;
                await Repository.UpdateAsync(entity);
            }
            // The check opinion and attachments are filled into the DTO after mapping, since the
            // entity does not carry them.
            dto.CheckOpinion = acManage.GetChekOpinion("AC_PaymentApply", entity.Id);
            dto.Attachmentss = ObjectMapper.Map<List<DALREREL.TORNEVEL.Pub.Application.Dtos.AttachmentsDto>>(_attachmentManage.GetList("AC_PaymentApply", entity.Id.ToString()));
            return dto;
        }

        public override PaymentApplyDto Update(PaymentApplyDto input)
        {
            // Existing child rows are loaded before mapping so UpdateState can compare them with
            // the ids the input still lists.
            var m = Repository.Get(input.Id);
            m.PaymentInvoices = _piRespository.GetAll().Where(x => x.PaymentApplyId == input.Id).ToList();
            m.PaymentTrans = _ptRespository.GetAll().Where(x => x.PaymentApplyId == input.Id).ToList();
            ObjectMapper.Map(input, m);
            if (!contractValidation.IsValidConfirmed(m.ContractId, userService.OrgId.Value, "AC") && m.PaymentState == 1) m.PaymentState = 2;
            // Clearing the view stamp lets GetEntity record the demander's next view again.
            m.SeeTime = null;
            m.SeeUserId = null;
            _piRespository.UpdateState(input.PaymentInvoices.Select(x=>x.Id).ToList(), m.PaymentInvoices);
            _ptRespository.UpdateState(input.PaymentTrans.Select(x => x.Id).ToList(), m.PaymentTrans);
            // Marking the whole entity Modified makes SaveChanges write every column, not just the
            // ones detected as changed.
            Repository.GetDbContext().Entry(m).State = Microsoft.EntityFrameworkCore.EntityState.Modified;
            // A null or empty attachment list deletes all attachments stored for this record.
            if(input.Attachmentss != null && input.Attachmentss.Count > 0) _attachmentManage.BatchUpdate(ObjectMapper.Map<List<Attachments>>(input.Attachmentss), "AC_PaymentApply", m.Id.ToString());
            else _attachmentManage.BatchDelete("AC_PaymentApply", m.Id.ToString());
            if (m.PaymentState == 1)
                acManage.SendNotification(m.Id, GetMsgCode(m.Id, m.PaymentState),m.PaymentState, m.DemanderDeptId, m.SuppDeptId);
            // Changes are flushed here, before the result is mapped and returned.
            CurrentUnitOfWork.SaveChanges();
            return ObjectMapper.Map<PaymentApplyDto>(m);
        }

        [DisableAuditing]
        private Dictionary<string, object> GetMsgCode(Guid id, int state)
        {
            // The payload always has "id". States 2 and 3 share one group and differ only in
            // msgCode; for example, state 3 gives "0509", flag "1" and "/ac/paymentApply1". States
            // 0 and 1 share the other group. Any other state gets only "id".
            Dictionary<string, object> keys = new Dictionary<string, object>();
            keys.Add("id", id);
            switch (state)
            {
                case 2:
                case 3:
                    keys.Add("msgCode", state == 3 ? "0509" : "0510");
                    keys.Add("title", "收款申请");
                    keys.Add("flag", "1");
                    keys.Add("listUrl", "/ac/paymentApply1");
                    break;

                case 0:
                case 1:
                    keys.Add("msgCode", "0511");
                    keys.Add("title", "待付提醒");
                    keys.Add("flag", "2");
                    keys.Add("listUrl", "/ac/paymentApply2");
                    break;
            }
            return keys;
        }

        public async Task AuditPaymentApply(PaymentApplyDto input)
        {
            var entity = Repository.Get(input.Id);
            // The incoming state is a string parsed to int; an audit record with the opinion is
            // added only for "2" or "3".
            entity.PaymentState = int.Parse(input.PaymentState);
            if (input.PaymentState == "2" || input.PaymentState == "3")
                acManage.Add("AC_PaymentApply", input.PaymentState, input.Id,input.CheckOpinion);
            // Here a notification is sent only when the contract validates, for whatever state was
            // set.
            if (contractValidation.IsValidConfirmed(entity.ContractId, userService.OrgId.Value, "AC"))
                acManage.SendNotification(entity.Id, GetMsgCode(entity.Id, entity.PaymentState), entity.PaymentState, entity.DemanderDeptId, entity.SuppDeptId);
            await CurrentUnitOfWork.SaveChangesAsync();
        }
    }
}
