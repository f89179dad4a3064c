/*
 * Exercises the invoice, payment, payment-application and settlement application services of one
 * contract flow against the repositories. Private builders seed contracts, handovers and assays
 * directly through repositories inside WithUnitOfWork and return ids that the tests then hand to
 * the services. Each service call is wrapped by Uow or UowAsync so it runs in a unit of work of
 * its own and its result is returned to the test. The seeded contracts put the session's
 * organization on the supply side and OtherOrg on the demand side, so tests can check what each
 * party may list, see and is notified of.
 */
using Abp.Application.Services.Dto;
using Abp.Domain.Repositories;
using Abp.Notifications;
using DALREREL.TORNEVEL.Authorization.Users;
using DALREREL.TORNEVEL.AC.Application.Dtos;
using DALREREL.TORNEVEL.AC.Application.Services;
using DALREREL.TORNEVEL.AC.Domain.Entities;
using DALREREL.TORNEVEL.Contract.Domain.Entities;
using DALREREL.TORNEVEL.Pub.Domain.Entities;
using DALREREL.TORNEVEL.SI.Domain.Entities;
using DALREREL.TORNEVEL.TM.Domain.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace DALREREL.TORNEVEL.Tests.AC
{
    public class ACTests : TORNEVELTestBase
    {
        /// <summary>
        /// Fixed demander organization, distinct from Session.OrgId; the user linked to it in the
        /// payment test is the one whose notifications are counted.
        /// </summary>
        private static readonly Guid OtherOrg = new Guid("8A0D3C6E-1F2B-4C5D-9E7F-0000000000AC");

        /// <summary>
        /// 合同：本机构为供方；confirmed 为需方要求审核的模块（"AC" 时单据需对方审批）
        /// </summary>
        private Guid NewContract(string confirmed, decimal acPrice = 100, decimal spotPrice = 90, float count = 100)
        {
            // The id is chosen before the insert so it can be returned once the lambda has run;
            // with the defaults, AcceptanceAmt is 100 × 100 = 10000 and SpotAmt is 90 × 100 =
            // 9000, and the single sub line carries the same prices and count with tax rate 13.
            var id = Guid.NewGuid();
            WithUnitOfWork(() =>
            {
                var productId = Resolve<IRepository<PubProduct, Guid>>().GetAll().Select(x => (Guid?)x.Id).FirstOrDefault();
                Resolve<IRepository<ContractMain, Guid>>().Insert(new ContractMain
                {
                    Id = id, ConNo = "HT" + id.ToString("N").Substring(0, 6), ConName = "焦炭合同", ConState = 2,
                    SuppDeptId = Session.OrgId, SuppDeptName = "平台", DemanderDeptId = OtherOrg, DemanderDeptName = "需方",
                    SuppCustomerId = Guid.NewGuid(), DemanderCustomerId = Guid.NewGuid(), DemanderConfirmed = confirmed,
                    AcceptanceAmt = acPrice * (decimal)count, SpotAmt = spotPrice * (decimal)count,
                    SigningDate = DateTime.Today.AddDays(-10), EffectiveDate = DateTime.Today.AddDays(-10), ExpiryDate = DateTime.Today.AddDays(20),
                    ContractSubs = new List<ContractSub> { new ContractSub { Id = Guid.NewGuid(), ProductId = Guid.NewGuid(), AcceptancePrice = acPrice, SpotPrice = spotPrice, Count = count, TaxRate = 13 } }
                });
            });
            return id;
        }

        /// <summary>
        /// Reads the contract in a unit of work of its own; the settlement test uses it to check
        /// ConState after approval.
        /// </summary>
        private ContractMain GetContract(Guid id) => Uow(() => Resolve<IRepository<ContractMain, Guid>>().Get(id));

        /// <summary>
        /// WithUnitOfWork returns nothing, so the value is captured in a local from inside the
        /// lambda and returned after the call.
        /// </summary>
        private T Uow<T>(Func<T> func)
        {
            T result = default;
            WithUnitOfWork(() => { result = func(); });
            return result;
        }

        /// <summary>
        /// Async counterpart of Uow: the awaited result is stored in the local before
        /// WithUnitOfWorkAsync returns.
        /// </summary>
        private async Task<T> UowAsync<T>(Func<Task<T>> func)
        {
            T result = default;
            await WithUnitOfWorkAsync(async () => { result = await func(); });
            return result;
        }

        /// <summary>
        /// One invoice line per amount, each with quantity 1 and price, money and invoice money
        /// equal to that amount; moneys 100 and 50 give two lines, and the tests expect a total of
        /// 150.
        /// </summary>
        private InvoiceDto NewInvoice(Guid contractId, string state, params decimal[] moneys) => new InvoiceDto
        {
            ContractId = contractId, ContractNo = "HT", InvoiceNo = "No.1", InvoiceDate = DateTime.Today, InvoiceState = state, Flag = "1",
            SuppDeptId = Session.OrgId, DemanderDeptId = OtherOrg, SuppCustomerId = Guid.NewGuid(), DemanderCustomerId = Guid.NewGuid(),
            InvoiceSubs = moneys.Select(m => new InvoiceSubDto { ProductId = Guid.NewGuid(), ProductName = "焦炭", Quantity = 1, PaymentMode = "2", Price = m, Money = m, InvoiceMoney = m }).ToList(),
            PaymentInvoices = new List<PaymentInvoiceDto>()
        };

        /// <summary>
        /// One invoice taken through create, read, edit, the Flag filters, rejection, approval and
        /// delete.
        /// </summary>
        [Fact]
        public async Task Invoice_is_created_updated_seen_listed_audited_and_deleted()
        {
            // "AC" makes the contract require the other party to approve its bills, so the invoice
            // keeps the state it is given until audited.
            var contractId = NewContract("AC");
            var service = Resolve<IInvoiceAppService>();
            // 100 + 50 = 150 is the total the create call must return, together with a generated
            // code.
            var created = Uow(() => service.Create(NewInvoice(contractId, "1", 100, 50)));
            Assert.Equal(150, created.InvoiceMoney);
            Assert.False(string.IsNullOrEmpty(created.InvoiceCode));

            var dto = await UowAsync(() => service.GetEntity(new EntityDto<Guid>(created.Id), "Y"));
            Assert.Equal(2, dto.InvoiceSubs.Count);
            // Removing the 50 line from the DTO and updating must delete that line, leaving one
            // line and a total of 100.
            dto.InvoiceSubs.RemoveAll(x => x.InvoiceMoney == 50);
            WithUnitOfWork(() => service.Update(dto));
            dto = await UowAsync(() => service.GetEntity(new EntityDto<Guid>(created.Id), null));
            Assert.Equal(100, dto.InvoiceMoney);
            Assert.Single(dto.InvoiceSubs);

            // The same invoice is counted under Flag 1 but not under Flag 2 for this contract.
            Assert.Equal(1, Uow(() => service.GetAll(new ACQueryDto { Flag = 1, ContractId = contractId, MaxResultCount = 10 })).TotalCount);
            Assert.Equal(0, Uow(() => service.GetAll(new ACQueryDto { Flag = 2, ContractId = contractId, MaxResultCount = 10 })).TotalCount);

            // State "3" with an opinion rejects: the opinion is stored under "AC_Invoice" and the
            // invoice stays out of GetInvoiceList; state "2" then approves it and it appears
            // there.
            await WithUnitOfWorkAsync(() => service.AuditInvoice(new InvoiceDto { Id = created.Id, InvoiceState = "3", CheckOpinion = "金额不符" }));
            Assert.Equal("金额不符", Uow(() => service.GetOpinionAll(created.Id, "AC_Invoice")).Items.Single().CheckOpinion);
            Assert.Empty(Uow(() => service.GetInvoiceList(null, contractId)).Items);
            await WithUnitOfWorkAsync(() => service.AuditInvoice(new InvoiceDto { Id = created.Id, InvoiceState = "2", CheckOpinion = "同意" }));
            Assert.Single(Uow(() => service.GetInvoiceList(null, contractId)).Items);

            // After deletion, GetAll with no Flag finds nothing for this contract.
            WithUnitOfWork(() => service.Delete(new EntityDto<Guid>(created.Id)));
            Assert.Equal(0, Uow(() => service.GetAll(new ACQueryDto { ContractId = contractId, MaxResultCount = 10 })).TotalCount);
        }

        /// <summary>
        /// The payment is linked to the given invoice when invoiceId is set; otherwise its invoice
        /// list is empty.
        /// </summary>
        private PaymentDto NewPayment(Guid contractId, string state, decimal money, Guid? invoiceId = null) => new PaymentDto
        {
            ContractId = contractId, ContractNo = "HT", PaymentType = "2", PaymentMode = "2", PaymentDate = DateTime.Now, PaymentMoney = money,
            IsInvoice = "True", PaymentState = state, Flag = "1", SuppDeptId = Session.OrgId, DemanderDeptId = OtherOrg,
            SuppCustomerId = Guid.NewGuid(), DemanderCustomerId = Guid.NewGuid(),
            PaymentInvoices = invoiceId == null ? new List<PaymentInvoiceDto>() : new List<PaymentInvoiceDto> { new PaymentInvoiceDto { InvoiceId = invoiceId.Value } }
        };

        /// <summary>
        /// Covers the approval flow and notifications, the organization filter, and the daily
        /// totals the dashboard calls return.
        /// </summary>
        [Fact]
        public async Task Payment_follows_the_contract_confirmation_and_feeds_the_dashboards()
        {
            var service = Resolve<IPaymentAppService>();
            var confirmed = NewContract("AC");
            var invoice = Uow(() => Resolve<IInvoiceAppService>().Create(NewInvoice(confirmed, "2", 100)));
            //对方机构主账号收到待处理、已确认提醒
            var userB = Uow(() => Resolve<IRepository<SysUser, long>>().InsertAndGetId(new SysUser { LoginName = "b", UserName = "需方主账号", IsMainAccount = true }));
            // Linking user b, a main account, to OtherOrg makes it the recipient whose
            // notification rows Notified counts.
            WithUnitOfWork(() => Resolve<IRepository<UserOrganizationUnit, Guid>>().Insert(new UserOrganizationUnit { UserId = userB, OrgId = OtherOrg }));
            int Notified() => Uow(() => Resolve<IRepository<UserNotificationInfo, Guid>>().GetAll().Count(x => x.UserId == userB));
            // On the confirming contract a payment created as "1" stays pending and adds one
            // notification; its code must start with "SK".
            var pending = Uow(() => service.Create(NewPayment(confirmed, "1", 30000, invoice.Id)));
            Assert.Equal("1", pending.PaymentState);
            Assert.Equal(1, Notified());
            Assert.StartsWith("SK", pending.PaymentCode);
            var dto = await UowAsync(() => service.GetEntity(new EntityDto<Guid>(pending.Id), "Y"));
            Assert.Equal(invoice.Id, dto.PaymentInvoices.Single().InvoiceId);
            // Changing the amount and clearing the invoice links before Update must persist both
            // changes.
            dto.PaymentMoney = 20000;
            dto.PaymentInvoices.Clear();
            Uow(() => service.Update(dto));
            dto = await UowAsync(() => service.GetEntity(new EntityDto<Guid>(pending.Id), null));
            Assert.Equal(20000, dto.PaymentMoney);
            Assert.Empty(dto.PaymentInvoices);
            // Approval must bring the notification count for user b from 1 to 3.
            await WithUnitOfWorkAsync(() => service.AuditPayment(new PaymentDto { Id = pending.Id, PaymentState = "2", CheckOpinion = "同意" }));
            Assert.Equal(3, Notified());

            //合同未要求对方审核：提交即通过
            var unconfirmed = NewContract(null);
            // Without DemanderConfirmed, a payment submitted as "1" comes back already approved as
            // "2".
            Assert.Equal("2", Uow(() => service.Create(NewPayment(unconfirmed, "1", 10000))).PaymentState);

            // At this point the pending payment is the only one on the confirmed contract.
            Assert.Single(Uow(() => service.GetPaymentList(null, confirmed)).Items);
            //其他机构之间的收款单：不列出、不可查看
            var foreign = NewPayment(confirmed, "2", 500);
            // Neither side is the session's organization or OtherOrg, so this payment must stay
            // out of the list and GetEntity must return null for it.
            foreign.SuppDeptId = Guid.NewGuid();
            foreign.DemanderDeptId = Guid.NewGuid();
            var foreignId = Uow(() => service.Create(foreign)).Id;
            Assert.DoesNotContain(Uow(() => service.GetPaymentList(null, null)).Items, x => x.Id == foreignId);
            Assert.Null(await UowAsync(() => service.GetEntity(new EntityDto<Guid>(foreignId), null)));
            // Today's approved payments the session can see are the edited 20000 one and the 10000
            // one; the foreign 500 is left out, giving 2.
            Assert.Equal(2, Uow(() => service.GetAll(new ACQueryDto { Flag = 1, BillState = 2, StartDate = DateTime.Today, EndDate = DateTime.Today, MaxResultCount = 10 })).TotalCount);
            var today = Uow(() => service.GetTodayPaymentList(1));
            // "3.00" matches 20000 + 10000 = 30000 divided by 10000 and printed with two decimals;
            // the same figure is expected from GetTodayMoney.
            Assert.Equal("3.00", today["monthMoney"]);
            Assert.Equal(2, ((System.Collections.IEnumerable)today["list"]).Cast<object>().Count());
            Assert.Equal("3.00", Uow(() => service.GetTodayMoney())["salePayment"]);

            // Delete is wrapped in a lambda returning 0 only to fit Uow's Func<T>.
            Uow(() => { service.Delete(new EntityDto<Guid>(pending.Id)); return 0; });
            Assert.Empty(Uow(() => service.GetPaymentList(null, confirmed)).Items);
        }

        /// <summary>
        /// 交割：一车（发货量 weight，已交割）
        /// </summary>
        private Guid NewHandover(Guid contractId, decimal weight)
        {
            // The vehicle record's id is returned, not the handover's, because payment
            // applications and assay ranges point to the vehicle record.
            var transId = Guid.NewGuid();
            WithUnitOfWork(() =>
            {
                var handover = Resolve<IRepository<Handover, Guid>>().Insert(new Handover
                {
                    Id = Guid.NewGuid(), ContractId = contractId, SuppCustomerId = Guid.NewGuid(), DemanderDeptName = "需方", ProductId = Guid.NewGuid(), ProductName = "焦炭",
                    PlanAmount = weight, Unit = "吨", HandoverType = "1", HandoverPlaceAddr = "站台", HandoverState = 2, SendTime = DateTime.Today.AddDays(-2)
                });
                // Net weight equals the given weight: gross weight + 15 less tare 15, so 30 gives
                // gross 45 and net 30.
                Resolve<IRepository<HandoverNodesTransData, Guid>>().Insert(new HandoverNodesTransData
                {
                    Id = transId, HandoverId = handover.Id, HandoverNodesId = Guid.NewGuid(), VVCode = "晋A12345", UnitName = "车", SendGross = weight + 15, SendTare = 15, SendSuttle = weight, SendTime = DateTime.Today.AddDays(-2)
                });
            });
            return transId;
        }

        /// <summary>
        /// A payment application keeps its invoice and vehicle links through create and read, loses
        /// the vehicle link on update, and is rejected by audit.
        /// </summary>
        [Fact]
        public async Task Payment_application_keeps_its_invoices_and_transport_data_and_is_audited()
        {
            var contractId = NewContract("AC");
            var transId = NewHandover(contractId, 30);
            var invoice = Uow(() => Resolve<IInvoiceAppService>().Create(NewInvoice(contractId, "2", 100)));
            var service = Resolve<IPaymentApplyAppService>();
            // The application links one invoice and the vehicle record from NewHandover; its code
            // must start with "SKSQ".
            var created = Uow(() => service.Create(new PaymentApplyDto
            {
                ContractId = contractId, ContractNo = "HT", PaymentType = "2", PaymentMode = "1", PaymentDate = DateTime.Today, PaymentMoney = 3000, IsInvoice = "True",
                PaymentState = "1", SuppDeptId = Session.OrgId, DemanderDeptId = OtherOrg, SuppCustomerId = Guid.NewGuid(), DemanderCustomerId = Guid.NewGuid(),
                PaymentInvoices = new List<PaymentInvoiceDto> { new PaymentInvoiceDto { InvoiceId = invoice.Id } },
                PaymentTrans = new List<PaymentTransDto> { new PaymentTransDto { TransDataId = transId } }
            }));
            Assert.StartsWith("SKSQ", created.PaymentApplyCode);
            var dto = await UowAsync(() => service.GetEntity(new EntityDto<Guid>(created.Id), "Y"));
            Assert.Equal("1", dto.PaymentState);
            // RecSuttle 30 is expected to come from the vehicle's net weight, and invoice money
            // 100 from the linked invoice.
            Assert.Equal(30, dto.PaymentTrans.Single().RecSuttle);
            Assert.Equal(100, dto.PaymentInvoices.Single().InvoiceMoney);

            // Clearing the vehicle list before Update removes that link; the audit with state "3"
            // then rejects and keeps the opinion.
            dto.PaymentTrans.Clear();
            Uow(() => service.Update(dto));
            await WithUnitOfWorkAsync(() => service.AuditPaymentApply(new PaymentApplyDto { Id = created.Id, PaymentState = "3", CheckOpinion = "数量不符" }));
            dto = await UowAsync(() => service.GetEntity(new EntityDto<Guid>(created.Id), null));
            Assert.Empty(dto.PaymentTrans);
            Assert.Equal("3", dto.PaymentState);
            Assert.Equal("数量不符", dto.CheckOpinion);
            // Filtered by Flag 1, state 3 and PaymentMode 1, the rejected application is the only
            // match; after delete, Flag 1 finds none.
            Assert.Equal(1, Uow(() => service.GetAll(new ACQueryDto { Flag = 1, BillState = 3, PaymentMode = 1, MaxResultCount = 10 })).TotalCount);
            Uow(() => { service.Delete(new EntityDto<Guid>(created.Id)); return 0; });
            Assert.Equal(0, Uow(() => service.GetAll(new ACQueryDto { Flag = 1, MaxResultCount = 10 })).TotalCount);
        }

        /// <summary>
        /// 合同的化验：灰分 12（标准 ≤10，10~20 每超 1 扣价 5 元），对应交割一车
        /// </summary>
        private void NewAssay(Guid contractId, Guid transId)
        {
            WithUnitOfWork(() =>
            {
                // Single needs exactly one sub line on the contract, which NewContract provides.
                var conSubId = Resolve<IRepository<ContractSub, Guid>>().GetAll().Where(x => x.ConId == contractId).Select(x => x.Id).Single();
                // The same StandardId ties the contract's standard to the lab report value, so the
                // report can be checked against it.
                var standardId = Guid.NewGuid();
                // The deduction band runs from 10 to 20 with coefficient 1 and deduction 5.
                var ps = Resolve<IRepository<Con_ProductStandard, Guid>>().Insert(new Con_ProductStandard
                {
                    Id = Guid.NewGuid(), ConSubId = conSubId, ProductId = Guid.NewGuid(), StandardId = standardId, StandardName = "灰分", StandardNum = 10, Symbol = "≤",
                    StandardDeductions = new List<Con_StandardDeduction> { new Con_StandardDeduction { Id = Guid.NewGuid(), DeductionType = 1, StandardNum1 = 10, StandardNum2 = 20, Coefficient = 1, DeductionNum = 5 } }
                });
                var main = Resolve<IRepository<AssayMain, Guid>>().Insert(new AssayMain { Id = Guid.NewGuid(), ConId = contractId, ConNo = "HT", ConSubId = conSubId, RecSendType = 1, AssayMode = 3 });
                // The range ties the assay to the vehicle record whose net weight becomes the
                // settlement quantity.
                Resolve<IRepository<AssayRange, Guid>>().Insert(new AssayRange { Id = Guid.NewGuid(), AssayMainId = main.Id, VVCode = "晋A12345", HandoverTransDataId = transId });
                var sub = Resolve<IRepository<AssaySub, Guid>>().Insert(new AssaySub { Id = Guid.NewGuid(), AssayMainId = main.Id, BatchNo = 1, State = 6, SubInspDatetime = DateTime.Today });
                // The ash value 12 is 2 over the limit of 10 and falls inside the 10 to 20 band.
                Resolve<IRepository<AssayLabReport, Guid>>().Insert(new AssayLabReport { Id = Guid.NewGuid(), AssaySubId = sub.Id, StandardId = standardId, Name = "灰分", Value = 12, IsCon = true, ConStandardVal = "≤10" });
            });
        }

        /// <summary>
        /// A settlement proposal is built from assays and weights, saved, edited and approved, and
        /// the approval settles the contract.
        /// </summary>
        [Fact]
        public async Task Settlement_is_proposed_from_assays_and_weights_saved_and_approval_settles_the_contract()
        {
            var contractId = NewContract("AC");
            NewAssay(contractId, NewHandover(contractId, 30));
            var service = Resolve<ISettleAppService>();
            //尚无化验、已付现款的合同：结算量为零；一张发票两行，按行金额计开票金额
            var bare = NewContract("AC");
            Uow(() => Resolve<IPaymentAppService>().Create(NewPayment(bare, "2", 900)));
            Uow(() => Resolve<IInvoiceAppService>().Create(NewInvoice(bare, "2", 100, 50)));
            // With no assay the proposed quantity is 0; the two invoice lines, 100 and 50, give an
            // invoiced amount of 150.
            var empty = Uow(() => service.GetCreateInfo(new EntityDto<Guid>(bare)));
            Assert.Equal(0, empty.SettleQuantity);
            Assert.Equal(150, empty.SpotInoviceMoney);

            var proposal = Uow(() => service.GetCreateInfo(new EntityDto<Guid>(contractId)));
            var sub = proposal.SettleSubs.Single();
            // 2 units over the limit at 5 each give the discount 10; the price 100 less 10 gives
            // CokePrice 90; 30 from the vehicle times 90 gives 2700; tax rate 13 becomes 0.13.
            Assert.Equal(10, sub.SettleSubAssays.Single().DiscountPrice);
            Assert.Equal(90, sub.CokePrice);
            Assert.Equal(30, proposal.SettleQuantity);
            Assert.Equal(2700, proposal.SettleMoneySys);
            Assert.Equal(90, proposal.SettleAcceptancePrice);
            Assert.Equal(81, proposal.SettleSpotPrice);
            Assert.Equal(2700, proposal.CopeAcceptance);
            Assert.Equal(30, proposal.AcceptanceInoviceSurplusQuantity);
            Assert.Equal(0.13m, proposal.TaxRate);

            // State "1", Flag "1" and today's date are set on the proposal before it is saved.
            proposal.SettleState = "1";
            proposal.Flag = "1";
            proposal.SettleDate = DateTime.Today;
            var created = Uow(() => service.Create(proposal));
            Assert.Equal("1", created.SettleState);
            var dto = await UowAsync(() => service.GetEntity(new EntityDto<Guid>(created.Id), "Y"));
            Assert.Single(dto.SettleSubs.Single().SettleSubAssays);
            dto.Remark = "按化验结算";
            Uow(() => service.Update(dto));

            // Approval must return true and move the contract to ConState 5; GetEntityByConId then
            // returns the remark saved by Update.
            Assert.True(Uow(() => service.AuditSettle(new SettleDto { Id = created.Id, SettleState = "2", CheckOpinion = "同意" })));
            Assert.Equal(5, GetContract(contractId).ConState);
            Assert.Equal("按化验结算", Uow(() => service.GetEntityByConId(new EntityDto<Guid>(contractId))).Remark);
            Assert.Equal(1, Uow(() => service.GetAll(new ACQueryDto { Flag = 1, BillState = 2, MaxResultCount = 10 })).TotalCount);
            //合同已结算：再次审批通过被拒绝
            var second = Uow(() => service.Create(proposal));
            Assert.False(Uow(() => service.AuditSettle(new SettleDto { Id = second.Id, SettleState = "2" })));
        }

        [Fact]
        public void Assistant_reports_the_contract_progress()
        {
            // Contract with no confirmation requirement: 100 units at spot price 90, 30 handed
            // over, 2700 paid and 900 invoiced.
            var contractId = NewContract(null);
            NewHandover(contractId, 30);
            Uow(() => Resolve<IPaymentAppService>().Create(NewPayment(contractId, "2", 2700)));
            Uow(() => Resolve<IInvoiceAppService>().Create(NewInvoice(contractId, "2", 900)));
            var info = Newtonsoft.Json.Linq.JObject.FromObject(Uow(() => Resolve<ISettleAppService>().GetConInfo(contractId)));
            Assert.Equal(1, (int)info["partyFlag"]);
            // 30 of 100 handed over matches contractRate 30 and remainCount 70; the caiqing and
            // kaipiao rates, 30 and 10, match 2700 and 900 as shares of the 9000 spot amount.
            Assert.Equal(30, (int)info["contractRate"]);
            Assert.Equal(30, (int)info["caiqing"]["rate"]);
            Assert.Equal(10, (int)info["kaipiao"]["rate"]);
            Assert.Equal(70f, (float)info["remainCount"]);
            Assert.Equal(4, info["trackList"].Count());
        }
    }
}
