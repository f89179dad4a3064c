/*
 * Integration tests of the SI assay services: orders (AssayMain) are split into numbered batches
 * (AssaySub) holding lab reports and sample ranges, and the tests cover creating, extending,
 * listing, editing and deleting them, the state workflow run through ChangeState, and lookups that
 * reach TM plans and plan nodes. Each fact first calls SeedContract, whose supplier is the
 * session's organization and whose demander is _orgB, then creates orders with CreateMain and
 * checks stored batches through Subs, which reads the repository directly. Run and RunAsync wrap
 * each call in a unit of work; Prop reads anonymous results.
 */
using Abp.Application.Services.Dto;
using Abp.Domain.Repositories;
using Abp.Notifications;
using DALREREL.TORNEVEL.Authorization.Users;
using DALREREL.TORNEVEL.Contract.Domain.Entities;
using DALREREL.TORNEVEL.SI.Application;
using DALREREL.TORNEVEL.SI.Application.Dtos;
using DALREREL.TORNEVEL.SI.Application.Services;
using DALREREL.TORNEVEL.SI.Domain.Entities;
using DALREREL.TORNEVEL.TM.Domain.Entities;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace DALREREL.TORNEVEL.Tests.SI
{
    public class SITests : TORNEVELTestBase
    {
        /// <summary>
        /// A fresh organization id per test instance; only the seeded contract, and in the workflow
        /// test a user link, refer to it, which lets assertions tell the counterparty apart from
        /// the session's organization.
        /// </summary>
        private readonly Guid _orgB = Guid.NewGuid();

        /// <summary>
        /// Synchronous counterpart of RunAsync: the value is captured in a local because
        /// WithUnitOfWork takes a delegate without a result.
        /// </summary>
        private T Run<T>(Func<T> func)
        {
            T result = default;
            WithUnitOfWork(() => { result = func(); });
            return result;
        }

        private async Task<T> RunAsync<T>(Func<Task<T>> func)
        {
            T result = default;
            await WithUnitOfWorkAsync(async () => { result = await func(); });
            return result;
        }

        /// <summary>
        /// Passes the delegate straight to WithUnitOfWorkAsync for calls with no result.
        /// </summary>
        private Task RunAsync(Func<Task> func) => WithUnitOfWorkAsync(func);

        /// <summary>a property of the anonymous objects that the services return</summary>
        private static object Prop(object obj, string name) => obj.GetType().GetProperty(name).GetValue(obj);
        /// <summary>
        /// Set by SeedContract; CreateMain and the contract assertions use them, so each fact calls
        /// SeedContract before creating orders.
        /// </summary>
        private Guid _conId, _conSubId;

        /// <summary>a contract between the admin's organization (seller) and organization B (buyer, confirms SI)</summary>
        private void SeedContract()
        {
            // New ids on every call, inserted in one unit of work so the contract row and its sub
            // row exist together before any order refers to them.
            _conId = Guid.NewGuid();
            _conSubId = Guid.NewGuid();
            WithUnitOfWork(() =>
            {
                // The demander's id and name are what order creation in assay mode 3 copies into
                // EntrustOrgId2 and EntrustCustomerName2, and the demander organization becomes
                // the ConfirmOrgId when a batch is committed.
                Resolve<IRepository<ContractMain, Guid>>().Insert(new ContractMain
                {
                    Id = _conId, ConNo = "HT001", SuppDeptId = Session.OrgId, SuppDeptName = "平台", DemanderDeptId = _orgB,
                    DemanderDeptName = "B公司", DemanderHeadName = "张三", DemanderTelphone = "123", SuppDeptConfirmed = "SI", DemanderConfirmed = "SI"
                });
                // AssayCount is not set here; confirmed batches add their transported weight to
                // it, 30.5 per linked record in the workflow test.
                Resolve<IRepository<ContractSub, Guid>>().Insert(new ContractSub { Id = _conSubId, ConId = _conId });
            });
        }

        /// <summary>
        /// Each call builds a batch with one lab report (Value 8, IsCon true, a new random
        /// StandardId) and two sample ranges V1 and V2, entrusted by the session's organization;
        /// state defaults to 0.
        /// </summary>
        private AssaySubDto NewSub(short state = 0) => new AssaySubDto
        {
            EntrustOrgId = Session.OrgId, State = state, SampleNo = "S1", SampleName = "煤样", AssayCustomerName = "检测中心",
            AssayLabReports = new List<AssayLabReportDto> { new AssayLabReportDto { StandardId = Guid.NewGuid(), Name = "水分", Value = 8, IsCon = true } },
            AssaySampleRanges = new List<AssaySampleRangeDto> { new AssaySampleRangeDto { VVCode = "V1" }, new AssaySampleRangeDto { VVCode = "V2" } }
        };

        /// <summary>
        /// Creates an order for the seeded contract with the given mode and batches; with no
        /// batches it creates an order that has none, which the listing test relies on.
        /// </summary>
        private Task<AssayMainDto> CreateMain(short assayMode, params AssaySubDto[] subs) =>
            RunAsync(() => Resolve<AssayMainAppService>().CreateAsync(new AssayMainDto
            {
                ConId = _conId, ConNo = "HT001", ConSubId = _conSubId, PlanCode = "P001", AssayMode = assayMode, AssaySubs = subs.ToList()
            }));

        /// <summary>
        /// Reads the batches of one order with AsNoTracking, ordered by BatchNo so index 0 is batch
        /// 1 and the sequence can be compared with expected batch numbers.
        /// </summary>
        private List<AssaySub> Subs(Guid mainId) => Run(() => Resolve<IRepository<AssaySub, Guid>>().GetAll().AsNoTracking()
            .Where(x => x.AssayMainId == mainId).OrderBy(x => x.BatchNo).ToList());

        [Fact]
        public async Task Assay_order_create_numbers_batches_fills_the_counterparty_and_extend_adds_batches()
        {
            SeedContract();
            // Two batches of state 3 in assay mode 3.
            var main = await CreateMain(3, NewSub(3), NewSub(3));

            var subs = Subs(main.Id);
            // Batches are numbered 1 and 2 in the order given, each gets its own number starting
            // with HY, and mode 3 copies the demander into the second entrust fields and stores
            // State 7 in place of the 3 that was sent.
            Assert.Equal(new[] { 1, 2 }, subs.Select(x => x.BatchNo));
            Assert.All(subs, x => Assert.StartsWith("HY", x.AssayNo));
            Assert.NotEqual(subs[0].AssayNo, subs[1].AssayNo);
            Assert.All(subs, x => { Assert.Equal(_orgB, x.EntrustOrgId2); Assert.Equal("B公司", x.EntrustCustomerName2); Assert.Equal(7, x.State); });

            // Add with the existing order Id appends a batch and continues the numbering, so the
            // new batch gets 3.
            await RunAsync(() => Resolve<AssayMainAppService>().Add(new AssayMainDto
            {
                Id = main.Id, ConId = _conId, ConNo = "HT001", ConSubId = _conSubId, PlanCode = "P001", AssayMode = 3, AssaySubs = new List<AssaySubDto> { NewSub() }
            }));
            Assert.Equal(new[] { 1, 2, 3 }, Subs(main.Id).Select(x => x.BatchNo));

            var model = Run(() => Resolve<AssayMainAppService>().GetModel(new EntityDto<Guid>(main.Id)));
            Assert.Equal("HT001", model.ConNo);
            // GetSecTestModel returns an object that is cast back to AssayMainDto for the Id
            // check.
            var secTest = (AssayMainDto)await RunAsync(() => Resolve<AssayMainAppService>().GetSecTestModel(new EntityDto<Guid>(main.Id)));
            Assert.Equal(main.Id, secTest.Id);
            // The same order is also readable through the IAssayAppService CRUD interface by its
            // id.
            var crud = await RunAsync(() => Resolve<IAssayAppService>().GetAsync(new EntityDto<Guid>(main.Id)));
            Assert.Equal("P001", crud.PlanCode);
        }

        [Fact]
        public async Task Assay_sheets_are_listed_read_edited_and_deleted_with_batches_renumbered()
        {
            SeedContract();
            var main = await CreateMain(0, NewSub(), NewSub());
            var service = Resolve<AssaySubAppService>();

            // orgType 2 lists both batches of this order; sorted by State, the first item's
            // StateName is the label the service gives state 0.
            var page = await RunAsync(() => service.GetAll(new AssayInputDto { orgType = 2, Sorting = "State", MaxResultCount = 10 }));
            Assert.Equal(2, page.TotalCount);
            Assert.Equal("待化验", Prop(page.Items[0], "StateName"));
            // Filtering on State 6 finds nothing because both batches are still in state 0.
            Assert.Equal(0, (await RunAsync(() => service.GetAll(new AssayInputDto { orgType = 2, State = 6, Sorting = "State", MaxResultCount = 10 }))).TotalCount);
            //尚未分批的化验通知单也在列表中，按化验机构名称查找时不出错
            await CreateMain(0);
            Assert.Equal(2, (await RunAsync(() => service.GetAll(new AssayInputDto { AssayCustomerName = "检测", Sorting = "State", MaxResultCount = 10 }))).TotalCount);

            var first = Subs(main.Id)[0];
            // GetModel returns an anonymous object; Prop pulls its AssaySub DTO, which holds the
            // one report, the two ranges and CanEdit true for a batch in state 0.
            var model = await RunAsync(() => service.GetModel(new EntityDto<Guid>(first.Id)));
            var dto = (AssaySubDto)Prop(model, "AssaySub");
            Assert.Single(dto.AssayLabReports);
            Assert.Equal(2, dto.AssaySampleRanges.Count);
            Assert.True(dto.CanEdit);

            // The edit changes the report value to 9.5 and drops range V2.
            dto.AssayLabReports[0].Value = 9.5;
            dto.AssaySampleRanges.Remove(dto.AssaySampleRanges.Single(x => x.VVCode == "V2"));
            // AttFiles and AssayMain are cleared before UpdateAsync, as before every UpdateAsync
            // call in this file.
            dto.AttFiles = null;
            dto.AssayMain = null;
            await RunAsync(() => service.UpdateAsync(dto));
            WithUnitOfWork(() =>
            {
                // The update rewrites the child rows: the report keeps one row with the new value,
                // and the removed range is deleted so only V1 remains.
                Assert.Equal(9.5, Resolve<IRepository<AssayLabReport, Guid>>().GetAll().Single(x => x.AssaySubId == first.Id).Value);
                Assert.Equal("V1", Resolve<IRepository<AssaySampleRange, Guid>>().GetAll().Single(x => x.AssaySubId == first.Id).VVCode);
            });

            // DeleteAssaySub needs the order id too; deleting batch 1 removes its reports and
            // ranges and renumbers the remaining batch from 2 to 1.
            await RunAsync(() => service.DeleteAssaySub(new EntityDto<Guid>(first.Id), main.Id));
            var left = Subs(main.Id);
            Assert.Equal(1, Assert.Single(left).BatchNo);
            Assert.False(Run(() => Resolve<IRepository<AssayLabReport, Guid>>().GetAll().Any(x => x.AssaySubId == first.Id)
                || Resolve<IRepository<AssaySampleRange, Guid>>().GetAll().Any(x => x.AssaySubId == first.Id)));
            // Deleting the last batch also deletes its order.
            await RunAsync(() => service.DeleteAssaySub(new EntityDto<Guid>(left[0].Id), main.Id));
            Assert.False(Run(() => Resolve<IRepository<AssayMain, Guid>>().GetAll().Any(x => x.Id == main.Id)));
            //删除化验单连同其化验
            var other = await CreateMain(0, NewSub());
            // Deleting the order through AssayMainAppService removes its batch as well.
            await RunAsync(() => Resolve<AssayMainAppService>().DeleteAsync(new EntityDto<Guid>(other.Id)));
            Assert.Empty(Subs(other.Id));
        }

        [Fact]
        public async Task A_sheet_edit_that_notifies_the_sub_admins_stores_the_added_report_and_sample_rows()
        {
            SeedContract();
            // Every role is flagged as sub-admin straight through the DbContext, so the edit below
            // has sub-admin recipients to notify.
            UsingDbContext(db => { foreach (var role in db.Roles) role.IsSubAdmin = true; return db.SaveChanges(); });
            var main = await CreateMain(0, NewSub());
            var service = Resolve<AssaySubAppService>();
            var dto = (AssaySubDto)Prop(await RunAsync(() => service.GetModel(new EntityDto<Guid>(Subs(main.Id)[0].Id))), "AssaySub");
            // A second report is added and range V2 is swapped for V3, so the update has to insert
            // new rows, delete V2 and keep the rest.
            dto.AssayLabReports.Add(new AssayLabReportDto { StandardId = Guid.NewGuid(), Name = "灰分", Value = 12 });
            dto.AssaySampleRanges.Remove(dto.AssaySampleRanges.Single(x => x.VVCode == "V2"));
            dto.AssaySampleRanges.Add(new AssaySampleRangeDto { VVCode = "V3" });
            dto.AttFiles = null;
            dto.AssayMain = null;

            await RunAsync(() => service.UpdateAsync(dto));
            // At least one notification row exists after the update.
            Assert.NotEmpty(Run(() => Resolve<IRepository<UserNotificationInfo, Guid>>().GetAll().ToList()));
            WithUnitOfWork(() =>
            {
                Assert.Equal(new[] { "水分", "灰分" }, Resolve<IRepository<AssayLabReport, Guid>>().GetAll().Where(x => x.AssaySubId == dto.Id).Select(x => x.Name).OrderBy(x => x));
                Assert.Equal(new[] { "V1", "V3" }, Resolve<IRepository<AssaySampleRange, Guid>>().GetAll().Where(x => x.AssaySubId == dto.Id).Select(x => x.VVCode).OrderBy(x => x));
            });
        }

        [Fact]
        public async Task Workflow_steps_set_the_states_keep_reject_history_notify_the_counterparty_and_confirm_adds_the_assayed_quantity()
        {
            SeedContract();
            long userB = 0;
            Guid transDataId = Guid.NewGuid();
            WithUnitOfWork(() =>
            {
                // User B is a main account linked to _orgB, which makes it the recipient of the
                // commit notification.
                userB = Resolve<IRepository<SysUser, long>>().InsertAndGetId(new SysUser { LoginName = "b", UserName = "B主账号", IsMainAccount = true });
                Resolve<IRepository<UserOrganizationUnit, Guid>>().Insert(new UserOrganizationUnit { UserId = userB, OrgId = _orgB });
                // A transport record of 30.5 that the AssayRange below links to the order through
                // VVCode V1; confirm takes its SendSuttle as the assayed quantity.
                Resolve<IRepository<HandoverNodesTransData, Guid>>().Insert(new HandoverNodesTransData { Id = transDataId, VVCode = "V1", UnitName = "吨", SendSuttle = 30.5m });
            });
            var main = await CreateMain(3, NewSub(2));
            Run(() => Resolve<IRepository<AssayRange, Guid>>().Insert(new AssayRange { AssayMainId = main.Id, VVCode = "V1", HandoverTransDataId = transDataId }));
            var id = Subs(main.Id)[0].Id;
            var service = Resolve<AssaySubAppService>();
            // Step runs one ChangeState action in its own unit of work; State re-reads the stored
            // batch so each assertion sees what was saved.
            Task<bool> Step(string optType, string reason = null) => RunAsync(() => service.ChangeState(new EntityDto<Guid>(id), optType, reason));
            short State() => Subs(main.Id)[0].State;

            // Commit moves the batch to state 3, sets ConfirmOrgId to the contract's demander and
            // notifies user B.
            Assert.True(await Step("commit"));
            Assert.Equal(3, State());
            Assert.Equal(_orgB, Subs(main.Id)[0].ConfirmOrgId);
            Assert.NotEmpty(Run(() => Resolve<IRepository<UserNotificationInfo, Guid>>().GetAll().Where(x => x.UserId == userB).ToList()));

            // Reject (state 4) and rejecttoassay (back to 0) both return true; the reject reason
            // is what the reject history keeps.
            Assert.True(await Step("reject", "水分超标"));
            Assert.Equal(4, State());
            Assert.True(await Step("rejecttoassay", "重新化验"));
            Assert.Equal(0, State());
            // Each history list holds exactly one entry after the reject and rejecttoassay steps.
            var history = await RunAsync(() => Resolve<IAssayAppService>().GetEnRejectList(new AssayRejectInputDto { AssayId = id, MaxResultCount = 10 }));
            Assert.Equal("水分超标", Assert.Single(history.Items).RejectCon);
            Assert.Single((await RunAsync(() => Resolve<IAssayAppService>().GetAssayRejectList(new AssayRejectInputDto { AssayId = id, MaxResultCount = 10 }))).Items);

            // bind sets state 2, confirm sets 6 and adds the linked 30.5 to
            // ContractSub.AssayCount, and cancellation sets 5.
            Assert.True(await Step("bind"));
            Assert.Equal(2, State());
            Assert.True(await Step("confirm"));
            Assert.Equal(6, State());
            Assert.Equal(30.5m, Run(() => Resolve<IRepository<ContractSub, Guid>>().Get(_conSubId).AssayCount));
            Assert.True(await Step("cancellation"));
            Assert.Equal(5, State());

            //联合化验单修改即生效，化验量计入合同
            var edited = await CreateMain(3, NewSub());
            // The second order links the same 30.5 record.
            Run(() => Resolve<IRepository<AssayRange, Guid>>().Insert(new AssayRange { AssayMainId = edited.Id, VVCode = "V1", HandoverTransDataId = transDataId }));
            var dto = (AssaySubDto)Prop(await RunAsync(() => service.GetModel(new EntityDto<Guid>(Subs(edited.Id)[0].Id))), "AssaySub");
            // Saving a batch of a mode-3 order with State 2 through UpdateAsync stores it as 6 at
            // once.
            dto.State = 2;
            dto.AttFiles = null;
            dto.AssayMain = null;
            await RunAsync(() => service.UpdateAsync(dto));
            Assert.Equal(6, Subs(edited.Id)[0].State);
            // AssayCount becomes 61, the first confirm's 30.5 plus this one's 30.5; the earlier
            // cancellation did not subtract its amount.
            Assert.Equal(61m, Run(() => Resolve<IRepository<ContractSub, Guid>>().Get(_conSubId).AssayCount));
        }

        [Fact]
        public async Task Lookups_find_assays_of_a_contract_sample_ranges_pickers_and_the_tm_plans_and_nodes()
        {
            SeedContract();
            // Two batches in states 2 and 4.
            var main = await CreateMain(0, NewSub(2), NewSub(4));
            var service = Resolve<AssaySubAppService>();
            var subs = Subs(main.Id);

            // GetAssayListByConId counts both batches of the contract, while GetAllAssayByConId
            // returns only one of them in AssaySubs.
            Assert.Equal(2, (await RunAsync(() => service.GetAssayListByConId(new EntityDto<Guid>(_conId)))).TotalCount);
            var byCon = await RunAsync(() => service.GetAllAssayByConId(new EntityDto<Guid>(_conId)));
            Assert.Single((List<AssaySubDto>)Prop(byCon, "AssaySubs"));
            // The sample-range view of the first batch returns its two ranges.
            Assert.Equal(2, (await RunAsync(() => service.GetAssaySampleRangesView(new AssayRangeInputDto { AssaySubId = subs[0].Id, MaxResultCount = 10 }))).TotalCount);
            var tested = await RunAsync(() => service.GetPageByAssaySampleAsync(new AssayInputDto { MaxResultCount = 10 }));
            Assert.Equal(2, tested.TotalCount);
            // KeyWord names the sample-name field and ConNo the contract; both batches share the
            // sample name, yet a single item comes back.
            var names = await RunAsync(() => service.GetPageByAssaySampleAsync(new AssayInputDto { KeyWord = "SI.Assay.SampleName", ConNo = "HT001", MaxResultCount = 10 }));
            Assert.Equal("煤样", Assert.Single(names.Items).SampleName);
            // The ReportWriter option with the contract and mode 0 returns only the batch in state
            // 2.
            var report = await RunAsync(() => service.GetPageByAssaySampleAsync(new AssayInputDto { OptType = "ReportWriter", conId = _conId, AssayMode = 0, MaxResultCount = 10 }));
            Assert.Equal(subs[0].Id, Assert.Single(report.Items).Id);
            // AssayType "0" finds both batches of this mode-0 order and "3" finds none.
            Assert.Equal(2, (await RunAsync(() => service.GetPagedSubInfoList(new AssayInputDto { AssayType = "0", MaxResultCount = 10 }))).TotalCount);
            Assert.Equal(0, (await RunAsync(() => service.GetPagedSubInfoList(new AssayInputDto { AssayType = "3", MaxResultCount = 10 }))).TotalCount);

            var planId = Guid.NewGuid();
            WithUnitOfWork(() =>
            {
                // A TM plan under the seeded contract with three nodes of types 1, 2 and 4.
                Resolve<IRepository<Plan, Guid>>().Insert(new Plan
                {
                    Id = planId, ContractId = _conId, ContractNo = "HT001", PlanCode = "JH001", ProductName = "煤", Unit = "吨", HandoverType = "0103",
                    HandoverPlaceAddr = "港口", Origin = "A", Destination = "B"
                });
                var nodes = Resolve<IRepository<PlanNodes, Guid>>();
                nodes.Insert(new PlanNodes { PlanId = planId, NodeType = 1, NodeName = "工厂", OrderNum = 1 });
                nodes.Insert(new PlanNodes { PlanId = planId, NodeType = 2, NodeName = "运输", OrderNum = 2 });
                nodes.Insert(new PlanNodes { PlanId = planId, NodeType = 4, NodeName = "码头", OrderNum = 3 });
            });
            var assay = Resolve<AssayAppService>();
            // GetPlanListDto finds the plan of the contract by a fragment of its code.
            Assert.Single(Run(() => assay.GetPlanListDto("JH", _conId)).Items);
            // No handover nodes were created for this plan, so the handover list is empty.
            Assert.Empty(Run(() => assay.GetHandoverNodeList(new EntityDto<Guid>(planId))).Items);
            // The node picker leaves out the type-2 node and appends a bracketed suffix to each
            // remaining name; the first node gets TransmitType 1.
            var planNodes = Run(() => assay.GetPlanNodesListDto(null, planId)).Items.Cast<PlanNodeDto>().ToList();
            Assert.Equal(new[] { "工厂(收货/发货)", "码头(收货)" }, planNodes.Select(x => x.NodeName));
            Assert.Equal(1, planNodes[0].TransmitType);
        }
    }
}
