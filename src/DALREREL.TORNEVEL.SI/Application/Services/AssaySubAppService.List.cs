/*
 * Builds the paged list of assay batches: the main records that pass AddQueryWhere and all sub
 * records are loaded into memory and left-joined, so each sub becomes one row and a main without
 * subs still yields one placeholder row. The rows are then narrowed by the input's text, customer,
 * state and org-side filters. The total is counted before sorting and paging, so it covers every
 * matching row and not just the page. The inherited typed list method is hidden from remote
 * callers, so GetAll is the list exposed remotely.
 */
using Abp.Application.Services;
using Abp.Application.Services.Dto;
using Abp.Authorization;
using AutoMapper;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Linq.Dynamic.Core;
using Abp.Domain.Repositories;
using Microsoft.EntityFrameworkCore;
using DALREREL.TORNEVEL.SI.Domain.Entities;
using DALREREL.TORNEVEL.SI.Application.Dtos;
using DALREREL.TORNEVEL.Core.Application;
using DALREREL.TORNEVEL.Core.Dto;
using DALREREL.TORNEVEL.Extension;

namespace DALREREL.TORNEVEL.SI.Application.Services
{
    public partial class AssaySubAppService : AsyncCrudAppService<AssaySub, AssaySubDto, Guid, AssayInputDto>, IAssaySubAppService
    {

        /// <summary>
        /// Returns anonymous rows as dynamic because the projection mixes main and sub fields;
        /// input.Sorting must name properties of that projection.
        /// </summary>
        public new async Task<PagedResultDto<dynamic>> GetAll(AssayInputDto input)
        {
            // Both ToList calls pull rows into memory, so the join, filters, sorting and paging
            // below run in process, not in the database. DefaultIfEmpty gives t as null for a main
            // with no subs, and that row gets KeyId "{mainId}-0", State -1 and a null AssayNo and
            // BatchNo. For a main with three subs, the sub with BatchNo 2 shows "2/3".
            var query = _assayMainRespository.GetAllIncluding(x => x.AssaySubs).AsNoTracking().AddQueryWhere(AbpSession, "SI").ToList().AsQueryable()
                .GroupJoin(Repository.GetAll().AsNoTracking().ToList(),
                main => main.Id,
                sub => sub.AssayMainId, (main, tt) => new { main, tt }).SelectMany(joined => joined.tt.DefaultIfEmpty(), (joined, t) => new
                {
                    Id = (t != null) ? t.Id.ToString() : null,
                    KeyId = string.Format("{0}-{1}", joined.main.Id, (object)((t != null) ? t.BatchNo : 0)),
                    MainId = joined.main.Id,
                    ConNo = joined.main.ConNo,
                    PlanCode = joined.main.PlanCode,
                    PlanNodeName = joined.main.PlanNodeName,
                    CreatorUserId = joined.main.CreatorUserId,
                    AssayMode = joined.main.AssayMode,
                    RecSendType = joined.main.RecSendType,
                    TransNodeName = joined.main.TransNodeName,
                    IsAgent = joined.main.IsAgent,
                    CreateDeptId = joined.main.CreateDeptId,
                    CreateOrgId = joined.main.CreateOrgId,
                    SubCount = joined.main.AssaySubs.Count,
                    BatchNo = (t != null) ? string.Format("{0}/{1}", t.BatchNo, (object)joined.main.AssaySubs.Count) : null,
                    AssayNo = (t != null) ? t.AssayNo : null,
                    IsSecTest = (t != null) ? t.IsSecTest : false,
                    AssayCustomerName = (t != null) ? t.AssayCustomerName : null,
                    State = (t != null) ? t.State : (-1),
                    CreationOrgName = (t != null) ? t.CreationOrgName : null,
                    CreationTime = (t != null) ? t.CreationTime.ToString() : null,
                    LastModificationTime = (t != null) ? t.LastModificationTime.ToString() : null,
                    AssayOrgId = (t != null) ? t.AssayOrgId.ToString() : null,
                    EntrustOrgId = (t != null) ? t.EntrustOrgId.ToString() : null,
                    EntrustOrgId2 = (t != null) ? t.EntrustOrgId2.ToString() : null,
                    CanEdit = ((t != null) && t.CreatorUserId == (long?)_userService.UserId) || (joined.main.CreatorUserId == (long?)_userService.UserId),
                    StateName = GetStateName((short?)((t != null) ? t.State : (short)-2), (short?)joined.main.AssayMode, (t != null) ? t.ConfirmOrgId : (Guid?)null, false)
                });
            // KeyWord and AssayNo both match inside AssayNo, and the null check drops placeholder
            // rows.
            if (!string.IsNullOrEmpty(input.KeyWord))
            {
                query = query.Where(x => x.AssayNo != null && x.AssayNo.Contains(input.KeyWord));
            }
            if (!string.IsNullOrEmpty(input.ConNo))
            {
                query = query.Where(x => x.ConNo.Contains(input.ConNo));
            }
            if (!string.IsNullOrEmpty(input.AssayNo))
            {
                query = query.Where(x => x.AssayNo != null && x.AssayNo.Contains(input.AssayNo));
            }
            // Customer ids are compared as strings because the projection turned the sub's org ids
            // into strings.
            if (input.AssayCustomerId.HasValue)
            {
                query = query.Where(x => x.AssayOrgId == input.AssayCustomerId.Value.ToString());
            }
            if (input.EntrustCustomerId.HasValue)
            {
                query = query.Where(x => x.EntrustOrgId == input.EntrustCustomerId.Value.ToString());
            }
            if (!string.IsNullOrEmpty(input.AssayCustomerName))
            {
                query = query.Where(x => x.AssayCustomerName != null && x.AssayCustomerName.Contains(input.AssayCustomerName));
            }

            // A value of -1 means no state filter. Placeholder rows carry State -1, so every
            // branch below removes them.
            if (input.State.HasValue && input.State.Value != -1)
            {
                int key = input.State.Value;

                // 1001 selects states 1 or 2. 3001 and 3002 select state 3, limited to rows where
                // the current user's org is the first or the second entrusting org.
                if (key == 1001)
                {
                    query = query.Where(x => x.State == 1 || x.State == 2);
                }
                else if (key == 3001)
                {
                    query = query.Where(x => x.State == 3 && x.EntrustOrgId == _userService.OrgId.ToString());
                }
                else if (key == 3002)
                {
                    query = query.Where(x => x.State == 3 && x.EntrustOrgId2 == _userService.OrgId.ToString());
                }
                else
                {
                    query = query.Where(x => x.State == input.State.Value);
                }
            }

            // orgType 0 keeps rows with no assay org, which includes placeholder rows. Any value
            // other than 0, 1 or 2 applies no org filter.
            if (input.orgType == 0)
            {
                query = query.Where(x => string.IsNullOrEmpty(x.AssayOrgId));
            }
            else if (input.orgType == 1)
            {
                // Entrusting side: non-agent rows of the session org, agent rows of that org only
                // in states 6 or 7, rows whose main the session user created, and rows where the
                // session org is the second entrusting org in states 3 or 6.
                query = query.Where(x => (!x.IsAgent && x.EntrustOrgId == AbpSession.OrgId.ToString()) ||
                                          (x.IsAgent && x.EntrustOrgId == AbpSession.OrgId.ToString() && (x.State == 7 || x.State == 6)) ||
                                          x.CreatorUserId == AbpSession.UserId ||
                                          (x.EntrustOrgId2 == AbpSession.OrgId.ToString() && (x.State == 3 || x.State == 6))
                                         );
            }
            else if (input.orgType == 2)
            {
                // Assay side: rows of the user's assay org or whose main the user created,
                // excluding placeholder rows.
                query = query.Where(x => (x.AssayOrgId == _userService.OrgId.ToString() || x.CreatorUserId == _userService.UserId) && x.State != -1);
            }

            int resultCount = await AsyncQueryableExecuter.CountAsync(query);

            // OrderBy takes the Sorting string through System.Linq.Dynamic.Core. For example,
            // SkipCount 20 with MaxResultCount 10 returns rows 21 to 30 of the sorted set.
            query = query.OrderBy(input.Sorting)
                .Skip(input.SkipCount)
                .Take(input.MaxResultCount);

            var list = await AsyncQueryableExecuter.ToListAsync(query);

            var page = new PagedResultDto<dynamic>(resultCount, list);

            return page;
        }

        /// <summary>
        /// 列表见 GetAll(AssayInputDto)，继承的同名接口不对外
        /// </summary>
        [RemoteService(false)]
        public override Task<PagedResultDto<AssaySubDto>> GetAllAsync(AssayInputDto input)
        {
            // Hidden from remote callers by RemoteService(false) but still callable in process,
            // returning the base class's typed paged result.
            return base.GetAllAsync(input);
        }
    }
}
