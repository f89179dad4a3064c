/*
 * Drives the transport-management services through plans and their route nodes, weighing records,
 * delegations, handover orders and dashboards, against the test database. Most tests start from
 * CreatePlan, which builds a plan with three nodes and one sub per node. Sub then reloads the sub
 * of a chosen node type straight from the repository, so a test can see what a service changed.
 * Service calls and repository reads run inside units of work through the WithUnitOfWork and Uow
 * helpers. Several tests pass Ids from one service's result into the next call, so the calls
 * within a test must stay in order.
 */
using Abp.Application.Services.Dto;
using Abp.Authorization;
using Abp.Domain.Repositories;
using DALREREL.TORNEVEL.Pub.Application.Dtos;
using DALREREL.TORNEVEL.TM.Application.Dtos;
using DALREREL.TORNEVEL.TM.Application.Services;
using DALREREL.TORNEVEL.TM.Controllers;
using DALREREL.TORNEVEL.TM.Domain.Entities;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace DALREREL.TORNEVEL.Tests.TM
{
    public class TMTests : TORNEVELTestBase
    {
        /// <summary>
        /// One product Guid shared by every plan and handover order the tests create.
        /// </summary>
        private static readonly Guid ProductId = Guid.Parse("8A0D3C6E-1F2B-4C5D-9E7F-0000000000AA");

        //始发地 -> 运输1（汽运）-> 目的地
        private async Task<PlanDto> CreatePlan(int planState = 0, Guid? contractId = null, string contractNo = null, string handoverType = "0102")
        {
            // Creates a plan for 100 with a type 1 node carrying a send address and coordinate, a
            // type 2 node planning to send 50, and a type 4 node. The type 4 node is marked
            // IsHandover only when a contract number is passed. planState, the contract fields and
            // handoverType are the inputs the tests vary. The type 1 coordinate is the point the
            // sign-in test measures distance from.
            return await Uow(() => Resolve<PlanAppService>().Create(new PlanDataDto
            {
                Plan = new PlanDto { PlanType = 1, PlanCode = "P001", PlanState = planState, ContractId = contractId, ContractNo = contractNo, SuppCustomerId = Guid.Parse("8A0D3C6E-1F2B-4C5D-9E7F-000000000002"), SuppOrgtName = "甲公司", DemanderCustomerId = Guid.Parse("8A0D3C6E-1F2B-4C5D-9E7F-0000000000BB"), DemanderOrgName = "乙公司", ProductId = ProductId, ProductName = "矿石", PlanAmount = 100, Unit = "吨", HandoverType = handoverType, HandoverPlaceAddr = "甲港码头" },
                NodeList = new List<PlanNodeData>
                {
                    new PlanNodeData { Type = 1, Index = 1, Name = "始发地", Data = new List<PlanNodesSubDto> { new PlanNodesSubDto { SendAddress = "甲港", SendCoordinate = "116.368904,39.923423", Unit = "吨" } } },
                    new PlanNodeData { Type = 2, Index = 1, Name = "运输1", Data = new List<PlanNodesSubDto> { new PlanNodesSubDto { TransType = 1, PlanSendAmount = 50, Unit = "吨" } } },
                    new PlanNodeData { Type = 4, Index = 2, Name = "目的地", IsHandover = contractNo != null, Data = new List<PlanNodesSubDto> { new PlanNodesSubDto { RecAddress = "乙库", Unit = "吨" } } }
                }
            }));
        }

        /// <summary>
        /// Loads the first sub of the plan whose node has the given NodeType, including PlanNode so
        /// NodeName and NodeState can be read. Each call queries afresh, so it sees what earlier
        /// units of work committed. First throws if no such node exists.
        /// </summary>
        private PlanNodesSub Sub(Guid planId, int nodeType) => WithUnitOfWork(() =>
            Resolve<IRepository<PlanNodesSub, Guid>>().GetAllIncluding(x => x.PlanNode).First(x => x.PlanId == planId && x.PlanNode.NodeType == nodeType));

        //服务调用与程序中一样在工作单元内进行
        private T WithUnitOfWork<T>(Func<T> func)
        {
            T result = default;
            WithUnitOfWork(() => { result = func(); });
            return result;
        }

        /// <summary>
        /// Async counterpart of WithUnitOfWork: it awaits func inside the unit of work and returns
        /// its result. Exceptions reach the caller, and the ThrowsAsync checks depend on that.
        /// </summary>
        private async Task<T> Uow<T>(Func<Task<T>> func)
        {
            T result = default;
            await WithUnitOfWorkAsync(async () => { result = await func(); });
            return result;
        }

        /// <summary>
        /// Overload for calls that return no value, such as Update and Delete.
        /// </summary>
        private Task Uow(Func<Task> func) => WithUnitOfWorkAsync(func);

        /// <summary>
        /// Covers the whole life of one plan: create, list, view, edit, delegated fill, node
        /// removal, a refused close and delete.
        /// </summary>
        [Fact]
        public async Task A_plan_is_created_with_routes_nodes_and_subs_listed_viewed_edited_filled_and_deleted()
        {
            var plans = Resolve<PlanAppService>();
            var created = await CreatePlan();

            var list = await Uow(() => plans.GetAll(new PlanSearchDto { MaxResultCount = 10, Sorting = "PlanCode" }));
            Assert.Equal("P001", list.Items.Single().PlanCode);
            // Get is synchronous and returns NodeList in route order. The index-based edits below
            // rely on this: NodeList[1] is the type 2 node.
            var view = WithUnitOfWork(() => plans.Get(created.Id));
            Assert.Equal(new[] { 1, 2, 4 }, view.NodeList.Select(x => x.Type).ToArray());
            // SubName is generated by the service, since CreatePlan sets none.
            Assert.Equal("汽运1", view.NodeList[1].Data.Single().SubName);
            Assert.Equal("运输1", Sub(created.Id, 2).PlanNode.NodeName);
            Assert.NotNull(WithUnitOfWork(() => plans.GetAgentPlanInfo(created.Id)));

            //编辑并审核：计划量、运输量，删除一个运输节点
            view.Plan.PlanAmount = 120;
            // PlanState 1 is sent along with the edits to the amounts.
            view.Plan.PlanState = 1;
            view.NodeList[1].Data[0].PlanSendAmount = 60;
            await Uow(() => plans.Update(view));
            Assert.Equal(60, Sub(created.Id, 2).PlanSendAmount);
            // Reloads the view so the later edits start from the saved values.
            view = WithUnitOfWork(() => plans.Get(created.Id));
            Assert.Equal(120, view.Plan.PlanAmount);
            //代理人补充计划：运输量不得超过计划量
            view.NodeList[1].IsEdit = true;
            // IsEdit marks the node touched by the delegated fill. 500 exceeds the plan amount of
            // 120, so FillUpdate throws a UserFriendlyException whose message names the node.
            view.NodeList[1].Data[0].PlanSendAmount = 500;
            var error = await Assert.ThrowsAsync<Abp.UI.UserFriendlyException>(() => Uow(() => plans.FillUpdate(view)));
            Assert.Equal("运输1下计划量超限！", error.Message);
            // 40 stays within 120, so the same call succeeds and the sub stores 40.
            view.NodeList[1].Data[0].PlanSendAmount = 40;
            await Uow(() => plans.FillUpdate(view));
            Assert.Equal(40, Sub(created.Id, 2).PlanSendAmount);
            // Removing NodeList[1] and saving deletes the type 2 node, leaving types 1 and 4.
            view.NodeList.RemoveAt(1);
            await Uow(() => plans.Update(view));
            Assert.Equal(new[] { 1, 4 }, WithUnitOfWork(() => plans.Get(created.Id)).NodeList.Select(x => x.Type).ToArray());

            //节点未全部完成时计划不能关闭
            Assert.Equal(0, await Uow(() => plans.UpdatePlanState(new EntityDto<Guid>(created.Id))));

            // After Delete the same search reports a TotalCount of 0.
            await Uow(() => plans.Delete(new EntityDto<Guid>(created.Id)));
            Assert.Equal(0, (await Uow(() => plans.GetAll(new PlanSearchDto { MaxResultCount = 10, Sorting = "PlanCode" }))).TotalCount);
        }

        /// <summary>
        /// Records one dispatch and its receipt, then reads them back through sums, lists, the
        /// Excel export and the daily dashboard.
        /// </summary>
        [Fact]
        public async Task Dispatch_and_receipt_are_recorded_summed_listed_exported_and_shown_on_the_dashboard()
        {
            var plan = await CreatePlan();
            var trans = Sub(plan.Id, 2);
            var end = Sub(plan.Id, 4);
            var service = Resolve<TransDataAppService>();

            // Creating a dispatch of 30 adds it to the type 2 sub's RealSendAmount.
            var sent = await Uow(() => service.Create(new PlanNodesTransDataDto { PlanId = plan.Id, TransNodeId = trans.Id, SendNodeId = trans.Id, RecNodeId = end.Id, VVCode = "鲁A001", UnitName = "运输公司", SendTime = DateTime.Now, SendSuttle = 30 }));
            Assert.Equal(30, Sub(plan.Id, 2).RealSendAmount);

            // The same Dto is reused for the receipt, with RecTime and RecSuttle 29 added.
            sent.RecNodeId = end.Id; sent.RecTime = DateTime.Now; sent.RecSuttle = 29;
            await Uow(() => service.Receive(sent));
            var saved = WithUnitOfWork(() => Resolve<IRepository<PlanNodesTransData, Guid>>().Get(sent.Id));
            // After receipt DataState is 1 and Profit is received minus sent: 29 - 30 = -1. The
            // destination sub's RealRecAmount becomes 29.
            Assert.Equal(1, saved.DataState);
            Assert.Equal(-1, saved.Profit);
            Assert.Equal(29, Sub(plan.Id, 4).RealRecAmount);

            // Sum of SendSuttle over the type 2 sub's records; only the 30 exists so far.
            Assert.Equal(30, WithUnitOfWork(() => service.GetTransDataSumSuttle(new PlanSubSearchDto { PlanId = plan.Id, NodesSubId = trans.Id, NodeId = trans.Id })));
            var all = await Uow(() => service.GetAll(new PlanSubSearchDto { PlanId = plan.Id, NodesSubId = trans.Id, NodeId = trans.Id, MaxResultCount = 10 }));
            Assert.Equal("鲁A001", all.Items.Single().VVCode);

            // The export controller returns a FileStreamResult; the test checks only that its
            // stream is not empty.
            var file = (FileStreamResult)WithUnitOfWork(() => Resolve<TransDataExportController>().ExportToExcel(new TransDataExportSearchDto { PlanId = plan.Id, NodesSubId = trans.Id, NodesSubType = 2, SectionName = "运输1" }));
            Assert.True(file.FileStream.Length > 0);

            //核对日（前天）的过磅合计附在今日发货人后
            await Uow(() => service.Create(new PlanNodesTransDataDto { PlanId = plan.Id, TransNodeId = trans.Id, SendNodeId = trans.Id, VVCode = "鲁A002", UnitName = "运输公司", SendTime = DateTime.Today.AddDays(-2).AddHours(9), SendSuttle = 20 }));
            // GetTodayTransData returns a dictionary keyed by field name. Today's totals count
            // only the 30 sent and 29 received today. The 20 sent two days ago appears in the
            // GroupSend text as a count of 1 and a total of 20.
            var today = WithUnitOfWork(() => service.GetTodayTransData());
            Assert.Equal(30m, today["SendSuttle"]);
            Assert.Equal(29m, today["RecSuttle"]);
            Assert.Contains("昨日累计：1 20", Newtonsoft.Json.JsonConvert.SerializeObject(today["GroupSend"]));

            //已接收的数据不能删除
            Assert.Equal(0, await Uow(() => service.Delete(new EntityDto<Guid>(sent.Id))));
        }

        [Fact]
        public async Task A_delegation_is_created_listed_shown_in_the_agents_inboxes_updates_the_plan_is_received_and_deleted()
        {
            // The plan is created with PlanState 1 for the delegation tests.
            var plan = await CreatePlan(1);
            var trans = Sub(plan.Id, 2);
            var agents = Resolve<AgentAppService>();

            // Create returns 1. The agent user Ids are given as the string "1", and the inbox and
            // node-update checks below treat this delegation as the caller's own.
            Assert.Equal(1, await Uow(() => agents.Create(new PlanNodesAgentDto { PlanId = plan.Id, NodeId = trans.NodeId, NodeSubId = trans.Id, AgentType = 3, BusinessTypes = "1-2", BusinessContent = "发货", AgentUserIds = "1", AgentUserName = "Admin", AgentUserTel = "13800000000" })));
            var agent = WithUnitOfWork(() => agents.GetPlanAgentList(new AgentPlanSearchDto { PlanId = plan.Id, NodeSubId = trans.Id })).Items.Single();
            Assert.Equal("Admin", agent.AgentUserName);
            Assert.Equal(1, WithUnitOfWork(() => agents.GetAgentPlanList(new AgentPlanSearchDto { MaxResultCount = 10, Sorting = "Id" })).TotalCount);

            // The mobile inbox filtered by AgentState 0 lists this new delegation, which has not
            // yet been received.
            Assert.Equal(1, WithUnitOfWork(() => agents.GetMobileAgentPlanList(new AgentPlanSearchDto { AgentState = 0, MaxResultCount = 10, Sorting = "Id" })).TotalCount);

            //代理人从节点更新计划
            var sub = WithUnitOfWork(() => agents.GetAgentPlanNode(trans.Id));
            // Editing the planned amount through the agent's node view writes through to the plan
            // sub, so 45 replaces 50.
            sub.PlanSendAmount = 45;
            await Uow(() => agents.UpdatePlanByNodeAsync(sub));
            Assert.Equal(45, Sub(plan.Id, 2).PlanSendAmount);
            //不是代理人的节点不能更新
            var notMine = WithUnitOfWork(() => agents.GetAgentPlanNode(Sub(plan.Id, 1).Id));
            // The type 1 sub has no delegation to the caller, so the same update is refused with
            // an AbpAuthorizationException.
            await Assert.ThrowsAsync<AbpAuthorizationException>(() => Uow(() => agents.UpdatePlanByNodeAsync(notMine)));

            // AgentReceive is called with the plan Id, yet it moves the delegation's AgentState
            // from 0 to 1.
            await Uow(() => agents.AgentReceive(new EntityDto<Guid>(plan.Id)));
            Assert.Equal(1, WithUnitOfWork(() => agents.GetAgentInfo(new EntityDto<Guid>(agent.Id))).AgentState);

            await Uow(() => agents.Delete(new EntityDto<Guid>(agent.Id)));
            // After Delete the node has no delegations left.
            Assert.Empty(WithUnitOfWork(() => agents.GetPlanAgentList(new AgentPlanSearchDto { PlanId = plan.Id, NodeSubId = trans.Id })).Items);

            //始发地的收货任务：没有上一环节
            var start = Sub(plan.Id, 1);
            // A delegation on the type 1 node, which has no earlier step, must still reach the
            // inbox. The earlier delegation was deleted, so the count of 1 is this one.
            await Uow(() => agents.Create(new PlanNodesAgentDto { PlanId = plan.Id, NodeId = start.NodeId, NodeSubId = start.Id, AgentType = 3, BusinessTypes = "1-1", BusinessContent = "收货", AgentUserIds = "1", AgentUserName = "Admin", AgentUserTel = "13800000000" }));
            Assert.Equal(1, WithUnitOfWork(() => agents.GetMobileAgentPlanList(new AgentPlanSearchDto { AgentState = 0, MaxResultCount = 10, Sorting = "Id" })).TotalCount);
        }

        [Fact]
        public async Task Storage_areas_and_vehicles_are_kept_per_node_and_agent_tasks_bookmarked()
        {
            var plan = await CreatePlan();
            var end = Sub(plan.Id, 4);
            // One search Dto serves both areas and vehicles, since both are kept per plan and node
            // sub.
            var search = new PlanSubSearchDto { PlanId = plan.Id, NodesSubId = end.Id, MaxResultCount = 10, Sorting = "Id" };

            var areas = Resolve<WHAreasAppService>();
            var area = await Uow(() => areas.Create(new PlanNodesWHAreasDto { PlanId = plan.Id, NodeSubId = end.Id, WHAreaName = "一号垛位", StoreAmount = 10, BeginTime = DateTime.Today, EndTime = DateTime.Today.AddDays(1) }));
            area.WHAreaName = "二号垛位";
            await Uow(() => areas.Update(area));
            Assert.Equal("二号垛位", (await Uow(() => areas.GetAll(search))).Items.Single().WHAreaName);
            await Uow(() => areas.Delete(new EntityDto<Guid>(area.Id)));
            // After Delete the per-node area list is empty.
            Assert.Empty(WithUnitOfWork(() => areas.GetNodeWHAreaList(search)).Items);

            var vv = Resolve<VVInfoAppService>();
            var car = await Uow(() => vv.Create(new PlanNodesVVInfoDto { PlanId = plan.Id, NodeSubId = end.Id, VVCode = "鲁A001", UnitName = "运输公司", Driver = "张三", DriverTel = "13800000000", LoadWeight = 30 }));
            car.Driver = "李四";
            await Uow(() => vv.Update(car));
            Assert.Equal("李四", (await Uow(() => vv.GetAll(search))).Items.Single().Driver);
            // A random PlanId with the same node sub returns nothing, so the vehicle list filters
            // by plan as well as by sub.
            Assert.Equal(0, (await Uow(() => vv.GetAll(new PlanSubSearchDto { PlanId = Guid.NewGuid(), NodesSubId = end.Id, MaxResultCount = 10, Sorting = "Id" }))).TotalCount);

            var marks = Resolve<MarkingTaskAppService>();
            var agents = Resolve<AgentAppService>();
            await Uow(() => agents.Create(new PlanNodesAgentDto { PlanId = plan.Id, NodeId = end.NodeId, NodeSubId = end.Id, AgentType = 3, BusinessTypes = "1-1", BusinessContent = "收货", AgentUserIds = "1", AgentUserName = "Admin", AgentUserTel = "13800000000" }));
            var agentId = WithUnitOfWork(() => agents.GetPlanAgentList(new AgentPlanSearchDto { PlanId = plan.Id })).Items.Single().Id;
            // The marking task points at the destination delegation through its Id, which is read
            // back from the delegation list.
            var mark = await Uow(() => marks.Create(new MarkingTaskDto { PlanId = plan.Id, NodeId = end.NodeId, NodeSubId = end.Id, AgentId = agentId, BusinessTypes = "1-1" }));
            // GetList shows the plan code taken from the linked plan.
            Assert.Equal("P001", WithUnitOfWork(() => marks.GetList(new DALREREL.TORNEVEL.Core.Dto.RequestQueryBaseDto { MaxResultCount = 10, Sorting = "Id" })).Items.Single().PlanCode);
            // CancelTask returns true.
            Assert.True(await Uow(() => marks.CancelTask(new EntityDto<Guid>(mark.Id))));
            // The row is gone even with query filters ignored, so cancelling removes it outright
            // rather than soft-deleting it.
            Assert.False(WithUnitOfWork(() => Resolve<IRepository<MarkingTask, Guid>>().GetAll().IgnoreQueryFilters().Any(x => x.Id == mark.Id)));
            Assert.Equal(0, WithUnitOfWork(() => marks.GetList(new DALREREL.TORNEVEL.Core.Dto.RequestQueryBaseDto { MaxResultCount = 10, Sorting = "Id" })).TotalCount);
        }

        [Fact]
        public async Task A_handover_order_is_created_with_its_plan_given_weighing_data_train_bills_published_copied_imported_and_deleted_with_it()
        {
            var handovers = Resolve<HandoverAppService>();
            // Creating the order also saves the nested node, its weighing record and that record's
            // attachment, and it sets PlanId on the result to a plan created with it.
            var created = await Uow(() => handovers.Create(new HandoverDto
            {
                HandoverCode = "JH001", ProductId = ProductId, ProductName = "矿石", PlanAmount = 80, Unit = "吨", HandoverType = "0104", HandoverPlaceAddr = "甲港码头",
                SuppCustomerId = Guid.Parse("8A0D3C6E-1F2B-4C5D-9E7F-000000000002"), SuppDeptName = "甲公司", DemanderCustomerId = Guid.NewGuid(), DemanderDeptName = "乙公司", SubName = "一号库", HandoverState = 0,
                HandoverNodes = new List<HandoverNodesDto> { new HandoverNodesDto { HandoverNodesTransDatas = new List<HandoverNodesTransDataDto> { new HandoverNodesTransDataDto { VVCode = "鲁A000", UnitName = "运输公司", SendTime = DateTime.Now,
                    Attachments = new List<AttachmentsDto> { new AttachmentsDto { OldName = "票.jpg", NewName = "a.jpg", Suffix = ".jpg", Size = 1, Url = "/upload/a.jpg" } } } } } }
            }));
            // The record's attachment reads back as its bill URL; a null bill type is passed.
            Assert.Equal("/upload/a.jpg", WithUnitOfWork(() => handovers.GetTransDataBillList(created.HandoverNodes[0].HandoverNodesTransDatas[0].Id, null)).Single().BillUrl);

            Assert.Equal("JH001", (await Uow(() => handovers.GetAll(new PlanSearchDto { MaxResultCount = 10 }))).Items.Single().HandoverCode);
            Assert.Equal("一号库", (await Uow(() => handovers.Get(new EntityDto<Guid>(created.Id)))).SubName);
            // The generated plan is flagged IsHandoverUpdata, and its type 1 sub takes the order's
            // SubName.
            var plan = WithUnitOfWork(() => Resolve<IRepository<Plan, Guid>>().Get(created.PlanId.Value));
            Assert.True(plan.IsHandoverUpdata);
            Assert.Equal("一号库", Sub(plan.Id, 1).SubName);

            //交货数据：新增、修改后累计已发运量
            var data = new HandoverNodesTransDataDto { HandoverId = created.Id, HandoverNodesId = created.HandoverNodes[0].Id, VVCode = "鲁A001", UnitName = "运输公司", SendTime = DateTime.Now, SendSuttle = 20 };
            // PlanSendAmount on the returned record is the order's sent total. It is 20 after
            // creating with 20, and 25 after changing the same record to 25, so the record's
            // amount is replaced rather than added again.
            data = await Uow(() => handovers.CreateTransData(data));
            Assert.Equal(20, data.PlanSendAmount);
            data.SendSuttle = 25;
            Assert.Equal(25, (await Uow(() => handovers.UpdateTransData(data))).PlanSendAmount);
            Assert.Equal(25, WithUnitOfWork(() => handovers.GetTransData(new EntityDto<Guid>(data.Id))).SendSuttle);
            // The bill is attached to the records listed by Id string, here with bill type 2.
            await Uow(() => handovers.UploadTrainBill(new HandoverAppService.HandoverTrainBill { HandoverId = created.Id, HandoverNodesId = created.HandoverNodes[0].Id, BillType = 2, HandoverTransDataIds = new List<string> { data.Id.ToString() },
                Attachments = new List<AttachmentsDto> { new AttachmentsDto { OldName = "票.jpg", NewName = "b.jpg", Suffix = ".jpg", Size = 1, Url = "/upload/b.jpg" } } }));
            Assert.Equal("/upload/b.jpg", WithUnitOfWork(() => handovers.GetTransDataBillList(data.Id, null)).Single().BillUrl);

            //提交：合同未审核时直接发布，交货数据自动确认
            var edit = await Uow(() => handovers.Get(new EntityDto<Guid>(created.Id)));
            // Submitting with HandoverState 1 comes back as state 2. The record created earlier is
            // then confirmed with ConfirmState 1.
            edit.HandoverState = 1;
            edit.HandoverNodes.ForEach(x => x.HandoverNodesTransDatas = null);
            await Uow(() => handovers.Update(edit));
            Assert.Equal(2, (await Uow(() => handovers.Get(new EntityDto<Guid>(created.Id)))).HandoverState);
            Assert.Equal(1, WithUnitOfWork(() => handovers.GetTransData(new EntityDto<Guid>(data.Id))).ConfirmState);

            //从计划复制过磅数据到交货单
            var source = await CreatePlan();
            var trans = Sub(source.Id, 2);
            var sent = await Uow(() => Resolve<TransDataAppService>().Create(new PlanNodesTransDataDto { PlanId = source.Id, TransNodeId = trans.Id, SendNodeId = trans.Id, VVCode = "鲁A002", UnitName = "运输公司", SendTime = DateTime.Now, SendSuttle = 30 }));
            // Copying the plan's record of 30 into the order raises its PlanSendAmount from 25 to
            // 55. The copy keeps the vehicle code and links back through RefPlanTransDataId.
            WithUnitOfWork(() => handovers.CopyPlanTransData(new HandoverAppService.CopyPlanTrans { TransIds = new List<Guid> { sent.Id }, HandoverId = created.Id, HandoverNodesId = created.HandoverNodes[0].Id, VVType = 1 }));
            Assert.Equal(55, WithUnitOfWork(() => Resolve<IRepository<Handover, Guid>>().Get(created.Id).PlanSendAmount));
            Assert.Equal("鲁A002", WithUnitOfWork(() => Resolve<IRepository<HandoverNodesTransData, Guid>>().Single(x => x.RefPlanTransDataId == sent.Id).VVCode));
            //交货数据导入计划
            Assert.True(WithUnitOfWork(() => handovers.TransDataImport(new HandoverAppService.ImportInputDto { HandoverId = created.Id, HandoverNodesId = created.HandoverNodes[0].Id, HandoverTransDataIds = new List<Guid> { data.Id }, TransType = 1, PlanId = source.Id, SendNodeId = trans.Id, TransNodeId = trans.Id })));
            // Import runs the other way: the order's record becomes a plan record with SendSuttle
            // 25, and RefHandoverTransDataId points back to it.
            Assert.Equal(25, WithUnitOfWork(() => Resolve<IRepository<PlanNodesTransData, Guid>>().Single(x => x.RefHandoverTransDataId == data.Id).SendSuttle));

            await Uow(() => handovers.Delete(new EntityDto<Guid>(created.Id)));
            Assert.Equal(0, (await Uow(() => handovers.GetAll(new PlanSearchDto { MaxResultCount = 10 }))).TotalCount);
            // Deleting the order also deletes the plan created with it, so FirstOrDefault finds
            // nothing under the default filters.
            Assert.Null(WithUnitOfWork(() => Resolve<IRepository<Plan, Guid>>().FirstOrDefault(plan.Id)));
        }

        [Fact]
        public async Task A_transport_completion_is_applied_for_once_every_dispatch_is_received_then_confirmed_and_revoked_with_logs()
        {
            var plan = await CreatePlan(1);
            var trans = Sub(plan.Id, 2);
            var end = Sub(plan.Id, 4);
            var sent = await Uow(() => Resolve<TransDataAppService>().Create(new PlanNodesTransDataDto { PlanId = plan.Id, TransNodeId = trans.Id, SendNodeId = trans.Id, RecNodeId = end.Id, VVCode = "鲁A001", UnitName = "运输公司", SendTime = DateTime.Now, SendSuttle = 30 }));
            var nodes = Resolve<PlanNodeAppService>();
            // Carries the type 2 sub Id, NodeId set to the type 4 sub Id, RecOrSend 1 and State 1.
            // The same object is reused below with other States.
            var apply = new NodeSubTemp { Id = trans.Id, NodeId = end.Id, RecOrSend = 1, State = 1, Remark = "运输完成" };

            // Applying while the only dispatch is still unreceived returns 0 and changes nothing.
            Assert.Equal(0, await Uow(() => nodes.UpdateNodeSubState(apply)));

            sent.RecTime = DateTime.Now; sent.RecSuttle = 30;
            await Uow(() => Resolve<TransDataAppService>().Receive(sent));
            // Once the 30 sent has been received, the apply returns 1, sets RecState 1 on the type
            // 2 sub and writes one PlanLog.
            Assert.Equal(1, await Uow(() => nodes.UpdateNodeSubState(apply)));
            Assert.Equal(1, Sub(plan.Id, 2).RecState);
            Assert.Equal("申请完成", WithUnitOfWork(() => Resolve<IRepository<PlanLog, Guid>>().Single(x => x.PlanId == plan.Id).LogType));

            //确认完成：目的地节点完成；撤销：节点回到执行中并记录日志
            apply.State = 2;
            // State 2 confirms, and the type 4 node's NodeState becomes 2. State 4 then revokes it
            // back to 1 and adds another log entry.
            Assert.Equal(1, await Uow(() => nodes.UpdateNodeSubState(apply)));
            Assert.Equal(2, Sub(plan.Id, 4).PlanNode.NodeState);
            apply.State = 4;
            Assert.Equal(1, await Uow(() => nodes.UpdateNodeSubState(apply)));
            Assert.Equal(1, Sub(plan.Id, 4).PlanNode.NodeState);
            Assert.Contains("撤销完成", WithUnitOfWork(() => Resolve<IRepository<PlanLog, Guid>>().GetAllList(x => x.PlanId == plan.Id)).Select(x => x.LogType));
            //没有代理人时驳回；运输环节自身确认发货完成
            apply.State = 3;
            // State 3 returns 1 on a node with no delegation.
            Assert.Equal(1, await Uow(() => nodes.UpdateNodeSubState(apply)));
            // RecOrSend 2 with the type 2 sub as both Id and NodeId confirms sending on that node
            // itself, setting its NodeState to 2.
            Assert.Equal(1, await Uow(() => nodes.UpdateNodeSubState(new NodeSubTemp { Id = trans.Id, NodeId = trans.Id, RecOrSend = 2, State = 2 })));
            Assert.Equal(2, Sub(plan.Id, 2).PlanNode.NodeState);
        }

        [Fact]
        public async Task A_platform_delegation_is_assigned_to_a_user_and_released_on_delete()
        {
            var plan = await CreatePlan(1);
            var trans = Sub(plan.Id, 2);
            // The delegation is created with AgentType 1 and no agent user, and GetAgentList with
            // SearchType 0 then finds it.
            await Uow(() => Resolve<AgentAppService>().Create(new PlanNodesAgentDto { PlanId = plan.Id, NodeId = trans.NodeId, NodeSubId = trans.Id, AgentType = 1, BusinessTypes = "1-2", BusinessContent = "发货" }));
            var assign = Resolve<AgentAssignAppService>();
            var open = (await Uow(() => assign.GetAgentList(new AgentPlanSearchDto { SearchType = 0, MaxResultCount = 10 }))).Items.Single();

            // Save assigns user "1" and returns true; the delegation then shows under SearchType 1
            // with AgentUserId 1.
            Assert.True(await Uow(() => assign.Save(new List<PlanNodesAgentDto> { new PlanNodesAgentDto { Id = open.Id, AgentUserIds = "1", AgentUserName = "Admin", AgentUserTel = "13800000000" } })));
            Assert.Equal(1, (await Uow(() => assign.GetAgentList(new AgentPlanSearchDto { SearchType = 1, MaxResultCount = 10 }))).Items.Single().AgentUserId);

            // DeleteAsync clears the assigned user but keeps the delegation, which shows under
            // SearchType 0 again with a null AgentUserId.
            await Uow(() => assign.DeleteAsync(new EntityDto<Guid>(open.Id)));
            Assert.Null((await Uow(() => assign.GetAgentList(new AgentPlanSearchDto { SearchType = 0, MaxResultCount = 10 }))).Items.Single().AgentUserId);
        }

        [Fact]
        public async Task A_weighing_record_is_edited_changed_with_history_given_a_train_bill_and_area_and_confirmed()
        {
            var plan = await CreatePlan();
            var trans = Sub(plan.Id, 2);
            var service = Resolve<TransDataAppService>();
            var sent = await Uow(() => service.Create(new PlanNodesTransDataDto { PlanId = plan.Id, TransNodeId = trans.Id, SendNodeId = trans.Id, VVCode = "鲁A001", UnitName = "运输公司", Driver = "张三", DriverTel = "13800000000", LoadWeight = 30, SendTime = DateTime.Now, SendSuttle = 30 }));

            // Update rewrites the record, and the sub's RealSendAmount follows from 30 to 35.
            sent.SendSuttle = 35;
            await Uow(() => service.Update(sent));
            Assert.Equal(35, Sub(plan.Id, 2).RealSendAmount);

            // Change keeps the earlier values in a change list, which still shows the old vehicle
            // code, and marks the record with IsChange.
            sent.VVCode = "鲁A009"; sent.Remark = "换车";
            await Uow(() => service.Change(sent));
            Assert.Equal("鲁A001", WithUnitOfWork(() => service.GetTransDataChangeList(sent.Id)).Items.Single().VVCode);

            await Uow(() => service.UploadTrainBill(new TrainBill { PlanId = plan.Id, NodeSubId = trans.Id, BillType = 2, TransDataIds = new List<string> { sent.Id.ToString() },
                Attachments = new List<AttachmentsDto> { new AttachmentsDto { OldName = "票.jpg", NewName = "a.jpg", Suffix = ".jpg", Size = 1, Url = "/upload/a.jpg" } } }));
            // GetTransDataBillList takes the record Id and bill type 2.
            Assert.Equal("/upload/a.jpg", WithUnitOfWork(() => service.GetTransDataBillList(sent.Id, 2)).Single().BillUrl);

            // AllotWHArea writes the area name onto the listed records; RecOrSend 2 is passed with
            // it.
            await Uow(() => service.AllotWHArea(new Allot { IdList = new List<Guid> { sent.Id }, RecOrSend = 2, WHAreaName = "一号垛位" }));
            // DataAllConfirm is keyed by plan and sub, and it leaves the record with ConfirmState
            // 1.
            await Uow(() => service.DataAllConfirm(new ConfirmData { PlanId = plan.Id, PlanNodeSubId = trans.Id }));
            var saved = WithUnitOfWork(() => Resolve<IRepository<PlanNodesTransData, Guid>>().Get(sent.Id));
            Assert.Equal(("鲁A009", true, "一号垛位", 1), (saved.VVCode, saved.IsChange, saved.WHAreaName, saved.ConfirmState));
        }

        [Fact]
        public async Task Contract_helpers_list_its_plans_give_the_surplus_and_number_new_plans_and_waybills()
        {
            var contractId = Guid.NewGuid();
            // The plan is linked to contractId, so the contract helpers below find it.
            await CreatePlan(1, contractId);
            var plans = Resolve<PlanAppService>();

            Assert.Equal("P001", WithUnitOfWork(() => plans.GetContractPlanList(new PlanSearchDto { ConId = contractId })).Items.Single().PlanCode);
            // The surplus is the given contract amount minus the linked plans' amounts: 500 - 100
            // = 400.
            Assert.Equal(400, WithUnitOfWork(() => plans.GetContratSurplus(contractId, 500)));
            // New plan codes start with JY and today's date in yyyyMMdd form, followed by four
            // digits and B.
            Assert.Matches("^JY" + DateTime.Now.ToString("yyyyMMdd") + "[0-9]{4}B$", WithUnitOfWork(() => plans.GetNewPlanCode(contractId, "甲公司", "乙公司")));
            // Waybill codes join a prefix, the passed "370", four digits and A. This call runs
            // without a unit of work.
            Assert.Matches("^SDWL370[0-9]{4}A$", plans.GetNewTransCode("顺达物流", "370", 1));
        }

        [Fact]
        public async Task The_sign_in_dashboard_flags_who_signed_in_within_a_nodes_radius()
        {
            await CreatePlan(1);
            // Inserts a sign-in row directly for the session's organisation. Its longitude is
            // slightly east of the type 1 coordinate and its latitude is the same.
            WithUnitOfWork(() =>
            {
                var signs = Resolve<IRepository<DALREREL.TORNEVEL.Pub.Domain.Entities.Sign, Guid>>();
                signs.Insert(new DALREREL.TORNEVEL.Pub.Domain.Entities.Sign { OrgId = Session.OrgId, Longitude = "116.370000", Latitude = "39.923423", Adress = "甲港", Remark = "", CreationUserName = "Admin" });
            });

            //距始发地约93米，在默认500米半径之内
            var sign = Newtonsoft.Json.Linq.JArray.FromObject(WithUnitOfWork(() => Resolve<PlanNodeAppService>().GetSingListByOrgId())).Single();
            // FlagToL is true for this sign-in, and the signer's name comes back as
            // ReadPersonName.
            Assert.True((bool)sign["FlagToL"]);
            Assert.Equal("Admin", (string)sign["ReadPersonName"]);
        }

        [Fact]
        public async Task Todays_dashboard_counts_only_the_own_organizations_plans()
        {
            var plan = await CreatePlan();
            var trans = Sub(plan.Id, 2);
            var service = Resolve<TransDataAppService>();
            var sent = await Uow(() => service.Create(new PlanNodesTransDataDto { PlanId = plan.Id, TransNodeId = trans.Id, SendNodeId = trans.Id, RecNodeId = Sub(plan.Id, 4).Id, VVCode = "鲁A001", UnitName = "运输公司", SendTime = DateTime.Now, SendSuttle = 30 }));
            sent.RecTime = DateTime.Now; sent.RecSuttle = 29;
            await Uow(() => service.Receive(sent));
            // GetTodayTransDataList returns one entry. While the plan belongs to the session's
            // organisation, it sums today's 30 sent and 29 received.
            var own = Newtonsoft.Json.Linq.JArray.FromObject(WithUnitOfWork(() => service.GetTodayTransDataList())).Single();
            Assert.Equal((30m, 29m), ((decimal)own["SentSuttle"], (decimal)own["ReceivedSuttle"]));

            // Moving the plan to another organisation through CreateOrgId drops its records from
            // the totals. The entry remains, but both values fall to 0.
            WithUnitOfWork(() => Resolve<IRepository<Plan, Guid>>().Get(plan.Id).CreateOrgId = Guid.NewGuid());
            var other = Newtonsoft.Json.Linq.JArray.FromObject(WithUnitOfWork(() => service.GetTodayTransDataList())).Single();
            Assert.Equal((0m, 0m), ((decimal)other["SentSuttle"], (decimal)other["ReceivedSuttle"]));
        }

        [Fact]
        public async Task An_executing_contract_plan_gets_its_handover_order_from_the_handover_node_once()
        {
            // A PlanState 1 plan with a contract number marks its type 4 node for handover.
            var plan = await CreatePlan(1, Guid.NewGuid(), "HT001", "0104");
            var end = Sub(plan.Id, 4);
            var handovers = Resolve<HandoverAppService>();
            // Reading the handover order with the plan's own Id returns a single HandoverNodes
            // entry, and its Id is the type 4 sub's Id.
            Assert.Equal(end.Id, (await Uow(() => handovers.Get(new EntityDto<Guid>(plan.Id)))).HandoverNodes.Single().Id);

            //再次审核保存不重复生成交接途经点
            var plans = Resolve<PlanAppService>();
            // Saving the unchanged plan a second time still leaves exactly one handover node.
            await Uow(() => plans.Update(WithUnitOfWork(() => plans.Get(plan.Id))));
            Assert.Single((await Uow(() => handovers.Get(new EntityDto<Guid>(plan.Id)))).HandoverNodes);
        }
    }
}
