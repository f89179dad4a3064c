/*
 * Exercises the warehouse and stock services against the test database. The constructor creates
 * two warehouses, one area in the first warehouse and one product, and every test builds on those
 * rows. Service calls run inside a unit of work through the Uow helper. Existing reads the on-hand
 * stock rows straight from the repository, so each test can check what a service actually wrote.
 * The tests cover warehouse lookup, opening stock, stock-taking through its review steps, and a
 * transfer whose confirmation moves stock from one warehouse to the other.
 */
using Abp.Application.Services.Dto;
using Abp.Domain.Repositories;
using DALREREL.TORNEVEL.Pub.Application;
using DALREREL.TORNEVEL.Pub.Application.Dtos;
using DALREREL.TORNEVEL.Pub.Application.Services;
using DALREREL.TORNEVEL.Pub.Domain.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace DALREREL.TORNEVEL.Tests.Pub
{
    /// <summary>
    /// Warehouses, opening stock, stock-taking with its review, transfers.
    /// </summary>
    public class StockTests : TORNEVELTestBase
    {
        /// <summary>
        /// Source side of the transfer, and the only warehouse given an area and an attachment.
        /// </summary>
        private WarehouseDto _warehouse;
        /// <summary>
        /// Destination of the transfer; it has no area, so an area query scoped to it comes back
        /// empty.
        /// </summary>
        private WarehouseDto _other;
        private WarehouseAreaDto _area;
        private PubProductDto _product;

        /// <summary>
        /// xUnit builds a new instance for each test, so these rows are created again before every
        /// test. Each async create is blocked on with GetAwaiter().GetResult() because a
        /// constructor cannot await. The area has to be created after _warehouse because it takes
        /// that warehouse's Id.
        /// </summary>
        public StockTests()
        {
            var warehouses = Resolve<WarehouseAppService>();
            _warehouse = warehouses.CreateAsync(new WarehouseDto
            {
                WHCode = "W01", WHName = "龙口一号库", WHType = "1", WHAddress = "龙口港", Coordinate = "37.64,120.47", Enabled = true,
                Attachments = new List<AttachmentsDto> { new AttachmentsDto { OldName = "w.jpg", NewName = "w.jpg", Suffix = ".jpg", Url = "/w.jpg" } }
            }).GetAwaiter().GetResult();
            _other = warehouses.CreateAsync(new WarehouseDto { WHCode = "W02", WHName = "烟台二号库", WHType = "1", WHAddress = "烟台港", Coordinate = "37.5,121.4", Enabled = true }).GetAwaiter().GetResult();
            _area = Resolve<WarehouseAreaAppService>().CreateAsync(new WarehouseAreaDto { AreaName = "A区", Enabled = true, WHId = _warehouse.Id }).GetAwaiter().GetResult();
            // The same Guid is passed as both the unit id and the type id of the product.
            var unit = Guid.Parse("6BB13873-7690-4679-8592-1ED387249515");
            _product = Resolve<PubProductAppService>().CreateAsync(new PubProductDto { ProductCode = "P001", ProductName = "铁矿石", Spell = "TKS", ProductUnitId = unit, ProductTypeId = unit, Enabled = true }).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Runs func inside the base class's unit of work and returns its result. The lambda
        /// assigns to the captured result because WithUnitOfWorkAsync takes a function that returns
        /// nothing. An exception from func reaches the caller, and the transfer test's
        /// ThrowsAnyAsync check depends on that.
        /// </summary>
        private async Task<T> Uow<T>(Func<Task<T>> func)
        {
            T result = default;
            await WithUnitOfWorkAsync(async () => result = await func());
            return result;
        }

        /// <summary>
        /// Builds one stock-taking line for the single area and product. ProfitAmount is derived as
        /// taken minus existing, so Line(0, 950) carries a profit of 950 and Line(0, 80) a profit
        /// of 80.
        /// </summary>
        private StockTakingSubDto Line(decimal existing, decimal taken) => new StockTakingSubDto
        {
            WHAreaId = _area.Id, WHAreaName = "A区", ProductId = _product.Id, ProductName = "铁矿石", Unit = "吨",
            ExistingAmount = existing, TakingAmount = taken, ProfitAmount = taken - existing
        };

        /// <summary>
        /// Reads every on-hand stock row, ordered by warehouse name, and materialises it with
        /// ToList inside the unit of work. The ordering fixes the sequence the transfer test
        /// compares: the receiving warehouse's +300 row comes before the sending warehouse's -300
        /// row.
        /// </summary>
        private Task<List<StockExisting>> Existing() => Uow(() => Task.FromResult(Resolve<IRepository<StockExisting, Guid>>().GetAll().OrderBy(x => x.WHName).ToList()));

        /// <summary>
        /// Checks four things: a warehouse keeps its attachment, it gets a Spell value on create
        /// although none was passed, it can be found by a name fragment, and area lookups follow
        /// the warehouse Id.
        /// </summary>
        [Fact]
        public async Task Warehouses_keep_attachments_and_areas_and_are_picked_by_name()
        {
            var warehouses = Resolve<WarehouseAppService>();
            Assert.Equal("/w.jpg", (await warehouses.GetAsync(new EntityDto<Guid>(_warehouse.Id))).Attachments.Single().Url);
            Assert.Equal("LKYHK", _warehouse.Spell);
            Assert.Equal("W01", (await warehouses.GetAllAsync(new WarehouseSearchDto { Title = "龙口", MaxResultCount = 10 })).Items.Single().WHCode);
            // The area still comes back even though Title "x" does not appear in its name, so in
            // this query the warehouse Id decides the result.
            var areas = await Resolve<WarehouseAreaAppService>().GetAllAsync(new WarehouseSearchDto { Title = "x", Id = _warehouse.Id, MaxResultCount = 10 });
            Assert.Equal("A区", areas.Items.Single().AreaName);
            Assert.Empty((await Resolve<WarehouseAreaAppService>().GetAllAsync(new WarehouseSearchDto { Id = _other.Id, MaxResultCount = 10 })).Items);
            // GetListWarhouseDto is synchronous and needs a unit of work, so it is wrapped in
            // Task.FromResult. With first argument 1, the fragment narrows the list to the second
            // warehouse alone.
            var picker = await Uow(() => Task.FromResult((ListResultDto<WarehouseDto>)warehouses.GetListWarhouseDto(1, "烟台")));
            Assert.Equal("W02", picker.Items.Single().WHCode);
        }

        /// <summary>
        /// Opening stock is keyed by warehouse, area and product; the test then edits the saved
        /// record through its Dto.
        /// </summary>
        [Fact]
        public async Task Opening_stock_is_created_once_per_warehouse_area_and_product_and_updated()
        {
            var service = Resolve<StockFlowAppService>();
            var init = new StockInitDto { WHId = _warehouse.Id, WHName = "龙口一号库", WHAreaId = _area.Id, WHAreaName = "A区", ProductId = _product.Id, ProductName = "铁矿石", Amount = 1000, Unit = "吨" };
            Assert.Equal(1, await Uow(() => service.CreateStockInit(init)));
            // A second record with the same key is refused with a return of 0, not an exception,
            // so Single below still finds exactly one row.
            Assert.Equal(0, await Uow(() => service.CreateStockInit(init)));
            // Sorting takes a dynamic order string, and InOutWHId scopes the list to the first
            // warehouse.
            var saved = (await Uow(() => service.GetStockInitAll(new StockFlowSearchDto { InOutWHId = _warehouse.Id, Sorting = "CreationTime desc", MaxResultCount = 10 }))).Items.Single();
            saved.Amount = 1200;
            await Uow(() => service.UpdateStockInit(saved));
            Assert.Equal(1200, (await Uow(() => Task.FromResult(service.GetStockInitById(saved.Id)))).Amount);
        }

        /// <summary>
        /// The delegation names a check flag and two reviewers, so the taking must pass two
        /// approvals before any stock or flow is written.
        /// </summary>
        [Fact]
        public async Task A_delegated_stock_taking_passes_two_reviews_then_writes_flows_and_sets_stock()
        {
            // Making the session user the agent and both reviewers lets one caller perform both
            // review steps.
            var userId = Session.UserId.Value;
            var agent = await Uow(() => Resolve<StockTakingAgentAppService>().Create(new StockTakingAgentDto
            {
                WHId = _warehouse.Id, WHName = "龙口一号库", AgentUserId = userId, AgentUserName = "admin", IsCheck = true,
                CheckFirstUserId = userId, CheckFirstUserName = "admin", CheckSecondUserId = userId, CheckSecondUserName = "admin",
                SubList = new List<StockTakingAgentSubDto> { new StockTakingAgentSubDto { ProductId = _product.Id, ProductName = "铁矿石" } }
            }));
            // The delegation's product list holds the single product given in SubList.
            Assert.Equal("铁矿石", (await Uow(() => Task.FromResult(Resolve<StockTakingAgentAppService>().GetAgentProductList(new StockTakingAgentTemp { Id = agent.Id })))).Items.Single().ProductName);

            var service = Resolve<StockTakingAppService>();
            var taking = await Uow(() => service.Create(new StockTakingDto
            {
                WHId = _warehouse.Id, WHName = "龙口一号库", TakingCode = "PD001", TakingUser = "admin", TakingTime = DateTime.Today, DataState = 1, AgentId = agent.Id,
                SubList = new List<StockTakingSubDto> { Line(0, 950) }
            }));
            // A new taking starts unreviewed with CheckState 0, even though DataState was sent as
            // 1.
            Assert.Equal(0, taking.CheckState);

            Assert.Equal(1, await Uow(() => service.UpdateCheckState(new StockTakingTemp { Id = taking.Id, State = 1 })));
            // The first approval returns 1 but writes no stock yet.
            Assert.Empty(await Existing());
            // The second approval by the same user completes the review.
            Assert.Equal(1, await Uow(() => service.UpdateCheckState(new StockTakingTemp { Id = taking.Id, State = 1 })));

            var done = await Uow(() => Task.FromResult(service.Get(new EntityDto<Guid>(taking.Id))));
            // Two approvals end with DataState 3 and CheckState 2.
            Assert.Equal((3, 2), (done.DataState, done.CheckState));
            // The line had 0 existing and 950 taken, so 950 becomes the on-hand amount.
            Assert.Equal(950, (await Existing()).Single().Amount);
            var flows = await Uow(() => Resolve<StockFlowAppService>().GetAllSub(new StockFlowSearchDto { InOutWHId = _warehouse.Id, Sorting = "CreationTime", MaxResultCount = 10 }));
            // The gain is recorded as a single flow with Flag 1 and the profit amount of 950.
            Assert.Equal((1, 950m), (flows.Items.Single().Flag, flows.Items.Single().Amount));
            // Completing the taking also moves the linked delegation to AgentState 2.
            Assert.Equal(2, (await Uow(() => Resolve<StockTakingAgentAppService>().GetAll(new StockTakingAgentSearchDto { MaxResultCount = 10 }))).Items.Single().AgentState);
            //委托、提交、审核、完成 各发一条消息
            Assert.True(UsingDbContext(db => db.UserNotifications.Count()) >= 3);
        }

        [Fact]
        public async Task A_rejected_stock_taking_changes_no_stock_and_a_single_reviewer_finishes_it()
        {
            var service = Resolve<StockTakingAppService>();
            // No delegation is set here; only a first reviewer, the session user, is named.
            var rejected = await Uow(() => service.Create(new StockTakingDto { WHId = _warehouse.Id, WHName = "龙口一号库", TakingCode = "PD001", TakingUser = "admin", TakingTime = DateTime.Today, DataState = 1, CheckState = 0, CheckFirstUserId = Session.UserId, SubList = new List<StockTakingSubDto> { Line(0, 100) } }));
            // State -1 rejects the taking, and the remark is stored on it.
            Assert.Equal(1, await Uow(() => service.UpdateCheckState(new StockTakingTemp { Id = rejected.Id, State = -1, Remark = "数量不符" })));
            var back = await Uow(() => Task.FromResult(service.Get(new EntityDto<Guid>(rejected.Id))));
            // A rejection ends with DataState 4 and CheckState -1, and no stock is written.
            Assert.Equal((4, -1, "数量不符"), (back.DataState, back.CheckState, back.Remark));
            Assert.Empty(await Existing());

            //非指定审核人的审核不生效
            var others = await Uow(() => service.Create(new StockTakingDto { WHId = _warehouse.Id, WHName = "龙口一号库", TakingCode = "PD003", TakingUser = "admin", TakingTime = DateTime.Today, DataState = 1, CheckState = 0, CheckFirstUserId = Session.UserId + 1, SubList = new List<StockTakingSubDto> { Line(0, 60) } }));
            // Session.UserId + 1 names a different reviewer, so the session user's approval
            // returns 0 and stock stays empty.
            Assert.Equal(0, await Uow(() => service.UpdateCheckState(new StockTakingTemp { Id = others.Id, State = 1 })));
            Assert.Empty(await Existing());

            var single = await Uow(() => service.Create(new StockTakingDto { WHId = _warehouse.Id, WHName = "龙口一号库", TakingCode = "PD002", TakingUser = "admin", TakingTime = DateTime.Today, DataState = 1, CheckState = 0, CheckFirstUserId = Session.UserId, SubList = new List<StockTakingSubDto> { Line(0, 80) } }));
            // With only a first reviewer, one approval completes the taking. The 80 is on hand at
            // once, unlike the two-step case above.
            Assert.Equal(1, await Uow(() => service.UpdateCheckState(new StockTakingTemp { Id = single.Id, State = 1 })));
            Assert.Equal(80, (await Existing()).Single().Amount);
        }

        /// <summary>
        /// A transfer from the first warehouse to the second is confirmed, and both stock and flows
        /// are checked on each side.
        /// </summary>
        [Fact]
        public async Task A_confirmed_transfer_writes_out_and_in_flows_and_moves_stock_shown_on_the_map()
        {
            var service = Resolve<StockTransferAppService>();
            // The out area is set only on the source side, and no opening stock exists, so the
            // source goes negative after confirmation.
            var transfer = await Uow(() => service.Create(new StockTransferDto
            {
                TransferCode = "LY001", TransferType = 1, OutWHId = _warehouse.Id, OutWHName = "龙口一号库", OutWHAddr = "龙口港", OutWHAreaId = _area.Id, OutWHAreaName = "A区",
                InWHId = _other.Id, InWHName = "烟台二号库", InWHAddr = "烟台港", OutTime = DateTime.Today, InTime = DateTime.Today,
                ProductId = _product.Id, ProductName = "铁矿石", Amount = 300, Unit = "吨"
            }));
            Assert.Equal(300, (await Uow(() => service.GetAll(new StockTransferSearchDto { TransferType = 1, MaxResultCount = 10 }))).Items.Single().Amount);
            // The first confirmation returns 1 and books the transfer.
            Assert.Equal(1, await Uow(() => service.UpdateState(new EntityDto<Guid>(transfer.Id))));
            //已确认的调拨不再记账
            Assert.Equal(0, await Uow(() => service.UpdateState(new EntityDto<Guid>(transfer.Id))));
            //没有明细的调拨确认失败，什么也不写
            var noLine = await Uow(() => service.Create(new StockTransferDto { TransferCode = "LY002", TransferType = 1, OutWHId = _warehouse.Id, OutWHName = "龙口一号库", OutWHAddr = "龙口港", InWHId = _other.Id, InWHName = "烟台二号库", InWHAddr = "烟台港", OutTime = DateTime.Today, InTime = DateTime.Today, ProductId = _product.Id, ProductName = "铁矿石", Amount = 50, Unit = "吨" }));
            // Deletes the transfer's detail rows by MainId through the repository, so confirmation
            // meets a transfer without lines.
            WithUnitOfWork(() => Resolve<IRepository<StockTransferSub, Guid>>().Delete(x => x.MainId == noLine.Id));
            // Any exception type is accepted. DataState stays 0 afterwards, and the stock and flow
            // checks below still see only the 300 transfer.
            await Assert.ThrowsAnyAsync<Exception>(() => Uow(() => service.UpdateState(new EntityDto<Guid>(noLine.Id))));
            Assert.Equal(0, (await Uow(() => Resolve<IRepository<StockTransfer, Guid>>().GetAsync(noLine.Id))).DataState);

            var stock = await Existing();
            // The receiving warehouse gains 300 and the sending warehouse drops to -300.
            Assert.Equal(new[] { 300m, -300m }, stock.Select(x => x.Amount));
            var flows = await Uow(() => Resolve<StockFlowAppService>().GetAll(new StockFlowSearchDto { Sorting = "Flag", MaxResultCount = 10 }));
            // Confirmation writes exactly two flows, one with Flag -1 and one with Flag 1, ordered
            // by the Flag sort.
            Assert.Equal(new[] { -1, 1 }, flows.Items.Select(x => x.Flag));
            // The map data is serialised to JSON so the test can search for the label that joins
            // the warehouse name with its stock amount and unit.
            var map = await Uow(() => Task.FromResult(Newtonsoft.Json.JsonConvert.SerializeObject(Resolve<WarehouseAppService>().GetWarhouseIndexList())));
            Assert.Contains("\"name\":\"烟台二号库【300吨】\"", map);
            // StockExistingAppService.GetAll takes a warehouse Id and lists that warehouse's stock
            // per product.
            var byProduct = await Uow(() => Task.FromResult(Resolve<StockExistingAppService>().GetAll(_other.Id)));
            Assert.Equal(300, byProduct.Items.Single().Amount);
        }
    }
}
