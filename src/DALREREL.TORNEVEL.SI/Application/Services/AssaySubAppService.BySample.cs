/*
 * Lists assay sub items in the Tested or Reject state, with their main record and lab reports
 * loaded. GetPageByAssaySampleAsync takes one of three paths chosen by the input. With OptType
 * "ReportWriter" it returns the Tested items of one contract, plan and plan node. With a KeyWord
 * naming sample number, sample name or sampler, it returns the distinct values of that column
 * inside the caller's contract, handover and platform filters. Otherwise, or when that keyword
 * matches nothing, it groups rows by customer and sample into one item each, with BatchNo set to
 * the group size. Each path loads the whole filtered set ordered by Id descending and reports the
 * raw row count as the total.
 */
using Abp.Application.Services;
using Abp.Application.Services.Dto;
using Abp.Authorization;
using Abp.Linq.Extensions;
using Abp.Domain.Repositories;
using Abp.EntityFrameworkCore;
using Abp.UI;
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using DALREREL.TORNEVEL.Core;
using DALREREL.TORNEVEL.Core.Dto;
using DALREREL.TORNEVEL.Pub;
using DALREREL.TORNEVEL.Pub.Application.Dtos;
using DALREREL.TORNEVEL.SI.Application.Dtos;
using DALREREL.TORNEVEL.SI.Domain;
using DALREREL.TORNEVEL.SI.Domain.Entities;
using DALREREL.TORNEVEL.SI.Domain.Enums;
using DALREREL.TORNEVEL.TM.Application.Dtos;
using DALREREL.TORNEVEL.TM.Domain.Entities;

namespace DALREREL.TORNEVEL.SI.Application.Services
{
    /// <summary>
    /// SI样品检验
    /// </summary>
    public partial class AssaySubAppService : AsyncCrudAppService<AssaySub, AssaySubDto, Guid, AssayInputDto>, IAssaySubAppService
    {
        /// <summary>
        /// No skip or take is applied, so Items holds every match in a single page.
        /// </summary>
        public virtual async Task<PagedResultDto<AssaySubDto>> GetPageByAssaySampleAsync(AssayInputDto input)
        {
            // This base query feeds every path; only Tested and Reject items enter, and the
            // Includes load AssayMain and AssayLabReports onto the materialized rows.
            var q = Repository.GetAll()
                .Include(r => r.AssayMain)
                .Include(r => r.AssayLabReports)
                .Where(r => (r.State == (int)AssaySubStateEnum.Tested || r.State == (int)AssaySubStateEnum.Reject));

            if (input is AssayInputDto)
            {
                var inputDto = input as AssayInputDto;

                // For any mode but Third, only items with at least one lab report whose IsCon is
                // false are kept; for Third, WhereIf leaves q unchanged, so third-party items skip
                // the report check.
                if (inputDto.WithReportInfo)
                {
                    q = q.WhereIf(inputDto.AssayMode != (int)AssayModeEnum.Third //第三方
                        , r => r.AssayLabReports.Any(t => t.IsCon == false));
                }
            }

            //仅委托方查看报告
            if (input is AssayInputDto && String.Equals((input as AssayInputDto).OptType, "ReportWriter", StringComparison.OrdinalIgnoreCase))
            {
                // OptType is matched ignoring case, and this path returns before the keyword and
                // grouping code runs.
                var inputDto = input as AssayInputDto;

                //内部检测 检测单位为总站org，创建平台统一由委托形成
                //外部检测 自己录入，但取数按 同合同下 以内部检测的结果数据为起
                if ((AssayModeEnum)inputDto.AssayMode == AssayModeEnum.Inside)
                {
                    q = q.Where(r => r.AssayMain.ConId == inputDto.conId && r.AssayMain.AssayMode == inputDto.AssayMode
                        && r.AssayMain.PlanId == inputDto.PlanId && r.AssayMain.PlanNodeSubId == inputDto.PlanNodeSubId
                        && (r.AssayOrgId == inputDto.orgId || inputDto.orgId == default(Guid))
                        && (r.ConfirmOrgId == inputDto.orgId || inputDto.orgId == default(Guid)));
                }
                else
                {
                    q = q.Where(r => r.AssayMain.ConId == inputDto.conId && r.AssayMain.AssayMode == inputDto.AssayMode
                        && r.AssayMain.PlanId == inputDto.PlanId && r.AssayMain.PlanNodeSubId == inputDto.PlanNodeSubId
                        && (r.ConfirmOrgId == inputDto.orgId || inputDto.orgId == default(Guid)));
                }

                // Narrows the Tested-or-Reject base set to Tested only, so rejected items never
                // reach the report writer.
                q = q.Where(r => r.State == (int)AssaySubStateEnum.Tested);

                // The string OrderBy comes from System.Linq.Dynamic.Core and sorts by Id
                // descending.
                var qList = await q.OrderBy("Id desc").ToListAsync();

                // Only id, main id, assay number, sample name and customer name are copied;
                // AssayMain is a new empty AssayMainDto, not the loaded entity.
                var result = qList.Select(r => new AssaySubDto()
                {
                    Id = r.Id,
                    AssayMainId = r.AssayMainId,
                    AssayNo = r.AssayNo,
                    SampleName = r.SampleName,
                    AssayCustomerName = r.AssayCustomerName,
                    AssayMain = new AssayMainDto()
                }).ToList();

                // Count runs a second database query over the same filter, so it normally equals
                // the number of returned items.
                var count = q.Count();

                return new PagedResultDto<AssaySubDto>(
                count,
                result
                );
            }

            if (input is AssayInputDto)
            {
                var inputDto = input as AssayInputDto;

                //如果传入的进样方信息为 SI.Assay.SampleNo、SI.Assay.SampleName、SI.Assay.Sampler
                if (String.Equals(inputDto.KeyWord, "SI.Assay.SampleNo", StringComparison.OrdinalIgnoreCase)
                    || String.Equals(inputDto.KeyWord, "SI.Assay.SampleName", StringComparison.OrdinalIgnoreCase)
                    || String.Equals(inputDto.KeyWord, "SI.Assay.Sampler", StringComparison.OrdinalIgnoreCase))
                {
                    //查当前合同当前平台登陆人录入的样品信息
                    q = q.WhereIf(!String.IsNullOrWhiteSpace(inputDto.ConNo), r => r.AssayMain.ConNo == inputDto.ConNo)
                        .WhereIf(inputDto.HandoverId != default(Guid), r => r.AssayMain.HandoverId == inputDto.HandoverId)
                        .WhereIf(inputDto.CreationPlatform != (int)CreationPlatformEnum.None, r => r.AssayMain.CreationPlatform == (int)(inputDto.CreationPlatform))
                        .WhereIf(inputDto.HandoverNodeId != default(Guid), r => r.AssayMain.HandoverNodesId == inputDto.HandoverNodeId)
                    ;

                    // Counted before the distinct projection, so the total is the number of
                    // matching items, not of distinct values: 5 items sharing 2 sample names give
                    // a total of 5 and 2 items.
                    int count = q.Count();

                    //如果大于0进行排重(排重) 
                    if (count > 0)
                    {
                        // Each projection keeps one column and fixes Id at Guid.Empty, so Distinct
                        // collapses rows by that column's value alone.
                        if (String.Equals(inputDto.KeyWord, "SI.Assay.SampleName", StringComparison.OrdinalIgnoreCase))
                        {
                            q = q.Select(r => new AssaySub()
                            {
                                Id = Guid.Empty,
                                SampleName = r.SampleName
                            }).Distinct();
                        }
                        else if (String.Equals(inputDto.KeyWord, "SI.Assay.SampleNo", StringComparison.OrdinalIgnoreCase))
                        {
                            q = q.Select(r => new AssaySub()
                            {
                                Id = Guid.Empty,
                                SampleNo = r.SampleNo
                            }).Distinct();
                        }
                        else if (String.Equals(inputDto.KeyWord, "SI.Assay.Sampler", StringComparison.OrdinalIgnoreCase))
                        {
                            q = q.Select(r => new AssaySub()
                            {
                                Id = Guid.Empty,
                                TakeSampleHeadName = r.TakeSampleHeadName
                            }).Distinct();
                        }

                        // In the mapped items only the kept column is filled; the other fields
                        // hold defaults, with Id and AssayMainId at Guid.Empty.
                        var qList = await q.OrderBy("Id desc").ToListAsync();

                        var result = qList.Select(r => new AssaySubDto()
                        {
                            Id = r.Id,
                            AssayMainId = r.AssayMainId,
                            AssayNo = r.AssayNo,
                            TestDatetime = r.TestDatetime,
                            SampleName = r.SampleName,
                            SampleNo = r.SampleNo,
                            TakeSampleHeadName = r.TakeSampleHeadName,
                            AssayCustomerName = r.AssayCustomerName,
                            AssayMain = new AssayMainDto()
                        }).ToList();

                        return new PagedResultDto<AssaySubDto>(
                        count,
                        result
                        );
                    }
                    else
                    {
                        // Nothing matched the keyword filters, so q is rebuilt from the base and
                        // report filters without the ConNo, handover and platform filters, and
                        // control falls through to the grouping path.
                        q = Repository.GetAll()
                            .Include(r => r.AssayMain)
                            .Include(r => r.AssayLabReports)
                            .Where(r => (r.State == (int)AssaySubStateEnum.Tested || r.State == (int)AssaySubStateEnum.Reject));

                        if (input is AssayInputDto)
                        {
                            inputDto = input as AssayInputDto;

                            if (inputDto.WithReportInfo)
                            {
                                q = q.WhereIf(inputDto.AssayMode != (int)AssayModeEnum.Third //第三方
                                    , r => r.AssayLabReports.Any(t => t.IsCon == false));
                            }
                        }
                    }

                }

            }

            // Grouping path, reached with an unrecognized keyword or with a keyword that matched
            // nothing.
            var list = await q.OrderBy("Id desc").ToListAsync();

            var dtoList = new List<AssaySub>();

            // Groups in memory by customer id, customer name, sample number and sample name.
            // Enumerable.GroupBy keeps the Id-descending order inside each group, so
            // FirstOrDefault takes the first row in that order. State is set to Tested even for
            // groups of Reject rows, and BatchNo is the group size: three rows for one customer
            // and sample give one item with BatchNo 3.
            var batchNoGroup = list.GroupBy(r => new { r.AssayCustomerId, r.AssayCustomerName, r.SampleNo, r.SampleName })
                .Select(r => new AssaySub()
                {
                    Id = r.FirstOrDefault().Id,
                    AssayMainId = r.FirstOrDefault().AssayMainId,
                    AssayMain = r.FirstOrDefault().AssayMain,
                    AssayNo = r.FirstOrDefault().AssayNo,
                    TestDatetime = r.FirstOrDefault().TestDatetime,
                    SampleNo = r.FirstOrDefault().SampleNo,
                    SampleName = r.FirstOrDefault().SampleName,
                    AssayCustomerId = r.FirstOrDefault().AssayCustomerId,
                    AssayCustomerName = r.FirstOrDefault().AssayCustomerName,
                    Remark = r.FirstOrDefault().Remark,
                    State = (short)AssaySubStateEnum.Tested,
                    BatchNo = r.Count()
                }).Distinct().ToList();

            dtoList = batchNoGroup;

            // Copies each grouped entity into a DTO; its AssayMain starts as an empty
            // AssayMainDto.
            var resultList = dtoList.Select(r => new AssaySubDto()
            {
                Id = r.Id,
                AssayMainId = r.AssayMainId,
                AssayNo = r.AssayNo,
                TestDatetime = r.TestDatetime,
                SampleNo = r.SampleNo,
                SampleName = r.SampleName,
                AssayCustomerId = r.AssayCustomerId,
                AssayCustomerName = r.AssayCustomerName,
                Remark = r.Remark,
                State = r.State,
                BatchNo = r.BatchNo,
                AssayMain = new AssayMainDto()
            }).ToList();

            // Clears AssayMain on every item, so grouped results carry no main record.
            resultList?.ForEach(item =>
            {
                item.AssayMain = null;
            });

            // The raw rows are counted before grouping, so the total can exceed the item count: 3
            // rows in one group give a total of 3 with 1 item.
            var totalCount = list.Count();

            return new PagedResultDto<AssaySubDto>(
            totalCount,
            resultList
            );
        }
    }
}
