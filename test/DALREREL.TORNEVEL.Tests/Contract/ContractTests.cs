/*
 * Integration tests for contracts and what is built on them: creation with items, quality
 * standards, deductions and attachments; pickers and lists; yearly sums; the state workflow and
 * its notifications; confirmation rules between the two sides; item quantities; price changes; and
 * operator data authority. The constructor seeds one product and two dictionary entries.
 * NewContract builds a contract using them, with the signed-in organization as buyer or seller and
 * OtherOrg as the other side. Every service call goes through Uow so its changes are stored before
 * the next call reads them. Many services return anonymous objects, which P reads by reflection.
 */
using Abp.Application.Services.Dto;
using Abp.Domain.Repositories;
using Abp.Notifications;
using DALREREL.TORNEVEL.Authorization.Users;
using DALREREL.TORNEVEL.Contract.Application.Dtos;
using DALREREL.TORNEVEL.Contract.Application.Services;
using DALREREL.TORNEVEL.Contract.Domain.Entities;
using DALREREL.TORNEVEL.Contract.Domain.Service;
using DALREREL.TORNEVEL.Pub.Application.Dtos;
using DALREREL.TORNEVEL.Pub.Domain.Entities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace DALREREL.TORNEVEL.Tests.Contract
{
    /// <summary>
    /// Contracts, their look-ups, state workflow, confirmations, quantities, changes and data authority.
    /// </summary>
    public class ContractTests : TORNEVELTestBase
    {
        /// <summary>
        /// The fixed counterparty of every contract built by NewContract, and the organization of
        /// the second user in the price-change test.
        /// </summary>
        private static readonly Guid OtherOrg = Guid.Parse("33333333-0000-0000-0000-000000000001");
        /// <summary>
        /// New ids are drawn per test instance, and xUnit builds a new instance for each test.
        /// </summary>
        private readonly Guid _productId = Guid.NewGuid();
        private readonly Guid _standardId = Guid.NewGuid();
        private readonly Guid _waodTypeId = Guid.NewGuid();

        public ContractTests()
        {
            // Seeds the rows NewContract references in one unit of work: the product, the entry
            // used as delivery type (WAODTypeId) and the entry used as quality standard
            // (StandardId).
            WithUnitOfWork(() =>
            {
                Resolve<IRepository<PubProduct, Guid>>().Insert(new PubProduct { Id = _productId, ProductCode = "P001", ProductName = "铁矿石", Spell = "TKS", ProductModel = "62%", Enabled = true });
                var dictData = Resolve<IRepository<DictData, Guid>>();
                dictData.Insert(new DictData { Id = _waodTypeId, DataCode = "CK", DataName = "车板交货", Spell = "CBJH", Enabled = true });
                dictData.Insert(new DictData { Id = _standardId, DataCode = "FE", DataName = "铁含量", Spell = "THL", Enabled = true });
            });
        }

        private async Task<T> Uow<T>(Func<Task<T>> func)
        {
            T result = default;
            await WithUnitOfWorkAsync(async () => result = await func());
            return result;
        }

        /// <summary>
        /// Wraps a synchronous call in a completed task, so synchronous and async service methods
        /// share one unit-of-work path.
        /// </summary>
        private Task<T> Uow<T>(Func<T> func) => Uow(() => Task.FromResult(func()));

        /// <summary>
        /// Reads a property by name through reflection. A wrong name makes GetProperty return null,
        /// and the call then throws NullReferenceException.
        /// </summary>
        private static object P(object o, string name) => o.GetType().GetProperty(name).GetValue(o);

        /// <summary>
        /// weBuy true puts the signed-in organization on the demander side with OtherOrg as
        /// supplier; false swaps them. State defaults to 0. The single item of 1000 at spot price
        /// 90 and acceptance price 100 carries one standard (&gt;= 62.5) with one deduction.
        /// </summary>
        private ContractMainDto NewContract(string conNo, short state = 0, bool weBuy = true) => new ContractMainDto
        {
            ConNo = conNo, ConName = conNo + "合同", ConState = state, AcceptanceAmt = 100000, SpotAmt = 90000,
            SuppDeptId = weBuy ? OtherOrg : Session.OrgId, SuppDeptName = "供方",
            DemanderDeptId = weBuy ? Session.OrgId : OtherOrg, DemanderDeptName = "需方",
            WAODTypeId = _waodTypeId.ToString(), PayConDesc = "货到付款", SigningDate = DateTime.Now,
            ConPaymentTip = new ConPaymentTipDto { Value = "{\"PayType\":1}" },
            AttFiles = new List<AttachmentsDto> { new AttachmentsDto { OldName = "a.pdf", NewName = "x.pdf", Url = "/Contract/x.pdf", Size = 1, Suffix = ".pdf" } },
            ContractSubs = new List<ContractSubDto> { new ContractSubDto
            {
                ProductId = _productId, SpotPrice = 90, AcceptancePrice = 100, Count = 1000,
                ProductStandards = new List<ConProductStandardDto> { new ConProductStandardDto
                {
                    ProductId = _productId, StandardId = _standardId, StandardNum = 62.5m, Symbol = ">=", RowNum = 1,
                    StandardDeductions = new List<ConStandardDeductionDto> { new ConStandardDeductionDto { DeductionObject = 1, DeductionType = 1, StandardNum1 = 60, NumType = 1, DeductionNum = 5 } }
                } }
            } }
        };

        /// <summary>
        /// Replaces the demander with a new id. With weBuy left true, neither party is then the
        /// signed-in organization.
        /// </summary>
        private static ContractMainDto Others(ContractMainDto input) { input.DemanderDeptId = Guid.NewGuid(); return input; }

        private Task<ContractMainDto> Create(ContractMainDto input) => Uow(() => Resolve<ContractAppService>().CreateAsync(input));

        private Task<object> ChangeState(Guid id, string optType) => Uow(() => Resolve<ContractAppService>().ChangeConState(new EntityDto<Guid>(id), optType));

        /// <summary>
        /// Marks every role as sub-admin. The workflow and price-change tests call it before
        /// checking state steps and notifications.
        /// </summary>
        private void MakeAdminSubAdmin() => UsingDbContext(db => { foreach (var role in db.Roles) role.IsSubAdmin = true; return db.SaveChanges(); });

        /// <summary>
        /// Names of the notifications delivered to user 1, found by joining each user notification
        /// to its tenant notification.
        /// </summary>
        private List<string> Notifications() => UsingDbContext(db => db.UserNotifications.Where(x => x.UserId == 1).Select(x => x.TenantNotificationId).ToList()
            .Select(id => db.TenantNotifications.Single(t => t.Id == id).NotificationName).ToList());

        [Fact]
        public async Task A_contract_is_created_with_its_items_read_flat_updated_listed_and_deleted()
        {
            var service = Resolve<ContractAppService>();
            var created = await Create(NewContract("HT-001", 2));

            // GetModel flattens the single item into the contract, so product name, delivery type
            // name, count and standards are read at the top level.
            var model = await Uow(() => service.GetModel(new EntityDto<Guid>(created.Id)));
            Assert.Equal("铁矿石", P(model, "ProductName"));
            Assert.Equal("车板交货", P(model, "WAODTypeName"));
            Assert.Equal("货到付款", P(model, "PayConDesc"));
            Assert.Equal(1000f, P(model, "Count"));
            Assert.Single((IEnumerable)P(model, "AttFiles"));
            var standard = Assert.Single(((IEnumerable<ConProductStandardDto>)P(model, "ProductStandards")));
            // The standard text joins the symbol, the number and a percent sign: >= and 62.5 give
            // >=62.5%. DeductionType 1 is shown with its label.
            Assert.Equal(">=62.5%", standard.StandardText);
            Assert.Equal("减单价", Assert.Single(standard.StandardDeductions).DeductionTypeHTML);
            Assert.Equal("{\"PayType\":1}", ((ConPaymentTipDto)P(model, "ConPaymentTip")).Value);

            var input = await Uow(() => service.GetAsync(new EntityDto<Guid>(created.Id)));
            // An empty delivery type id is stored as null. The item list is re-read from
            // GetConSubListDto and its product info cleared before the update.
            input.ConName = "改名"; input.WAODTypeId = ""; input.AttFiles = new List<AttachmentsDto>();
            input.ContractSubs = ((ListResultDto<ContractSubDto>)await Uow(() => service.GetConSubListDto(null, created.Id))).Items.ToList();
            input.ContractSubs[0].ProductInfo = null;
            input.ContractSubs[0].Count = 2000;
            // The item's standards are replaced by a single one with value 63.
            input.ContractSubs[0].ProductStandards = new List<ConProductStandardDto> { new ConProductStandardDto { ProductId = _productId, StandardId = _standardId, StandardNum = 63, Symbol = ">=" } };
            await Uow(() => service.UpdateAsync(input));

            model = await Uow(() => service.GetModel(new EntityDto<Guid>(created.Id)));
            Assert.Equal("改名", P(model, "ConName"));
            Assert.Null(P(model, "WAODTypeId"));
            Assert.Equal(2000f, P(model, "Count"));
            Assert.Equal(63m, Assert.Single((IEnumerable<ConProductStandardDto>)P(model, "ProductStandards")).StandardNum);

            // HT-000 differs from HT-001 only by state 0, and neither the P00 product filter nor
            // the unfiltered list after deletion returns it.
            await Create(NewContract("HT-000"));
            var list = await Uow(() => service.GetAllAsync(new ContractInputDto { ProductName = "P00", MaxResultCount = 10 }));
            Assert.Equal("HT-001", Assert.Single(list.Items).ConNo);

            await Uow(async () => { await service.DeleteAsync(new EntityDto<Guid>(created.Id)); return 0; });
            Assert.Empty((await Uow(() => service.GetAllAsync(new ContractInputDto { MaxResultCount = 10 }))).Items);
        }

        [Fact]
        public async Task Pickers_and_lists_find_contracts_items_standards_and_attachments()
        {
            var service = Resolve<ContractAppService>();
            var created = await Create(NewContract("HT-001", 2));
            // A sale contract, where the signed-in organization is the supplier.
            await Create(NewContract("XS-002", 2, weBuy: false));
            //其他机构之间的合同不列出
            await Create(Others(NewContract("WB-003", 2)));

            // Flag 2 is expected to return the contract the organization buys and flag 1 the one
            // it sells; with true as the last argument, none is returned here.
            Assert.Equal("HT-001", Assert.Single(await Uow(() => service.GetConListByFlag("HT", "2", false)).ContinueWith(t => t.Result.Items)).ConNo);
            Assert.Equal("XS-002", Assert.Single(await Uow(() => service.GetConListByFlag(null, "1", false)).ContinueWith(t => t.Result.Items)).ConNo);
            Assert.Empty((await Uow(() => service.GetConListByFlag(null, null, true))).Items);
            // The lists leave out the contract between other organizations, so two remain.
            Assert.Equal(2, (await Uow(() => service.GetConList(null))).Items.Count);
            Assert.Equal(2, ((ListResultDto<ContractMainDto>)await Uow(() => service.GetConListDto(null))).Items.Count);
            Assert.Equal(2, (await Uow(() => service.GetSelectionAll(new ContractInputDto { ProductName = "铁矿", MaxResultCount = 10 }))).TotalCount);

            var sub = Assert.Single(((ListResultDto<ContractSubDto>)await Uow(() => service.GetConSubListDto("P001", created.Id))).Items);
            Assert.Equal("铁矿石", sub.ProductName);
            // The padded contract number is still matched, and the result carries the item id
            // under conSubId with its standards under data.
            var standards = await Uow(() => service.GetConProductStandardList(null, " HT-001 "));
            Assert.Equal(sub.Id, P(standards, "conSubId"));
            Assert.Single((IEnumerable)P(standards, "data"));
            Assert.Equal("x.pdf", Assert.Single(await Uow(() => service.GetAttList(created.Id.ToString()))).NewName);
            // GetConNoIsExit reports whether a contract number is already in use.
            Assert.True(await Uow(() => service.GetConNoIsExit("HT-001")));
            Assert.False(await Uow(() => service.GetConNoIsExit("HT-009")));

            // Type 1 with ConNo HT finds the buying contract as a dictionary row, while XS finds
            // nothing.
            var mine = (IList)P(await Uow(() => service.GetUserContratList(new ContractInputDto { Type = 1, ConNo = "HT" })), "data");
            Assert.Equal("铁矿石", ((IDictionary<string, object>)Assert.Single(mine.Cast<object>()))["ProductName"]);
            Assert.Empty((IList)P(await Uow(() => service.GetUserContratList(new ContractInputDto { Type = 1, ConNo = "XS" })), "data"));
        }

        [Fact]
        public async Task Dashboard_sums_the_years_quantities_and_amounts_by_side()
        {
            var service = Resolve<ContractAppService>();
            await Create(NewContract("HT-001", 2));
            await Create(NewContract("XS-002", 2, weBuy: false));
            await Create(NewContract("HT-003"));
            await Create(Others(NewContract("WB-004", 2)));

            // Worked sum: only the two state-2 contracts of this organization count, 1000 as
            // demander from HT-001 and 1000 as supplier from XS-002. The state-0 HT-003 would
            // raise the demander sum to 2000 if it counted, and the contract between other
            // organizations adds nothing.
            var year = await Uow(() => service.GetYearContractCount());
            Assert.Equal(1000f, year["DemanderCount"]);
            Assert.Equal(1000f, year["SuppCount"]);
            var index = await Uow(() => service.GetIndexCon());
            Assert.Equal(2, P(index, "SupplyWait"));
            Assert.Equal(20m, P(index, "AllAmt"));
            Assert.Equal(1000f, P(index, "DemandCount"));
        }

        [Fact]
        public async Task The_state_workflow_moves_a_contract_notifies_and_refuses_a_wrong_step()
        {
            MakeAdminSubAdmin();
            var id = (await Create(NewContract("HT-001"))).Id;
            var service = Resolve<ContractAppService>();
            // Reads the stored state in its own unit of work, so each check sees the saved value.
            Func<short> state = () => WithState(id);

            Assert.Equal(true, P(await ChangeState(id, "commit"), "success")); // the other side confirms nothing: in force at once
            Assert.Equal(2, state());
            // Each successful step notifies user 1, so commit, stop and recovery leave three
            // notifications.
            Assert.Equal(new[] { "采购合同" }, Notifications());
            // Stop moves an in-force contract from 2 to 4, and recovery brings it back to 2.
            Assert.Equal(true, P(await ChangeState(id, "stop"), "success"));
            Assert.Equal(4, state());
            Assert.Equal(true, P(await ChangeState(id, "recovery"), "success"));
            Assert.Equal(2, state());
            Assert.Equal(3, Notifications().Count);
            Assert.Equal(false, P(await ChangeState(id, "complete"), "success")); // no transport plan yet
            // Finishing is refused with a message, not with an exception.
            var refused = await ChangeState(id, "finish");
            Assert.Equal(false, P(refused, "success"));
            Assert.Equal("合同已生效！", P(refused, "msg"));

            var waiting = (await Create(NewContract("HT-002"))).Id;
            // With Con in the supplier's confirmation list, commit leaves the contract at state 1
            // waiting for the other side, and the change step then brings it to 2.
            await Uow(() => service.UpdateConfirmed(new ConfrimedDto { ConId = waiting, SuppDeptConfirmed = "Con,TM" }));
            await ChangeState(waiting, "commit");
            Assert.Equal(1, WithState(waiting)); // the other side confirms contracts
            await ChangeState(waiting, "change");
            Assert.Equal(2, WithState(waiting));
        }

        /// <summary>
        /// Reads ConState of a stored contract in a fresh unit of work.
        /// </summary>
        private short WithState(Guid id)
        {
            short result = 0;
            WithUnitOfWork(() => result = Resolve<IRepository<ContractMain, Guid>>().Get(id).ConState);
            return result;
        }

        [Fact]
        public async Task Confirmation_settings_answer_whether_a_module_is_confirmed_by_the_other_side()
        {
            var id = (await Create(NewContract("HT-001"))).Id;
            // The supplier (OtherOrg) confirms Con and TM, and the demander (this organization)
            // confirms AC.
            await Uow(() => Resolve<ContractAppService>().UpdateConfirmed(new ConfrimedDto { ConId = id, SuppDeptConfirmed = "Con,TM", DemanderConfirmed = "AC" }));

            var validation = Resolve<ConConfirmedValidation>();
            var orgId = Session.OrgId.Value;
            // The check for an organization looks at the other side's list. For this demander org,
            // TM in the supplier's list gives true and AC gives false. For OtherOrg, AC in the
            // demander's list gives true. An unknown contract gives false.
            Assert.True(await Uow(() => validation.IsValidConfirmed(id, orgId, "TM")));
            Assert.False(await Uow(() => validation.IsValidConfirmed(id, orgId, "AC")));
            Assert.True(await Uow(() => validation.IsValidConfirmed(id, OtherOrg, "AC")));
            Assert.False(await Uow(() => validation.IsValidConfirmed(Guid.NewGuid(), orgId, "TM")));
        }

        [Fact]
        public async Task Received_dispatched_and_assayed_quantities_are_written_on_the_item()
        {
            var conId = (await Create(NewContract("HT-001", 2))).Id.ToString();
            var service = Resolve<ContractAppService>();
            var product = _productId.ToString();

            // Quantities go to the item matching the contract id and product id. The contract id
            // also matches in upper case, and an unknown product returns false.
            Assert.True(await Uow(() => service.ChangeRecipientCount(conId, product, 300)));
            Assert.True(await Uow(() => service.ChangeSendCount(conId.ToUpper(), product, 400)));
            Assert.True(await Uow(() => service.ChangeAssayCount(conId, product, 50)));
            // Assay counts add up: 50 then 25 store 75. Received 300 and sent 400 are each set by
            // a single call.
            Assert.True(await Uow(() => service.ChangeAssayCount(conId, product, 25)));
            Assert.False(await Uow(() => service.ChangeSendCount(conId, Guid.NewGuid().ToString(), 1)));

            var sub = await Uow(() => Resolve<IRepository<ContractSub, Guid>>().Single(x => x.ProductId == _productId));
            Assert.Equal(new decimal?[] { 300, 400, 75 }, new[] { sub.RecipientCount, sub.SendCount, sub.AssayCount });
        }

        [Fact]
        public async Task A_price_change_is_created_updated_detailed_committed_revoked_confirmed_and_deleted()
        {
            var created = await Create(NewContract("HT-001", 2));
            MakeAdminSubAdmin();
            var subId = created.ContractSubs[0].Id;
            var service = Resolve<ConChangeAppService>();
            // A price change on the first item with SpotChangeMode true, a spot change of 5 and an
            // acceptance change of 3.
            var input = new ConChangeDto { ConSubId = subId, ConNo = "HT-001-1", SpotChangeMode = true, SpotChangePrice = 5, AcceptanceChangePrice = 3, SigningStation = "北京", SigningDate = DateTime.Today, EffectiveDate = DateTime.Today, ExpiryDate = DateTime.Today.AddYears(1) };
            await Uow(() => service.CreateAsync(input));

            var change = Assert.Single((await Uow(() => service.GetAllAsync(new ContractInputDto { MaxResultCount = 10 }))).Items);
            // Creating the change marks the item with ConChangesState 1; deleting it clears the
            // flag back to null.
            Assert.Equal((short)1, (await Uow(() => Resolve<IRepository<ContractSub, Guid>>().Get(subId))).ConChangesState);
            change.SigningStation = "上海";
            await Uow(() => service.UpdateAsync(change));
            Assert.Equal("上海", (await Uow(() => service.GetAsync(new EntityDto<Guid>(change.Id)))).SigningStation);
            Assert.True(await Uow(() => service.GetConNoIsExit("HT-001-1")));

            // Worked totals: spot 90 with change 5 gives 95, and acceptance 100 with change 3
            // gives 97. The model also carries the parent contract number.
            var model = await Uow(() => service.GetModel(new EntityDto<Guid>(subId), change.Id.ToString()));
            Assert.Equal(95m, P(model, "spotPriceTotal"));
            Assert.Equal(97m, P(model, "acceptancePriceTotal"));
            Assert.Equal("HT-001", P(model, "ConNo"));

            var byId = new EntityDto<Guid>(change.Id);
            Assert.Equal(true, P(await Uow(() => service.ChangeConState(byId, "commit")), "Success"));
            Assert.Equal(new[] { "采购合同" }, Notifications());
            // Revoke withdraws a committed change, and a following confirm is refused with a
            // message.
            Assert.Equal(true, P(await Uow(() => service.ChangeConState(byId, "revoke")), "Success"));
            var refused = await Uow(() => service.ChangeConState(byId, "confirm"));
            Assert.Equal("变更合同未提交（对方已撤回）！", P(refused, "ErrorMsg"));
            await Uow(() => service.ChangeConState(byId, "commit"));
            //由须确认的对方机构确认
            Assert.Equal(false, P(await Uow(() => service.ChangeConState(byId, "confirm")), "Success"));
            // A user of OtherOrg is created, linked to that organization and signed in. Only then
            // does confirm succeed, after which the test signs back in as Admin.
            var userB = await Uow(() => Resolve<IRepository<SysUser, long>>().InsertAndGetId(new SysUser { LoginName = "b", UserName = "供方", IsActive = true, LoginPassword = PasswordOperator.HashPassword("b") }));
            WithUnitOfWork(() => Resolve<IRepository<UserOrganizationUnit, Guid>>().Insert(new UserOrganizationUnit { UserId = userB, OrgId = OtherOrg }));
            await LoginAs("b", "b");
            Assert.Equal(true, P(await Uow(() => service.ChangeConState(byId, "confirm")), "Success"));
            await LoginAs("Admin", "123qwe");
            // The confirmed change reaches state 2.
            Assert.Equal(2, (await Uow(() => service.GetAsync(byId))).ConState);

            await Uow(async () => { await service.DeleteAsync(byId); return 0; });
            Assert.Empty((await Uow(() => service.GetAllAsync(new ContractInputDto { MaxResultCount = 10 }))).Items);
            Assert.Null((await Uow(() => Resolve<IRepository<ContractSub, Guid>>().Get(subId))).ConChangesState);
        }

        [Fact]
        public async Task Operators_are_given_contracts_notified_listed_and_removed()
        {
            var first = (await Create(NewContract("HT-001", 2))).Id;
            var second = (await Create(NewContract("HT-002", 2))).Id;
            var service = Resolve<ConDataAuthorityAppService>();
            var orgId = Session.OrgId.Value;

            // The two entries for the same contract and user collapse. Both contracts come back
            // once, two notifications are sent, and the first contract lists a single authority,
            // the one with HasTMAuth.
            Assert.True(await Uow(() => service.Save(new List<ConDataAuthority>
            {
                new ConDataAuthority { ConId = first, UserId = 1, OrgId = orgId, HasTMAuth = true },
                new ConDataAuthority { ConId = first, UserId = 1, OrgId = orgId },
                new ConDataAuthority { ConId = second, UserId = 1, OrgId = orgId }
            }, 1)));
            Assert.Equal(new[] { first, second }.OrderBy(x => x), (await Uow(() => service.GetConDataAuthByUserId(1))).OrderBy(x => x));
            Assert.Equal(2, Notifications().Count);
            var listed = ((ListResultDto<ContractMainDto>)await Uow(() => Resolve<ContractAppService>().GetConListDto("HT-001"))).Items;
            Assert.True(Assert.Single(Assert.Single(listed).ConDataAuthorities).HasTMAuth);

            // Remove with only ConId drops the first contract's entry, leaving the second.
            Assert.True(await Uow(() => service.Remove(new List<ConDataAuthority> { new ConDataAuthority { ConId = first } })));
            Assert.Equal(second, Assert.Single(await Uow(() => service.GetConDataAuthByUserId(1))));

            // CreateAsync adds a single entry for another user, independent of user 1's entries.
            await Uow(() => service.CreateAsync(new ConDataAuthorityDto { ConId = first, UserId = 2, OrgId = orgId, HasACAuth = true }));
            Assert.Equal(first, Assert.Single(await Uow(() => service.GetConDataAuthByUserId(2))));
        }
    }
}
