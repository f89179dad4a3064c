/*
 * Decides whether a transport-module notification should still go ahead, given a record id, a
 * message code and an optional JSON parameter. ValidationData picks one check by message code. For
 * most codes it looks for a plan-node agent row on the plan whose agent user is the current user.
 * For the others it checks that a plan or handover with that id exists, and any unlisted code
 * passes. All reads are untracked queries, and UserService is a settable property that must be set
 * before the agent checks run.
 */
using Abp.Dependency;
using Abp.Domain.Repositories;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using DALREREL.TORNEVEL.Notifications;
using DALREREL.TORNEVEL.TM.Domain.Entities;
using DALREREL.TORNEVEL.TM.Domain.Service;

namespace DALREREL.TORNEVEL.TM.Domain.Service
{
    /// <summary>
    /// 运输模块 消息提醒 验证数据是否有效 是则继续
    /// </summary>
    public class TMNotifiyValidation : INotifiyValidation
    {
        private readonly IRepository<Plan, Guid> _planRepository;
        private readonly IRepository<PlanNodesAgent, Guid> _planNodesAgentRepoistory;
        private readonly IRepository<Entities.Handover, Guid> _handoverRepository;

        public Core.Application.UserService UserService { get; set; }

        public TMNotifiyValidation(IRepository<Plan, Guid> planRepository
            , IRepository<PlanNodesAgent, Guid> planNodesAgentRepoistory
            , IRepository<Handover, Guid> handoverRepository)
        {
            _planRepository = planRepository;
            _planNodesAgentRepoistory = planNodesAgentRepoistory;
            _handoverRepository = handoverRepository;
        }

        /// <summary>
        /// 验证是否继续流程
        /// </summary>
        /// <param name="id">主键id</param>
        /// <param name="msgCode">消息编码</param>
        /// <param name="param">参数</param>
        public bool ValidationData(Guid id, string msgCode, string param = null)
        {
            bool isTrue = true;//默认为继续
            // The plan is loaded for every code, but only the 0305 branch reads it.
            var plan = _planRepository.GetAll().AsNoTracking().Where(x => x.Id == id).FirstOrDefault();
            // The parameter is parsed only when it has text; otherwise parmList is null.
            var parmList = string.IsNullOrEmpty(param) ? null : JsonConvert.DeserializeObject<dynamic>(param);
            List<PlanNodesAgent> agents = null;

            switch (msgCode)
            {
                // BusinessTypes is matched as a substring, so a value such as "1-,2-" passes both
                // 0301 and 0302.
                case "0301":
                    //收货完成已验收-判断委托人是否一致
                    agents = _planNodesAgentRepoistory.GetAll().AsNoTracking().Where(x => x.PlanId == id && x.BusinessTypes.Contains("1-") && x.AgentUserId == UserService.UserId).ToList();
                    isTrue = agents.Count > 0;
                    break;
                case "0302":
                    //发货完成已验收-判断委托人是否一致
                    agents = _planNodesAgentRepoistory.GetAll().AsNoTracking().Where(x => x.PlanId == id && x.BusinessTypes.Contains("2-") && x.AgentUserId == UserService.UserId).ToList();
                    isTrue = agents.Count > 0;
                    break;
                case "0303":
                case "0307":
                    // Needs param JSON with an agent value; its text goes through bool.Parse. When
                    // it is false, id is a handover id. When it is true, id is a plan id and the
                    // agent's BusinessTypes must equal "3" exactly.
                    if (!bool.Parse(parmList.agent.ToString()))
                    {
                        //交货数据确认通知-判断交货单是否存在
                        var handover = _handoverRepository.GetAll().AsNoTracking().Where(x => x.Id == id).ToList().FirstOrDefault();
                        isTrue = handover != null;
                    }
                    else
                    {
                        //交货确认完成已验收-判断委托人是否一致
                        agents = _planNodesAgentRepoistory.GetAll().AsNoTracking().Where(x => x.PlanId == id && x.BusinessTypes == "3" && x.AgentUserId == UserService.UserId).ToList();
                        isTrue = agents.Count > 0;
                    }
                    break;
                case "0304":
                    //用户通知-判断委托人是否一致
                    agents = _planNodesAgentRepoistory.GetAll().AsNoTracking().Where(x => x.PlanId == id && x.AgentUserId == UserService.UserId).ToList();
                    isTrue = agents.Count > 0;
                    break;
                case "0305":
                    //计划下发通知-判断计划是否存在
                    isTrue = plan != null;
                    break;
                // 0306 and unlisted codes keep the default true.
                case "0306":
                    //计划下发通知-物流专用
                    break;
                default:
                    break;
            }

            return isTrue;
        }
    }
}
