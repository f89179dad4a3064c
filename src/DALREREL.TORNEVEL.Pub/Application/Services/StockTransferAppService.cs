/*
 * Manages stock transfers between warehouses: listing, fetching, creating, updating, deleting and
 * confirming them. Each transfer is a StockTransfer header with StockTransferSub detail rows
 * linked by MainId, and Get, Create, Update and confirmation read or write only the first detail
 * row. Confirming through UpdateState sets DataState to 1 and then CreateStockData posts a paired
 * outgoing and incoming stock flow and adjusts the on-hand StockExisting amounts at both warehouse
 * areas. The methods that read or write existing transfers filter by the OrgId from the
 * property-set _userService, and Create stamps that OrgId on new transfers. GetNewTransferCode
 * builds a code from the warehouse names, the date, a random number and a count-based letter.
 */
using Abp.Application.Services;
using Abp.Authorization;
using Abp.Application.Services.Dto;
using Abp.Domain.Entities;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using Abp.UI;
using Microsoft.EntityFrameworkCore;
using System;
using System.Linq;
using System.Linq.Dynamic.Core;

using System.Threading.Tasks;
using DALREREL.TORNEVEL.Core;
using DALREREL.TORNEVEL.Core.Application;
using DALREREL.TORNEVEL.Pub.Application.Dtos;
using DALREREL.TORNEVEL.Pub.Domain.Entities;

namespace DALREREL.TORNEVEL.Pub.Application.Services
{
    /// <summary>
    /// Simple data holder pairing an entity id with an integer state and a free-text remark.
    /// </summary>
    public class StockTakingTemp
    {
        public Guid Id { get; set; }
        public int State { get; set; }
        public string Remark { get; set; }
    }

    /// <summary>
    /// 调拨
    /// </summary>
    [AbpAuthorize]
    public class StockTransferAppService : ApplicationService
    {
        /// <summary>
        /// Transfer headers; their detail rows in the next repository point back to them through
        /// MainId.
        /// </summary>
        private readonly IRepository<StockTransfer, Guid> _transferRepository;
        private readonly IRepository<StockTransferSub, Guid> _transferSubRepository;

        /// <summary>
        /// Stock flow headers and lines, written only when a transfer is confirmed: one outgoing
        /// and one incoming pair per confirmation.
        /// </summary>
        private readonly IRepository<StockFlow, Guid> _stockFlowRepoistory;
        private readonly IRepository<StockFlowSub, Guid> _stockFlowSubRepoistory;
        private readonly IRepository<StockInit, Guid> _stockInitRepoistory;
        /// <summary>
        /// Running on-hand amounts per org, warehouse, product and area name, adjusted by
        /// CreateStockData.
        /// </summary>
        private readonly IRepository<StockExisting, Guid> _stockExistingRepoistory;
        /// <summary>
        /// Public settable property, so it is filled by property injection rather than the
        /// constructor; its OrgId scopes queries and stamps new transfers.
        /// </summary>
        public UserService _userService { get; set; }
        public StockTransferAppService(IRepository<StockTransfer, Guid> transferRepository, IRepository<StockTransferSub, Guid> transferSubRepository
            , IRepository<StockFlow, Guid> stockFlowRepoistory, IRepository<StockFlowSub, Guid> stockFlowSubRepoistory
            , IRepository<StockInit, Guid> stockInitRepoistory, IRepository<StockExisting, Guid> stockExistingRepoistory)
        {
            _transferRepository = transferRepository;
            _transferSubRepository = transferSubRepository;
            _stockFlowRepoistory = stockFlowRepoistory;
            _stockFlowSubRepoistory = stockFlowSubRepoistory;
            _stockInitRepoistory = stockInitRepoistory;
            _stockExistingRepoistory = stockExistingRepoistory;
        }

        /// <summary>
        /// 获取调拨列表
        /// </summary>
        /// <returns></returns>
        public async Task<PagedResultDto<StockTransferDto>> GetAll(StockTransferSearchDto input)
        {
            // Org and transfer type are always applied; the optional filters below only narrow
            // this base query.
            IQueryable<StockTransfer> query = _transferRepository.GetAll().AsNoTracking().Where(x => x.OrgId == _userService.OrgId && x.TransferType == input.TransferType);
            // A default warehouse id skips this filter, so callers leave it unset to see every
            // warehouse.
            if (input.InWHId != default)
                query = query.Where(x => x.InWHId == input.InWHId);
            if (input.OutWHId != default)
                query = query.Where(x => x.OutWHId == input.OutWHId);
            if (input.DataState.HasValue)
                query = query.Where(x => x.DataState == input.DataState.Value);
            if (!string.IsNullOrEmpty(input.KeyWord))
                query = query.Where(x => x.TransferCode.Contains(input.KeyWord) || x.OutWHName.Contains(input.KeyWord) || x.InWHName.Contains(input.KeyWord));
            // Counted before sorting and paging, so totalCount is the full filtered total rather
            // than the size of the page.
            var totalCount = await query.CountAsync();
            // Sorting is a Dynamic LINQ string from the client; without one, the newest transfers
            // come first.
            query = !string.IsNullOrEmpty(input.Sorting) ? query.OrderBy(input.Sorting) : query.OrderBy("CreationTime desc");
            query = query.Skip(input.SkipCount).Take(input.MaxResultCount);
            var entities = await query.ToListAsync();
            var mainIds = entities.Select(x => x.Id).ToList();
            // Loads the detail rows for the whole page in one query instead of one query per
            // header.
            var subList = _transferSubRepository.GetAll().AsNoTracking().Where(x => mainIds.Contains(x.MainId)).ToList();
            return new PagedResultDto<StockTransferDto>(
                totalCount,
                entities.Select(item =>
                {
                    var dto = new StockTransferDto();
                    dto.Id = item.Id;
                    dto.TransferCode = item.TransferCode;
                    dto.OutWHId = item.OutWHId;
                    dto.OutWHName = item.OutWHName;
                    dto.OutWHAddr = item.OutWHAddr;
                    dto.InWHId = item.InWHId;
                    dto.InWHName = item.InWHName;
                    dto.InWHAddr = item.InWHAddr;
                    dto.OutWHAreaName = item.OutWHAreaName;
                    dto.InWHAreaName = item.InWHAreaName;
                    dto.OutTime = item.OutTime;
                    dto.InTime = item.InTime;
                    dto.DataState = item.DataState;
                    // Product id and name come from the first detail row, while Amount sums every
                    // detail row of the header; detail rows of 5 and 3 give an Amount of 8.
                    dto.ProductId = subList.Where(x => x.MainId == item.Id).FirstOrDefault().ProductId;
                    dto.ProductName = subList.Where(x => x.MainId == item.Id).FirstOrDefault().ProductName;
                    dto.Amount = subList.Where(x => x.MainId == item.Id).Sum(x => x.Amount);
                    return dto;
                }).ToList());
        }

        /// <summary>
        /// 获取单个调拨
        /// </summary>
        /// <returns></returns>
        public StockTransferDto Get(EntityDto<Guid> input)
        {
            // A missing transfer or one owned by another org returns null rather than throwing.
            var entity = _transferRepository.GetAll().AsNoTracking().Where(x => x.Id == input.Id && x.OrgId == _userService.OrgId).FirstOrDefault();
            if (entity == null)
                return null;
            // Only the first detail row is mapped onto the flat product fields of the DTO.
            var subEntity = _transferSubRepository.GetAll().AsNoTracking().Where(x => x.MainId == input.Id).ToList().FirstOrDefault();
            var dto = ObjectMapper.Map<StockTransferDto>(entity);
            if (subEntity != null)
            {
                dto.ProductId = subEntity.ProductId;
                dto.ProductName = subEntity.ProductName;
                dto.ProductModel = subEntity.ProductModel;
                dto.Amount = subEntity.Amount;
                dto.Unit = subEntity.Unit;
            }
            return dto;
        }

        /// <summary>
        /// 申请调拨
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public async Task<StockTransferDto> Create(StockTransferDto input)
        {
            var entity = ObjectMapper.Map<StockTransfer>(input);
            // Value throws if the current user has no OrgId, so a transfer is only created for a
            // user bound to an org.
            entity.OrgId = _userService.OrgId.Value;
            // State 0 marks the transfer as unconfirmed; UpdateState later moves it to 1 and posts
            // stock.
            entity.DataState = 0;
            entity = await _transferRepository.InsertAsync(entity);
            // The returned header's Id links the single detail row built from the DTO's flat
            // product fields.
            StockTransferSub subEntity = new StockTransferSub()
            {
                MainId = entity.Id,
                ProductId = input.ProductId,
                ProductName = input.ProductName,
                ProductModel = input.ProductModel,
                Amount = input.Amount,
                Unit = input.Unit
            };
            subEntity = await _transferSubRepository.InsertAsync(subEntity);
            return ObjectMapper.Map<StockTransferDto>(entity);
        }

        /// <summary>
        /// 更新调拨
        /// </summary>
        /// <returns></returns>
        public async Task<StockTransferDto> Update(StockTransferDto input)
        {
            // Loaded without tracking so the freshly mapped entity below can be attached by
            // UpdateAsync without clashing with a tracked instance of the same key.
            var existing = _transferRepository.GetAll().AsNoTracking().Where(x => x.Id == input.Id && x.OrgId == _userService.OrgId).ToList().FirstOrDefault();
            if (existing == null)
                throw new EntityNotFoundException(typeof(StockTransfer), input.Id);
            var entity = ObjectMapper.Map<StockTransfer>(input);
            // The stored OrgId is kept, so the input cannot move the transfer to another org.
            entity.OrgId = existing.OrgId;
            entity = await _transferRepository.UpdateAsync(entity);
            // Only the first detail row is updated; if the header has none, no detail row is
            // added.
            var subEntity = _transferSubRepository.GetAll().AsNoTracking().Where(x => x.MainId == input.Id).ToList().FirstOrDefault();
            if (subEntity != null)
            {
                subEntity.ProductId = input.ProductId;
                subEntity.ProductName = input.ProductName;
                subEntity.ProductModel = input.ProductModel;
                subEntity.Amount = input.Amount;
                subEntity.Unit = input.Unit;
                subEntity = await _transferSubRepository.UpdateAsync(subEntity);
            }
            return ObjectMapper.Map<StockTransferDto>(entity);
        }

        /// <summary>
        /// 更新状态
        /// </summary>
        [UnitOfWork]
        public async Task<int> UpdateState(EntityDto<Guid> input)
        {
            try
            {
                // Returns 0 when the transfer is already confirmed, so stock is never posted twice
                // for it, and 1 after confirming it.
                var entity = _transferRepository.GetAll().AsNoTracking().Where(x => x.Id == input.Id && x.OrgId == _userService.OrgId).ToList().FirstOrDefault();
                if (entity.DataState == 1)
                    return 0;
                entity.DataState = 1;
                entity = await _transferRepository.UpdateAsync(entity);
                // Runs inside the same unit of work as the state change, so the new state and the
                // stock postings are saved together.
                CreateStockData(entity);
                return 1;
            }
            catch (Exception)
            {
                // Rethrows unchanged, so any failure leaves the unit of work without committing
                // the state change or stock writes.
                throw;
            }
        }

        /// <summary>
        /// 删除
        /// </summary>
        [UnitOfWork]
        public async Task Delete(EntityDto<Guid> input)
        {
            // A missing transfer or one owned by another org is ignored silently; details are
            // removed before their header within one unit of work.
            var exists = await _transferRepository.GetAll().AsNoTracking().AnyAsync(x => x.Id == input.Id && x.OrgId == _userService.OrgId);
            if (!exists)
                return;
            await _transferSubRepository.DeleteAsync(x => x.MainId == input.Id);
            await _transferRepository.DeleteAsync(input.Id);
        }

        /// <summary>
        /// Posts a confirmed transfer to stock: an outgoing flow (Flag -1, source warehouse,
        /// OutTime) and an incoming flow (Flag 1, target warehouse, InTime), each with one line
        /// copied from the first detail row. SourceType 3 and SourceId tie both flows back to the
        /// transfer. It then subtracts the amount at the source area and adds it at the target
        /// area.
        /// </summary>
        private void CreateStockData(StockTransfer transfer)
        {
            var transferSub = _transferSubRepository.GetAll().AsNoTracking().Where(x => x.MainId == transfer.Id).ToList().FirstOrDefault();
            StockFlow sfOut = new StockFlow()
            {
                Flag = -1,
                WHId = transfer.OutWHId,
                WHName = transfer.OutWHName,
                SourceType = 3,
                SourceId = transfer.Id,
                SourceNo = transfer.TransferCode,
                OrgId = transfer.OrgId,
                InOutTime = transfer.OutTime,
            };
            // The inserted header's Id becomes StockFlowId of its line below.
            sfOut = _stockFlowRepoistory.Insert(sfOut);
            StockFlowSub stockFlowSubOut = new StockFlowSub()
            {
                StockFlowId = sfOut.Id,
                Amount = transferSub.Amount,
                SourceDataId = transferSub.Id,
                Unit = transferSub.Unit,
                Flag = -1,
                WHAreaId = transfer.OutWHAreaId,
                WHAreaName = transfer.OutWHAreaName,
                ProductId = transferSub.ProductId,
                VVCode = "",
                ProductName = transferSub.ProductName,
                ProductModel = transferSub.ProductModel
            };
            stockFlowSubOut = _stockFlowSubRepoistory.Insert(stockFlowSubOut);

            StockFlow sfin = new StockFlow()
            {
                Flag = 1,
                WHId = transfer.InWHId,
                WHName = transfer.InWHName,
                SourceType = 3,
                SourceId = transfer.Id,
                SourceNo = transfer.TransferCode,
                OrgId = transfer.OrgId,
                InOutTime = transfer.InTime,
            };
            sfin = _stockFlowRepoistory.Insert(sfin);
            StockFlowSub stockFlowSubin = new StockFlowSub()
            {
                StockFlowId = sfin.Id,
                Amount = transferSub.Amount,
                SourceDataId = transferSub.Id,
                Unit = transferSub.Unit,
                Flag = 1,
                WHAreaId = transfer.InWHAreaId,
                WHAreaName = transfer.InWHAreaName,
                ProductId = transferSub.ProductId,
                VVCode = "",
                ProductName = transferSub.ProductName,
                ProductModel = transferSub.ProductModel
            };
            stockFlowSubin = _stockFlowSubRepoistory.Insert(stockFlowSubin);
            // The on-hand row is matched by org, warehouse, product and area name, not by area id.
            var stockExistingOut = _stockExistingRepoistory.GetAll().AsNoTracking().Where(x => x.OrgId == transfer.OrgId && x.WHId == transfer.OutWHId && x.ProductId == transferSub.ProductId && x.WHAreaName == transfer.OutWHAreaName).FirstOrDefault();
            if (stockExistingOut == null)
            {
                // With no on-hand row yet, one is created holding the negated amount; moving 10
                // from an empty area records -10.
                stockExistingOut = new StockExisting();
                stockExistingOut.WHId = transfer.OutWHId;
                stockExistingOut.WHName = transfer.OutWHName;
                stockExistingOut.OrgId = transfer.OrgId;
                stockExistingOut.WHAreaId = transfer.OutWHAreaId;
                stockExistingOut.WHAreaName = transfer.OutWHAreaName;
                stockExistingOut.ProductId = transferSub.ProductId;
                stockExistingOut.ProductName = transferSub.ProductName;
                stockExistingOut.ProductModel = transferSub.ProductModel;
                stockExistingOut.Unit = transferSub.Unit;
                stockExistingOut.Amount = transferSub.Amount * (-1);
                _stockExistingRepoistory.Insert(stockExistingOut);
            }
            else
            {
                // An existing amount of 25 minus a transfer of 10 leaves 15.
                stockExistingOut.Amount = stockExistingOut.Amount + transferSub.Amount * (-1);
                _stockExistingRepoistory.Update(stockExistingOut);
            }
            // The receiving side mirrors the sending side with a positive amount: an existing 4
            // plus 10 becomes 14, and a new row starts at 10.
            var stockExistingIn = _stockExistingRepoistory.GetAll().AsNoTracking().Where(x => x.OrgId == transfer.OrgId && x.WHId == transfer.InWHId && x.ProductId == transferSub.ProductId && x.WHAreaName == transfer.InWHAreaName).FirstOrDefault();
            if (stockExistingIn == null)
            {
                stockExistingIn = new StockExisting();
                stockExistingIn.WHId = transfer.InWHId;
                stockExistingIn.WHName = transfer.InWHName;
                stockExistingIn.OrgId = transfer.OrgId;
                stockExistingIn.WHAreaId = transfer.InWHAreaId;
                stockExistingIn.WHAreaName = transfer.InWHAreaName;
                stockExistingIn.ProductId = transferSub.ProductId;
                stockExistingIn.ProductName = transferSub.ProductName;
                stockExistingIn.ProductModel = transferSub.ProductModel;
                stockExistingIn.Unit = transferSub.Unit;
                stockExistingIn.Amount = transferSub.Amount;
                _stockExistingRepoistory.Insert(stockExistingIn);
            }
            else
            {
                stockExistingIn.Amount = stockExistingIn.Amount + transferSub.Amount;
                _stockExistingRepoistory.Update(stockExistingIn);
            }
        }

        /// <summary>
        /// 获取新调拨编码
        /// </summary>
        /// <returns></returns>
        public string GetNewTransferCode(Guid outWHId, string outWHName, string inWHName)
        {
            // Both names must be non-null and GetSimpleSpell must return at least one character
            // for each, because First throws on an empty sequence.
            string str = "";
            str += outWHName.GetSimpleSpell().First().ToString() + inWHName.GetSimpleSpell().First().ToString();
            // Uses the server's local date.
            str += DateTime.Now.ToString("yyyyMMdd");
            Random ran = new Random();
            // The upper bound of Next is exclusive, so this appends a value from 1000 to 9998.
            str += ran.Next(1000, 9999);
            // Counts every transfer out of this warehouse in the org, whatever its type or state.
            var count = _transferRepository.GetAll().Where(x => x.OrgId == _userService.OrgId && x.OutWHId == outWHId).AsNoTracking().Count();
            string letter = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
            // The count picks a letter cyclically: a count of 27 gives 27 % 26 = 1, which is B.
            str += letter.Substring(count % letter.Length, 1);
            return str;
        }
    }




}
