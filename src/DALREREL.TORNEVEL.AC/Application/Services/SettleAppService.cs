/*
 * Builds settlement bills for contracts, lists and reads them per the caller's organisation, and
 * serves a contract progress summary. GetCreateInfo builds an unsaved draft: for each finished
 * assay it groups transport records by contract-change date windows and prices each group through
 * SetSettleSubModel. That method calls FormulaCalculation, which calls FCItem once per
 * contract-relevant lab report to get price and weight deductions. The group totals roll up into
 * the header, and payments and invoices then give the receivable and invoiceable figures. Create,
 * Update and AuditSettle share UpdateConState for the contract state and GetMsgCode for
 * notifications. GetConInfo reads raw SQL through Dapper, and userService must be set before any
 * call, since OrgId and UserId drive filtering and validation.
 */
using Abp.Application.Services;
using Abp.Application.Services.Dto;
using Abp.Auditing;
using Abp.Authorization;
using Abp.Domain.Repositories;
using Abp.EntityFrameworkCore.Repositories;
using Abp.Extensions;
using Abp.Runtime.Session;
using Abp.UI;
using Abp.Web.Models;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Query;
using DALREREL.TORNEVEL.AC.Application.Dtos;
using DALREREL.TORNEVEL.AC.Domain.Entities;
using DALREREL.TORNEVEL.AC.Domain.Service;
using DALREREL.TORNEVEL.Contract.Domain.Entities;
using DALREREL.TORNEVEL.Contract.Domain.Service;
using DALREREL.TORNEVEL.Core.Application;
using DALREREL.TORNEVEL.Core.DbConfig;
using DALREREL.TORNEVEL.Core.Extension;
using DALREREL.TORNEVEL.Pub.Domain.Service;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Abp.Dapper.Repositories;
using DALREREL.TORNEVEL.SI.Domain.Entities;
using Abp.Linq.Extensions;

namespace DALREREL.TORNEVEL.AC.Application.Services
{
    /// <summary>
    /// Every method needs an authenticated caller, because AbpAuthorize sits on the class with no
    /// permission names.
    /// </summary>
    [AbpAuthorize]
    public class SettleAppService : CrudAppService<Settle, SettleDto, Guid, ACQueryDto>, ISettleAppService
    {
        /// <summary>
        /// Repositories for entities related to a settlement; the Settle repository itself comes
        /// from the base class as Repository. _dapperRepository is used only by GetConInfo for raw
        /// SQL.
        /// </summary>
        private readonly IRepository<SettleSub, Guid> _subRespository;
        private readonly IRepository<ContractMain, Guid> _conRespository;
        private readonly IRepository<ConChange, Guid> _conChangeRespository;
        private readonly IRepository<Invoice, Guid> _invoiceRespository;
        private readonly IRepository<InvoiceSub, Guid> _invoiceSubRespository;
        private readonly IRepository<Payment, Guid> _paymentRespository;
        private readonly IRepository<SI.Domain.Entities.AssaySub, Guid> _assaySubRespository;
        private readonly IRepository<Con_ProductStandard, Guid> _conPSRespository;
        private readonly IDapperRepository<Settle, Guid> _dapperRepository;
        /// <summary>
        /// These public settable properties are set by property injection, not by the constructor.
        /// userService supplies the OrgId and UserId that filtering, confirmation checks and
        /// seen-tracking compare against.
        /// </summary>
        public AbpSessionExtension AbpSession { set; get; }
        public ConConfirmedValidation contractValidation { set; get; }
        public DeliveryTypeManage deliveryTypeManage { set; get; }
        public UserService userService { set; get; }
        public ACManage acManage { set; get; }
        public BillNumberManage billNumberManage { set; get; }
        /// <summary>
        /// The Settle repository goes to the CRUD base class, which exposes it as Repository for
        /// the inherited list, get and delete operations.
        /// </summary>
        public SettleAppService(IRepository<Settle, Guid> respository,
            IRepository<SettleSub, Guid> subRespository,
            IRepository<ContractMain, Guid> conRespository,
            IRepository<ConChange, Guid> conChangeRespository,
             IRepository<Invoice, Guid> invoiceRespository,
            IRepository<InvoiceSub, Guid> invoiceSubRespository,
            IRepository<Payment, Guid> paymentRespository,
            IRepository<SI.Domain.Entities.AssaySub, Guid> assaySubRespository,
            IDapperRepository<Settle, Guid> dapperRepository,
            IRepository<Con_ProductStandard, Guid> conPSRespository) : base(respository)
        {
            _subRespository = subRespository;
            _conRespository = conRespository;
            _conChangeRespository = conChangeRespository;
            _invoiceRespository = invoiceRespository;
            _invoiceSubRespository = invoiceSubRespository;
            _paymentRespository = paymentRespository;
            _assaySubRespository = assaySubRespository;
            _conPSRespository = conPSRespository;
            _dapperRepository = dapperRepository;
        }

        /// <summary>
        /// 列表查询条件（Flag 1:供方单据 2:需方单据，对方单据不含草稿）
        /// </summary>
        protected override IQueryable<Settle> CreateFilteredQuery(ACQueryDto input)
        {
            // Flag 1 lists bills where the caller's org is the supplier, Flag 2 where it is the
            // demander. The caller's own side's bills show in any state, but the other side's show
            // only when SettleState is not 0. For example, a supplier querying Flag 1 sees its own
            // Flag 1 drafts but not a Flag 2 bill still at state 0. EndDate is pushed one day
            // forward with a strict less-than, so every time on the end day itself is included.
            // Contract and ContractSubs are eagerly loaded so the DTO mapping can read them.
            return Repository.GetAll().Include(x => x.Contract).ThenInclude(m => m.ContractSubs)
                .WhereIf(input.Flag == 1, x => x.SuppDeptId == userService.OrgId && (x.Flag == 1 || x.SettleState != 0))
                .WhereIf(input.Flag == 2, x => x.DemanderDeptId == userService.OrgId && (x.Flag == 2 || x.SettleState != 0))
                .WhereIf(input.ContractId.HasValue, x => x.ContractId == input.ContractId)
                .WhereIf(!string.IsNullOrEmpty(input.ContractNo), x => x.ContractNo.Contains(input.ContractNo))
                .WhereIf(input.BillState.HasValue, x => x.SettleState == input.BillState)
                .WhereIf(input.StartDate.HasValue, x => x.SettleDate >= input.StartDate)
                .WhereIf(input.EndDate.HasValue, x => x.SettleDate < input.EndDate.Value.AddDays(1))
                .WhereIf(input.SuppDeptId.HasValue, x => x.SuppDeptId == input.SuppDeptId)
                .WhereIf(input.DemanderDeptId.HasValue, x => x.DemanderDeptId == input.DemanderDeptId);
        }

        /// <summary>
        /// Creates a settlement from the DTO and gives it a new bill number. A submitted bill
        /// (state 1) is promoted to state 2 when the contract is not confirmed for the caller's org
        /// under "AC". A bill saved at state 2 marks the contract through UpdateConState, and only
        /// a state 1 bill sends a notification.
        /// </summary>
        public override SettleDto Create(SettleDto input)
        {
            var entity = ObjectMapper.Map<Settle>(input);
            // IsValidConfirmed is checked first, so a draft (state 0) is never promoted. A state 1
            // bill on an unconfirmed contract goes straight to 2, the same value AuditSettle
            // writes on approval.
            if (!contractValidation.IsValidConfirmed(entity.ContractId, userService.OrgId.Value,"AC") && entity.SettleState == 1)
            {
                entity.SettleState = 2;
            }
            if (entity.SettleState == 2)
            {
                // The bool from UpdateConState is ignored here, so a contract already at ConState
                // 5 does not stop the bill from being saved.
                UpdateConState(input.ContractId);
            }

            // The bill code comes from billNumberManage with the "GX" prefix before the insert, so
            // the stored row always carries it.
            entity.SettleCode = billNumberManage.GetNewBillNumber("GX", true);
            entity = Repository.Insert(entity);
            // Only state 1 notifies the counterparty; a draft or an already promoted state 2 bill
            // is saved silently. The payload comes from GetMsgCode with the bill's own Flag.
            if (entity.SettleState == 1)
            {
                acManage.SendNotification(entity.Id, GetMsgCode(entity.Id, entity.SettleState, entity.Flag), entity.SettleState, entity.DemanderDeptId, entity.SuppDeptId);
            }
            // One SaveChanges writes the inserted bill and any contract state change together.
            CurrentUnitOfWork.SaveChanges();
            return MapToEntityDto(entity);
        }

        /// <summary>
        /// 信息汇总
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [DisableAuditing]
        public SettleDto GetCreateInfo(EntityDto<Guid> input,int calculationMode=1)
        {
            // Builds a settlement preview for the contract in input.Id without saving anything;
            // the caller posts it back to Create. Only the first contract sub is used, and its
            // SpotPrice and AcceptancePrice must be non-null because .Value is read.
            // calculationMode is copied onto the entity and decides the lab-report order, the dust
            // weight formula and which average price is derived first.
            Guid contractId = input.Id;
            var entity = new Settle();

            var contract = _conRespository.GetAllIncluding(p => p.ContractSubs).Where(x => x.Id == contractId).FirstOrDefault();
            decimal spotPrice = contract.ContractSubs[0].SpotPrice.Value;
            decimal acPrice = contract.ContractSubs[0].AcceptancePrice.Value;

            // TaxRate is a percentage divided as a float, so a TaxRate of 13 gives 0.13 on the
            // DTO.
            var taxRate = Convert.ToDecimal(contract.ContractSubs[0].TaxRate / 100.0f);

            entity.Contract = contract;
            entity.ContractId = contract.Id;
            entity.ContractNo = contract.ConNo;
            // ContractPrice and AcceptancePrice both take the acceptance price, so every line is
            // priced on the acceptance basis before any change adjustment.
            entity.SettleMode = 1;
            entity.CalculationMode = calculationMode;
            entity.ContractPrice = acPrice;
            entity.AcceptancePrice = acPrice;
            entity.SpotPrice = spotPrice;
            entity.ProductCount = Convert.ToDecimal(contract.ContractSubs[0].Count);
            //物流
            var assaySubs = _assaySubRespository.GetAllIncluding(x => x.AssayMain).Where(x => x.AssayMain.ConId == contractId && x.AssayMain.AssayMode == 3 && x.State == 6).Include(x => x.AssayLabReports).Include(x => x.AssayMain.AssayRanges).ThenInclude(x => x.HandoverNodesTransData).ToList();
            var settleSubs = new List<SettleSub>();
            //变更
            var conchanges = _conChangeRespository.GetAll().AsNoTracking().Where(x => x.ConSubId == contract.ContractSubs[0].Id && x.ConState == 2).ToList();
            // Without changes, each assay sub becomes one line covering all of its transport
            // records at the unadjusted ContractPrice.
            if (conchanges.Count() == 0)
            {
                foreach (var item in assaySubs)
                {
                    SettleSub setSubItem = new SettleSub();
                    setSubItem.TransDatas = item.AssayMain.AssayRanges.Select(x => x.HandoverNodesTransData).ToList();
                    SetSettleSubModel(item, contract.ContractSubs[0].Id, setSubItem, entity.CalculationMode, entity.ContractPrice);
                    settleSubs.Add(setSubItem);
                }
            }
            else
            {
                // With changes, each assay sub is split by change window. Ranges whose SendTime
                // lies between EffectiveDate and ExpiryDate, both ends inclusive, form a line
                // priced at ContractPrice plus or minus AcceptanceChangePrice, chosen by
                // AcceptanceChangeMode. For example, a price of 2000 with mode true and 50 gives
                // 2050, and with mode false gives 1950. The change fields are copied onto the line
                // so the bill records which adjustment applied.
                foreach (var item in assaySubs)
                {
                    // Collects the range ids already placed in a change window so the remainder
                    // step below leaves them out.
                    var usedAssayRangesIds = new List<Guid>();
                    foreach (var conChange in conchanges)
                    {
                        var assayRanges = item.AssayMain.AssayRanges.Where(x => x.HandoverNodesTransData.SendTime >= conChange.EffectiveDate && x.HandoverNodesTransData.SendTime <= conChange.ExpiryDate).ToList();
                        if (assayRanges.Count() > 0)
                        {
                            var ids = assayRanges.Select(x => x.Id).ToList();
                            foreach (var id in ids)
                            {
                                usedAssayRangesIds.Add(id);
                            }
                            SettleSub setSubItem = new SettleSub();
                            setSubItem.TransDatas = assayRanges.Select(x => x.HandoverNodesTransData).ToList();
                            setSubItem.SpotChangeMode = conChange.SpotChangeMode;
                            setSubItem.SpotChangePrice = conChange.SpotChangePrice;
                            setSubItem.AcceptanceChangeMode = conChange.AcceptanceChangeMode;
                            setSubItem.AcceptanceChangePrice = conChange.AcceptanceChangePrice;
                            setSubItem.EffectiveDate = conChange.EffectiveDate;
                            setSubItem.ExpiryDate = conChange.ExpiryDate;
                            SetSettleSubModel(item, contract.ContractSubs[0].Id, setSubItem, entity.CalculationMode, conChange.AcceptanceChangeMode ? entity.ContractPrice + conChange.AcceptanceChangePrice : entity.ContractPrice - conChange.AcceptanceChangePrice);
                            settleSubs.Add(setSubItem);
                        }
                    }
                    // Ranges outside every change window form one more line at the unadjusted
                    // ContractPrice; an assay sub whose ranges all fell in windows gets no such
                    // line.
                    var transDatas = item.AssayMain.AssayRanges.Where(x => usedAssayRangesIds.Contains(x.Id) == false).ToList();
                    if (transDatas.Count() > 0)
                    {
                        SettleSub setSubItem = new SettleSub();
                        setSubItem.TransDatas = transDatas.Select(x => x.HandoverNodesTransData).ToList();
                        SetSettleSubModel(item, contract.ContractSubs[0].Id, setSubItem, entity.CalculationMode, entity.ContractPrice);
                        settleSubs.Add(setSubItem);
                    }
                }
            }
            // Header quantities and money are plain sums of the lines. SettleMoney starts equal to
            // the system-computed SettleMoneySys so the user can later edit it apart from the
            // computed value.
            entity.SettleSubs = settleSubs;

            entity.SettleQuantity = settleSubs.Sum(x => x.SettleQuantity);
            entity.SettleMoneySys = settleSubs.Sum(x => x.SettleMoney);
            entity.SettleMoney = entity.SettleMoneySys;
            entity.RecipientCount = settleSubs.Sum(x => x.RecSuttle);
            entity.SendSuttle = settleSubs.Sum(x => x.SendSuttle);
            entity.CarCount = settleSubs.Sum(x => x.CarCount);
            entity.DiscountQuantity = settleSubs.Sum(x => x.DiscountQuantity);
            entity.DustQuantity = settleSubs.Sum(x => x.DustQuantity);
            entity.CokeQuantity = settleSubs.Sum(x => x.CokeQuantity);
            entity.CokeMoney = settleSubs.Sum(x => x.CokeMoney);
            entity.DustMoney = settleSubs.Sum(x => x.DustMoney);

            // Mode 1 derives the average acceptance price as money divided by quantity, then
            // scales it by SpotPrice over AcceptancePrice to get the spot price. For example,
            // 100000 over 50 gives 2000, and with spot 1800 and acceptance 2000 that gives a spot
            // price of 1800. A zero quantity gives 0 instead of dividing by zero.
            if (entity.CalculationMode == 1)
            {
                entity.SettleAcceptancePrice = entity.SettleQuantity == 0 ? 0 : entity.SettleMoneySys / entity.SettleQuantity;
                entity.SettleSpotPrice = entity.SettleAcceptancePrice * (entity.SpotPrice.Value / entity.AcceptancePrice.Value);
                entity.SettleAvgPrice = entity.SettleAcceptancePrice;
            }
            else
            {
                // Other modes derive the spot average first and scale it by AcceptancePrice over
                // SpotPrice; the average price then follows the spot figure.
                entity.SettleSpotPrice = entity.SettleQuantity == 0 ? 0 : entity.SettleMoneySys / entity.SettleQuantity;
                entity.SettleAcceptancePrice = entity.SettleSpotPrice * (entity.AcceptancePrice.Value / entity.SpotPrice.Value);
                entity.SettleAvgPrice = entity.SettleSpotPrice;
            }

            //已付款
            entity.PaidSpot = _paymentRespository.GetAll().Where(x => x.ContractId == contract.Id && x.PaymentMode == 2 && x.PaymentState == 2).Sum(x => x.PaymentMoney).Value;
            entity.PaidAcceptance = _paymentRespository.GetAll().Where(x => x.ContractId == contract.Id && x.PaymentMode == 1 && x.PaymentState == 2).Sum(x => x.PaymentMoney).Value;
            //本次应收款
            entity.CopeAcceptance = entity.SettleMoneySys - entity.PaidAcceptance - (entity.PaidSpot / spotPrice) * acPrice;
            entity.CopeSpot = 0;
            //开票金额
            entity.AcceptanceInoviceMoney = _invoiceRespository.GetAll().Where(x => x.ContractId == contract.Id && x.InvoiceState == 2).Join(_invoiceSubRespository.GetAll().Where(x => x.PaymentMode == 1), x => x.Id, y => y.InvoiceId, (x, y) => y).Sum(x => x.InvoiceMoney);
            entity.SpotInoviceMoney = _invoiceRespository.GetAll().Where(x => x.ContractId == contract.Id && x.InvoiceState == 2).Join(_invoiceSubRespository.GetAll().Where(x => x.PaymentMode == 2), x => x.Id, y => y.InvoiceId, (x, y) => y).Sum(x => x.InvoiceMoney);
            //开票数量
            entity.AcceptanceInoviceQuantity = _invoiceRespository.GetAll().Where(x => x.ContractId == contract.Id && x.InvoiceState == 2).Join(_invoiceSubRespository.GetAll().Where(x => x.PaymentMode == 1), x => x.Id, y => y.InvoiceId, (x, y) => y).Sum(x => x.Quantity);
            entity.SpotInoviceQuantity = _invoiceRespository.GetAll().Where(x => x.ContractId == contract.Id && x.InvoiceState == 2).Join(_invoiceSubRespository.GetAll().Where(x => x.PaymentMode == 2), x => x.Id, y => y.InvoiceId, (x, y) => y).Sum(x => x.Quantity);
            //本次可开票数量
            if (entity.CopeSpot + entity.PaidSpot == 0)
            {
                entity.SpotInoviceSurplusQuantity = 0;
                entity.AcceptanceInoviceSurplusQuantity = entity.SettleQuantity - entity.AcceptanceInoviceQuantity - entity.SpotInoviceQuantity;
            }
            else
            {
                entity.AcceptanceInoviceSurplusQuantity = entity.SettleAcceptancePrice == 0 ? 0 : entity.CopeAcceptance.Value / entity.SettleAcceptancePrice;
                entity.SpotInoviceSurplusQuantity = entity.SettleQuantity - entity.AcceptanceInoviceSurplusQuantity - entity.AcceptanceInoviceQuantity - entity.SpotInoviceQuantity;
            }
            // Roll-ups for display: totals across both bases and per-basis sums of invoiced plus
            // still invoiceable quantity.
            entity.SumInoviceQuantity = entity.SpotInoviceQuantity + entity.AcceptanceInoviceQuantity;

            entity.SumInoviceSurplusQuantity = entity.SpotInoviceSurplusQuantity + entity.AcceptanceInoviceSurplusQuantity;

            entity.AcceptanceSumQuantity = entity.AcceptanceInoviceSurplusQuantity + entity.AcceptanceInoviceQuantity;

            entity.SpotSumQuantity = entity.SpotInoviceQuantity + entity.SpotInoviceSurplusQuantity;

            // The acceptance total is paid plus receivable, while the spot total is only what was
            // paid, because CopeSpot is 0. The surplus invoice money is each total minus what has
            // already been invoiced.
            entity.AcceptanceSumMoney = entity.PaidAcceptance + entity.CopeAcceptance.Value;
            entity.SpotSumMoney = entity.PaidSpot;
            entity.SpotInvoiceSurplusMoney = entity.SpotSumMoney - entity.SpotInoviceMoney;
            entity.AcceptanceInvoiceSurplusMoney = entity.AcceptanceSumMoney - entity.AcceptanceInoviceMoney;
            // Party and customer fields are copied from the contract onto the DTO, not the entity,
            // and the customer ids must be non-null because .Value is read.
            var dto = MapToEntityDto(entity);
            dto.TaxRate = taxRate;
            dto.DemanderDeptId = contract.DemanderDeptId;
            dto.DemanderDeptName = contract.DemanderDeptName;
            dto.SuppDeptId = contract.SuppDeptId;
            dto.DemanderCustomerId = contract.DemanderCustomerId.Value;
            dto.SuppDeptName = contract.SuppDeptName;
            dto.DemanderCustomerId = contract.DemanderCustomerId.Value;
            dto.SuppCustomerId = contract.SuppCustomerId.Value;
            return dto;
        }

        [DisableAuditing]
        public async Task<SettleDto> GetEntity(EntityDto<Guid> input, string isSee)
        {
            // Loads the bill with its contract, then loads its lines with their assay rows in a
            // separate query so the DTO carries the full detail.
            var entity = Repository.GetAll().Include(x => x.Contract).ThenInclude(x => x.ContractSubs).Where(x => x.Id == input.Id).FirstOrDefault();
            entity.SettleSubs = _subRespository.GetAllIncluding(x => x.SettleSubAssays).Where(x => x.SettleId == input.Id).ToList();

            // With isSee "Y", the first viewer from the receiving side is recorded: the demander
            // org for a Flag 1 bill, or the supplier org for a Flag 2 bill. The SeeUserId null
            // check keeps the first viewer, and the originating side never sets it. Update clears
            // these fields, so an edited bill shows as unseen again.
            if (isSee == "Y" && entity.SeeUserId == null)
            {
                if (
                    (entity.Flag == 1 && entity.DemanderDeptId == userService.OrgId) ||
                    (entity.Flag == 2 && entity.SuppDeptId == userService.OrgId)
                    )
                {
                    entity.SeeUserId = userService.UserId;
                    entity.SeeTime = DateTime.Now;
                    await Repository.UpdateAsync(entity);
                }
            }

            var dto = MapToEntityDto(entity);
            // The audit opinion is read under "AC_Settle", the same key AuditSettle writes through
            // acManage.Add.
            dto.CheckOpinion = acManage.GetChekOpinion("AC_Settle", entity.Id);
            return dto;
        }

        [DisableAuditing]
        public SettleDto GetEntityByConId(EntityDto<Guid> input)
        {
            // Returns the first approved (state 2) settlement for the contract id in input.Id.
            // Lines and the audit opinion are loaded only when one exists, so a contract with no
            // approved bill skips both lookups.
            var entity = Repository.GetAll().Include(x => x.Contract).ThenInclude(x => x.ContractSubs).Where(x => x.ContractId == input.Id && x.SettleState == 2).FirstOrDefault();

            if (entity != null)
            {
                entity.SettleSubs = _subRespository.GetAllIncluding(x => x.SettleSubAssays).Where(x => x.SettleId == entity.Id).ToList();
            }

            var dto = MapToEntityDto(entity);
            if (entity != null)
            {
                dto.CheckOpinion = acManage.GetChekOpinion("AC_Settle", entity.Id);
            }
            return dto;
        }

        [DisableAuditing]
        public Settle GetSettle(Guid contractId)
        {
            // Returns the raw entity rather than a DTO: the first approved settlement of the
            // contract, or null when there is none. All matches are read before the first is
            // taken.
            var settles = Repository.GetAll().Where(x => x.ContractId == contractId && x.SettleState == 2).ToList();
            return settles.Count > 0 ? settles[0] : null;
        }

        public override SettleDto Update(SettleDto input)
        {
            // Lines and their assay rows are loaded onto the tracked entity before mapping, so
            // ObjectMapper writes the input onto existing child objects. The state rules then
            // match Create: promotion to 2 on an unconfirmed contract, a contract update at 2, and
            // a notification only at 1.
            var entity = GetEntityById(input.Id);

            entity.SettleSubs = _subRespository.GetAllIncluding(x => x.SettleSubAssays).Where(x => x.SettleId == input.Id).ToList();
            ObjectMapper.Map(input, entity);
            if (!contractValidation.IsValidConfirmed(entity.ContractId, userService.OrgId.Value,"AC") && entity.SettleState == 1)
            {
                entity.SettleState = 2;
            }
            if (entity.SettleState == 2)
            {
                UpdateConState(input.ContractId);
            }

            // Any edit resets the seen markers so the counterparty's next view with isSee "Y"
            // records a viewer again.
            entity.SeeTime = null;
            entity.SeeUserId = null;
            // UpdateState gets the ids of the lines still present in the input together with the
            // lines loaded from the database, so it can reconcile the stored lines against what
            // the client sent.
            _subRespository.UpdateState(input.SettleSubs.Select(x => x.Id).ToList(), entity.SettleSubs);
            // Marking the entry Modified makes the whole header row get written, not just the
            // properties the tracker saw change.
            Repository.GetDbContext().Entry(entity).State = EntityState.Modified;
            if (entity.SettleState == 1)
            {
                acManage.SendNotification(entity.Id, GetMsgCode(entity.Id, entity.SettleState, entity.Flag), entity.SettleState, entity.DemanderDeptId, entity.SuppDeptId);
            }
            CurrentUnitOfWork.SaveChanges();
            return MapToEntityDto(entity);
        }

        [DisableAuditing]
        private Dictionary<string, object> GetMsgCode(Guid id, int state, int flag)
        {
            // Builds the notification payload from the bill's Flag and state. States 0 and 1 point
            // the message at the other side's list: a Flag 1 bill gets "flag" "2", "/ac/settle2"
            // and isAdd false. States 2 and 3 point back to the bill's own list with isAdd true.
            // msgCode is picked by state within each branch, so Flag 2 at state 3 yields "0515"
            // with listUrl "/ac/settle2". Any other state leaves only "id" in the dictionary.
            Dictionary<string, object> strMsgCode = new Dictionary<string, object>();
            strMsgCode.Add("id", id);
            if (flag == 1)
            {
                switch (state)
                {
                    case 0:
                    case 1:
                        strMsgCode.Add("msgCode", "0514");
                        strMsgCode.Add("title", "采购结算");
                        strMsgCode.Add("flag", "2");
                        strMsgCode.Add("isAdd", false);
                        strMsgCode.Add("listUrl", "/ac/settle2");
                        break;
                    case 2:
                    case 3:
                        strMsgCode.Add("msgCode", state == 3 ? "0512" : "0513");
                        strMsgCode.Add("title", "销售结算");
                        strMsgCode.Add("flag", "1");
                        strMsgCode.Add("isAdd", true);
                        strMsgCode.Add("listUrl", "/ac/settle1");
                        break;
                }
            }
            else
            {
                switch (state)
                {
                    case 0:
                    case 1:
                        strMsgCode.Add("msgCode", "0513");
                        strMsgCode.Add("title", "销售结算");
                        strMsgCode.Add("flag", "1");
                        strMsgCode.Add("isAdd", false);
                        strMsgCode.Add("listUrl", "/ac/settle1");
                        break;
                    case 2:
                    case 3:
                        strMsgCode.Add("msgCode", state == 3 ? "0515" : "0514");
                        strMsgCode.Add("title", "采购结算");
                        strMsgCode.Add("flag", "2");
                        strMsgCode.Add("isAdd", true);
                        strMsgCode.Add("listUrl", "/ac/settle2");
                        break;
                }
            }
            return strMsgCode;
        }

        /// <summary>
        /// 审核结算单
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public bool AuditSettle(SettleDto input)
        {
            // Audits a bill. input.SettleState arrives as a string and is parsed, so a non-numeric
            // value throws. Approval ("2") first needs UpdateConState to succeed; if the contract
            // is already at ConState 5 it returns false with nothing saved. Both "2" and "3"
            // record the opinion under "AC_Settle". The counterparty is notified only when the
            // contract is confirmed for the caller's org.
            var entity = Repository.Get(input.Id);
            if ((input.SettleState == "2") && !UpdateConState(entity.ContractId))
            {
                return false;
            }
            entity.SettleState = int.Parse(input.SettleState);
            if (input.SettleState == "2" || input.SettleState == "3")
            {
                acManage.Add("AC_Settle", input.SettleState, input.Id, input.CheckOpinion);
            }
            if(contractValidation.IsValidConfirmed(entity.ContractId, userService.OrgId.Value,"AC"))
            {
                acManage.SendNotification(entity.Id, GetMsgCode(entity.Id, entity.SettleState, entity.Flag), entity.SettleState, entity.DemanderDeptId, entity.SuppDeptId);
            }
            CurrentUnitOfWork.SaveChanges();
            return true;
        }

        /// <summary>
        /// Moves the contract to ConState 5 and reports whether it moved, returning false when it
        /// is already there. The change is only staged through the repository and is saved by the
        /// caller's SaveChanges.
        /// </summary>
        private bool UpdateConState(Guid contractId)
        {
            var contract = _conRespository.Get(contractId);
            if(contract!=null && contract.ConState == 5)
            {
                return false;
            }
            contract.ConState = 5;
            _conRespository.Update(contract);
            return true;
        }

        [DisableAuditing]
        public SettleSub SetSettleSubModel(AssaySub assaySub, Guid conSubId, SettleSub settleSub, int calculationMode, decimal contractPrice)
        {
            // Prices one settlement line from an assay sub and the transport records already on
            // settleSub. RecSuttle is the sum of SendSuttle, and FormulaCalculation returns the
            // water deduction as DiscountQuantity and the dust weight as DustQuantity. Settle
            // quantity is RecSuttle minus water, coke quantity is that minus dust, and coke price
            // is ContractPrice minus DiscountPrice. For example, 100 t, water 2, dust 3, price
            // 2000, discount 30 and dust price 400 give 98 t settled and 95 t coke at 1970, so
            // 187150 + 1200 = 188350. CarCount is the number of transport records.
            settleSub.AssayID = assaySub.AssayMainId;
            decimal dustQuantity= 0, discountQuantity= 0,
                discountPrice = 0, dustPrice = 0;
            settleSub.RecSuttle = settleSub.TransDatas.Sum(y => y.SendSuttle);
            var assayItems = FormulaCalculation(assaySub, conSubId, settleSub.RecSuttle, contractPrice, calculationMode, ref dustQuantity, ref discountQuantity, ref discountPrice, ref dustPrice);
            settleSub.SettleSubAssays = assayItems;
            settleSub.DiscountQuantity = discountQuantity;
            settleSub.DustQuantity = dustQuantity;
            settleSub.DiscountPrice = discountPrice;
            settleSub.ContractPrice = contractPrice;
            settleSub.CokePrice = settleSub.ContractPrice - settleSub.DiscountPrice;
            settleSub.DustPrice = dustPrice;
            settleSub.SettleQuantity = settleSub.RecSuttle - settleSub.DiscountQuantity;
            settleSub.CokeQuantity = settleSub.SettleQuantity - settleSub.DustQuantity;
            settleSub.CarCount = settleSub.TransDatas.Count();
            settleSub.SubInspDatetime = assaySub.SubInspDatetime.Value;
            settleSub.CokeMoney = settleSub.CokePrice * settleSub.CokeQuantity;
            settleSub.DustMoney = settleSub.DustPrice * settleSub.DustQuantity;
            settleSub.SettleMoney = settleSub.CokeMoney + settleSub.DustMoney;
            return settleSub;
        }

        [DisableAuditing]
        public List<SettleSubAssay> FormulaCalculation(AssaySub assaySub, Guid conSubId, decimal recSuttle, decimal contractPrice, int calculationMode, ref decimal discountDustQuantity, ref decimal discountWaterQuantity, ref decimal discountPrice, ref decimal dustPrice)
        {
            // Loads the contract's product standards for the sub with their deduction tiers; this
            // query runs again for every assay sub priced.
            var conProducttandards = _conPSRespository.GetAllIncluding(x => x.StandardDeductions).Where(x => x.ConSubId == conSubId).ToList();
            int dustPriceCalculationType = 1;
            decimal deductionNum = 0;

            // Only reports flagged IsCon are priced. They are sorted by Name, descending in mode 1
            // and ascending otherwise, and this order decides whether the water deduction is
            // already accumulated when FCItem reaches the dust item, because the running
            // discountWaterQuantity is passed in as waterQuantity.
            var asayLabReports = calculationMode == 1 ? assaySub.AssayLabReports.Where(x => x.IsCon).OrderByDescending(x => x.Name).ToList() : assaySub.AssayLabReports.Where(x => x.IsCon).OrderBy(x => x.Name).ToList();
            var listSetsubAssays = new List<SettleSubAssay>();
            foreach (var asItem in asayLabReports)
            {
                // Each report is matched to its contract standard by StandardId. FCItem reads the
                // standard without a null check, so every IsCon report needs a matching standard
                // for this sub.
                Con_ProductStandard productStandard = conProducttandards.Where(x => x.StandardId == asItem.StandardId).FirstOrDefault();
                // Per-item outputs start at 0 and are added to the running totals, while
                // deductionNum and dustPriceCalculationType are shared across items, so the last
                // item that sets them wins.
                decimal discountPriceItem = 0, discountDustQuantityItem = 0, discountWaterQuantityItem = 0;
                FCItem(Convert.ToDecimal(asItem.Value), productStandard, recSuttle, calculationMode, discountWaterQuantity, ref discountDustQuantityItem, ref discountWaterQuantityItem, ref discountPriceItem, ref deductionNum, ref dustPriceCalculationType);
                discountDustQuantity = discountDustQuantity + discountDustQuantityItem;
                discountWaterQuantity = discountWaterQuantity + discountWaterQuantityItem;
                discountPrice = discountPrice + discountPriceItem;
                var subAssay = new SettleSubAssay();
                subAssay.AssayValue = Convert.ToDecimal(asItem.Value);
                subAssay.RefStandard = asItem.ConStandardVal;
                subAssay.StandardId = asItem.StandardId;
                subAssay.StandardName = asItem.Name;
                // Deduction fields on the assay row are set only when positive and keep their
                // defaults otherwise.
                if (discountPriceItem > 0)
                    subAssay.DiscountPrice = discountPriceItem;
                if ((discountDustQuantityItem + discountWaterQuantityItem) > 0)
                    subAssay.DiscountQuantity = discountDustQuantityItem + discountWaterQuantityItem;
                listSetsubAssays.Add(subAssay);
            }
            // Dust price is a percentage of the price. Type 1 takes it from the full contract
            // price and other types from the price after the total discount. For example, 2000
            // with deductionNum 20 gives 400, and with type 3 and discount 30 gives 1970 × 20 /
            // 100 = 394. When no dust tier applied, deductionNum stays 0 and so does the dust
            // price.
            dustPrice = dustPriceCalculationType == 1 ? (contractPrice * deductionNum) / 100 : ((contractPrice - discountPrice) * deductionNum) / 100;
            return listSetsubAssays;
        }

        /// <summary>
        /// 计算扣价，扣重
        /// </summary>
        /// <param name="assayValue"></param>
        /// <param name="productStandard"></param>
        /// <param name="recSuttle"></param>
        /// <param name="discountDustQuantity"></param>
        /// <param name="discountWaterQuantity"></param>
        /// <param name="discountPrice"></param>
        [DisableAuditing]
        public void FCItem(decimal assayValue, Con_ProductStandard productStandard, decimal recSuttle, int calculationMode, decimal waterQuantity, ref decimal discountDustQuantity, ref decimal discountWaterQuantity, ref decimal discountPrice, ref decimal deductionNum, ref int deductionType)
        {
            // A standard with no deduction tiers leaves every output at the caller's 0. The
            // outputs are written, not added to, so inside a tier loop a later matching tier
            // replaces an earlier one. DeductionType 2 does nothing for "≥" standards.
            if (productStandard.StandardDeductions.Count() > 0)
            {
                switch (productStandard.Symbol)
                {
                    // For a "≥" standard, a value at or above StandardNum costs nothing. Below it,
                    // tiers are walked in ascending StandardNum1 then StandardNum2 order. A
                    // missing Coefficient gives a flat DeductionNum; otherwise the gap is divided
                    // by Coefficient and multiplied by DeductionNum.
                    case "≥":
                        if (assayValue >= productStandard.StandardNum.Value)
                        {
                            discountPrice = 0;
                            discountDustQuantity = 0;
                            discountWaterQuantity = 0;
                        }
                        else
                        {
                            var deductions = productStandard.StandardDeductions.OrderBy(x => x.StandardNum1).ThenBy(x => x.StandardNum2).ToList();
                            foreach (var deduction in deductions)
                            {
                                // The first tier whose lower bound is already above the value
                                // measures the gap from that bound and ends the loop, since the
                                // value lies below every remaining tier.
                                if (deduction.StandardNum1 > assayValue)
                                {
                                    switch (deduction.DeductionType)
                                    {
                                        case 1:
                                            if (deduction.Coefficient == null)
                                            {
                                                discountPrice = deduction.DeductionNum.Value;
                                            }
                                            else
                                            {
                                                discountPrice = ((deduction.StandardNum1.Value - assayValue) / deduction.Coefficient.Value) * deduction.DeductionNum.Value;

                                            }
                                            break;
                                        case 2:
                                            break;

                                    }
                                    break;
                                }
                                else if (deduction.StandardNum2 != null && deduction.StandardNum1 <= assayValue && deduction.StandardNum2 > assayValue)
                                {

                                    switch (deduction.DeductionType)
                                    {
                                        case 1:
                                            if (deduction.Coefficient == null)
                                            {
                                                discountPrice = deduction.DeductionNum.Value;
                                            }
                                            else
                                            {
                                                discountPrice = ((productStandard.StandardNum.Value - assayValue) / deduction.Coefficient.Value) * deduction.DeductionNum.Value;
                                            }
                                            break;
                                        case 2:
                                            break;
                                    }
                                }
                            }
                        }
                        break;
                    // For a "≤" standard, a value at or below StandardNum costs nothing. Above it,
                    // tiers are walked in ascending StandardNum1 order without stopping, so the
                    // last tier that matches sets the result.
                    case "≤":
                        if (assayValue <= productStandard.StandardNum.Value)
                        {
                            discountPrice = 0;
                            discountDustQuantity = 0;
                            discountWaterQuantity = 0;
                        }
                        else
                        {
                            var deductions = productStandard.StandardDeductions.OrderBy(x => x.StandardNum1).ToList();
                            foreach (var deduction in deductions)
                            {
                                // A bounded tier holding the value, with StandardNum1 < value ≤
                                // StandardNum2, sets a price deduction measured from the
                                // standard's StandardNum.
                                if (deduction.StandardNum2 != null && assayValue > deduction.StandardNum1 && assayValue <= deduction.StandardNum2)
                                {
                                    switch (deduction.DeductionType)
                                    {
                                        case 1:
                                            if (deduction.Coefficient == null)
                                            {
                                                discountPrice = deduction.DeductionNum.Value;
                                            }
                                            else
                                            {
                                                discountPrice = ((assayValue - productStandard.StandardNum.Value) / deduction.Coefficient.Value) * deduction.DeductionNum.Value;
                                            }
                                            break;
                                        case 2:
                                            break;
                                    }
                                }
                                else if (assayValue > deduction.StandardNum1)
                                {
                                    switch (deduction.DeductionType)
                                    {
                                        case 1:
                                        case 3:
                                            if (productStandard.StandardName.Contains("焦末"))
                                            {
                                                deductionNum = deduction.DeductionNum.Value;
                                                deductionType = deduction.DeductionType;
                                            }
                                            else
                                            {
                                                if (deduction.Coefficient == null)
                                                {
                                                    discountPrice = deduction.DeductionNum.Value;
                                                }
                                                else
                                                {
                                                    discountPrice = ((assayValue - deduction.StandardNum1.Value) / deduction.Coefficient.Value) * deduction.DeductionNum.Value;
                                                }
                                            }
                                            break;
                                        case 2:
                                            // Type 2 deducts weight as the excess percentage of
                                            // the load. For "水分", a standard of 8, value 10 and
                                            // RecSuttle 100 give 2 t. For "焦末" in mode 1, the
                                            // water already deducted is removed first, so standard
                                            // 5, value 8 and water 2 give 0.03 × 98 = 2.94 t.
                                            if (productStandard.StandardName.Contains("水分"))
                                            {
                                                discountWaterQuantity = ((assayValue - productStandard.StandardNum.Value) / 100) * recSuttle;
                                            }
                                            else if (productStandard.StandardName.Contains("焦末"))
                                            {
                                                if (calculationMode == 1)
                                                {
                                                    discountDustQuantity = ((assayValue - productStandard.StandardNum.Value) / 100) * (recSuttle - waterQuantity);
                                                }
                                                else
                                                {
                                                    discountDustQuantity = ((assayValue - productStandard.StandardNum.Value) / 100) * recSuttle;
                                                }
                                            }
                                            break;
                                    }
                                }
                            }
                        }
                        break;
                }
            }
        }

        public object GetConInfo(Guid contractId)
        {
            // Builds the progress summary for one contract. contractRateZbase turns ratios into
            // percentages and caps the progress bars, while contractRateYbase divides money by
            // 10000 for the display strings. Each Dapper scalar comes back as a string, and ISNULL
            // makes empty sums "0" so the parsing below has a number to read.
            int contractRateZbase = 100, contractRateYbase = 10000;
            var sqlParams = new { contractId };
            //合同信息
            var contract = _conRespository.GetAllIncluding(x => x.ContractSubs).Where(x => x.Id == contractId).FirstOrDefault();
            //已交割数量
            var handoverCount = _dapperRepository.Query<string>("select ISNULL(sum(SendSuttle),0) from TM_HandoverNodesTransData where  HandoverId in(select Id from TM_Handover where ContractId=@contractId and HandoverState in(1,2))", sqlParams).FirstOrDefault();
            // Days left until ExpiryDate, or 0 when there is none; a negative count is shown as
            // "-" in the result.
            int contractDays = !contract.ExpiryDate.HasValue ? 0 : (contract.ExpiryDate.Value - DateTime.Now).Days;
            // Percent of the first sub's Count delivered; Convert.ToInt32 rounds to the nearest
            // whole number. For example, 30 delivered of 120 gives 25.
            int handoverRate = Convert.ToInt32((float.Parse(handoverCount) / contract.ContractSubs[0].Count) * 100);
            //发货数量统计
            string isPlanUpate = _dapperRepository.Query<string>("select count(*)  from TM_Plan where IsHandoverUpdata=1 and   ContractId=@contractId", sqlParams).FirstOrDefault();
            string sendCount = _dapperRepository.Query<string>("select ISNULL(sum(sendSuttle),0) from  TM_PlanNodesTransData where SendNodeId in (select sub.Id from TM_PlanNodes main join TM_PlanNodesSub sub on main.Id=sub.NodeId and main.NodeType=1\r\n             and main.PlanId in (select Id from TM_Plan where ContractId = @contractId and PlanState in (1, 2)))", sqlParams).FirstOrDefault();
            float sendSuttle = float.Parse(sendCount);
            if (isPlanUpate != "0")
            {
                string planSendAmount = _dapperRepository.Query<string>("select PlanSendAmount from TM_Handover where ContractId=@contractId and  PlanId not in(select Id  from TM_Plan where IsHandoverUpdata=1 and   ContractId=@contractId) and HandoverState in (1,2)", sqlParams).FirstOrDefault();
                if (!string.IsNullOrEmpty(planSendAmount))
                    sendSuttle += float.Parse(planSendAmount);
            }
            int sendRate = Convert.ToInt32((sendSuttle / contract.ContractSubs[0].Count) * 100);
            //合同付款
            string inventoryPaymentPrice = _dapperRepository.Query<string>("select ISNULL(sum(PaymentMoney),0) from AC_Payment where PaymentMode=1 and ContractId=@contractId and PaymentState=2", sqlParams).FirstOrDefault();
            string prepaidPayment = _dapperRepository.Query<string>("select ISNULL(sum(PaymentMoney),0) from AC_Payment where PaymentMode=2 and ContractId=@contractId and PaymentState=2", sqlParams).FirstOrDefault();
            decimal paidPrice = decimal.Parse(inventoryPaymentPrice) * (contract.SpotAmt.Value / contract.AcceptanceAmt.Value) + decimal.Parse(prepaidPayment);

            int pricePaymentRate = Convert.ToInt32((paidPrice / contract.SpotAmt) * contractRateZbase);
            //发票
            string inventoryInvoicePrice = _dapperRepository.Query<string>("select ISNULL(sum(InvoiceMoney),0) from AC_InvoiceSub where InvoiceId in(select Id from AC_Invoice where ContractId=@contractId and InvoiceState=2) and PaymentMode=1", sqlParams).FirstOrDefault();
            string prepaidInvoicePrice = _dapperRepository.Query<string>("select ISNULL(sum(InvoiceMoney),0) from AC_InvoiceSub where InvoiceId in(select Id from AC_Invoice where ContractId=@contractId and InvoiceState=2) and PaymentMode=2", sqlParams).FirstOrDefault();
            decimal paidInvoicePrice = decimal.Parse(inventoryInvoicePrice) * (contract.SpotAmt.Value / contract.AcceptanceAmt.Value) + decimal.Parse(prepaidInvoicePrice);
            int pricePaidRate = Convert.ToInt32((paidInvoicePrice / contract.SpotAmt) * contractRateZbase);

            //进度数据
            string sqlTrackInfo = $@"select icolor,itop,title,CONVERT(varchar(100),shijian1, 23)shijian from(
                select 'cyan' icolor, '款' itop, case PaymentType when 1 then '预收款' when 2 then '到货收款' when 3 then '见票收款' else '结算收款'  end +
                CONVERT(varchar(10), CONVERT(numeric(16, 1), SUM(PaymentMoney))) + '元' title, PaymentDate, PaymentDate shijian1 from AC_Payment where PaymentState = 2 and ContractId = @contractId
                group by PaymentDate, PaymentType
                UNION
                select 'orange', '发', '发货' + CONVERT(varchar(10), CONVERT(numeric(16, 1), sum(SendSuttle))) + '吨', CONVERT(varchar(100),SendTime,23),MAX( SendTime)  from TM_PlanNodesTransData where  SendNodeId in (select sub.Id from TM_PlanNodes main join TM_PlanNodesSub sub on main.Id=sub.NodeId and main.NodeType=1
                and main.PlanId in(select Id from TM_Plan where ContractId=@contractId and PlanState in (1,2)))
                group by  CONVERT(varchar(100),SendTime,23)
                UNION
                select 'green', '交', '交割' + CONVERT(varchar(10), CONVERT(numeric(16, 1), sum(SendSuttle))) + '吨',  CONVERT(varchar(100),SendTime,23),MAX( SendTime)  from TM_HandoverNodesTransData where  HandoverId in (select Id from TM_Handover where HandoverState in (1, 2) and   ContractId = @contractId)
                group by  CONVERT(varchar(100),SendTime,23)
                UNION
                select  'purple','票','开发票' + CONVERT(varchar(10), CONVERT(numeric(16, 1), sum(a.Quantity))) + '吨' + CONVERT(varchar(10), CONVERT(numeric(16, 1), sum(a.InvoiceMoney))) + '元' title, InvoiceDate, InvoiceDate from AC_InvoiceSub a inner join 
                        AC_Invoice b on a.InvoiceId = b.Id where InvoiceState = 2 and ContractId = @contractId
                group by InvoiceDate
                UNION
                select 'red','结','结算' + CONVERT(varchar(10), CONVERT(numeric(16, 1), SettleQuantity)) + '吨' + CONVERT(varchar(10), CONVERT(numeric(16, 1), SettleMoney)) + '元',SettleDate,SettleDate from AC_Settle
                              where ContractId = @contractId
                union
                select 'blue','始','签订合同{contract.ContractSubs[0].Count}吨','{contract.EffectiveDate}','{contract.EffectiveDate}' {(contract.ConState == 6 ? string.Format("union select 'blue', '终', '交易完成', '{0}', '{0}'", contract.LastModificationTime) : "")})t
                order by shijian1";
            // Runs the timeline query built above, one row per event with a colour, a
            // one-character label, a title and a yyyy-mm-dd time, sorted by time. Payments are
            // grouped by date and type, shipments and deliveries by send day, invoices by date,
            // and settlements are listed one per row. A start row always comes from the contract,
            // and a completion row is added only when ConState is 6.
            var datas = _dapperRepository.Query<dynamic>(sqlTrackInfo, sqlParams).ToList();
            //催缴信息
            int limitDayCount = 5;
            // Each date comes back as a string, or null when no row matches. The reminder checks
            // test IsNullOrEmpty before parsing, except the signing date, which must always parse.
            string contractSigningDate = _dapperRepository.Query<string>("select SigningDate from Con_ContractMain where Id=@contractId", sqlParams).FirstOrDefault();
            string firstPaymentDate = _dapperRepository.Query<string>("select top 1 PaymentDate from AC_Payment where ContractId=@contractId and PaymentType=1 and PaymentState=2 order by PaymentDate", sqlParams).FirstOrDefault();
            string lastHandoverDate = _dapperRepository.Query<string>("select top 1 SendTime from TM_Handover where ContractId=@contractId and HandoverState=2 order by SendTime desc", sqlParams).FirstOrDefault();
            string lastPaymentDate = _dapperRepository.Query<string>("select top 1 PaymentDate from AC_Payment where ContractId=@contractId and PaymentState=2 order by PaymentDate desc", sqlParams).FirstOrDefault();
            string lastInvoiceDate = _dapperRepository.Query<string>("select top 1 InvoiceDate from AC_Invoice where ContractId=@contractId and InvoiceState=2 order by InvoiceDate desc", sqlParams).FirstOrDefault();
            string lastSettleDate = _dapperRepository.Query<string>("select top 1 SettleDate from AC_Settle where ContractId=@contractId and SettleState=2 order by SettleDate desc", sqlParams).FirstOrDefault();
            var reminderTexts = new List<string>();
            // The caller's org picks the side. The supplier is warned about no advance payment
            // within five days of signing, delivery running ahead of payment, and an unpaid
            // balance five days after settlement. The demander is warned about the missing
            // advance, payment running ahead of delivery, and payment running ahead of invoicing.
            // An org matching neither side keeps partyFlag 1 and gets no reminders.
            int partyFlag = 1;
            if (contract.SuppDeptId == userService.OrgId)
            {
                partyFlag = 1;
                if (string.IsNullOrEmpty(firstPaymentDate) && DateTime.Parse(contractSigningDate).AddDays(limitDayCount) < DateTime.Now)
                {
                    reminderTexts.Add($"合同签订后已超过{limitDayCount}天未收到预付款,请及时敦促买方付款并录入系统；");
                }
                // Delivery must run ahead of payment, and either the last payment came more than
                // five days before the last delivery or the last delivery is itself more than five
                // days old.
                if (!string.IsNullOrEmpty(lastHandoverDate) && handoverRate > pricePaymentRate && ((!string.IsNullOrEmpty(lastPaymentDate) && DateTime.Parse(lastPaymentDate).AddDays(limitDayCount) < DateTime.Parse(lastHandoverDate)) || DateTime.Parse(lastHandoverDate).AddDays(limitDayCount) < DateTime.Now))
                {
                    reminderTexts.Add($"{DateTime.Parse(lastHandoverDate).ToString("yyyy-MM-dd")}交割后已超过{limitDayCount}天未收到货款,建议敦促买方及时付款并录入系统；");
                }
                if (!string.IsNullOrEmpty(lastSettleDate) && DateTime.Parse(lastSettleDate).AddDays(limitDayCount) < DateTime.Now && pricePaymentRate < 100)
                {
                    reminderTexts.Add($"{DateTime.Parse(lastSettleDate).ToString("yyyy-MM-dd")}完成结算后已超过{limitDayCount}天未收齐尾款,建议敦促买方及时支付尾款并录入系统；");
                }

            }
            else if (contract.DemanderDeptId == userService.OrgId)
            {
                partyFlag = 2;
                if (string.IsNullOrEmpty(firstPaymentDate) && DateTime.Parse(contractSigningDate).AddDays(limitDayCount) < DateTime.Now)
                {
                    reminderTexts.Add($"合同签订后已超过{limitDayCount}天未支付预付款,如已支付请及时录入系统；");
                }
                // Mirror of the supplier's delivery check: payment runs ahead of delivery, and the
                // last delivery trails the last payment by more than five days or the last payment
                // is more than five days old.
                if (!string.IsNullOrEmpty(lastPaymentDate) && pricePaymentRate > handoverRate && ((!string.IsNullOrEmpty(lastHandoverDate) && DateTime.Parse(lastHandoverDate).AddDays(limitDayCount) < DateTime.Parse(lastPaymentDate)) || DateTime.Parse(lastPaymentDate).AddDays(limitDayCount) < DateTime.Now))
                {
                    reminderTexts.Add($"{DateTime.Parse(lastPaymentDate).ToString("yyyy-MM-dd")}付款后已超过{limitDayCount}天未交割收货,建议联系卖方更新物流进度；");
                }
                // Same pattern for invoices: the paid rate must be above the invoiced rate, with
                // the last invoice more than five days before the last payment or the last payment
                // more than five days old.
                if (!string.IsNullOrEmpty(lastPaymentDate) && pricePaymentRate > pricePaidRate && ((!string.IsNullOrEmpty(lastInvoiceDate) && DateTime.Parse(lastInvoiceDate).AddDays(limitDayCount) < DateTime.Parse(lastPaymentDate)) || DateTime.Parse(lastPaymentDate).AddDays(limitDayCount) < DateTime.Now))
                {
                    reminderTexts.Add($"{DateTime.Parse(lastPaymentDate).ToString("yyyy-MM-dd")}付款后已超过{limitDayCount}天未收到发票,建议敦促卖方开票并录入系统；");
                }
            }
            //助手详情
            var caiqing = new { rate = pricePaymentRate > contractRateZbase ? contractRateZbase : pricePaymentRate, txt = string.Format("{0:N1}万元 {1}%", paidPrice / contractRateYbase, pricePaymentRate), zong = string.Format("{0:N1}万元", contract.SpotAmt / contractRateYbase) };
            // Each progress item caps its bar rate at 100 while its text keeps the uncapped
            // percentage, so overpayment or overdelivery still shows in the text.
            var jiaohuo = new { rate = handoverRate > contractRateZbase ? contractRateZbase : handoverRate, txt = string.Format("{0:N1}吨 {1}%", handoverCount, handoverRate), zong = string.Format("{0:N1}吨", contract.ContractSubs[0].Count) };
            var kaipiao = new { rate = pricePaidRate > contractRateZbase ? contractRateZbase : pricePaidRate, txt = string.Format("{0:N1}万元 {1}%", paidInvoicePrice / contractRateYbase, pricePaidRate), zong = string.Format("{0:N1}万元", contract.SpotAmt / contractRateYbase) };
            var faqing = new { rate = sendRate > contractRateZbase ? contractRateZbase : sendRate, txt = string.Format("{0:N1}吨 {1}%", sendSuttle, sendRate), zong = string.Format("{0:N1}吨", contract.ContractSubs[0].Count) };
            // contractPrice and contractRate carry the delivered quantity and its percentage, and
            // remainCount is the contract quantity minus the delivered quantity.
            var result = new
            {
                partyFlag,
                conNo = contract.ConNo,
                effectiveDate = contract.EffectiveDate.Value.ToString("yyyy-MM-dd"),
                expiryDate = contract.ExpiryDate.HasValue ? contract.ExpiryDate.Value.ToString("yyyy-MM-dd") : "",
                contractDays = contractDays < 0 ? "-" : contractDays.ToString(),
                contractCount = contract.ContractSubs[0].Count,
                contractPrice = handoverCount,
                contractRate = handoverRate,
                remainCount = contract.ContractSubs[0].Count - float.Parse(handoverCount),
                trackList = datas,
                reminders = reminderTexts,
                faqing,
                jiaohuo,
                caiqing,
                kaipiao
            };

            return result;
        }

        public object GetSettleList(Guid? contractId, int flag)
        {
            // Lists approved (state 2) bills of one contract and one Flag, with the highest
            // SettleCode first. Only Id, Flag and SettleCode are projected, wrapped under a datas
            // property.
            var query = Repository.GetAll().Where(x => x.SettleState == 2 && x.ContractId == contractId && x.Flag == flag);
            query = query.OrderByDescending(x => x.SettleCode);
            var datas = query.Select(x => new { Id = x.Id, Flag = x.Flag, SettleCode = x.SettleCode }).ToList();
            return new { datas = datas };
        }
    }
}
