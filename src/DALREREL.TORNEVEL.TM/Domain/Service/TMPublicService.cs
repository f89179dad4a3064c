/*
 * Shared helpers for transport plans: building and sending notifications, turning node and
 * plan-state codes into display text, and writing plan log rows. SendMessage maps a numeric type
 * to a title, content, message code and property bag, and appends the agent's identifiers when an
 * agent is given. It then sends either to an explicit user list or to one resolved user, and sends
 * nothing when it has neither. Its message codes and id/agent properties are the ones
 * TMNotifiyValidation.ValidationData branches on. SettingService, UserService and
 * NotificationService are settable properties and must be set before SendMessage runs.
 */
using Abp.Dependency;
using Abp.Domain.Repositories;
using Abp.Domain.Services;
using Abp.Notifications;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using DALREREL.TORNEVEL.Notifications;
using DALREREL.TORNEVEL.TM.Domain.Entities;
using DALREREL.TORNEVEL.TM.Domain.Service;

namespace DALREREL.TORNEVEL.TM.Domain.Service
{
    /// <summary>
    /// 公用方法
    /// </summary>
    public class TMPublicService : DomainService
    {
        private readonly IRepository<PlanLog, Guid> _logRepoistory;

        public Core.SettingService SettingService { get; set; }
        public Core.Application.UserService UserService { get; set; }
        public NotificationService NotificationService { get; set; }

        public TMPublicService(IRepository<PlanLog, Guid> logRepoistory
            )
        {
            _logRepoistory = logRepoistory;
        }

        /// <summary>
        /// 消息推送
        /// </summary>
        /// <param name="plan">计划</param>
        /// <param name="agent">委托</param>
        /// <param name="type">发送类型0-交货确认；1-委托审核；2-计划补充；3-计划取消；4-仓储申请成功；5-仓储取消成功；6-委托车辆收发；7-计划车辆收发；8-运输完成申请；9-运输完成审核；10-交货完成申请；11-交货完成申请驳回；12-运输完成审核通过</param>
        public void SendMessage(Plan plan, PlanNodesAgent agent, int type, string nodeNames = "", bool dataState = false, long[] userIds = null, string remark = "")
        {
            // Only types 1, 2 and 3 set a single recipient. Every other type reaches someone only
            // through userIds.
            long? userId = null;
            Dictionary<string, object> properties = new Dictionary<string, object>();
            string title = "";
            string content = "";
            string msgCode = "";
            // Stays "_self" except for a cancelled delegation (type 1 with dataState true), which
            // sets it to "".
            string moduleTarget = "_self";

            // A type outside 0 to 15 leaves title, content and msgCode empty, yet it is still sent
            // if recipients exist.
            if (type == 0)
            {
                title = "交货数据确认";
                // Only an exact empty string falls back to the default text, so a null remark
                // becomes the content as it is.
                content = (remark != "" ? remark : string.Format("运输计划【{0}】交货数据确认！", plan.PlanCode));
                properties = new Dictionary<string, object>
                    {
                        { "id", plan.Id },
                        { "agent", false }
                    };
                msgCode = "0303";
            }
            else if (type == 1)
            {
                // Type 1 needs a non-null agent. An agent of type 1 with no user goes to the user
                // id stored in setting Sys.AgentUserId, parsed as a long, with code 0306. An agent
                // user other than the current user gets 0307 with agent=true when BusinessTypes is
                // "3", and 0304 otherwise. If the agent user is the current user, no single
                // recipient is set.
                if (agent.AgentType == 1 && !agent.AgentUserId.HasValue)
                {
                    userId = long.Parse(SettingService.GetSettingValueForApplication("Sys.AgentUserId"));
                    msgCode = "0306";
                }
                else if (agent.AgentUserId.HasValue && agent.AgentUserId != UserService.UserId)
                {
                    userId = agent.AgentUserId.Value;
                    properties = agent.BusinessTypes == "3" ? new Dictionary<string, object>
                    {
                        { "id", plan.Id },
                        { "agent", true }
                    } : new Dictionary<string, object> { };
                    msgCode = (agent.BusinessTypes == "3" ? "0307" : "0304");
                }

                title = "业务委托";
                moduleTarget = (dataState ? "" : "_self");
                content = string.Format("运输计划【{0}】【{1}】业务委托{2}！", plan.PlanCode, agent.BusinessContent, (dataState ? "已取消" : ""));
                // A cancellation drops the type-specific properties, leaving only the agent
                // identifiers added below.
                properties = dataState ? new Dictionary<string, object>() : properties;
            }
            else if (type == 2)
            {
                title = "运输计划补充";
                content = string.Format("运输计划【{0}】【{1}】信息变更！", plan.PlanCode, nodeNames);
                // Type 2 goes to the agent's user when an agent is passed; without one, only
                // userIds can deliver it.
                userId = (agent == null ? null : agent.AgentUserId);
                properties = new Dictionary<string, object>
                    {
                        { "id", plan.Id }
                    };
                msgCode = "0302";
            }
            else if (type == 3)
            {
                title = "运输计划补充";
                content = string.Format("运输计划【{0}】【{1}】信息变更！", plan.PlanCode, nodeNames);
                // Type 3 goes back to the plan's creator.
                userId = plan.CreatorUserId;
                properties = new Dictionary<string, object>
                    {
                        { "id", plan.Id }
                    };
                msgCode = "0305";
            }
            else if (type == 4)
            {
                title = "运输计划仓储申请";
                content = string.Format("运输计划【{0}】【{1}】{2}！", plan.PlanCode, nodeNames, (dataState ? "申请成功" : "申请取消"));
                properties = new Dictionary<string, object>
                    {
                        { "id", plan.Id }
                    };
                msgCode = "0302";
            }
            else if (type == 5)
            {
                title = "运输计划仓储申请";
                content = string.Format("运输计划【{0}】【{1}】{2}！", plan.PlanCode, nodeNames, (dataState ? "申请成功" : "申请取消"));
                properties = new Dictionary<string, object>
                    {
                        { "id", plan.Id }
                    };
                msgCode = "0305";
            }
            else if (type == 6)
            {
                // dataState true means dispatch (value 2) and false means receipt (value 1). Type
                // 6 stores the opposite in businessTypes, while type 7 stores it unchanged. For
                // example, dataState true gives businessTypes 1 for type 6 and 2 for type 7.
                var bussinessType = (dataState ? 2 : 1);
                title = "运输计划收发数据";
                content = string.Format("运输计划【{0}】【{1}】{2}", plan.PlanCode, nodeNames, "已" + (bussinessType == 1 ? "收" : "发") + "车：" + remark);
                properties = new Dictionary<string, object>
                    {
                        { "id", plan.Id },
                        { "isAgent", true },
                        { "businessTypes", (bussinessType == 2 ?  1 : 2) }
                    };
                msgCode = "0301";
            }
            else if (type == 7)
            {
                var bussinessType = (dataState ? 2 : 1);
                title = "运输计划收发数据";
                content = string.Format("运输计划【{0}】【{1}】{2}", plan.PlanCode, nodeNames, "已" + (bussinessType == 1 ? "收" : "发") + "车：" + remark);
                properties = new Dictionary<string, object>
                    {
                        { "id", plan.Id },
                        { "isAgent", false },
                        { "businessTypes", bussinessType }
                    };
                msgCode = "0305";
            }
            else if (type == 8)
            {
                var bussinessType = (dataState ? 2 : 1);
                title = "运输确认完成申请";
                content = string.Format("运输计划【{0}】【{1}】{2}！", plan.PlanCode, nodeNames, (dataState ? "申请完成" : "完成申请被驳回"));
                properties = new Dictionary<string, object>
                    {
                        { "id", plan.Id }
                    };
                // An approval request (dataState true) uses 0305 with only the id. A rejection
                // uses 0301 and adds isAgent false and businessTypes 1.
                msgCode = (dataState ? "0305" : "0301");
                if (msgCode == "0301")
                {
                    properties.Add("isAgent", false);
                    properties.Add("businessTypes", bussinessType);
                }
            }
            else if (type == 9)
            {
                title = (dataState ? "运输确认完成" : "运输确认完成撤销");
                content = string.Format("运输计划【{0}】【{1}】{2}！", plan.PlanCode, nodeNames, (dataState ? "确认完成" : "确认完成被撤销"));
                properties = new Dictionary<string, object>
                    {
                        { "id", plan.Id }
                    };
                msgCode = "0301";
            }
            else if (type == 10)
            {
                title = "交货确认完成申请";
                content = string.Format("运输计划【{0}】【{1}】{2}！", plan.PlanCode, nodeNames, (dataState ? "申请交货完成" : "交货完成申请被驳回"));
                properties = new Dictionary<string, object>
                    {
                        { "id", plan.Id },
                        { "agent",!dataState }
                    };
                // Here agent is !dataState, so the agent flag is true exactly when the code is
                // 0307. That matches ValidationData, which runs the agent check for a true flag.
                msgCode = (dataState ? "0303" : "0307");
            }
            else if (type == 11)
            {
                title = "交货确认异议";
                content = string.Format("运输计划【{0}】【{1}】{2}！", plan.PlanCode, nodeNames, remark);
                properties = new Dictionary<string, object>
                    {
                        { "id", plan.Id },
                        { "agent", dataState }
                    };
                // For types 11 to 13 the flag follows dataState directly: true gives agent=true
                // with 0307, and false gives 0303.
                msgCode = (!dataState ? "0303" : "0307");
            }
            else if (type == 12)
            {
                title = "交货确认完成";
                content = string.Format("运输计划【{0}】【{1}】交货确认完成！", plan.PlanCode, nodeNames);
                properties = new Dictionary<string, object>
                    {
                        { "id", plan.Id },
                        { "agent", dataState }
                    };
                msgCode = !dataState ? "0303" : "0307";
            }
            else if (type == 13)
            {
                title = "运输确认完成";
                content = string.Format("运输计划【{0}】【{1}】运输完成！", plan.PlanCode, nodeNames);
                properties = new Dictionary<string, object>
                    {
                        { "id", plan.Id },
                        { "agent", dataState }
                    };
                msgCode = !dataState ? "0303" : "0307";
            }
            else if (type == 14)
            {
                title = "交货数据确认";
                content = string.Format("运输计划【{0}】【{1}】{2}交货数据确认！", plan.PlanCode, nodeNames, remark);
                properties = new Dictionary<string, object>
                    {
                        { "id", plan.Id },
                        { "agent", false }
                    };
                msgCode = "0303";
            }
            else if (type == 15)
            {
                title = "运输计划流程变更";
                content = string.Format("运输计划【{0}】【{1}】被删除，相关业务委托已取消！", plan.PlanCode, nodeNames);
                properties = new Dictionary<string, object>
                {
                };
                // Type 15 carries no type-specific properties; only agent identifiers can be
                // added.
                msgCode = "0304";
            }

            // Dictionary.Add throws on a duplicate key. These three keys must therefore stay
            // distinct from every key the type branches set; "bussinessType" differs in spelling
            // from "businessTypes".
            if (agent != null)
            {
                properties.Add("bussinessType", agent.BusinessTypes);
                properties.Add("nodeId", agent.NodeSubId);
                properties.Add("agentId", agent.Id);
            }

            // A non-empty userIds array takes precedence over the resolved single user.
            if (userIds != null && userIds.Length > 0)
            {
                NotificationService.SendMessage(new NotifyData
                {
                    Title = title,
                    Content = content,
                    Properties = properties,
                    SendUserId = UserService.UserId,
                    UserName = UserService.UserName,
                    MsgCode = msgCode,
                    Target = moduleTarget
                }, userIds);
            }
            else if (userId != null)
            {
                NotificationService.SendMessage(new NotifyData
                {
                    Title = title,
                    Content = content,
                    Properties = properties,
                    MsgCode = msgCode,
                    Target = moduleTarget,
                    SendUserId = UserService.UserId,
                    UserName = UserService.UserName
                }, userId.Value);
            }
        }

        /// <summary>
        /// 获取结点名称
        /// </summary>
        /// <param name="nodeType">结点类型1-始发地；2-运输；3-结点；4-目的地</param>
        /// <param name="nodeIndex">结点顺序</param>
        public string GetNodeName(int nodeType, int nodeIndex)
        {
            // An unknown nodeType yields an empty name. Only transport (2) and node (3) labels
            // append nodeIndex, so type 2 with index 3 gives the transport label followed by 3.
            string nodeName = "";

            if (nodeType == 1)
                nodeName = "始发地";
            else if (nodeType == 2)
                nodeName = "运输" + nodeIndex;
            else if (nodeType == 3)
                nodeName = "结点" + nodeIndex;
            else if (nodeType == 4)
                nodeName = "目的地";

            return nodeName;
        }

        /// <summary>
        /// 获取计划执行状态
        /// </summary>
        /// <param name="state">状态0-未发布；1-执行中；2-执行完成</param>
        public string GetPlanState(int state)
        {
            // Any state other than 0, 1 or 2 keeps the unknown text.
            var stateStr = "未知";
            switch (state)
            {
                case 0:
                    {
                        stateStr = "未发布"; break;
                    }
                case 1:
                    {
                        stateStr = "执行中"; break;
                    }
                case 2:
                    {
                        stateStr = "执行完成"; break;
                    }
            }

            return stateStr;
        }

        /// <summary>
        /// 记录计划日志
        /// </summary>
        /// <param name="planId">计划id</param>
        /// <param name="nodeId">计划节点id</param>
        /// <param name="subId">节点id</param>
        /// <param name="recOrSend">收发类型</param>
        /// <param name="type">类型</param>
        /// <param name="remark">原因</param>
        public void WritePlanLog(Guid planId, Guid nodeId, Guid? subId, int recOrSend, string type, string remark)
        {
            // Copies the arguments one-to-one into a new log row: nodeId is required, while subId
            // may be null.
            var log = new PlanLog();

            log.PlanId = planId;
            log.NodeId = nodeId;
            log.NodeSubId = subId;
            log.RecOrSend = recOrSend;
            log.LogType = type;
            log.Remark = remark;

            // The row is handed to the repository; nothing is returned to the caller.
            _logRepoistory.Insert(log);
        }
    }
}
