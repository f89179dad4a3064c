/*
 * Reads plan data: one method loads a plan's nodes with their sub-entries, optionally narrowed to
 * one node and sorted by OrderNum, then maps them to DTOs; the other counts plans in state 1 that
 * involve the current user's organisation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Abp.Application.Services;
using Abp.Application.Services.Dto;
using Abp.Authorization;
using Abp.UI;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

using Abp.Domain.Repositories;

using DALREREL.TORNEVEL.Core.Application;
using DALREREL.TORNEVEL.TM.Application.Dtos;
using DALREREL.TORNEVEL.TM.Domain.Entities;

namespace DALREREL.TORNEVEL.TM.Application.Services
{
    /// <summary>
    /// 计划管理服务。
    /// </summary>
    public partial class PlanAppService : ApplicationService
    {
        public ListResultDto<PlanNodesDto> GetPlanNodesList(PlanSearchDto input)
        {
            var res = _planNodesRepository.GetAll().Include(x => x.PlanNodesSubs).Where(x => x.PlanId == input.PlanId);
            // A NodeId left at its default value means no node filter, so every node of the plan
            // is returned.
            if (input.NodeId != default)
            {
                res = res.Where(x => x.Id == input.NodeId);
            }

            res = res.OrderBy(x => x.OrderNum);

            // The query first runs here, after the filter and the ordering are added, and the
            // Include loads PlanNodesSubs along with it.
            var planNodes = res.ToList();
            return new ListResultDto<PlanNodesDto>(ObjectMapper.Map<List<PlanNodesDto>>(planNodes));
        }
        /// <summary>
        /// 获取首页待处理计划数量
        /// </summary>
        /// <returns></returns>
        public int GetIndexPlanCount()
        {
          
            // Requires UserService.OrgId to have a value, and counts the plan when that
            // organisation is either the supplier or the demander.
            return _planRepository.GetAll().Where(x=>x.PlanState==1&&(x.SuppOrgId== UserService.OrgId.Value||x.DemanderOrgId== UserService.OrgId.Value)).Count();
        }
    }
}
