/*
 * An application service that manages delegated tasks on plan nodes, limited in the list to agent
 * type 1. It lists these tasks page by page, assigns one or more agent users to them, and clears
 * or removes an assignment. GetAgentList filters and pages the records with their plan, node and
 * sub-node loaded, and builds display names through GetNodeName and GetAgentOrgName. Save reuses
 * each matched record for the first user and inserts copies for the rest, notifies assigned users
 * through TMPublicService, and commits once at the end. DeleteAsync either deletes a record or
 * blanks its user fields, depending on how many records share its sub-node and business type.
 */
using Abp.Application.Services;
using Abp.Application.Services.Dto;
using Abp.Authorization;
using Abp.Auditing;
using DALREREL.TORNEVEL.TM.Domain.Service;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DALREREL.TORNEVEL.TM.Application.Dtos;
using DALREREL.TORNEVEL.TM.Domain.Entities;
using Abp.Domain.Repositories;
using Abp.Dapper.Repositories;
using Dapper;
using System.Data;
using Microsoft.EntityFrameworkCore;
using DALREREL.TORNEVEL.Core.Application;
using Abp.Domain.Uow;
using DALREREL.TORNEVEL.Notifications;
using System.Security.Cryptography;

namespace DALREREL.TORNEVEL.TM.Application.Services
{
	/// <summary>
	/// 代办任务管理
	/// </summary>
	[AbpAuthorize]
	public class AgentAssignAppService : AsyncCrudAppService<PlanNodesAgent, PlanNodesAgentDto, Guid, AgentPlanSearchDto>
	{
		private readonly IRepository<Plan, Guid> _planRepoistory;
		private readonly IDapperRepository<PlanNodesAgent, Guid> _dapperRepoistory;
        /// <summary>
        /// 通知
        /// </summary>
        public NotificationService NotificationService { get; set; }

        /// <summary>
        /// 用户
        /// </summary>
        public UserService UserService { get; set; }
        /// <summary>
        /// 流程业务
        /// </summary>
        public TMPublicService TMPublicService { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="respository"></param>
        /// <param name="dapperRepoistory"></param>
        /// <param name="planRepoistory"></param>
        public AgentAssignAppService(IRepository<PlanNodesAgent, Guid> respository, IDapperRepository<PlanNodesAgent, Guid> dapperRepoistory, IRepository<Plan, Guid> planRepoistory) : base(respository)
		{
			_dapperRepoistory = dapperRepoistory;
			_planRepoistory = planRepoistory;
        }


        ///<summary>
        ///代办任务管理表获取分页列表
        ///</summary> 
        [DisableAuditing]
		public async Task<PagedResultDto<PlanNodesAgentDto>> GetAgentList(AgentPlanSearchDto input)
		{
			//查询
			var query = Repository.GetAll().AsNoTracking().Include(x => x.Plan).Include(x=>x.PlanNode).Include(x=>x.PlanNodesSub).Where(x => x.AgentType == 1);
			// A SearchType of 1 lists assigned records, meaning a user is set; any other value
			// lists unassigned ones.
			if(input.SearchType == 1)
			{
				query = query.Where(x => x.AgentUserId != null);
			}
			else
				query = query.Where(x => x.AgentUserId == null);

			// Zero means no user filter. A nonzero id combined with the unassigned search matches
			// nothing, because the user must then be both null and equal to the id.
			if (input.AgentUserId != 0)
				query = query.Where(x => x.AgentUserId == input.AgentUserId);
			// The count is taken before ordering and paging, so the total covers every match and
			// not just this page.
			var totalCount = await query.CountAsync();

			// Rows of one plan stay together, in node order and then business type, before the
			// page is cut.
			query = query.OrderBy(x => x.PlanId).ThenBy(x => x.PlanNode.OrderNum).ThenBy(x=>x.BusinessTypes).Skip(input.SkipCount).Take(input.MaxResultCount);
			// The page is loaded first so that the helper methods run in memory on the already
			// included navigation properties.
			var list = query.ToList().Select(item => new PlanNodesAgentDto
			{
				Id = item.Id,
				PlanId = item.PlanId,
				PlanCode = item.Plan.PlanCode,
				NodeSubId = item.NodeSubId,
				NodeName = GetNodeName(item),
				SubName = item.PlanNodesSub?.SubName,
				AgentOrgName = GetAgentOrgName(item),
				BusinessTypes = item.BusinessTypes,
				BusinessContent = item.BusinessContent,
				AgentUserId = item.AgentUserId,
				AgentUserName = item.AgentUserName,
				AgentUserTel = item.AgentUserTel,
				CreationTime = item.CreationTime,
				AgentState = item.AgentState
			}).ToList();
			return new PagedResultDto<PlanNodesAgentDto>(
				totalCount,
				list
			);
		}
		/// <summary>
		/// 获取办理单位
		/// </summary>
		/// <param name="agent"></param>
		/// <returns></returns>
		private string GetAgentOrgName(PlanNodesAgent agent)
		{
			// Plan business type 2 picks the supplier org, and any other type picks the demander
			// org. Business types "3" swaps this choice, so business type 2 with "3" gives
			// DemanderOrgName.
			string agentOrgName = agent.Plan.BusinessType == 2 ? agent.Plan.SuppOrgtName : agent.Plan.DemanderOrgName;
			if (agent.BusinessTypes == "3")
			{
				agentOrgName = agent.Plan.BusinessType == 2 ? agent.Plan.DemanderOrgName : agent.Plan.SuppOrgtName;
			}
			return agentOrgName;
		}
		/// <summary>
		/// 获取节点名称
		/// </summary>
		/// <param name="agent"></param>
		/// <returns></returns>
		private string GetNodeName(PlanNodesAgent agent)
		{

			string nodeName = "";
			// Node type 2 is a transport node, labelled from its index and sub-node name; for
			// example, NodeIndex 1 and SubName "A" give "运输1：A". A transport node without a
			// sub-node yields an empty string.
			if (agent.PlanNode.NodeType != 2)  //运作节点
			{
				nodeName = agent.PlanNode.NodeName;
			}
			else  //运输节点
			{
				var subNode = agent.PlanNodesSub;
				if (subNode != null)
				{
					nodeName = $"运输{agent.PlanNode.NodeIndex}：{subNode.SubName}";
				}
			}
			return nodeName;
		}

		/// <summary>
		/// 保存
		/// </summary>
		/// <param name="input"></param>
		/// <returns></returns>
		[UnitOfWork]
		public async Task<bool> Save(IList<PlanNodesAgentDto> input)
		{
			try
			{
				// Only records whose ids appear in the input are loaded, with Plan included for
				// the messages, and input ids not found are skipped.
				var list = await Repository.GetAll().AsNoTracking().Include(x => x.Plan).Where(x => input.Select(c => c.Id).Contains(x.Id)).ToListAsync();
				//保存代办
				var agents = Repository.GetAll().AsNoTracking().Where(x => x.AgentState != 0).ToList();
				PlanNodesAgent entity = null;
                foreach (var item in list)
				{
					var dto = input.FirstOrDefault(x => x.Id == item.Id);
					// The three comma-separated lists are matched by position. For example, ids
					// "5,8" with names "A,B" give user 5 the name A and user 8 the name B, so the
					// name and tel lists need at least as many entries as the id list.
					string[] agentUserIds = dto.AgentUserIds.Split(',');
					string[] userNameArray = dto.AgentUserName.Split(',');
					string[] userTelArray = dto.AgentUserTel.Split(',');
					int i = 0;
					foreach (var userId in agentUserIds)
					{
						// A user who already holds a nonzero-state record on the same plan gets
						// state 1, otherwise state 0.
						var flag = agents.Where(x => x.PlanId == item.PlanId && x.AgentUserId == Convert.ToInt64(userId)).Count() > 0;
						PlanNodesAgent result;
						// The first id overwrites the existing record, and every later id inserts
						// a copy carrying the same node and business fields.
						if (i == 0)
						{
							item.AgentUserId = Convert.ToInt64(userId);
							item.AgentUserName = userNameArray[i];
							item.AgentUserTel = userTelArray[i];
							item.AgentState = flag ? 1 : 0;
							result = await Repository.UpdateAsync(item);
						}
						else
						{
							var entityDynamc = new PlanNodesAgent();
							entityDynamc.PlanId = item.PlanId;
							entityDynamc.NodeId = item.NodeId;
							entityDynamc.NodeSubId = item.NodeSubId;
							entityDynamc.BusinessTypes = item.BusinessTypes;
							entityDynamc.BusinessContent = item.BusinessContent;
							entityDynamc.AgentType = item.AgentType;
							entityDynamc.AgentOrgId = item.AgentOrgId;
							entityDynamc.AgentOrgName = item.AgentOrgName;
							entityDynamc.AgentUserId = Convert.ToInt64(userId);
							entityDynamc.AgentUserName = userNameArray[i];
							entityDynamc.AgentUserTel = userTelArray[i];
							entityDynamc.AgentState = flag ? 1 : 0;
							result = await Repository.InsertAsync(entityDynamc);
						}
						entity = result; 
						// A user who assigns a task to themselves gets no message.
						if (entity.AgentUserId != UserService.UserId)
						{
							TMPublicService.SendMessage(item.Plan, entity, (int)PlanNodeMessageState.Create, "");
						}
						i++;
                        
					}
				}
				// Updates and inserts are flushed together inside the unit of work.
				await CurrentUnitOfWork.SaveChangesAsync();
				return true;
			}
			catch (Exception)
			{
				throw;
			}
		}

        ///<summary>
        ///代办任务管理表删除
        ///</summary>
        public override async Task DeleteAsync(EntityDto<Guid> input)
        {
            // Plan is loaded both to check its state and to pass it to the message.
            var entity = Repository.GetAll().Include(x=>x.Plan).FirstOrDefault(x=>x.Id == input.Id);
            // In the approval state a message is sent with the extra true argument before the
            // record changes.
            if (entity.Plan.PlanState == (int)PlanState.Approval)
            {
                TMPublicService.SendMessage(entity.Plan, entity, (int)PlanNodeMessageState.Create, "", true);
            }
            //重新指派代办，清理其他运输销售节点上的所有代办
            List<PlanNodesAgent> otherAgents = Repository.GetAll().AsNoTracking().Where(x => x.AgentType == 1 && x.NodeSubId == entity.NodeSubId && x.BusinessTypes == entity.BusinessTypes).ToList();
            // The count includes this record itself. If others share the slot, this record is
            // deleted; if it is the only one, it is kept but reset to unassigned with state 0, so
            // the slot can be assigned again.
            if (otherAgents.Count > 1)
            {
                await Repository.DeleteAsync(entity);
            }
            else
            {
                entity.AgentUserId = null;
                entity.AgentUserName = null;
                entity.AgentUserTel = null;
                entity.AgentState = 0;
                await Repository.UpdateAsync(entity);

            }
        }
		
    }
}
