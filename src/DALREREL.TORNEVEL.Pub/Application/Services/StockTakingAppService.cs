/*
 * Manages stock-taking documents (a main record plus its line items) for the current user's
 * organization: paged listing, loading, creating, updating, changing state, two-step approval and
 * deleting, plus helpers for the current stock amount and a new document code. Create, Update and
 * UpdateState share one agent step: when the document points at a StockTakingAgent, the agent's
 * approvers are copied, _msgService is told, and AgentState is moved forward. Create and Update
 * with DataState 2, or UpdateCheckState when the last approval completes, pass the main record and
 * its lines to CreateStockData. CreateStockData writes a StockFlow/StockFlowSub pair for each line
 * with a difference and sets the matching StockExisting amount to the counted amount. _userService
 * supplies OrgId, UserId, UserName and OrgInfo to every method, so it must be set before any call.
 */
using Abp.Application.Services;
using Abp.Application.Services.Dto;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using DALREREL.TORNEVEL.Core;
using DALREREL.TORNEVEL.Core.Application;
using DALREREL.TORNEVEL.Pub.Application.Dtos;
using DALREREL.TORNEVEL.Pub.Domain.Entities;
using DALREREL.TORNEVEL.Pub.Domain.Service;

namespace DALREREL.TORNEVEL.Pub.Application.Services
{
    /// <summary>
    /// Document state is held in DataState and approval progress in CheckState. UpdateCheckState
    /// moves CheckState from 0 to 1 to 2, sets -1 on rejection, and sets DataState 3 when approval
    /// finishes or 4 when it is rejected.
    /// </summary>
    public class StockTakingAppService : ApplicationService
    {
        private readonly IRepository<StockTaking, Guid> _takingRepository;
        private readonly IRepository<StockTakingSub, Guid> _takingSubRepository;
        /// <summary>
        /// Both StockExisting repositories have the same type: this one is read only by
        /// GetProductExistingAmount, while _stockExistingRepoistory is the one CreateStockData
        /// reads and writes.
        /// </summary>
        private readonly IRepository<StockExisting, Guid> _stockExistingRepository;
        private readonly IRepository<StockTakingAgent, Guid> _takingAgentRepository;
        private readonly IRepository<StockFlow, Guid> _stockFlowRepoistory;
        private readonly IRepository<StockFlowSub, Guid> _stockFlowSubRepoistory;
        private readonly IRepository<StockInit, Guid> _stockInitRepoistory;
        private readonly IRepository<StockExisting, Guid> _stockExistingRepoistory;

        /// <summary>
        /// These are public settable properties, not constructor parameters, so they are filled
        /// after construction and are null until then.
        /// </summary>
        public UserService _userService { get; set; }
        public StockMsgService _msgService { get; set; }

        public StockTakingAppService(IRepository<StockTaking, Guid> takingRepository, IRepository<StockTakingSub, Guid> takingSubRepository,
            IRepository<StockExisting, Guid> stockExistingRepository, IRepository<StockTakingAgent, Guid> takingAgentRepository, IRepository<StockFlow, Guid> stockFlowRepoistory, IRepository<StockFlowSub, Guid> stockFlowSubRepoistory, IRepository<StockInit, Guid> stockInitRepoistory, IRepository<StockExisting, Guid> stockExistingRepoistory)
        {
            _takingRepository = takingRepository;
            _takingSubRepository = takingSubRepository;
            _stockExistingRepository = stockExistingRepository;
            _takingAgentRepository = takingAgentRepository;
            _stockFlowRepoistory = stockFlowRepoistory;
            _stockFlowSubRepoistory = stockFlowSubRepoistory;
            _stockInitRepoistory = stockInitRepoistory;
            _stockExistingRepoistory = stockExistingRepoistory;
        }
        /// <summary>
        /// Every query is limited to the caller's OrgId. input.DataState selects the view first,
        /// then the optional filters narrow it further.
        /// </summary>
        public async Task<PagedResultDto<StockTakingDto>> GetAll(StockTakingSearchDto input)
        {
            //获取列表
            var query = _takingRepository.GetAll().AsNoTracking().Where(x => x.OrgId == _userService.OrgId);

            //按类型筛选
            if (input.DataState == 0)//我的
            {
                // View 0 shows only documents the current user created.
                query = query.Where(x => x.CreatorUserId == _userService.UserId);
            }
            else if (input.DataState == 1)//待处理
            {
                // View 1 shows every document in the organization with DataState 2 or 3, whoever
                // created it.
                query = query.Where(x => x.DataState == 2 || x.DataState == 3);
            }
            else//待审核
            {
                // View 2 shows documents waiting on the current user. The first approver sees a
                // document while CheckState is 0, and the second approver sees it only after the
                // first approval has moved it to 1.
                query = query.Where(x => (x.CheckFirstUserId == _userService.UserId && x.CheckState == 0) || (x.CheckSecondUserId == _userService.UserId && x.CheckState == 1));
            }
            //仓库
            if (input.WHId != default(Guid))
            {
                query = query.Where(x => x.WHId == input.WHId);
            }
            //经办人
            if (input.TakingUserId != null)
            {
                // The chosen handler is matched against CreatorUserId, the user who made the
                // document.
                query = query.Where(x => x.CreatorUserId == input.TakingUserId.Value);
            }
            //盘点时间
            if (input.TakingTime != null)
            {
                // This is exact equality, so the time part of TakingTime must match as well as the
                // date.
                query = query.Where(x => x.TakingTime == input.TakingTime.Value);
            }
            //关键字查询
            if (!string.IsNullOrEmpty(input.KeyWord))
            {
                query = query.Where(x => x.TakingCode.Contains(input.KeyWord));
            }
            // The count is taken before sorting and paging, so totalCount covers the whole
            // filtered set and not just one page.
            var totalCount = await query.CountAsync();

            // input.Sorting is a System.Linq.Dynamic.Core expression such as "TakingTime desc".
            // Without one, the newest documents come first.
            query = !string.IsNullOrEmpty(input.Sorting)
                ?
                query.OrderBy(input.Sorting)
                : query.OrderBy("CreationTime desc");

            // For example, SkipCount 20 with MaxResultCount 10 returns rows 21 to 30 of the
            // ordered set.
            query = query.Skip(input.SkipCount).Take(input.MaxResultCount);

            var entities = await query.ToListAsync();

            return new PagedResultDto<StockTakingDto>(
                totalCount,
                ObjectMapper.Map<List<StockTakingDto>>(entities)
            );
        }

        public StockTakingDto Get(EntityDto<Guid> input)
        {
            var entity = _takingRepository.GetAll().AsNoTracking().Where(x => x.Id == input.Id).FirstOrDefault();
            // Lines are joined to the main record by MainId and returned in the order they were
            // created.
            var subList = _takingSubRepository.GetAll().AsNoTracking().Where(x => x.MainId == input.Id).OrderBy(x => x.CreationTime).ToList();
            var dto = ObjectMapper.Map<StockTakingDto>(entity);
            dto.SubList = ObjectMapper.Map<List<StockTakingSubDto>>(subList);
            return dto;
        }

        public async Task<StockTakingDto> Create(StockTakingDto input)
        {
            var entity = ObjectMapper.Map<StockTaking>(input);
            // OrgId is nullable here, so .Value throws when the caller has no organization.
            entity.OrgId = _userService.OrgId.Value;



            #region 盘点代理
            if (entity.AgentId != null)
            {
                // The matching agent rows are materialized and the first is taken. An AgentId that
                // matches no row skips the whole agent step.
                var agent = _takingAgentRepository.GetAll().Where(x => x.Id == entity.AgentId.Value).ToList().FirstOrDefault();
                if (agent != null)
                {
                    //代理交于别人处理，则该制单人不用核实
                    if (agent.IsCheck)
                    {
                        entity.CheckFirstUserId = agent.CheckFirstUserId;
                        entity.CheckFirstUserName = agent.CheckFirstUserName;

                        if (agent.CheckSecondUserId != null)
                        {
                            entity.CheckSecondUserId = agent.CheckSecondUserId;
                            entity.CheckSecondUserName = agent.CheckSecondUserName;
                        }
                    }
                    //====不创建并只保存
                    if (input.DataState > 0)
                    {
                        //====保存并提交
                        if (input.DataState == 1)
                        {
                            entity.CheckState = 0;
                            _msgService.SendMessage(1, entity.WHName, true, new long[] { agent.CheckFirstUserId.Value }, 0, "");
                        }
                        //====保存并创建
                        if (input.DataState == 2)
                        {
                            _msgService.SendMessage(2, entity.WHName, true, new long[] { agent.CreatorUserId.Value }, 0, "");
                        }
                        agent.AgentState = input.DataState == 1 ? 1 : 2;
                        agent = await _takingAgentRepository.UpdateAsync(agent);
                    }

                }

            }
            #endregion


            // The main record is inserted before the lines because each line takes entity.Id as
            // its MainId.
            var res = await _takingRepository.InsertAsync(entity);
            entity = res;



            //储存子表数据
            var subList = new List<StockTakingSub>();
            StockTakingSub subEntity;
            foreach (var item in input.SubList)
            {
                subEntity = ObjectMapper.Map<StockTakingSub>(item);
                subEntity.MainId = entity.Id;
                // An empty area name is stored as null so it matches the same normalization in
                // GetProductExistingAmount and the area-name lookup in CreateStockData.
                subEntity.WHAreaName = item.WHAreaName == "" ? null : item.WHAreaName;
                // The flag holds the sign of the difference: ProfitAmount -3 gives -1, 5 gives 1,
                // and 0 gives 0. CreateStockData skips lines with flag 0.
                subEntity.ProfitFlag = item.ProfitAmount == 0 ? 0 : item.ProfitAmount > 0 ? 1 : -1;
                subEntity = await _takingSubRepository.InsertAsync(subEntity);
                subList.Add(subEntity);
            }
            // Stock is written only when the document is saved directly in DataState 2. Other
            // states wait for UpdateState or approval.
            if (entity.DataState == 2)//已创建
            {
                CreateStockData(entity, subList);
            }


            return ObjectMapper.Map<StockTakingDto>(entity);
        }


        public async Task<StockTakingDto> Update(StockTakingDto input)
        {
            var entity = _takingRepository.GetAll().AsNoTracking().Where(x => x.Id == input.Id).ToList().FirstOrDefault();
            // The record passed to UpdateAsync is built entirely from the input DTO, including its
            // Id, so it replaces the stored values.
            entity = ObjectMapper.Map<StockTaking>(input);

            #region 盘点代理
            if (entity.AgentId != null)
            {
                var agent = _takingAgentRepository.GetAll().Where(x => x.Id == entity.AgentId.Value).ToList().FirstOrDefault();
                if (agent != null)
                {
                    //代理交于别人处理，则该制单人不用核实
                    if (agent.IsCheck)
                    {
                        entity.CheckFirstUserId = agent.CheckFirstUserId;
                        entity.CheckFirstUserName = agent.CheckFirstUserName;

                        if (agent.CheckSecondUserId != null)
                        {
                            entity.CheckSecondUserId = agent.CheckSecondUserId;
                            entity.CheckSecondUserName = agent.CheckSecondUserName;
                        }
                    }
                    //====不创建并只保存
                    if (input.DataState > 0)
                    {
                        //====保存并提交
                        if (input.DataState == 1)
                        {
                            entity.CheckState = 0;
                            _msgService.SendMessage(1, entity.WHName, true, new long[] { agent.CheckFirstUserId.Value }, 0, "");
                        }
                        //====保存并创建
                        if (input.DataState == 2)
                        {
                            _msgService.SendMessage(2, entity.WHName, true, new long[] { agent.CreatorUserId.Value }, 0, "");
                        }
                        agent.AgentState = input.DataState == 1 ? 1 : 2;
                        agent = await _takingAgentRepository.UpdateAsync(agent);
                    }

                }

            }
            #endregion

            var res = await _takingRepository.UpdateAsync(entity);
            entity = res;


            //储存子表数据
            var lastestSubList = new List<StockTakingSub>();
            // Line handling mirrors the input list. For example, with stored lines A, B and C and
            // input lines A, C and one with an empty Id, B is deleted, A and C are updated, and
            // the new one is inserted.
            var subList = _takingSubRepository.GetAll().Where(x => x.MainId == input.Id).AsNoTracking().ToList();

            var inputSubIds = input.SubList.Where(x => x.Id != default(Guid)).Select(x => x.Id).ToList();
            var delSubList = subList.Where(x => !inputSubIds.Contains(x.Id)).ToList();
            foreach (var item in delSubList)
            {
                await _takingSubRepository.DeleteAsync(item);
            }
            bool isNew = false;
            StockTakingSub subEntity;
            foreach (var item in input.SubList)
            {

                // An empty Guid marks a line added on the client, so it is inserted rather than
                // updated.
                if (item.Id == default(Guid))
                {
                    isNew = true;
                }
                else
                {
                    isNew = false;
                    // First throws when an input line Id does not belong to this document's stored
                    // lines, which stops the whole update.
                    subEntity = subList.Where(x => x.Id == item.Id).First();
                }

                subEntity = ObjectMapper.Map<StockTakingSub>(item);
                subEntity.MainId = entity.Id;
                subEntity.WHAreaName = item.WHAreaName == "" ? null : item.WHAreaName;
                subEntity.ProfitFlag = item.ProfitAmount == 0 ? 0 : item.ProfitAmount > 0 ? 1 : -1;
                // The returned entities are collected so CreateStockData sees exactly the lines
                // just saved.
                subEntity = isNew ? await _takingSubRepository.InsertAsync(subEntity) : await _takingSubRepository.UpdateAsync(subEntity);
                lastestSubList.Add(subEntity);
            }


            if (entity.DataState == 2)//已创建
            {
                CreateStockData(entity, lastestSubList);
            }
            return ObjectMapper.Map<StockTakingDto>(entity);
        }

        //更改单据状态
        public async Task<int> UpdateState(StockTakingTemp input)
        {
            // Any failure in here, such as an unknown Id leaving entity null, is turned into a
            // return value of 0. Success returns 1.
            try
            {
                var entity = _takingRepository.GetAll().AsNoTracking().Where(x => x.Id == input.Id).ToList().FirstOrDefault();
                entity.DataState = input.State;
                // A document moved back to draft loses its approval progress, and a submitted one
                // starts waiting for the first approver. Other states keep their CheckState.
                if (entity.DataState == 0)//草稿
                {
                    entity.CheckState = null;
                }
                else if (entity.DataState == 1)//已提交
                {
                    entity.CheckState = 0;//待审状态
                }
                var res = await _takingRepository.UpdateAsync(entity);
                entity = res;


                #region 盘点代理

                if (entity.AgentId != null)
                {
                    var agent = _takingAgentRepository.GetAll().Where(x => x.Id == entity.AgentId.Value).ToList().FirstOrDefault();
                    if (agent != null)
                    {
                        // State 0 sends the withdraw form of message 1 (flag false) and state 1
                        // the submit form, both to the agent's first approver. State 2 closes the
                        // agent with AgentState 2 and notifies its creator.
                        if (input.State == 0)//撤销
                        {
                            _msgService.SendMessage(1, entity.WHName, false, new long[] { agent.CheckFirstUserId.Value }, 0, "");
                        }
                        else if (input.State == 1)//已提交
                        {
                            _msgService.SendMessage(1, entity.WHName, true, new long[] { agent.CheckFirstUserId.Value }, 0, "");
                        }
                        else if (input.State == 2)//已创建
                        {
                            agent.AgentState = 2;
                            await _takingAgentRepository.UpdateAsync(agent);
                            _msgService.SendMessage(2, entity.WHName, true, new long[] { agent.CreatorUserId.Value }, 0, "");
                        }
                    }
                }
                #endregion


                return 1;
            }
            catch (Exception)
            {
                return 0;
            }



        }


        //审核
        public async Task<int> UpdateCheckState(StockTakingTemp input)
        {
            // Unlike UpdateState, exceptions here are rethrown to the caller. Only the permission
            // check returns 0.
            try
            {
                var entity = _takingRepository.GetAll().AsNoTracking().Where(x => x.Id == input.Id).ToList().FirstOrDefault();
                // Only the approver whose turn it is may act: the first approver while CheckState
                // is 0, or the second while it is 1. Anyone else, or a document in any other
                // CheckState, gets 0 with nothing changed.
                if (!((entity.CheckState == 0 && entity.CheckFirstUserId == _userService.UserId) || (entity.CheckState == 1 && entity.CheckSecondUserId == _userService.UserId)))
                {
                    return 0;
                }
                var agent = entity.AgentId == null ? null : _takingAgentRepository.GetAll().Where(x => x.Id == entity.AgentId.Value).ToList().FirstOrDefault();

                // With two approvers, the first approval moves CheckState from 0 to 1 and messages
                // the second approver. The second approval moves it from 1 to 2 and finishes. With
                // only a first approver, the first approval finishes at once.
                if (input.State == 1)
                {
                    bool isFinishCheck = false;
                    if (entity.CheckState == 0)
                    {
                        entity.CheckState = 1;
                        entity.CheckFirstTime = DateTime.Now;
                        //只有第一审核人无须再发消息
                        if (entity.CheckSecondUserId == null)
                        {
                            isFinishCheck = true;
                        }
                        else
                        {
                            _msgService.SendMessage(1, entity.WHName, true, new long[] { entity.CheckSecondUserId.Value }, 0, "");
                        }

                    }
                    else if (entity.CheckState == 1)
                    {
                        entity.CheckState = 2;
                        entity.CheckSecondTime = DateTime.Now;
                        isFinishCheck = true;
                    }

                    if (isFinishCheck)
                    {
                        // When approval finishes, the document becomes DataState 3, the agent is
                        // closed and its user is told, and stock is written from the saved lines.
                        entity.DataState = 3;
                        //主单已创建 代理也设为完成状态
                        if (agent != null)
                        {
                            agent.AgentState = 2;
                            await _takingAgentRepository.UpdateAsync(agent);
                            _msgService.SendMessage(3, entity.WHName, true, new long[] { agent.AgentUserId }, 0, _userService.UserName);
                        }
                        // This call carries no line data, so the lines are reloaded from the
                        // repository before CreateStockData runs.
                        var subList = _takingSubRepository.GetAll().Where(x => x.MainId == entity.Id).AsNoTracking().ToList();
                        CreateStockData(entity, subList);
                    }
                }
                else
                {
                    // Any State other than 1 is treated as a rejection: DataState 4, CheckState
                    // -1, the remark is stored, and the remark is sent to the agent's user.
                    entity.DataState = 4;
                    entity.CheckState = -1;
                    entity.Remark = input.Remark;
                    //只有审核被拒不考虑第二审核人
                    if (agent != null)
                    {
                        _msgService.SendMessage(3, entity.WHName, false, new long[] { agent.AgentUserId }, 0, input.Remark);
                    }
                }

                // The main record is saved last, after any agent update and stock writes in this
                // call.
                var res = await _takingRepository.UpdateAsync(entity);
                entity = res;
                return 1;
            }
            catch (Exception)
            {
                throw;
            }



        }

        //生成更新实存 台账流水账数据
        private void CreateStockData(StockTaking taking, List<StockTakingSub> subList)
        {
            StockFlow flow = null;
            StockFlowSub flowSub = null;
            StockExisting existing = null;

            // Existing stock for the document's organization and warehouse is loaded once, so each
            // line looks up its row in memory rather than querying again.
            var existingList = _stockExistingRepoistory.GetAll().AsNoTracking().Where(x => x.OrgId == taking.OrgId && x.WHId == taking.WHId).ToList();
            foreach (var item in subList)
            {
                // A line with no difference creates no flow and leaves its existing stock row as
                // it is.
                if (item.ProfitFlag == 0)
                    continue;

                flow = new StockFlow();
                flow.Flag = item.ProfitFlag;
                flow.WHId = taking.WHId;
                flow.WHName = taking.WHName;
                flow.SourceType = 4;//盘点
                flow.SourceId = taking.Id;
                flow.SourceNo = taking.TakingCode;
                flow.OrgId = taking.OrgId;
                flow.InOutTime = taking.TakingTime;
                // The synchronous Insert returns the flow whose Id links the detail row to it.
                flow = _stockFlowRepoistory.Insert(flow);


                flowSub = new StockFlowSub();
                flowSub.StockFlowId = flow.Id;
                // For example, stored 10 and counted 7 give ProfitAmount -3, which becomes Flag -1
                // with Amount 3.
                flowSub.Amount = Math.Abs(item.ProfitAmount);
                flowSub.SourceDataId = item.Id;
                flowSub.Unit = item.Unit;
                flowSub.Flag = item.ProfitFlag;
                flowSub.WHAreaId = item.WHAreaId;
                flowSub.WHAreaName = item.WHAreaName;
                flowSub.ProductId = item.ProductId;
                flowSub.VVCode = "";
                flowSub.ProductName = item.ProductName;
                flowSub.ProductModel = item.ProductModel;
                flowSub = _stockFlowSubRepoistory.Insert(flowSub);


                // The row is matched by product and area name, not area Id. A null area name
                // matches rows whose WHAreaName is also null.
                existing = existingList.Where(x => x.ProductId == item.ProductId && x.WHAreaName == item.WHAreaName).FirstOrDefault();
                if (existing == null)
                {
                    existing = new StockExisting();
                    existing.WHId = taking.WHId;
                    existing.WHName = taking.WHName;
                    existing.OrgId = taking.OrgId;
                    existing.WHAreaId = item.WHAreaId;
                    existing.WHAreaName = item.WHAreaName;
                    existing.ProductId = item.ProductId;
                    existing.ProductName = item.ProductName;
                    existing.ProductModel = item.ProductModel;
                    existing.Unit = item.Unit;
                    existing.Amount = item.TakingAmount;
                    _stockExistingRepoistory.Insert(existing);
                }
                else
                {
                    // The amount is overwritten with the counted quantity rather than adjusted by
                    // the difference. In the example above it becomes 7.
                    existing.Amount = item.TakingAmount;
                    _stockExistingRepoistory.Update(existing);
                }

            }





        }





        /// <summary>
        /// Both deletes run in one unit of work. Lines are removed by MainId before the main
        /// record.
        /// </summary>
        [UnitOfWork]
        public async Task Delete(EntityDto<Guid> input)
        {
            await _takingSubRepository.DeleteAsync(x => x.MainId == input.Id);
            await _takingRepository.DeleteAsync(input.Id);
        }


        /// <summary>
        /// 添加草稿获取产品对应库区可用库存数量
        /// </summary>
        /// <param name="whAreaName"></param>
        /// <param name="whId"></param>
        /// <param name="productId"></param>
        public string GetProductExistingAmount(string whAreaName, Guid whId, Guid productId)
        {
            // An empty area name is turned into null, the same as Create and Update do, so a line
            // without an area finds its stored row.
            whAreaName = whAreaName == "" ? null : whAreaName;
            var existing = _stockExistingRepository.GetAll().AsNoTracking().Where(x => x.OrgId == _userService.OrgId && x.WHId == whId && x.WHAreaName == whAreaName && x.ProductId == productId).ToList().FirstOrDefault();
            if (existing == null)
            {
                // A missing row is reported as the text "0.0". Otherwise the amount's default
                // ToString text is returned.
                return "0.0";
            }
            else
            {
                return existing.Amount.ToString();
            }
        }


        public string GetNewTakingCode(Guid whId, string whName)
        {
            // The code is 4 characters from the organization name, 3 from the warehouse name, the
            // warehouse's first character again, the date as yyyyMMdd, and a sequence number of at
            // least 3 digits.
            string code = "";
            string orgName = _userService.OrgInfo.OrgName;
            if (orgName.Length >= 4)
            {
                code += orgName.GetSimpleSpell().Substring(0, 4);
            }
            else
            {
                // A short name is padded with '0'. For example, a 2-character organization name
                // whose spelling starts "ab" gives "ab00". Substring also needs the spelling to be
                // at least as long as the length it takes, or it throws.
                code += orgName.GetSimpleSpell().Substring(0, orgName.Length).PadRight(4, '0');
            }
            if (whName.Length >= 3)
            {
                code += whName.GetSimpleSpell().Substring(0, 3);
            }
            else
            {
                code += whName.GetSimpleSpell().Substring(0, whName.Length).PadRight(3, '0');
            }
            // The first character of the warehouse spelling is added a second time after the
            // 3-character part.
            code += whName.GetSimpleSpell().First();
            code += DateTime.Now.ToString("yyyyMMdd");
            // The sequence counts every document ever made for this organization and warehouse,
            // not only today's. With 41 documents the suffix is "042", and the 1000th document
            // gets four digits.
            var count = _takingRepository.GetAll().AsNoTracking().Where(x => x.OrgId == _userService.OrgId && x.WHId == whId).Count();
            code += (count + 1).ToString().PadLeft(3, '0');
            return code;
        }
    }
}
