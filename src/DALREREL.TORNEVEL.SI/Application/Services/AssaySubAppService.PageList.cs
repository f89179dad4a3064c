/*
 * Builds one page of assay requests. Each main record is left-joined to its sub records, so a main
 * record with no subs still gives one row with empty sub fields. Optional filters then narrow the
 * rows by state code, plan node, transfer node and handover ids. The rows are also limited to
 * those created by the current user for the input plan and assay mode. The total is counted before
 * sorting and paging, so it covers every matching row.
 */
using Abp.Application.Services;
using Abp.Application.Services.Dto;
using Abp.Authorization;
using Abp.Domain.Repositories;
using AutoMapper.QueryableExtensions;
using Microsoft.EntityFrameworkCore;
using System;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using DALREREL.TORNEVEL.Core.Application;
using DALREREL.TORNEVEL.SI.Application.Dtos;
using DALREREL.TORNEVEL.SI.Domain.Entities;

namespace DALREREL.TORNEVEL.SI.Application.Services
{
    public partial class AssaySubAppService :
        AsyncCrudAppService<AssaySub, AssaySubDto, Guid, AssayInputDto>,
    IAssaySubAppService
    {
        /// <summary>
        /// Returns anonymous rows typed as object, so callers see only the projected fields.
        /// </summary>
        private async Task<PagedResultDto<object>> GetPageList(AssayInputDto input)
        {
            // The into/DefaultIfEmpty pair makes this a left join: a main record with three subs
            // yields three rows, and one with none yields a single row where t is null.
            var query = from main in _assayMainRespository.GetAllIncluding(x => x.AssaySubs).AsNoTracking()
                        join sub in Repository.GetAll().AsNoTracking() on main.Id equals sub.AssayMainId into tt
                        from t in tt.DefaultIfEmpty()
                        select new
                        {
                            // Rows without a sub get placeholder values. KeyId ends in 0 (for
                            // example "{mainId}-0") and State is -1, while StateName is given -2.
                            // With a sub, BatchNo reads as "2/3" for batch 2 of a main record
                            // holding three subs.
                            Id = t != null ? t.Id.ToString() : null,
                            KeyId = string.Format("{0}-{1}", main.Id, t != null ? t.BatchNo : 0),
                            MainId = main.Id,
                            ConNo = main.ConNo,
                            PlanId = main.PlanId,
                            PlanCode = main.PlanCode,
                            PlanNodeName = main.PlanNodeName,
                            CreatorUserId = main.CreatorUserId,
                            AssayMode = main.AssayMode,
                            RecSendType = main.RecSendType,
                            TransNodeName = main.TransNodeName,
                            PlanNodeSubId = main.PlanNodeSubId,
                            TransNodeId = main.TransNodeId,
                            HandoverId = main.HandoverId,
                            HandoverNodesId = main.HandoverNodesId,
                            SubCount = main.AssaySubs.Count,
                            BatchNo = t != null ? string.Format("{0}/{1}", t.BatchNo, main.AssaySubs.Count) : null,
                            AssayNo = t != null ? t.AssayNo : null,
                            IsSecTest = t != null ? t.IsSecTest : false,
                            AssayCustomerName = t != null ? t.AssayCustomerName : null,
                            State = t != null ? (int)t.State : -1,
                            CreationOrgName = t != null ? t.CreationOrgName : null,
                            CreationUserName = t != null ? _userService.GetUserByIdAsync(_userService.UserId).UserName : null,
                            CreationTime = t != null ? t.CreationTime.ToString("yyyy-MM-dd") : null,
                            LastModificationTime = (t != null && t.LastModificationTime != null) ? t.LastModificationTime.Value.ToString("yyyy-MM-dd") : null,
                            AssayOrgId = t != null ? t.AssayOrgId.ToString() : null,
                            EntrustOrgId = t != null ? t.EntrustOrgId.ToString() : null,
                            EntrustOrgId2 = t != null ? t.EntrustOrgId2.ToString() : null,
                            CanEdit = t != null ? t.CreatorUserId == _userService.UserId : main.CreatorUserId == _userService.UserId,
                            StateName = GetStateName(
                                (t != null ? t.State : (short)-2),
                                main.AssayMode,
                                (t != null ? t.ConfirmOrgId : (Guid?)null),
                                true
                                ),
                        };
            // A state of -1 means no state filter. Any other state drops rows without a sub,
            // because their State of -1 matches none of the cases.
            if (input.State.HasValue && input.State.Value != -1)
            {
                switch (input.State.Value)
                {
                    //加样室接收状态
                    case 1001:
                        // Code 1001 keeps rows whose sub state is 1 or 2.
                        query = query.Where(x => x.State == 1 || x.State == 2);
                        break;
                    //申请单—受托
                    case 3001:
                        // Code 3001 keeps state-3 rows whose entrusted org equals the current
                        // user's org. The comparison is on strings because EntrustOrgId was
                        // projected with ToString.
                        query = query.Where(x => x.State == 3 && x.EntrustOrgId == _userService.OrgId.ToString());
                        break;
                    //申请单—实验
                    case 3002:
                        // Code 3002 applies the same test against the second entrusted org.
                        query = query.Where(x => x.State == 3 && x.EntrustOrgId2 == _userService.OrgId.ToString());
                        break;
                    default:
                        // Any other code is matched directly against the numeric sub state.
                        query = query.Where(x => x.State == input.State.Value);
                        break;
                }
            }
            // Each id filter is added only when the input supplies it, and chained Where calls
            // combine as AND.
            if (input.PlanNodeSubId != null)
            {
                query = query.Where(x => x.PlanNodeSubId == input.PlanNodeSubId);
            }
            if (input.TransNodeId != null)
            {
                query = query.Where(x => x.TransNodeId == input.TransNodeId);
            }
            if (input.HandoverId != null)
            {
                query = query.Where(x => x.HandoverId == input.HandoverId);
            }
            if (input.HandoverNodeId != null)
            {
                query = query.Where(x => x.HandoverNodesId == input.HandoverNodeId);
            }
            //样品池检测的申请单，只有创建人才可以看见。 再过滤条件计划id
            query = query.Where(x => x.CreatorUserId == _userService.UserId && x.PlanId == input.PlanId && x.AssayMode == input.AssayMode);

            // Counting the filtered query before Skip/Take makes the total reflect all matches,
            // not just this page.
            var totalCount = await AsyncQueryableExecuter.CountAsync(query);

            // CreationTime is already a "yyyy-MM-dd" string here, so descending order sorts newest
            // day first. Rows without a sub have a null value there.
            var items = await AsyncQueryableExecuter.ToListAsync(query.OrderByDescending(x => x.CreationTime)
                 .Skip(input.SkipCount).Take(input.MaxResultCount));

            // The result pairs the full match count with only the current page of rows.
            return new PagedResultDto<object>(totalCount, items);
        }
    }
}
