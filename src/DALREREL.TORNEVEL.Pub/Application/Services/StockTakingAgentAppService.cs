/*
 * Application service for stock-taking arrangements: each StockTakingAgent row has child
 * StockTakingAgentSub rows naming the products to count, and may be linked to StockTaking rows
 * through AgentId. Two paged lists read arrangements, one scoped to the current OrgId for the back
 * end and one to arrangements assigned to the current UserId. Both look up the linked StockTaking
 * in memory to report its state. Get, Create, Update and Delete keep the main row and its children
 * in step, with Update reconciling children by Id. Create, Delete and an UpdateState to -1 call
 * _msgService.SendMessage for the assigned user, and GetAgentProductList feeds a product dropdown
 * from the children.
 */
using Abp.Application.Services;
using DALREREL.TORNEVEL.Pub.Domain.Entities;
using System;
using DALREREL.TORNEVEL.Pub.Application.Dtos;
using Abp.Application.Services.Dto;
using System.Linq;
using System.Threading.Tasks;
using Abp.Domain.Repositories;
using System.Linq.Dynamic.Core;
using Microsoft.EntityFrameworkCore;
using Abp.AutoMapper;
using System.Collections.Generic;
using DALREREL.TORNEVEL.Core.Application;
using Abp.Domain.Uow;
using DALREREL.TORNEVEL.Pub.Domain.Service;

namespace DALREREL.TORNEVEL.Pub.Application.Services
{
    /// <summary>
    /// 盘点安排server
    /// </summary>
    public class StockTakingAgentAppService : ApplicationService
    {
        /// <summary>
        /// Repositories for the main arrangement rows, their product children (linked by MainId),
        /// the stock-taking records (linked by AgentId) and products.
        /// </summary>
        private readonly IRepository<StockTakingAgent, Guid> _takingAgentRepository;
        private readonly IRepository<StockTakingAgentSub, Guid> _takingAgentSubRepository;
        private readonly IRepository<StockTaking, Guid> _takingRepository;
        private readonly IRepository<PubProduct, Guid> _productRepository;
        /// <summary>
        /// Supplies the OrgId and UserId that scope queries and new rows; this and _msgService are
        /// public settable properties, not constructor arguments, so they must be assigned before
        /// any method runs.
        /// </summary>
        public UserService _userService { get; set; }
        public StockMsgService _msgService { get; set; }
        public StockTakingAgentAppService(IRepository<StockTakingAgent, Guid> takingAgentRepository, IRepository<StockTakingAgentSub, Guid> takingAgentSubRepository, IRepository<StockTaking, Guid> takingRepository, IRepository<PubProduct, Guid> productRepository)
        {
            _takingAgentRepository = takingAgentRepository;
            _takingAgentSubRepository = takingAgentSubRepository;
            _takingRepository = takingRepository;
            _productRepository = productRepository;
        }
        /// <summary>
        /// 列表（后台）
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public async Task<PagedResultDto<StockTakingAgentDto>> GetAll(StockTakingAgentSearchDto input)
        {
            // Only arrangements of the caller's organisation are listed; each filter below is
            // optional and is skipped when its input is Guid.Empty, null or empty.
            var query = _takingAgentRepository.GetAll()
                .AsNoTracking().Where(x => x.OrgId == _userService.OrgId);

            if (input.WHId != Guid.Empty) query = query.Where(x => x.WHId == input.WHId);
            if (input.AgentUserId.HasValue) query = query.Where(x => x.AgentUserId == input.AgentUserId.Value);
            if (input.AgentState.HasValue) query = query.Where(x => x.AgentState == input.AgentState.Value);
            // KeyWord is matched as a substring of either WHName or AgentUserName.
            if (!string.IsNullOrEmpty(input.KeyWord)) query = query.Where(x => x.WHName.Contains(input.KeyWord) || x.AgentUserName.Contains(input.KeyWord));
            #region 排序分页
            // Counted before Skip/Take so the total covers all matching rows; e.g. 45 matches with
            // SkipCount 20 and MaxResultCount 10 return rows 21 to 30 with total 45.
            var count = await query.CountAsync();
            // Sorting is a dynamic LINQ order string used as given; without it the newest
            // CreationTime comes first.
            query = string.IsNullOrEmpty(input.Sorting) ? query.OrderBy("CreationTime desc") : query.OrderBy(input.Sorting);
            query = query.Skip(input.SkipCount).Take(input.MaxResultCount);
            #endregion

            var entities = await query.ToListAsync();
            var agentIdList = entities.Select(x => x.Id).ToList();
            // One query fetches the takings for all arrangements on this page, rather than one
            // query per row.
            var takingList = _takingRepository.GetAll().AsNoTracking()
                .Where(x => agentIdList.Contains(x.AgentId.Value)).ToList();
            List<StockTakingAgentDto> resultList = new List<StockTakingAgentDto>();
            foreach (var item in entities)
            {
                // Picks the first taking whose AgentId matches; with none the DTO gets TakingId
                // Guid.Empty, DataState -1 and CheckState -2.
                StockTaking takingEntity = takingList.Count > 0 ? takingList.Where(x => x.AgentId == item.Id).ToList().FirstOrDefault() : default(StockTaking);
                // A stored AgentState of 0 is reported as -2 once StopTime is in the past, e.g.
                // state 0 with StopTime yesterday shows -2, while state 1 or a missing StopTime
                // passes through unchanged.
                resultList.Add(new StockTakingAgentDto
                {
                    Id = item.Id,
                    TakingId = takingEntity == null ? Guid.Empty : takingEntity.Id,
                    WHId = item.WHId,
                    WHName = item.WHName,
                    IsCheck = item.IsCheck,
                    CheckFirstUserName = item.CheckFirstUserName,
                    CheckSecondUserName = item.CheckSecondUserName,
                    AgentTime = item.AgentTime,
                    StopTime = item.StopTime,
                    //停止时间超过发布状态失效
                    AgentState = (item.AgentState == 0 && item.StopTime.HasValue && item.StopTime.Value < DateTime.Now) ? -2 : item.AgentState,
                    DataState = takingEntity == null ? -1 : takingEntity.DataState,
                    CheckState = takingEntity == null ? -2 : takingEntity.CheckState,
                });
            }
            return new PagedResultDto<StockTakingAgentDto>(
                 count, resultList);
        }

        /// <summary>
        /// get（后台）
        /// </summary>
        public StockTakingAgentDto Get(EntityDto<Guid> input)
        {
            var entity = _takingAgentRepository.GetAll().AsNoTracking().Where(x => x.Id == input.Id).FirstOrDefault();
            // Children are read untracked and returned in CreationTime order.
            var subList = _takingAgentSubRepository.GetAll().AsNoTracking().Where(x => x.MainId == input.Id).OrderBy(x => x.CreationTime).ToList();
            var dto = ObjectMapper.Map<StockTakingAgentDto>(entity);
            dto.SubList = ObjectMapper.Map<List<StockTakingAgentSubDto>>(subList);
            return dto;
        }

        /// <summary>
        /// 安排
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public async Task<StockTakingAgentDto> Create(StockTakingAgentDto input)
        {
            // OrgId and AgentTime are set here from the current user and clock, overriding
            // whatever the input mapped; OrgId.Value throws if the user has no organisation.
            var entity = ObjectMapper.Map<StockTakingAgent>(input);
            entity.OrgId = _userService.OrgId.Value;
            entity.AgentTime = DateTime.Now;
            entity = await _takingAgentRepository.InsertAsync(entity);
            // Each input child becomes a new row under the inserted main row's Id, copying only
            // ProductId, ProductName and ProductModel; a null SubList throws here.
            foreach (var item in input.SubList)
            {
                StockTakingAgentSub subEntity = new StockTakingAgentSub();
                subEntity.MainId = entity.Id;
                subEntity.ProductId = item.ProductId;
                subEntity.ProductName = item.ProductName;
                subEntity.ProductModel = item.ProductModel;
                subEntity = await _takingAgentSubRepository.InsertAsync(subEntity);
            }
            //发送消息
            _msgService.SendMessage(0, entity.WHName, true, new long[] { entity.AgentUserId }, 0, "");
            return ObjectMapper.Map<StockTakingAgentDto>(entity);
        }

        /// <summary>
        /// 安排修改
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public async Task<StockTakingAgentDto> Update(StockTakingAgentDto input)
        {
            // The stored row is read only to keep its OrgId; input.Id must match an existing
            // arrangement, and the row is then rebuilt from input, so an update never changes the
            // organisation.
            var entity = _takingAgentRepository.GetAll().AsNoTracking().Where(x => x.Id == input.Id).ToList().FirstOrDefault();
            input.OrgId = entity.OrgId;
            entity = ObjectMapper.Map<StockTakingAgent>(input);
            entity = await _takingAgentRepository.UpdateAsync(entity);
            //对应子表
            var subList = _takingAgentSubRepository.GetAll().AsNoTracking().Where(x => x.MainId == input.Id).ToList();
            // Children are reconciled by Id: stored ones not listed are deleted, listed ones
            // updated, and Guid.Empty ones inserted. E.g. stored {A, B} and input {A, new} delete
            // B, update A and insert one row.
            var inputSubIds = input.SubList.Where(x => x.Id != Guid.Empty).Select(x => x.Id).ToList();
            var delSubList = subList.Where(x => !inputSubIds.Contains(x.Id)).ToList();
            foreach (var item in delSubList)
            {
                await _takingAgentSubRepository.DeleteAsync(item);
            }
            bool isNew = false;
            foreach (var item in input.SubList)
            {
                StockTakingAgentSub subEntity;
                if (item.Id == Guid.Empty)
                {
                    subEntity = new StockTakingAgentSub();
                    isNew = true;
                }
                else
                {
                    // An input Id that is not among this arrangement's stored children makes First
                    // throw.
                    subEntity = subList.Where(x => x.Id == item.Id).First();
                    isNew = false;
                }
                subEntity.MainId = entity.Id;
                subEntity.ProductId = item.ProductId;
                subEntity.ProductName = item.ProductName;
                subEntity.ProductModel = item.ProductModel;

                // isNew is set on every pass, so each child chooses insert or update on its own.
                subEntity = isNew ? await _takingAgentSubRepository.InsertAsync(subEntity) : await _takingAgentSubRepository.UpdateAsync(subEntity);
            }
            return ObjectMapper.Map<StockTakingAgentDto>(entity);
        }

        /// <summary>
        /// 修改安排状态
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public async Task<int> UpdateState(StockTakingAgentTemp input)
        {
            // Any exception, including a missing Id, is caught and reported as 0 instead of
            // propagating; 1 means the new state was saved.
            try
            {
                var entity = _takingAgentRepository.GetAll().AsNoTracking().Where(x => x.Id == input.Id).ToList().FirstOrDefault();
                entity.AgentState = input.State;
                entity = await _takingAgentRepository.UpdateAsync(entity);
                // Only a change to -1 notifies the assigned user.
                if (input.State == -1)
                {
                    _msgService.SendMessage(0, entity.WHName, true, new long[] { entity.AgentUserId }, -1, "");
                }
                return 1;
            }
            catch (Exception)
            {
                return 0;
            }
            
            
        }
        #region  删除
        /// <summary>
        /// 删除(后台)
        /// </summary>
        /// <returns></returns>
        [UnitOfWork]
        public async Task Delete(EntityDto<Guid> input)
        {
            // The OrgId check makes arrangements of other organisations look missing, so they also
            // get EntityNotFoundException.
            var entity = _takingAgentRepository.GetAll().AsNoTracking().Where(x => x.Id == input.Id && x.OrgId == _userService.OrgId).ToList().FirstOrDefault();
            if (entity == null) throw new Abp.Domain.Entities.EntityNotFoundException(typeof(StockTakingAgent), input.Id);
            // Children are deleted before the main row; [UnitOfWork] groups both deletes in one
            // unit of work.
            await _takingAgentSubRepository.DeleteAsync(x=>x.MainId == input.Id);
            await _takingAgentRepository.DeleteAsync(input.Id);
            // The message uses the row read before deletion; its fifth argument is 1 here, 0 in
            // Create and -1 in UpdateState.
            _msgService.SendMessage(0, entity.WHName, true, new long[] { entity.AgentUserId }, 1, "");
        }
        #endregion
        /// <summary>
        /// 列表（前台）
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public async Task<PagedResultDto<StockTakingAgentDto>> GetAgentAll(StockTakingAgentSearchDto input)
        {
            // Scoped to arrangements assigned to the current user rather than to the organisation.
            var query = _takingAgentRepository.GetAll().AsNoTracking().Where(x=>x.AgentUserId == _userService.UserId);

            if (input.WHId != Guid.Empty) query = query.Where(x => x.WHId == input.WHId);
            // A filter of 0 also returns state 1 rows; any other value must match exactly.
            if (input.AgentState.HasValue)
            {
                if (input.AgentState == 0) query = query.Where(x => x.AgentState == 0 || x.AgentState == 1);//未开始的包括进行中
                else query = query.Where(x => x.AgentState == input.AgentState.Value);
            }    
            if (!string.IsNullOrEmpty(input.KeyWord)) query = query.Where(x => x.WHName.Contains(input.KeyWord) || x.AgentUserName.Contains(input.KeyWord));
            #region 排序分页
            var count = await query.CountAsync();
            query = string.IsNullOrEmpty(input.Sorting) ? query.OrderBy("CreationTime desc") : query.OrderBy(input.Sorting);
            query = query.Skip(input.SkipCount).Take(input.MaxResultCount);
            #endregion
            var entities = await query.ToListAsync();
            var agentIdList = entities.Select(x => x.Id).ToList();
            var takingList = _takingRepository.GetAll().AsNoTracking()
                .Where(x => agentIdList.Contains(x.AgentId.Value)).ToList();
            List<StockTakingAgentDto> resultList = new List<StockTakingAgentDto>();
            foreach (var item in entities)
            {
                StockTaking takingEntity = takingList.Count > 0 ? takingList.Where(x => x.AgentId == item.Id).ToList().FirstOrDefault() : default(StockTaking);
                // Same mapping as GetAll, plus the taking's Remark, which is an empty string when
                // no taking exists.
                resultList.Add(new StockTakingAgentDto
                {
                    Id = item.Id,
                    TakingId = takingEntity == null ? Guid.Empty : takingEntity.Id,
                    WHId = item.WHId,
                    WHName = item.WHName,
                    IsCheck = item.IsCheck,
                    CheckFirstUserName = item.CheckFirstUserName,
                    CheckSecondUserName = item.CheckSecondUserName,
                    AgentTime = item.AgentTime,
                    StopTime = item.StopTime,
                    //停止时间超过发布状态失效
                    AgentState = (item.AgentState == 0 && item.StopTime.HasValue && item.StopTime.Value < DateTime.Now) ? -2 : item.AgentState,
                    DataState = takingEntity == null ? -1 : takingEntity.DataState,
                    CheckState = takingEntity == null ? -2 : takingEntity.CheckState,
                    Remark = takingEntity == null ? "" : takingEntity.Remark,
                });
            }
            return new PagedResultDto<StockTakingAgentDto>(
                 count, resultList);
        }
        /// <summary>
        /// 盘点安排子表商品列表下拉
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public ListResultDto<PubProductDto> GetAgentProductList(StockTakingAgentTemp input) 
        {
            // Product ids come from this arrangement's children; duplicates do no harm because
            // they only feed Contains.
            var productIdList  = _takingAgentSubRepository.GetAll().AsNoTracking().Where(x => x.MainId == input.Id).Select(x=>x.ProductId).ToList();
            // Only enabled, undeleted products are offered, with ProductUnit loaded for the
            // mapping; the keyword below matches ProductCode, ProductName or Spell.
            var query = _productRepository.GetAll().AsNoTracking().Include(x => x.ProductUnit).AsNoTracking().Where(x => x.Enabled && !x.IsDeleted && productIdList.Contains(x.Id));
            if (!string.IsNullOrEmpty(input.KeyWord)) query = query.Where(x => x.ProductCode.Contains(input.KeyWord) || x.ProductName.Contains(input.KeyWord) || x.Spell.Contains(input.KeyWord));
            // Ordered by ProductCode; an arrangement with no children yields an empty list.
            var lists = query.OrderBy(x => x.ProductCode).ToList();
            return new ListResultDto<PubProductDto>(
                              ObjectMapper.Map<List<PubProductDto>>(lists));
        }
    }
}
