/*
 * Covers the shared reference data services: dictionaries, regions, bill numbering, products with
 * quality standards, check-ins, feedback and attachment records with their files. Services are
 * resolved from the container and called directly; methods that are not async or that read lazily
 * are wrapped in a unit of work, either through Uow, which carries a return value out, or through
 * WithUnitOfWorkAsync. Some tests depend on seed data, such as the delivery dictionary, the
 * dictionary entries named by fixed ids and the bill number callers, so changing the seed changes
 * the counts and names asserted here.
 */
using Abp.Application.Services.Dto;
using Abp.Domain.Repositories;
using DALREREL.TORNEVEL.Core.Dto;
using DALREREL.TORNEVEL.Pub.Application;
using DALREREL.TORNEVEL.Pub.Application.Dtos;
using DALREREL.TORNEVEL.Pub.Application.Services;
using DALREREL.TORNEVEL.Pub.Domain.Entities;
using DALREREL.TORNEVEL.Pub.Domain.Service;
using Microsoft.AspNetCore.Hosting;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace DALREREL.TORNEVEL.Tests.Pub
{
    /// <summary>
    /// Dictionaries, regions, numbering, products, check-ins, feedback and attachments.
    /// </summary>
    public class PubDataTests : TORNEVELTestBase
    {
        /// <summary>
        /// Fixed id of a dictionary expected in the seed data; the entry counts and codes asserted
        /// below depend on what is seeded under it.
        /// </summary>
        private static readonly Guid DeliveryDict = Guid.Parse("8A0D3C6E-1F2B-4C5D-9E7F-000000000601");

        /// <summary>
        /// Runs func inside a unit of work and hands its value back: the lambda stores it in the
        /// captured local, which is read only after the awaited unit of work completes. An
        /// exception from func propagates and result is never returned.
        /// </summary>
        protected async Task<T> Uow<T>(Func<Task<T>> func)
        {
            T result = default;
            await WithUnitOfWorkAsync(async () => result = await func());
            return result;
        }

        [Fact]
        public async Task Dictionary_types_and_entries_are_listed_created_updated_and_deleted()
        {
            var dicts = Resolve<DictAppService>();
            // ContinueWith reads t.Result, so a failure inside Uow surfaces wrapped in an
            // AggregateException instead of the original exception.
            Assert.Contains(await Uow(() => Task.FromResult(dicts.GetAllList())).ContinueWith(t => t.Result.Items), x => x.DictName == "发运方式");
            Assert.Contains(await Uow(() => Task.FromResult(dicts.GetDictTree())).ContinueWith(t => t.Result.Items), x => x.Title == "发运方式");

            var service = Resolve<DictDataAppService>();
            // The entry is created through the async service, so it is committed before the later
            // queries read it.
            var created = await service.CreateAsync(new DictDataDto { DictId = DeliveryDict, DataCode = "0106", DataName = "公司间调库", Spell = "GSJDK", Enabled = true });
            await service.UpdateAsync(new DictDataDto { Id = created.Id, DictId = DeliveryDict, DataCode = "0106", DataName = "公司调库", Spell = "GSDK", Enabled = true });
            Assert.Equal("公司调库", (await service.GetAsync(new EntityDto<Guid>(created.Id))).DataName);
            var page = await service.GetAllAsync(new DictDataDtoGetAllInput { DictId = DeliveryDict.ToString(), MaxResultCount = 10 });
            // The total of 5 includes the entry just created, so the seed must hold four entries
            // under this dictionary.
            Assert.Equal(5, page.TotalCount);
            // The first item being "0102" depends on the list order and on which codes are seeded,
            // not only on the created entry.
            Assert.Equal("0102", page.Items[0].DataCode);
            // Only the renamed entry matches "调库", so this also checks that the update replaced
            // the old name.
            page = await service.GetAllAsync(new DictDataDtoGetAllInput { DictId = DeliveryDict.ToString(), KeyWord = "调库", MaxResultCount = 10 });
            Assert.Equal("0106", Assert.Single(page.Items).DataCode);

            await service.DeleteAsync(new EntityDto<Guid>(created.Id));
            // After deletion the keyword search through GetListResultDto finds nothing, so the
            // delete removes the row from this listing as well.
            var left = await Uow(() => Task.FromResult(service.GetListResultDto(DeliveryDict, "调库")));
            Assert.Empty(left.Items);
        }

        [Fact]
        public async Task Regions_are_listed_by_level_and_parent_and_named_in_full()
        {
            await WithUnitOfWorkAsync(async () =>
            {
                var areas = Resolve<IRepository<Area, string>>();
                // InsideCode holds the comma-joined chain of codes from the top level down to the
                // area itself, for example "370000,370600,370681" for the third level.
                await areas.InsertAsync(new Area { Id = "370000", AreaCode = "370000", AreaName = "山东省", Spell = "SDS", AreaLevel = 1, Enabled = true, InsideCode = "370000" });
                await areas.InsertAsync(new Area { Id = "370600", AreaCode = "370600", AreaName = "烟台市", ParentId = "370000", Spell = "YTS", AreaLevel = 2, Enabled = true, InsideCode = "370000,370600" });
                await areas.InsertAsync(new Area { Id = "370681", AreaCode = "370681", AreaName = "龙口市", ParentId = "370600", Spell = "LKS", AreaLevel = 3, Enabled = true, InsideCode = "370000,370600,370681" });
            });
            var service = Resolve<RegionAppService>();
            // The lambda is synchronous and returns a completed task only to fit the async
            // unit-of-work helper.
            await WithUnitOfWorkAsync(() =>
            {
                // With no arguments only the single level-1 area is returned, so the two inserted
                // children must be excluded.
                Assert.Equal("山东省", service.Get().Items.Single().AreaName);
                // Level 3 under parent "370600" yields just the one child inserted for it.
                Assert.Equal("龙口市", service.Get(3, "370600").Items.Single().AreaName);
                // The full name walks up from the code and joins the names top-down with dots:
                // "370681" gives the province, then the city, then the county.
                Assert.Equal("山东省.烟台市.龙口市", service.GetFullName("370681"));
                return Task.CompletedTask;
            });
        }

        [Fact]
        public async Task Bill_numbers_of_every_caller_are_seeded_and_never_handed_out_twice()
        {
            var service = Resolve<BillNumberAppService>();
            foreach (var id in new[] { "userCode", "RoleCode", "OrgCode", "ConNo", "FP", "SKSQ", "SK", "FK", "GX" })
                Assert.NotNull(await Uow(() => Task.FromResult(service.GetNewBillNumber(id, false))));

            // Passing false only previews the next number; the equality with first shows a preview
            // does not consume it.
            var peek = await Uow(() => Task.FromResult(service.GetNewBillNumber("FP", false)));
            var first = await Uow(() => Task.FromResult(service.GetNewBillNumber("FP", true)));
            var second = await Uow(() => Task.FromResult(service.GetNewBillNumber("FP", true)));
            Assert.Equal(peek, first);
            // The FP format is prefix, current date, then a four-digit counter starting at 0001;
            // the second consuming call gives 0002.
            Assert.Equal("FP" + DateTime.Now.ToString("yyyyMMdd") + "0001", first);
            Assert.Equal("FP" + DateTime.Now.ToString("yyyyMMdd") + "0002", second);
            // OrgCode numbers carry no prefix or date, and its first consuming call gives 0002, so
            // its counter does not start where FP's does.
            Assert.Equal("0002", await Uow(() => Task.FromResult(service.GetNewBillNumber("OrgCode", true))));
        }

        [Fact]
        public async Task Products_carry_their_quality_standards_with_deduction_rules()
        {
            var unit = Guid.Parse("6BB13873-7690-4679-8592-1ED387249515");
            var standardItem = Guid.Parse("B35ADA86-01FC-48E2-8435-2D51FAE97FB3");
            var products = Resolve<PubProductAppService>();
            // The same id is used for unit and type; the unit name asserted below is resolved from
            // it.
            var product = await products.CreateAsync(new PubProductDto { ProductCode = "P001", ProductName = "铁矿石", Spell = "TKS", ProductUnitId = unit, ProductTypeId = unit, Enabled = true });
            // The organization is not supplied in the DTO, so CreateAsync fills it from the
            // session.
            Assert.Equal(Session.OrgId, product.OrgId);

            var standards = Resolve<ProductStandardAppService>();
            var standard = await standards.CreateAsync(new ProductStandardDto
            {
                ProductId = product.Id, StandardId = standardItem, StandardNum = "62", Symbol = ">=", RowNum = 1,
                StandardDeductions = new List<StandardDeductionDto> { new StandardDeductionDto { DeductionObject = 1, DeductionType = 1, StandardNum1 = 60, StandardNum2 = 62, Symbol = "<", DeductionNum = 2, NumType = 1, RowNum = 1 } }
            });
            var full = await Uow(() => Task.FromResult(products.GetProductDto(product.Id)));
            // Both names below are looked up by id from dictionary entries in the seed data, not
            // stored on the product.
            Assert.Equal("火车发运", full.ProductUnitName);
            Assert.Equal(2, full.ProductStandards.Single().StandardDeductions.Single().DeductionNum);
            Assert.Equal("汽车发运", full.ProductStandards.Single().StandardName);

            // Sending an empty deduction list on update removes the existing deduction rather than
            // keeping it.
            await standards.UpdateAsync(new ProductStandardDto { Id = standard.Id, ProductId = product.Id, StandardId = standardItem, StandardNum = "63", Symbol = ">=", RowNum = 1, StandardDeductions = new List<StandardDeductionDto>() });
            var updated = await Uow(() => Task.FromResult(standards.GetProductStandardDto(standard.Id)));
            Assert.Equal("63", updated.StandardNum);
            Assert.Empty(updated.StandardDeductions);
            //选择标准时排除已有的标准（id 为小写，如 JSON 所给）
            Assert.Empty((await Uow(() => standards.GetProductStandardList(new EntityDto<Guid>(product.Id), standard.Id.ToString())) as IEnumerable<object>));

            // Updating the product with an empty ProductStandards list removes its standards,
            // which the empty listing below confirms.
            await products.UpdateAsync(new PubProductDto { Id = product.Id, ProductCode = "P001", ProductName = "铁矿石粉", Spell = "TKSF", ProductUnitId = unit, ProductTypeId = unit, Enabled = true, ProductStandards = new List<ProductStandardDto>() });
            // The keyword "TKS" also matches the new spell "TKSF", so the search is not limited to
            // exact matches.
            var page = await products.GetAllAsync(new RequestQueryBaseDto { KeyWord = "TKS", MaxResultCount = 10 });
            Assert.Equal("铁矿石粉", page.Items.Single().ProductName);
            Assert.Empty((await Uow(() => standards.GetProductStandardList(new EntityDto<Guid>(product.Id), null)) as IEnumerable<object>));

            await products.DeleteAsync(new EntityDto<Guid>(product.Id));
            // A total of 0 after deletion means no other product is visible to this session's
            // organization.
            Assert.Equal(0, (await products.GetAllAsync(new RequestQueryBaseDto { MaxResultCount = 10 })).TotalCount);
        }

        [Fact]
        public async Task A_check_in_keeps_its_photos_and_shows_in_the_reports()
        {
            var service = Resolve<SignAppService>();
            var sign = await service.CreateAsync(new SignDto
            {
                Longitude = "120.47", Latitude = "37.64", Adress = "龙口港", Remark = "到港", CreationUserName = "admin",
                AttFiles = new List<AttachmentsDto> { new AttachmentsDto { OldName = "a.jpg", NewName = "x.jpg", Suffix = ".jpg", Url = "/upload/x.jpg", Size = 1 } }
            });
            // The attachment Url comes back through GetAsync, so attachments are saved along with
            // the check-in.
            Assert.Equal("/upload/x.jpg", (await service.GetAsync(new EntityDto<Guid>(sign.Id))).AttFiles.Single().Url);
            await WithUnitOfWorkAsync(async () =>
            {
                // These report methods are read inside one unit of work; each must count the
                // single check-in just created.
                Assert.Equal(1, service.GetSignCount());
                Assert.Single(service.GetSignsWeekLogs());
                Assert.Equal("龙口港", service.GetOrgUserAllSignLogsByMap(new SignDtoGetAllInput()).Single().Adress);
                // Sorting is passed as a text expression, and the filter is by the session's user.
                Assert.Equal(1, (await service.GetSignsWeekAllLogs(new SignDtoGetAllInput { UserId = Session.UserId.Value, Sorting = "CreationTime desc" })).TotalCount);
            });
        }

        [Fact]
        public async Task Feedback_is_created_and_listed()
        {
            var service = Resolve<FeedBackAppService>();
            await service.CreateAsync(new FeedBackDto { UserName = "admin", Event = "建议", Content = "增加导出" });
            // An empty FeedBackDto used as the filter returns all feedback, which here is only the
            // one entry.
            Assert.Equal("增加导出", (await service.GetAllAsync(new FeedBackDto())).Items.Single().Content);
        }

        [Fact]
        public async Task Attachments_are_inserted_replaced_with_their_files_deleted_and_listed()
        {
            var root = Resolve<IWebHostEnvironment>().WebRootPath;
            // Real files are written to the web root so the tests can show the manager deletes
            // them from disk; the urls below are these file names with a leading "/".
            File.WriteAllText(Path.Combine(root, "old.jpg"), "x");
            File.WriteAllText(Path.Combine(root, "gone.jpg"), "x");
            var manage = Resolve<AttachmentManage>();
            await WithUnitOfWorkAsync(() =>
            {
                // Records are keyed by table name and record id, so "1" and "2" can be changed
                // independently below.
                manage.BatchInsert(new List<Attachments> { new Attachments { OldName = "old.jpg", NewName = "old.jpg", Suffix = ".jpg", Url = "/old.jpg" } }, "TM_Test", "1");
                manage.BatchInsert(new List<Attachments> { new Attachments { OldName = "gone.jpg", NewName = "gone.jpg", Suffix = ".jpg", Url = "/gone.jpg" } }, "TM_Test", "2");
                return Task.CompletedTask;
            });
            // Each step runs in its own unit of work, so the inserts are committed before they are
            // replaced or deleted.
            await WithUnitOfWorkAsync(() =>
            {
                // BatchUpdate replaces the whole set for record "1", removing old.jpg's row and
                // its file.
                manage.BatchUpdate(new List<Attachments> { new Attachments { OldName = "new.jpg", NewName = "new.jpg", Suffix = ".jpg", Url = "/new.jpg" } }, "TM_Test", "1");
                // BatchDelete removes both the rows and the files for record "2".
                manage.BatchDelete("TM_Test", "2");
                return Task.CompletedTask;
            });
            await WithUnitOfWorkAsync(() =>
            {
                Assert.Equal("/new.jpg", manage.GetList("TM_Test", "1").Single().Url);
                Assert.Empty(manage.GetList("TM_Test", "2"));
                return Task.CompletedTask;
            });
            // File checks come after the units of work, so they show the disk deletes took effect
            // once the changes were committed.
            Assert.False(File.Exists(Path.Combine(root, "old.jpg")));
            Assert.False(File.Exists(Path.Combine(root, "gone.jpg")));
        }
    }
}
