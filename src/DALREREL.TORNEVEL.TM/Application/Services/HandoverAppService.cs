using Abp.Application.Services;
using Abp.Domain.Repositories;
using DALREREL.TORNEVEL.TM.Domain.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using Abp.Application.Services.Dto;
using DALREREL.TORNEVEL.TM.Application.Dtos;
using System.Threading.Tasks;
using Abp.Domain.Uow;
using Microsoft.EntityFrameworkCore;
using DALREREL.TORNEVEL.Pub.Domain.Service;
using DALREREL.TORNEVEL.Pub.Domain.Entities;
using DALREREL.TORNEVEL.Contract.Domain.Entities;
using Microsoft.AspNetCore.Mvc;
using Abp.Domain.Entities;
using Abp.Auditing;
using Abp.EntityFrameworkCore.Repositories;
using DALREREL.TORNEVEL.Contract.Domain.Service;
using DALREREL.TORNEVEL.TM.Domain.Service;
using DALREREL.TORNEVEL.Core.Application;

namespace DALREREL.TORNEVEL.TM.Application.Services
{
    /// <summary>
    /// ABP application service. Its repositories come through the constructor, while the helper
    /// services below are public settable properties that are assigned after construction, so every
    /// method that uses them expects them to be set already.
    /// </summary>
    public class HandoverAppService : ApplicationService
    {
        /// <summary>
        /// Repositories for the handover side: header, nodes, per-node transport data and the bill
        /// rows that tie transport data or nodes to attachments.
        /// </summary>
        readonly IRepository<Handover, Guid> _handoverRepository;
        readonly IRepository<HandoverNodes, Guid> _handoverNodesRepository;
        readonly IRepository<HandoverNodesTransData, Guid> _handoverNodesTransRepository;
        readonly IRepository<HandoverNodesTransBill, Guid> _handoverTransBillRepository;
        /// <summary>
        /// Attachment rows, read directly when bill AttrIds must be turned back into attachment
        /// DTOs.
        /// </summary>
        readonly IRepository<Attachments, Guid> _attrRepository;
        /// <summary>
        /// Repositories for the plan side that SaveOrUpdatePlanInfo keeps in step with each
        /// handover and that Delete removes again.
        /// </summary>
        readonly IRepository<Plan, Guid> _planRepository;
        readonly IRepository<PlanRoute, Guid> _planRouteRepository;
        readonly IRepository<PlanNodes, Guid> _planNodesRepository;
        readonly IRepository<PlanNodesSub, Guid> _planNodesSubRepository;
        /// <summary>
        /// Plan transport data and plan bills are the source in CopyPlanTransData and the target in
        /// TransDataImport.
        /// </summary>
        readonly IRepository<PlanNodesTransData, Guid> _planNodesTransDataRepository;
        readonly IRepository<PlanNodesTransBill, Guid> _planNodesTransBillRepository;
        readonly IRepository<PlanNodesAgent, Guid> _planNodesAgentRepository;
        /// <summary>
        /// Contract lookups, used for the confirmation check in Update and the contract listing in
        /// GetContractList.
        /// </summary>
        readonly IRepository<ContractMain, Guid> _contractRepository;
        /// <summary>
        /// Stock flow headers, their lines and per-area balances, all written only by
        /// CreateOrUpdateStoreData.
        /// </summary>
        readonly IRepository<StockFlow, Guid> _stockFlowRepository;
        readonly IRepository<StockFlowSub, Guid> _stockFlowSubRepoistory;
        readonly IRepository<StockExisting, Guid> _stockExistingRepoistory;
        /// <summary>
        /// Product lookup that supplies the name and model copied onto stock lines.
        /// </summary>
        readonly IRepository<PubProduct, Guid> _pubProductRepoistory;

        /// <summary>
        /// Used only to decide whether a handover type receives or sends stock.
        /// </summary>
        public DeliveryTypeManage DeliveryTypeManage { get; set; }
        /// <summary>
        /// Source of the logged-in user's OrgId, CustomerId and UserId, used for ownership, message
        /// routing and list filters.
        /// </summary>
        public UserService _userService { get; set; }
        /// <summary>
        /// Attachment storage, keyed by the table name "TM_HandoverNodesTransData" plus an owner id
        /// string.
        /// </summary>
        public AttachmentManage _attachmentManage { get; set; }
        /// <summary>
        /// Sends notifications from SendMessage.
        /// </summary>
        public TMPublicService TMPublicService { get; set; }
        /// <summary>
        /// Gives the contract user to notify and the confirmation check that picks the branch in
        /// Update.
        /// </summary>
        public ConConfirmedValidation ContractValidation { get; set; }


        /// <summary>
        /// Only stores the injected repositories and does no other work.
        /// </summary>
        public HandoverAppService(IRepository<Handover, Guid> handoverRepository,
            IRepository<HandoverNodes, Guid> handoverNodesRepository,
            IRepository<HandoverNodesTransData, Guid> handoverNodesTransRepository,
            IRepository<HandoverNodesTransBill, Guid> handoverTransBillRepository,
            IRepository<Plan, Guid> planRepository,
            IRepository<PlanRoute, Guid> planRouteRepository,
             IRepository<PlanNodes, Guid> planNodesRepository,
             IRepository<PlanNodesSub, Guid> planNodesSubRepository,
             IRepository<PlanNodesTransData, Guid> planNodesTransDataRepository,
             IRepository<PlanNodesTransBill, Guid> planNodesTransBillRepository,
             IRepository<Attachments, Guid> attrRepository,
                IRepository<ContractMain, Guid> contractRepository,
             IRepository<PlanNodesAgent, Guid> planNodesAgentRepository,
             IRepository<StockFlow, Guid> stockFlowRepository,
                                    IRepository<PubProduct, Guid> pubProductRepoistory,
        IRepository<StockExisting, Guid> stockExistingRepoistory,
              IRepository<StockFlowSub, Guid> stockFlowSubRepoistory
            )
        {
            _handoverRepository = handoverRepository;
            _handoverNodesRepository = handoverNodesRepository;
            _handoverNodesTransRepository = handoverNodesTransRepository;
            _planNodesTransDataRepository = planNodesTransDataRepository;
            _handoverTransBillRepository = handoverTransBillRepository;
            _planNodesTransBillRepository = planNodesTransBillRepository;
            _planRepository = planRepository;
            _planRouteRepository = planRouteRepository;
            _planNodesRepository = planNodesRepository;
            _planNodesSubRepository = planNodesSubRepository;
            _attrRepository = attrRepository;
            _planNodesAgentRepository = planNodesAgentRepository;
            _contractRepository = contractRepository;
            _stockFlowRepository = stockFlowRepository;
            _pubProductRepoistory = pubProductRepoistory;
            _stockExistingRepoistory = stockExistingRepoistory;
            _stockFlowSubRepoistory = stockFlowSubRepoistory;

        }

        /// <summary>
        /// 交货新增
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [UnitOfWork]
        public async Task<HandoverDto> Create(HandoverDto input)
        {
            // The mapping fills the nested HandoverNodes and their HandoverNodesTransDatas, which
            // the loops below walk by index.
            var entity = ObjectMapper.Map<Handover>(input);
            //开启计划通知 审核通知
            entity.PlanId = Guid.NewGuid();
            // PlanNodeId becomes the Id of the single PlanNodes that SaveOrUpdatePlanInfo creates
            // for this handover.
            entity.PlanNodeId = Guid.NewGuid();
            // The handover takes the same Id as its Plan, so Delete and GetHandoverInfo can find
            // one from the other.
            entity.Id = entity.PlanId.Value;
            // Nullable.Value throws InvalidOperationException when the current user has no org.
            entity.CreateOrgId = _userService.OrgId.Value;
            // Each node is named after the handover's SubName, takes the handover's state, and
            // gets a 1-based NodeIndex (three nodes get 1, 2, 3). It also gets a fresh
            // PlanNodeSubId that becomes the Id of its PlanNodesSub.
            for (int i = 0; i < entity.HandoverNodes.Count; i++)
            {
                entity.HandoverNodes[i].NodesName = entity.SubName;
                entity.HandoverNodes[i].PlanNodeSubId = Guid.NewGuid();
                entity.HandoverNodes[i].NodeState = entity.HandoverState;
                entity.HandoverNodes[i].NodeIndex = i + 1;
            }
            // The handover is inserted first. SaveOrUpdatePlanInfo then looks up the brand-new
            // PlanId, finds nothing, and creates the whole plan chain.
            entity = await _handoverRepository.InsertAsync(entity);
            await SaveOrUpdatePlanInfo(entity);
            //TransData
            for (int i = 0; i < entity.HandoverNodes.Count; i++)
            {
                for (int j = 0; j < entity.HandoverNodes[i].HandoverNodesTransDatas.Count; j++)
                {
                    entity.HandoverNodes[i].HandoverNodesTransDatas[j].HandoverId = entity.Id;
                    // Attachments are read from the input DTO at the same [i][j] position as the
                    // mapped entity, so this depends on the mapping keeping the order and count of
                    // nodes and rows.
                    if (input.HandoverNodes[i].HandoverNodesTransDatas[j].Attachments != null && input.HandoverNodes[i].HandoverNodesTransDatas[j].Attachments.Count > 0)
                    {
                        var attrDto = input.HandoverNodes[i].HandoverNodesTransDatas[j];
                        var listAttr = ObjectMapper.Map<List<Attachments>>(attrDto.Attachments);
                        // The transport row's Id is the owner key. The returned list supplies the
                        // Id and Url of each stored attachment for the bill rows.
                        listAttr = _attachmentManage.BatchInsert(listAttr, "TM_HandoverNodesTransData", entity.HandoverNodes[i].HandoverNodesTransDatas[j].Id.ToString());
                        HandoverNodesTransBill billEntity = null;
                        // One bill row per stored attachment, all with BillType 2 and linked to
                        // handover, node and transport row.
                        foreach (var item in listAttr)
                        {
                            billEntity = new HandoverNodesTransBill();
                            billEntity.HandoverId = entity.Id;
                            billEntity.HandoverNodesId = entity.HandoverNodes[i].Id;
                            billEntity.TransDataId = entity.HandoverNodes[i].HandoverNodesTransDatas[j].Id;
                            billEntity.BillType = 2;
                            billEntity.AttrId = item.Id;
                            billEntity.BillUrl = item.Url;
                            await _handoverTransBillRepository.InsertAsync(billEntity);
                        }
                    }
                }
            }

            // Only a handover saved with state 1 triggers the confirmation message.
            if (entity.HandoverState == 1)
                SendMessage(entity);

            // Flushes the handover, plan chain and bills together before the result is mapped.
            await CurrentUnitOfWork.SaveChangesAsync();
            return ObjectMapper.Map<HandoverDto>(entity);
        }

        /// <summary>
        /// 消息通知
        /// </summary>
        /// <param name="entity"></param>
        private void SendMessage(Handover entity)
        {
            // Nothing is sent unless both the supplier and the demander departments are set.
            if (entity.SuppDeptId != null && entity.DemanderDeptId != null)
            {
                // Role argument is 2 when the current org is the supplier department, otherwise 1.
                // ContractId.Value throws if the handover has no contract. The Plan passed on is a
                // throwaway object that only carries the handover's Id and code.
                var userId = ContractValidation.GetContractUserId(entity.ContractId.Value, _userService.OrgId == entity.SuppDeptId ? 2 : 1);
                TMPublicService.SendMessage(new Plan() { Id = entity.Id, PlanCode = entity.HandoverCode }, null, 0, "", false, new long[] { userId }, $"交割数据【{entity.HandoverCode}】交货数据确认！");
            }
        }

        /// <summary>
        /// 保存交货数据到Plan计划中
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public async Task SaveOrUpdatePlanInfo(Handover entity)
        {
            // Loaded untracked. ToList followed by FirstOrDefault yields null when the plan does
            // not exist yet.
            var plan = (await _planRepository.GetAll().AsNoTracking().Where(x => x.Id == entity.PlanId.Value).ToListAsync()).FirstOrDefault();
            // The same flag decides insert or update for the plan, its route and its node. It is
            // then reused, reset for each sub, in the loop below.
            bool isNew = false;
            if (plan == null)
            {
                isNew = true;
                plan = new Plan();
                plan.Id = entity.PlanId.Value;
            }
            plan.PlanCode = entity.HandoverCode;
            plan.ContractId = entity.ContractId;
            plan.ContractNo = entity.ContractNo;
            // BusinessType is 2 when the logged-in customer is the supplier, otherwise 1.
            plan.BusinessType = (_userService.CustomerId == entity.SuppCustomerId) ? 2 : 1;
            plan.SuppOrgId = entity.SuppDeptId;
            plan.SuppCustomerId = entity.SuppCustomerId;
            plan.SuppOrgtName = entity.SuppDeptName;
            plan.DemanderOrgId = entity.DemanderDeptId;
            plan.DemanderCustomerId = entity.DemanderCustomerId;
            plan.DemanderOrgName = entity.DemanderDeptName;
            plan.ProductId = entity.ProductId;
            plan.ProductName = entity.ProductName;
            plan.PlanAmount = entity.PlanAmount;
            plan.Unit = entity.Unit;
            plan.HandoverType = entity.HandoverType;
            plan.HandoverPlaceId = entity.HandoverPlaceId;
            plan.HandoverPlaceName = entity.HandoverPlaceName;
            plan.HandoverPlaceAddr = entity.HandoverPlaceAddr;
            // Origin and Destination are cleared to empty strings on every save.
            plan.Origin = "";
            plan.Destination = "";
            // These flags mark the plan as one fed from a handover. IsHandoverUpdata is checked
            // later by Delete and GetHandoverInfo.
            plan.IsHandoverConfirm = true;
            plan.PlanState = entity.HandoverState;
            plan.CreateOrgId = entity.CreateOrgId;
            plan.IsHandoverUpdata = true;

            // On update, the untracked plan instance is attached and saved with the values set
            // above.
            plan = isNew ? await _planRepository.InsertAsync(plan) : await _planRepository.UpdateAsync(plan); ;

            PlanNodes node = null;
            PlanRoute route;
            // A new plan gets exactly one route and one node, and the node's Id is taken from the
            // handover's PlanNodeId.
            if (isNew)
            {
                route = new PlanRoute();
                route.Id = Guid.NewGuid();
                route.RouteType = 1;
                route.OrderNum = 1;
                route.RouteState = 1;

                node = new PlanNodes();
                node.Id = entity.PlanNodeId.Value;
            }
            else
            {
                // For an existing plan, the route is found by PlanId and the node by the
                // handover's PlanNodeId. Both must exist, because the lines below use them without
                // a null check.
                route = (await _planRouteRepository.GetAll().AsNoTracking().Where(x => x.PlanId == plan.Id).ToListAsync()).FirstOrDefault();
                node = (await _planNodesRepository.GetAll().AsNoTracking().Where(x => x.Id == entity.PlanNodeId).ToListAsync()).FirstOrDefault();
            }
            // The route starts and ends at the same node, so it is a single-node route.
            route.PlanId = plan.Id;
            route.BeginNodeId = node.Id;
            route.EndNodeId = node.Id;
            route = isNew ? await _planRouteRepository.InsertAsync(route) : await _planRouteRepository.UpdateAsync(route);

            node.PlanId = plan.Id;
            node.PlanRouteId = route.Id;
            // Node type, index, state and order are fixed at 1 whatever the handover's state is.
            // Only the subs below carry the handover node states.
            node.NodeType = 1;
            node.NodeIndex = 1;
            node.NodeName = entity.SubName;
            node.NodeState = 1;
            node.IsHandover = true;
            node.OrderNum = 1;

            node = isNew ? await _planNodesRepository.InsertAsync(node) : await _planNodesRepository.UpdateAsync(node);
            // Existing subs of this node, used to choose insert or update for each handover node.
            var subList = await _planNodesSubRepository.GetAll().AsNoTracking().Where(x => x.NodeId == node.Id).ToListAsync(); ;
            // Subs are matched by PlanNodeSubId. Subs that no longer have a handover node are left
            // as they are, because node removal goes through DeleteNode.
            foreach (var item in entity.HandoverNodes)
            {

                var sub = subList.Where(x => x.Id == item.PlanNodeSubId).FirstOrDefault();
                // Reset for each handover node, so one sub's outcome does not carry over to the
                // next.
                isNew = false;
                if (sub == null)
                {
                    isNew = true;
                    sub = new PlanNodesSub();
                    // PlanNodeSubId.Value must be set; Create and CreateNode always assign it.
                    sub.Id = item.PlanNodeSubId.Value;
                }
                sub.PlanId = plan.Id;
                sub.NodeId = node.Id;
                sub.SubName = item.NodesName;
                sub.SubIndex = item.NodeIndex;
                sub.TransType = item.TransType;
                sub.NodeState = item.NodeState;
                sub = isNew ? await _planNodesSubRepository.InsertAsync(sub) : await _planNodesSubRepository.UpdateAsync(sub);

            }

        }


        /// <summary>
        /// 根据id获取交货数据
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [DisableAuditing]
        public async Task<HandoverDto> Get(EntityDto<Guid> input)
        {
            // Loads the handover with its nodes and their transport data, but not the bills.
            // SingleOrDefault throws if more than one row matches the Id.
            var entityQuery = _handoverRepository.GetAll()
              .AsNoTracking()
              .Where(x => x.Id == input.Id)
              .Include(x => x.HandoverNodes)
              .ThenInclude(x => x.HandoverNodesTransDatas);
            // The query runs synchronously and nothing is awaited, so the task comes back already
            // completed.
            var entity = entityQuery.SingleOrDefault();
            return ObjectMapper.Map<HandoverDto>(entity);
        }


        /// <summary>
        /// 编辑或修改交货
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public async Task<HandoverDto> Update(HandoverDto input)
        {
            // Loads the stored handover with its nodes only. The input is then mapped over it, so
            // input values replace the stored ones.
            var entityQuery = _handoverRepository.GetAll()
              .AsNoTracking()
              .Where(x => x.Id == input.Id)
              .Include(x => x.HandoverNodes);
            var entity = entityQuery.SingleOrDefault();
            ObjectMapper.Map(input, entity);
            //如果合同审核通过
            if ((input.ContractId != null) && (_contractRepository.Get(input.ContractId.Value).IsConfirm && ContractValidation.IsValidConfirmed(entity.ContractId.Value, _userService.OrgId.Value, "TM")))
            {
                // Node names, states and indexes are restamped from the handover exactly as in
                // Create, and each node is saved on its own.
                for (int i = 0; i < entity.HandoverNodes.Count; i++)
                {
                    entity.HandoverNodes[i].NodesName = entity.SubName;
                    entity.HandoverNodes[i].NodeState = entity.HandoverState;
                    entity.HandoverNodes[i].NodeIndex = i + 1;
                    await _handoverNodesRepository.UpdateAsync(entity.HandoverNodes[i]);
                }
                if (entity.HandoverState == 1)
                    SendMessage(entity);  //开启计划通知 
                //新建或变更时直接提交
                await SaveOrUpdatePlanInfo(entity);
            }
            else
            {
                //合同未审核，交货不通知
                entity.HandoverState = (entity.HandoverState == 1) ? 2 : entity.HandoverState; //提交=>已发布
                // The handover state is now final. Nodes get 3 when it is 2, otherwise the
                // handover state. For example, an input state 1 on an unconfirmed contract gives
                // handover 2 and every node 3.
                for (int i = 0; i < entity.HandoverNodes.Count; i++)
                {
                    entity.HandoverNodes[i].NodesName = entity.SubName;
                    entity.HandoverNodes[i].NodeState = (entity.HandoverState == 2) ? 3 : entity.HandoverState;//已发布
                    entity.HandoverNodes[i].NodeIndex = i + 1;
                    await _handoverNodesRepository.UpdateAsync(entity.HandoverNodes[i]);

                }

                // A handover published on this path also sets ConfirmState 1 on all of its
                // transport rows.
                if (entity.HandoverState == 2)
                {
                    var handoverTransList = await _handoverNodesTransRepository.GetAll().AsNoTracking().Where(x => x.HandoverId == entity.Id).ToListAsync();
                    foreach (var item in handoverTransList)
                    {
                        item.ConfirmState = 1;//交货数据自动确认
                        await _handoverNodesTransRepository.UpdateAsync(item);
                    }
                }
                // Both branches resync the plan chain. Because Id equals PlanId,
                // SaveOrUpdatePlanInfo updates the existing plan.
                await SaveOrUpdatePlanInfo(entity);
            }


            // The header is saved after its nodes and plan chain, and then everything is flushed
            // in one call.
            entity = await _handoverRepository.UpdateAsync(entity);
            await CurrentUnitOfWork.SaveChangesAsync();
            return ObjectMapper.Map<HandoverDto>(entity);
        }

        /// <summary>
        /// 删除交货节点
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public async Task<decimal> DeleteNode(EntityDto<Guid> input)
        {
            // The node's transport rows are captured before deletion, for attachment cleanup and
            // for the amount adjustment below.
            var transList = await _handoverNodesTransRepository.GetAll().AsNoTracking().Where(x => x.HandoverNodesId == input.Id).ToListAsync();
            foreach (var item in transList)
            {
                // Attachments are owned per transport row, so they are removed row by row.
                _attachmentManage.BatchDelete("TM_HandoverNodesTransData", item.Id.ToString());
            }
            // Transport rows and their bills go before the node itself.
            await _handoverNodesTransRepository.DeleteAsync(x => x.HandoverNodesId == input.Id);
            await _handoverTransBillRepository.DeleteAsync(x => x.HandoverNodesId == input.Id);
            // The node is read before deletion because its PlanNodeSubId and HandoverId are needed
            // below.
            var entity = (await _handoverNodesRepository.GetAll().AsNoTracking().Where(x => x.Id == input.Id).ToListAsync()).FirstOrDefault();
            await _handoverNodesRepository.DeleteAsync(entity);

            // The mirrored plan sub is removed when present. A missing sub is skipped without
            // error.
            var planNodeSub = (await _planNodesSubRepository.GetAll().AsNoTracking().Where(x => x.Id == entity.PlanNodeSubId).ToListAsync()).FirstOrDefault();
            if (planNodeSub != null)
            {
                await _planNodesSubRepository.DeleteAsync(planNodeSub);
            }
            var handover = _handoverRepository.Get(entity.HandoverId);
            // Stored amount is the database sum of SendSuttle for the handover minus this node's
            // rows. For example, a sum of 100 with 30 on this node stores 70.
            handover.PlanSendAmount = _handoverNodesTransRepository.GetAll().Where(x => x.HandoverId == entity.HandoverId).Sum(x => x.SendSuttle) - transList.Sum(x => x.SendSuttle);
            await CurrentUnitOfWork.SaveChangesAsync();
            // The caller gets a fresh sum read after the flush, not the value just stored.
            return _handoverNodesTransRepository.GetAll().Where(x => x.HandoverId == entity.HandoverId).Sum(x => x.SendSuttle);
        }

        /// <summary>
        /// 交货节点新增
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [UnitOfWork]
        public async Task<HandoverNodesDto> CreateNode(HandoverNodesDto input)
        {
            // A new PlanNodeSubId links this node to the PlanNodesSub created below.
            var entity = ObjectMapper.Map<HandoverNodes>(input);
            entity.PlanNodeSubId = Guid.NewGuid();
            entity = await _handoverNodesRepository.InsertAsync(entity);
            // The parent handover supplies PlanId and PlanNodeId. Both must be set, because .Value
            // is taken without a check.
            var handover = (await _handoverRepository.GetAll().AsNoTracking().Where(x => x.Id == entity.HandoverId).ToListAsync()).FirstOrDefault();
            // Mirrors the node into the plan as a sub under the handover's single plan node, with
            // the same name, index, transport type and state. Changes are committed by the
            // UnitOfWork attribute, since there is no explicit flush.
            PlanNodesSub sub = new PlanNodesSub();
            sub.Id = entity.PlanNodeSubId.Value;
            sub.PlanId = handover.PlanId.Value;
            sub.NodeId = handover.PlanNodeId.Value;
            sub.SubName = entity.NodesName;
            sub.SubIndex = entity.NodeIndex;
            sub.TransType = entity.TransType;
            sub.NodeState = entity.NodeState;
            sub = await _planNodesSubRepository.InsertAsync(sub);
            return ObjectMapper.Map<HandoverNodesDto>(entity);
        }

        /// <summary>
        /// 交货数据新增
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public async Task<HandoverNodesTransDataDto> CreateTransData(HandoverNodesTransDataDto input)
        {
            var entity = ObjectMapper.Map<HandoverNodesTransData>(input);
            entity = await _handoverNodesTransRepository.InsertAsync(entity);

            // Same attachment and bill pattern as Create: one BillType 2 bill per stored
            // attachment.
            if (input.Attachments != null && input.Attachments.Count > 0)
            {
                var listAttr = ObjectMapper.Map<List<Attachments>>(input.Attachments);
                listAttr = _attachmentManage.BatchInsert(listAttr, "TM_HandoverNodesTransData", entity.Id.ToString());
                HandoverNodesTransBill billEntity = null;
                foreach (var item in listAttr)
                {
                    billEntity = new HandoverNodesTransBill();
                    billEntity.HandoverId = entity.HandoverId;
                    billEntity.HandoverNodesId = input.HandoverNodesId;
                    billEntity.TransDataId = entity.Id;
                    billEntity.BillType = 2;
                    billEntity.AttrId = item.Id;
                    billEntity.BillUrl = item.Url;
                    await _handoverTransBillRepository.InsertAsync(billEntity);
                }
            }
            // The handover is loaded tracked, so the amount set here is saved by the flush below.
            var handover = _handoverRepository.Get(entity.HandoverId);
            // The database sum is queried before SaveChangesAsync, and the new row's SendSuttle is
            // added explicitly. For example, existing rows of 40 and 60 plus a new 25 give 125.
            handover.PlanSendAmount = _handoverNodesTransRepository.GetAll().Where(x => x.HandoverId == entity.HandoverId).Sum(x => x.SendSuttle) + entity.SendSuttle;// 已发运
            // opt 1 adds a new stock line for this row.
            CreateOrUpdateStoreData(entity, handover, 1);
            await CurrentUnitOfWork.SaveChangesAsync();
            var transDto = ObjectMapper.Map<HandoverNodesTransDataDto>(entity);
            // PlanSendAmount.Value is returned with the row so the caller can show the running
            // total.
            transDto.PlanSendAmount = handover.PlanSendAmount.Value;
            return transDto;
        }

        /// <summary>
        /// 交货数据修改
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public async Task<HandoverNodesTransDataDto> UpdateTransData(HandoverNodesTransDataDto input)
        {
            // Loaded untracked with its bills. oldSuttle keeps the amount from before the input is
            // mapped over the row.
            var entityQuery = _handoverNodesTransRepository.GetAll()
                .AsNoTracking()
                .Where(x => x.Id == input.Id)
                .Include(x => x.HandoverNodesTransBills);
            var entity = entityQuery.SingleOrDefault();
            var oldSuttle = entity.SendSuttle;
            ObjectMapper.Map(input, entity);
            // With attachments given, bills are reconciled by AttrId. For example, stored A and B
            // with new B and C: A's bill is deleted, C's bill is added, and B's bill is kept.
            if (input.Attachments != null && input.Attachments.Count > 0)
            {
                var listAttr = ObjectMapper.Map<List<Attachments>>(input.Attachments);
                _attachmentManage.BatchUpdate(listAttr, "TM_HandoverNodesTransData", entity.Id.ToString());
                var listBill = (await _handoverTransBillRepository.GetAll().AsNoTracking().Where(x => x.TransDataId == input.Id).ToListAsync());
                var billIds = listBill.Select(x => x.AttrId).ToList(); ;
                var listIds = listAttr.Select(x => x.Id).ToList(); ;
                foreach (var id in billIds)
                {
                    if (!listIds.Contains(id))
                    {
                        await _handoverTransBillRepository.DeleteAsync(listBill.Find(x => x.AttrId == id));
                    }
                }
                HandoverNodesTransBill billEntity = null;
                foreach (var item in listAttr)
                {
                    if (!billIds.Contains(item.Id))
                    {
                        billEntity = new HandoverNodesTransBill();
                        billEntity.HandoverId = entity.HandoverId;
                        billEntity.HandoverNodesId = entity.HandoverNodesId;
                        billEntity.TransDataId = entity.Id;
                        billEntity.BillType = 2;
                        billEntity.AttrId = item.Id;
                        billEntity.BillUrl = item.Url;
                        await _handoverTransBillRepository.InsertAsync(billEntity);
                    }
                }
            }
            else
            {
                _attachmentManage.BatchDelete("TM_HandoverNodesTransData", entity.Id.ToString());
                await _handoverTransBillRepository.DeleteAsync(x => x.TransDataId == entity.Id);
            }
            // The row was loaded untracked, so it is marked Modified on the repository's DbContext
            // to have the mapped values saved.
            _handoverNodesTransRepository.GetDbContext().Entry(entity).State = EntityState.Modified;
            var handover = _handoverRepository.Get(entity.HandoverId);
            // Database sum plus the new amount minus the old one. For example, a sum of 100 that
            // holds an old 30, edited to 45, gives 115.
            handover.PlanSendAmount = _handoverNodesTransRepository.GetAll().Where(x => x.HandoverId == entity.HandoverId).Sum(x => x.SendSuttle) + input.SendSuttle - oldSuttle;// 已发运
            // opt 2 finds and updates the row's existing stock line, or inserts one if none
            // exists.
            CreateOrUpdateStoreData(entity, handover, 2);
            await CurrentUnitOfWork.SaveChangesAsync();
            var transDto = ObjectMapper.Map<HandoverNodesTransDataDto>(entity);
            transDto.PlanSendAmount = handover.PlanSendAmount.Value;
            return transDto;
        }

        /// <summary>
        /// 交割数据获取
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [DisableAuditing]
        public HandoverNodesTransDataDto GetTransData(EntityDto<Guid> input)
        {
            // The included bills are only used for mapping. Attachment DTOs are resolved
            // separately from the bill AttrIds. The Id must exist, because entity.Id is read
            // without a null check.
            var entityQuery = _handoverNodesTransRepository.GetAll()
                .AsNoTracking()
                .Where(x => x.Id == input.Id)
                .Include(x => x.HandoverNodesTransBills);
            var entity = entityQuery.SingleOrDefault();
            var transDto = ObjectMapper.Map<HandoverNodesTransDataDto>(entity);
            var attrIds = _handoverTransBillRepository.GetAll().AsNoTracking().Where(x => x.TransDataId == entity.Id).Select(x => x.AttrId).ToList();
            var listAttr = _attrRepository.GetAll().AsNoTracking().Where(x => attrIds.Contains(x.Id)).ToList();
            transDto.Attachments = ObjectMapper.Map<IList<Pub.Application.Dtos.AttachmentsDto>>(listAttr.ToList());
            return transDto;
        }

        /// <summary>
        /// 生成库存数据
        /// </summary>
        /// <param name="transData"></param>
        /// <param name="handover"></param>
        /// <param name="opt"></param>
        private void CreateOrUpdateStoreData(HandoverNodesTransData transData, Handover handover, int opt)
        {
            // The existing comment gives the meaning of 1 and 2. Send applies when
            // DeliveryTypeManage.IsPortClosure is true for the handover type or the type is
            // "0101". flag is +1 for receive and -1 for send, and it signs every stock amount
            // below.
            int recOrSend = DeliveryTypeManage.IsPortClosure(handover.HandoverType) || handover.HandoverType == "0101" ? 2 : 1;//1 收货 2 发货
            // Handovers without a warehouse produce no stock data.
            if (handover.WHId != null)
            {
                int flag = recOrSend == 1 ? 1 : -1;

                // One StockFlow header exists per handover, warehouse and direction with
                // SourceType 1. It is created on the first call, with InOutTime taken from that
                // call's transport row.
                var entity = _stockFlowRepository.GetAll().AsNoTracking().Where(x => x.SourceId == handover.Id && x.WHId == handover.WHId.Value && x.Flag == flag && x.SourceType == 1).FirstOrDefault();
                if (entity == null)
                {
                    entity = new StockFlow();
                    entity.Flag = flag;
                    entity.WHId = handover.WHId.Value;
                    entity.WHName = handover.SubName;
                    entity.SourceId = handover.Id;
                    entity.ContractId = handover.ContractId;
                    entity.OrgId = handover.CreateOrgId.Value;
                    entity.SourceType = 1;
                    entity.SourceNo = handover.HandoverCode;
                    entity.InOutTime = transData.SendTime;
                    entity = _stockFlowRepository.Insert(entity);
                }
                // Product name and model are copied onto the stock line, and the product must
                // exist.
                var productEntity = _pubProductRepoistory.Get(handover.ProductId);

                // These values carry the line's previous area name and amount from the opt 2
                // branch to the balance update.
                StockFlowSub stockFlowSub = null;
                bool isChangeWHArea = false;
                string WHAreaName = null;
                decimal WHAreaSuttleAmount = 0;
                if (opt == 1)
                {
                    stockFlowSub = new StockFlowSub();
                    stockFlowSub.StockFlowId = entity.Id;
                    stockFlowSub.Amount = transData.SendSuttle;
                    stockFlowSub.SourceDataId = transData.Id;
                    stockFlowSub.Unit = handover.Unit;
                    stockFlowSub.Flag = flag;
                    stockFlowSub.WHAreaId = transData.WHAreaId;
                    stockFlowSub.WHAreaName = transData.WHAreaName;
                    // A blank area name is turned into null, so empty and missing names match the
                    // same StockExisting row below.
                    stockFlowSub.WHAreaName = string.IsNullOrEmpty(stockFlowSub.WHAreaName) ? null : stockFlowSub.WHAreaName;
                    stockFlowSub.ProductId = productEntity.Id;
                    stockFlowSub.VVCode = transData.VVCode;
                    stockFlowSub.ProductName = productEntity.ProductName;
                    stockFlowSub.ProductModel = productEntity.ProductModel;
                    stockFlowSub = _stockFlowSubRepoistory.Insert(stockFlowSub);
                }
                else if (opt == 2)
                {
                    // The existing line is found by source row and direction. Its old area name
                    // and amount are saved before being overwritten.
                    stockFlowSub = _stockFlowSubRepoistory.GetAll().Where(x => x.SourceDataId == transData.Id && x.Flag == (recOrSend == 1 ? 1 : -1)).FirstOrDefault();
                    if (stockFlowSub != null)
                    {
                        WHAreaName = stockFlowSub.WHAreaName;
                        WHAreaSuttleAmount = stockFlowSub.Amount;
                        stockFlowSub.Amount = transData.SendSuttle;
                        stockFlowSub.WHAreaId = transData.WHAreaId;
                        stockFlowSub.WHAreaName = transData.WHAreaName;
                        stockFlowSub.WHAreaName = string.IsNullOrEmpty(stockFlowSub.WHAreaName) ? null : stockFlowSub.WHAreaName;
                        stockFlowSub.ProductId = productEntity.Id;
                        stockFlowSub.ProductName = productEntity.ProductName;
                        stockFlowSub.ProductModel = productEntity.ProductModel;
                        stockFlowSub.Unit = handover.Unit;
                        stockFlowSub.VVCode = transData.VVCode;
                        stockFlowSub = _stockFlowSubRepoistory.Update(stockFlowSub);
                        // An area change is detected by comparing names, not area Ids.
                        if (WHAreaName != stockFlowSub.WHAreaName)
                        {
                            isChangeWHArea = true;
                        }
                    }
                    else
                    {
                        stockFlowSub = new StockFlowSub();
                        stockFlowSub.StockFlowId = entity.Id;
                        stockFlowSub.Amount = transData.SendSuttle;
                        stockFlowSub.SourceDataId = transData.Id;
                        stockFlowSub.Unit = handover.Unit;
                        stockFlowSub.Flag = flag;
                        stockFlowSub.WHAreaId = transData.WHAreaId;
                        stockFlowSub.WHAreaName = transData.WHAreaName;
                        stockFlowSub.WHAreaName = string.IsNullOrEmpty(stockFlowSub.WHAreaName) ? null : stockFlowSub.WHAreaName;
                        stockFlowSub.ProductId = productEntity.Id;
                        stockFlowSub.VVCode = transData.VVCode;
                        stockFlowSub.ProductName = productEntity.ProductName;
                        stockFlowSub.ProductModel = productEntity.ProductModel;
                        stockFlowSub = _stockFlowSubRepoistory.Insert(stockFlowSub);
                    }
                }
                // Balance rows are keyed by org, warehouse, product and area name, and the line's
                // area name is the one matched.
                var stockExist = _stockExistingRepoistory.GetAll().Where(x => x.OrgId == handover.CreateOrgId && x.WHId == handover.WHId && x.ProductId == handover.ProductId && x.WHAreaName == stockFlowSub.WHAreaName).FirstOrDefault();
                if (stockExist == null)
                {
                    stockExist = new StockExisting();
                    stockExist.WHId = handover.WHId.Value;
                    stockExist.WHName = handover.SubName;
                    stockExist.OrgId = handover.CreateOrgId.Value;
                    stockExist.WHAreaId = stockFlowSub.WHAreaId;
                    stockExist.WHAreaName = stockFlowSub.WHAreaName;
                    stockExist.ProductId = stockFlowSub.ProductId;
                    stockExist.ProductName = stockFlowSub.ProductName;
                    stockExist.ProductModel = stockFlowSub.ProductModel;
                    stockExist.Unit = stockFlowSub.Unit;
                    // A new balance starts at the signed amount, so a send of 20 gives -20. The
                    // header's Flag equals flag here.
                    stockExist.Amount = stockFlowSub.Amount * entity.Flag;
                    _stockExistingRepoistory.Insert(stockExist);
                }
                else
                {
                    if (opt == 1)
                    {
                        // opt 1 adds the signed amount of the new line.
                        stockExist.Amount = stockExist.Amount + stockFlowSub.Amount * entity.Flag;
                    }
                    else if (opt == 2)
                    {
                        // After an area change, the whole new amount goes to the new area's row,
                        // and the old area is reduced further below.
                        if (isChangeWHArea)
                        {
                            stockExist.Amount += stockFlowSub.Amount * entity.Flag;
                        }
                        else
                        {
                            // Same area: the old signed amount is taken out and the new one added.
                            // Receive edited from 30 to 45 on 500 gives 515, and a send edited the
                            // same way gives 485.
                            stockExist.Amount = stockExist.Amount - entity.Flag * WHAreaSuttleAmount + stockFlowSub.Amount * entity.Flag;
                        }
                    }

                    _stockExistingRepoistory.Update(stockExist);
                }

                // The old area's balance loses the old signed amount. For example, moving a
                // received 30 from area A to B gives B +30 and A -30. If A has no balance row,
                // nothing is changed.
                if (isChangeWHArea)
                {
                    var stockExist2 = _stockExistingRepoistory.GetAll().Where(x => x.OrgId == handover.CreateOrgId && x.WHId == handover.WHId && x.ProductId == handover.ProductId && x.WHAreaName == WHAreaName).FirstOrDefault();
                    if (stockExist2 != null)
                    {
                        stockExist2.Amount -= WHAreaSuttleAmount * entity.Flag;
                        _stockExistingRepoistory.Update(stockExist2);
                    }
                }
            }
        }

        /// <summary>
        ///  获取交货数据附件
        /// </summary>
        /// <param name="transDataId"></param>
        /// <param name="nodesId"></param>
        /// <returns></returns>
        [DisableAuditing]
        public List<HandoverNodesTransBill> GetTransDataBillList(Guid? transDataId, Guid? nodesId)
        {
            // A transport row filter takes priority. The node filter is used only when transDataId
            // is null.
            var query = _handoverTransBillRepository.GetAll().AsNoTracking();
            if (transDataId != null)
                query = query.Where(x => x.TransDataId == transDataId);
            else
                query = query.Where(x => x.HandoverNodesId == nodesId);
            return query.ToList();
        }

        /// <summary>
        /// Input for TransDataImport: the handover rows to copy and the plan node ids they are
        /// copied onto.
        /// </summary>
        public class ImportInputDto
        {
            public List<Guid> HandoverTransDataIds { get; set; }
            public Guid HandoverId { get; set; }
            public Guid HandoverNodesId { get; set; }
            public int TransType { get; set; }
            public Guid PlanId { get; set; }
            public Guid SendNodeId { get; set; }
            public Guid TransNodeId { get; set; }
            public Guid RecNodeId { get; set; }
        }

        /// <summary>
        /// Paging request with handover, node and optional confirmation-state filters.
        /// </summary>
        public class HandoverTranDataRequestDto : Abp.Application.Services.Dto.PagedAndSortedResultRequestDto
        {
            public Guid HandoverId { get; set; }
            public Guid HandoverNodesId { get; set; }
            public int? ConfirmState { get; set; }
        }
        /// <summary>
        /// Filter for GetListHandover: contract plus the transport type its nodes must match.
        /// </summary>
        public class HandoverRequestDto : Core.Dto.RequestQueryBaseDto
        {
            public Guid ContractId { get; set; }
            public int TransType { get; set; }
        }

        /// <summary>
        /// Carries bills for UploadTrainBill and GetTrainBillAttrs. Transport row ids are strings
        /// that are parsed with Guid.Parse.
        /// </summary>
        public class HandoverTrainBill
        {
            public Guid HandoverId { get; set; }
            public Guid HandoverNodesId { get; set; }
            public int BillType { get; set; }
            public IList<Pub.Application.Dtos.AttachmentsDto> Attachments { get; set; }
            public IList<string> HandoverTransDataIds { get; set; }
        }
        /// <summary>
        /// Input for CopyPlanTransData. VVType 2 selects node-level plan bills instead of per-row
        /// bills.
        /// </summary>
        public class CopyPlanTrans
        {
            public virtual Guid PlanId { get; set; }
            public virtual Guid HandoverId { get; set; }
            public virtual Guid HandoverNodesId { get; set; }
            public virtual int VVType { get; set; }
            public virtual List<Guid> TransIds { get; set; }
        }

        [HttpPost]
        public async Task UploadTrainBill(HandoverTrainBill input)
        {
            // For each listed row, bills of the same BillType are deleted first, so uploading
            // replaces them rather than adding to them. Guid.Parse throws FormatException on a
            // malformed id.
            var list = ObjectMapper.Map<List<Attachments>>(input.Attachments);
            foreach (var id in input.HandoverTransDataIds)
            {
                await _handoverTransBillRepository.DeleteAsync(x => x.TransDataId == Guid.Parse(id) && x.BillType == input.BillType);
            }
            // Attachments are stored once under the node's id, not per transport row.
            list = _attachmentManage.BatchInsert(list, "TM_HandoverNodesTransData", input.HandoverNodesId.ToString());
            HandoverNodesTransBill billEntity;
            // Every attachment is linked to every listed row, so 2 attachments and 3 rows give 6
            // bill rows.
            foreach (var item in list)
            {
                foreach (var transId in input.HandoverTransDataIds)
                {
                    billEntity = new HandoverNodesTransBill();
                    billEntity.HandoverId = input.HandoverId;
                    billEntity.HandoverNodesId = input.HandoverNodesId;
                    billEntity.BillType = input.BillType;
                    billEntity.AttrId = item.Id;
                    billEntity.BillUrl = item.Url;
                    billEntity.TransDataId = Guid.Parse(transId);
                    await _handoverTransBillRepository.InsertAsync(billEntity);
                }
            }
        }

        [DisableAuditing]
        public HandoverTrainBill GetTrainBillAttrs(Guid nodeSubId)
        {
            HandoverTrainBill handoverTranBill = new HandoverTrainBill();
            // Node-level bills are those with no TransDataId. The nodeSubId argument is compared
            // to HandoverNodesId.
            var list = _handoverTransBillRepository.GetAll().AsNoTracking().Where(x => x.HandoverNodesId == nodeSubId && x.TransDataId == null).ToList();
            // With no bills, an empty object with default fields and null Attachments is returned.
            // Otherwise BillType is reported as 2 whatever the stored rows hold.
            if (list.Count > 0)
            {
                var attrIds = list.Select(x => x.AttrId).ToList();
                var attrs = _attrRepository.GetAll().AsNoTracking().Where(x => attrIds.Contains(x.Id)).ToList();
                handoverTranBill.HandoverId = list[0].HandoverId;
                handoverTranBill.HandoverNodesId = nodeSubId;
                handoverTranBill.BillType = 2;
                handoverTranBill.Attachments = ObjectMapper.Map<IList<Pub.Application.Dtos.AttachmentsDto>>(attrs);
            }
            return handoverTranBill;
        }

        [HttpPost]
        [UnitOfWork]
        public object CopyPlanTransData(CopyPlanTrans input)
        {
            // The selected plan transport rows are the copy source.
            var transList = _planNodesTransDataRepository.GetAll().AsNoTracking().Where(x => input.TransIds.Contains(x.Id)).ToList();

            var billQuery = _planNodesTransBillRepository.GetAll().AsNoTracking();
            // VVType 2 takes the plan's node-level bills, which have no TransDataId. Any other
            // value takes the bills attached to the selected rows.
            if (input.VVType == 2)
            {
                billQuery = billQuery.Where(x => x.PlanId == input.PlanId && x.TransDataId == null);
            }
            else
            {
                billQuery = billQuery.Where(x => x.TransDataId != null && input.TransIds.Contains(x.TransDataId.Value));
            }
            var billList = billQuery.ToList();
            List<HandoverNodesTransData> handoverTransDatas = new List<HandoverNodesTransData>();
            // Running total of the copied SendSuttle, added to the database sum at the end.
            decimal PlanSendAmount = 0;
            if (transList.Count > 0)
            {
                Guid nodeId = default(Guid);
                foreach (var item in transList)
                {
                    var entity = new HandoverNodesTransData();
                    entity.HandoverId = input.HandoverId;
                    entity.HandoverNodesId = input.HandoverNodesId;
                    entity.SendGross = item.SendGross;
                    entity.SendSuttle = item.SendSuttle;
                    PlanSendAmount += entity.SendSuttle;
                    entity.SendTare = item.SendTare;
                    // SendTime.Value throws if a plan row has no send time.
                    entity.SendTime = item.SendTime.Value;
                    entity.SendUserName = item.SendUserName;
                    entity.SendUserId = item.SendUserId;
                    entity.VVCode = item.VVCode;
                    entity.VVInfoId = item.VVInfoId;
                    entity.VVModel = item.VVModel;
                    entity.VVType = item.VVType;
                    entity.UnitId = item.UnitId;
                    entity.UnitName = item.UnitName;
                    entity.WHAreaId = item.WHAreaId;
                    entity.WHAreaName = item.WHAreaName;
                    entity.LoadWeight = item.LoadWeight;
                    // The source plan and plan row ids are kept on the copy.
                    entity.RefPlanId = item.PlanId;
                    entity.RefPlanTransDataId = item.Id;
                    entity.IsChange = item.IsChange;
                    entity = _handoverNodesTransRepository.Insert(entity);
                    handoverTransDatas.Add(entity);
                    // Per-row mode: each row's BillType 2 plan bills are copied onto its new
                    // handover row.
                    if (input.VVType != 2)
                    {
                        var tempList = billList.Where(x => x.TransDataId == item.Id && x.BillType == 2).ToList();
                        AddHandoverNodesTransBill(tempList, input.HandoverId, input.HandoverNodesId, entity.Id);
                    }
                    else
                    {
                        // Node-level mode: bills are copied only when SendNodeId differs from the
                        // previous row's, so a run of rows from the same send node copies that
                        // node's bills once, as bills with no TransDataId.
                        if (nodeId != item.SendNodeId)
                        {
                            nodeId = item.SendNodeId;
                            var tempList = billList.Where(x => x.NodeSubId == nodeId && x.BillType == 2).ToList();
                            AddHandoverNodesTransBill(tempList, input.HandoverId, input.HandoverNodesId, null);
                        }
                    }

                }
            }
            // The database sum plus the copied total. The UnitOfWork attribute commits the tracked
            // change, since there is no explicit flush.
            var handover = _handoverRepository.Get(input.HandoverId);
            handover.PlanSendAmount = _handoverNodesTransRepository.GetAll().Where(x => x.HandoverId == input.HandoverId).Sum(x => x.SendSuttle) + PlanSendAmount;
            return new { dataList = handoverTransDatas, PlanSendAmount = handover.PlanSendAmount };
        }

        /// <summary>
        /// Copies plan bills as handover bills with creator and remark kept and BillType forced to
        /// 2. A null transDataId makes them node-level bills.
        /// </summary>
        private void AddHandoverNodesTransBill(List<PlanNodesTransBill> billlist, Guid handoverId, Guid handoverNodesId, Guid? transDataId)
        {
            foreach (var item in billlist)
            {
                var billEntity = new HandoverNodesTransBill();
                billEntity.HandoverId = handoverId;
                billEntity.HandoverNodesId = handoverNodesId;
                billEntity.TransDataId = transDataId;
                billEntity.BillUrl = item.BillUrl;
                billEntity.AttrId = item.AttrId;
                billEntity.BillType = 2;
                billEntity.CreatorUserId = item.CreatorUserId;
                billEntity.Remark = item.Remark;
                _handoverTransBillRepository.Insert(billEntity);
            }
        }


        #region 操作运单问题处理
        [UnitOfWork]
        public async Task Delete(EntityDto<Guid> input)
        {
            // Nothing happens unless the handover exists and its plan is marked IsHandoverUpdata.
            // Otherwise the call returns quietly.
            var entity = _handoverRepository.GetAll().AsNoTracking().Where(x => x.Id == input.Id).FirstOrDefault();
            if (entity != null)
            {
                var plan = _planRepository.GetAll().AsNoTracking().Where(x => x.Id == entity.PlanId).FirstOrDefault();
                if (plan != null && plan.IsHandoverUpdata)
                {
                    var nodeList = await _handoverNodesRepository.GetAll().AsNoTracking().Where(x => x.HandoverId == input.Id).ToListAsync();
                    // Each node goes through DeleteNode, which removes its rows, bills,
                    // attachments and plan sub, and flushes each time.
                    foreach (var item in nodeList)
                    {
                        var nodeId = new EntityDto<Guid>() { Id = item.Id };
                        await DeleteNode(nodeId);
                    }
                    // The plan node is read before the route is deleted, because its PlanRouteId
                    // selects the route. The plan follows, and the handover goes last.
                    var planNode = (await _planNodesRepository.GetAll().AsNoTracking().Where(x => x.Id == entity.PlanNodeId).ToListAsync()).FirstOrDefault();
                    await _planNodesRepository.DeleteAsync(planNode);
                    await _planRouteRepository.DeleteAsync(x => x.Id == planNode.PlanRouteId);
                    await _planRepository.DeleteAsync(x => x.Id == entity.PlanId);
                    await _handoverRepository.DeleteAsync(entity.Id);
                    await CurrentUnitOfWork.SaveChangesAsync();
                }
            }
        }
        #endregion


        /// <summary>
        /// 获取交割数据
        /// </summary>
        /// <param name="keyWord"></param>
        /// <param name="begin"></param>
        /// <param name="end"></param>
        /// <param name="contractId"></param>
        /// <param name="vvType">1 车 2 船</param>
        /// <returns></returns>
        [DisableAuditing]
        public ListResultDto<HandoverNodesTransData> GetTransDataList(string keyWord, string begin, string end, Guid? contractId, int vvType = 1)
        {
            // Handovers of the contract are collected first and then used as an IN filter on
            // transport rows.
            var handoverIds = _handoverRepository.GetAll().Where(x => x.ContractId == contractId).Select(x => x.Id).ToList();
            // Only confirmed rows (ConfirmState 1) of the requested vehicle type are returned.
            var query = _handoverNodesTransRepository.GetAll().AsNoTracking().Where(x => x.VVType == vvType && x.ConfirmState == 1 && handoverIds.Contains(x.HandoverId));
            if (!string.IsNullOrEmpty(begin))
                query = query.Where(x => x.SendTime >= DateTime.Parse(begin));
            if (!string.IsNullOrEmpty(end))
            {
                // The end date becomes the next midnight minus one second, so the whole end day is
                // included up to 23:59:59.
                var endDate = DateTime.Parse(end).AddDays(1).AddSeconds(-1);
                query = query.Where(x => x.SendTime <= endDate);
            }

            return new ListResultDto<HandoverNodesTransData>(query.ToList());
        }

        /// <summary>
        /// 获取交货表头
        /// </summary>
        /// <param name="Id"></param>
        /// <param name="agent"></param>
        /// <returns></returns>
        [DisableAuditing]
        public HandoverDataDto GetHandoverInfo(Guid Id, bool agent)
        {
            Handover entity = null;
            List<HandoverNodesDto> nodes = null;
            // In agent mode, Id is a PlanId and only the nodes delegated to the current user with
            // BusinessTypes "3" are returned. Otherwise Id is the handover Id and all nodes are
            // returned, ordered by NodeIndex.
            if (agent)
            {
                entity = _handoverRepository.GetAll().AsNoTracking().Where(x => x.PlanId == Id).ToList().FirstOrDefault();
                var nodeIds = _planNodesAgentRepository.GetAll().AsNoTracking().Where(x => x.PlanId == Id && x.AgentUserId == _userService.UserId && x.BusinessTypes == "3").Select(x => x.NodeSubId).ToList();
                nodes = ObjectMapper.Map<List<HandoverNodesDto>>(_handoverNodesRepository.GetAll().AsNoTracking().Where(x => nodeIds.Contains(x.PlanNodeSubId.Value)).OrderBy(x => x.NodeIndex).ToList());
            }
            else
            {
                entity = _handoverRepository.GetAll().AsNoTracking().Where(x => x.Id == Id).ToList().FirstOrDefault();
                nodes = ObjectMapper.Map<List<HandoverNodesDto>>(_handoverNodesRepository.GetAll().AsNoTracking().Where(x => x.HandoverId == Id).OrderBy(x => x.NodeIndex).ToList());
            }

            // A matching handover is expected, because entity.PlanId is read without a null check.
            var plan = _planRepository.GetAll().AsNoTracking().Where(x => x.Id == entity.PlanId).ToList().FirstOrDefault();
            var handoverDto = ObjectMapper.Map<HandoverDto>(entity);
            var agents = _planNodesAgentRepository.GetAll().AsNoTracking().Where(x => x.PlanId == entity.PlanId && x.BusinessTypes == "3").ToList();
            var handoverDaresult = new HandoverDataDto();
            handoverDaresult.Handover = handoverDto;
            handoverDaresult.HandoverNodes = nodes;
            // IsEdit is true when the handover was created by a different org than the current
            // user's.
            handoverDaresult.IsEdit = entity.CreateOrgId != _userService.OrgId;
            // IsAgent is true when any agent rows of type "3" exist for the plan, not just rows
            // for this user.
            handoverDaresult.IsAgent = agents.Count > 0;
            // This reflects the same IsHandoverUpdata flag that allows Delete.
            handoverDaresult.IsManualUpdata = plan != null && plan.IsHandoverUpdata;

            return handoverDaresult;
        }

        /// <summary>
        /// 按照运输类型获取交货列表
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [DisableAuditing]
        public PagedResultDto<HandoverDto> GetListHandover(HandoverRequestDto input)
        {
            // Only handovers in state 2 for the contract that have at least one node of the
            // requested transport type. The total is counted before paging.
            var query = _handoverRepository.GetAll()
                .Include(x => x.HandoverNodes).AsNoTracking()
                .Where(x => x.HandoverState == 2 && x.ContractId == input.ContractId && x.HandoverNodes.Any(b => b.TransType == input.TransType));
            var count = query.Count();
            List<Handover> entities = query.Skip(input.SkipCount).Take(input.MaxResultCount).ToList();
            foreach (var entity in entities)
            {
                // Untracked entities are trimmed so each returned DTO holds only nodes of the
                // requested transport type.
                entity.HandoverNodes.RemoveAll(x => x.TransType != input.TransType);
            }

            var handoverDtos = new PagedResultDto<HandoverDto>(count, ObjectMapper.Map<List<HandoverDto>>(entities));
            return handoverDtos;
        }


        /// <summary>
        /// 获取登录账号下交货列表对应的合同id和名称
        /// </summary>
        /// <returns></returns>
        [DisableAuditing]
        public PagedResultDto<object> GetHandoverContract(Core.Dto.RequestQueryBaseDto input)
        {
            // The current org must be the demander or the supplier department, and the handover
            // type must be one of the three listed codes.
            var query = _handoverRepository.GetAll().AsNoTracking().Where(x => (x.DemanderDeptId == _userService.OrgId || x.SuppDeptId == _userService.OrgId) && (x.HandoverType == "0101" || x.HandoverType == "0104" || x.HandoverType == "0106"));
            if (!string.IsNullOrEmpty(input.KeyWord))
            {
                // Keyword is a prefix match on contract name or number.
                query = query.Where(x => x.ContractName.StartsWith(input.KeyWord) || x.ContractNo.StartsWith(input.KeyWord));
            }
            var distinctQuery = query;
            // The total counts distinct (ContractId, ContractName) pairs, and the page is taken
            // from distinct triples that also include ContractNo. Both are ordered by ContractId.
            var count = distinctQuery.Select(x => new { x.ContractId, x.ContractName }).Distinct().OrderBy(x => x.ContractId).Count();
            List<object> entityList = query.Select(x => new { x.ContractId, x.ContractName, x.ContractNo }).Distinct().OrderBy(x => x.ContractId).Skip(input.SkipCount).Take(input.MaxResultCount).ToList<object>();
            return new PagedResultDto<object>(count, entityList);
        }

        /// <summary>
        /// 交货数据导入计划
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [HttpPost]
        [UnitOfWork]
        public bool TransDataImport(ImportInputDto input)
        {
            // Source rows must belong to the given handover and node and be among the selected
            // ids.
            var transList = _handoverNodesTransRepository.GetAll().AsNoTracking().Where(x => x.HandoverId == input.HandoverId && x.HandoverNodesId == input.HandoverNodesId && input.HandoverTransDataIds.Contains(x.Id)).ToList();

            var billQuery = _handoverTransBillRepository.GetAll().AsNoTracking().Where(x => x.HandoverId == input.HandoverId && x.HandoverNodesId == input.HandoverNodesId);
            // TransType 2 uses node-level bills, which have no TransDataId. Any other value uses
            // the bills of the selected rows.
            if (input.TransType == 2)
            {
                billQuery = billQuery.Where(x => x.TransDataId == null);
            }
            else
            {
                billQuery = billQuery.Where(x => x.TransDataId != null && input.HandoverTransDataIds.Contains(x.TransDataId.Value));
            }
            var billList = billQuery.ToList();
            if (transList.Count > 0)
            {
                foreach (var item in transList)
                {
                    var planTrans = new PlanNodesTransData();
                    planTrans.PlanId = input.PlanId;
                    planTrans.SendNodeId = input.SendNodeId;
                    planTrans.TransNodeId = input.TransNodeId;
                    planTrans.RecNodeId = input.RecNodeId;
                    planTrans.SendGross = item.SendGross;
                    planTrans.SendSuttle = item.SendSuttle;
                    planTrans.SendTare = item.SendTare;
                    planTrans.SendTime = item.SendTime;
                    planTrans.SendUserName = item.SendUserName;
                    planTrans.SendUserId = item.SendUserId;
                    planTrans.VVCode = item.VVCode;
                    planTrans.VVInfoId = item.VVInfoId;
                    planTrans.VVModel = item.VVModel;
                    planTrans.VVType = item.VVType;
                    planTrans.UnitId = item.UnitId;
                    planTrans.UnitName = item.UnitName;
                    planTrans.WHAreaId = item.WHAreaId;
                    planTrans.WHAreaName = item.WHAreaName;
                    planTrans.LoadWeight = item.LoadWeight;
                    planTrans.RefHandoverId = item.HandoverId;
                    planTrans.RefHandoverTransDataId = item.Id;
                    // Each copy keeps the source handover and row ids in its Ref fields and is
                    // placed on the given send, transport and receive nodes.
                    planTrans = _planNodesTransDataRepository.Insert(planTrans);
                    // Per-row bills keep their own BillType and are attached to the new plan row
                    // under the transport node.
                    if (input.TransType != 2)
                    {
                        var tempList = billList.Where(x => x.TransDataId == item.Id).ToList();
                        foreach (var bill in tempList)
                        {
                            var planBill = new PlanNodesTransBill();
                            planBill.PlanId = input.PlanId;
                            planBill.NodeSubId = input.TransNodeId;
                            planBill.TransDataId = planTrans.Id;
                            planBill.BillUrl = bill.BillUrl;
                            planBill.AttrId = bill.AttrId;
                            planBill.BillType = bill.BillType;
                            planBill.CreatorUserId = bill.CreatorUserId;
                            planBill.Remark = bill.Remark;
                            _planNodesTransBillRepository.Insert(planBill);
                        }
                    }
                }
            }
            // In TransType 2 mode, node-level bills are copied once, with no TransDataId, under
            // the transport node. The method returns true whenever it completes.
            if (input.TransType == 2)
            {
                foreach (var bill in billList)
                {
                    var planBill = new PlanNodesTransBill();
                    planBill.PlanId = input.PlanId;
                    planBill.NodeSubId = input.TransNodeId;
                    planBill.BillUrl = bill.BillUrl;
                    planBill.AttrId = bill.AttrId;
                    planBill.BillType = bill.BillType;
                    planBill.CreatorUserId = bill.CreatorUserId;
                    planBill.Remark = bill.Remark;
                    _planNodesTransBillRepository.Insert(planBill);
                }
            }
            return true;
        }

        /// <summary>
        /// 获取交货列表
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [DisableAuditing]
        public async Task<PagedResultDto<HandoverDto>> GetAll(PlanSearchDto input)
        {
            // Visible handovers are those created by the current org, or those with a state other
            // than 0 where the current customer is supplier or demander.
            var loginCustomerId = _userService.CustomerId;
            var query = _handoverRepository.GetAll().Where(x => x.CreateOrgId == _userService.OrgId.Value || ((x.HandoverState != 0) && (x.SuppCustomerId == loginCustomerId || x.DemanderCustomerId == loginCustomerId)));
            // BusinessType 1 keeps handovers where the current customer is the demander, and 2
            // keeps those where it is the supplier.
            if (input.BusinessType == 1)
                query = query.Where(x => x.DemanderCustomerId == loginCustomerId);
            else if (input.BusinessType == 2)
                query = query.Where(x => x.SuppCustomerId == loginCustomerId);
            // An empty Guid means no filter for contract or counterpart. OrgId is compared against
            // customer ids.
            if (input.ConId != default(System.Guid))
                query = query.Where(x => x.ContractId == input.ConId);
            if (input.OrgId != default(System.Guid))
                query = query.Where(x => x.SuppCustomerId == input.OrgId || x.DemanderCustomerId == input.OrgId);
            // Counted before ordering and paging. The page is newest first.
            var totalCount = await query.CountAsync();
            query = query.OrderByDescending(x => x.CreationTime);
            query = query.Skip(input.SkipCount).Take(input.MaxResultCount);  //分页
            var entities = query.ToList();
            List<HandoverDto> planDtoList = new List<HandoverDto>();
            foreach (var item in entities)
            {
                // A light DTO: business type is sales when the current customer is the supplier,
                // otherwise purchase, and RelaUnit is the other party's department name.
                planDtoList.Add(new HandoverDto()
                {
                    Id = item.Id,
                    PlanId = item.PlanId,
                    HandoverCode = item.HandoverCode,
                    ContractNo = item.ContractNo,
                    CreateOrgId = item.CreateOrgId,
                    HandoverState = item.HandoverState,
                    BusinessTypeStr = item.SuppCustomerId == loginCustomerId ? "销售业务" : "采购业务",
                    RelaUnit = item.SuppCustomerId == loginCustomerId ? item.DemanderDeptName : item.SuppDeptName,
                    CreationTimeStr = item.CreationTime.ToString("yyyy-MM-dd"),
                });
            }

            return new PagedResultDto<HandoverDto>(totalCount, planDtoList);
        }

        /// <summary>
        /// 获取发运基数>0的合同列表信息
        /// </summary>
        /// <returns></returns>
        public List<object> GetContractList()
        {
            // Scale factor that turns the shipped-to-contracted ratio into a percentage.
            int planRate = 100;
            List<object> result = new List<object>();
            //获取合同信息（当前用户关联的）
            var query = _contractRepository.GetAllIncluding(x => x.ContractSubs, x => x.ConDataAuthorities).AsNoTracking().Where(x => x.ConDataAuthorities.Where(c => c.OrgId == _userService.OrgId && c.UserId == _userService.UserId).Count() > 0);
            // Contract states 2 to 4, inclusive.
            var contractList = query.Where(x => x.ConState >= 2 && x.ConState <= 4).ToList();
            var contractIdList = contractList.Select(y => y.Id).ToList();
            //获取交割数据 =>交割基数
            var handoverDatas = _handoverRepository.GetAll().Where(x => contractIdList.Contains(x.ContractId.Value)).ToList();
            //获取计划数据
            var planDatas = _planRepository.GetAll().Where(x => contractIdList.Contains(x.ContractId.Value)).ToList();
            var planIds = planDatas.Select(y => y.Id).ToList();
            //获取通知人员
            var agents = _planNodesAgentRepository.GetAll().Where(x => planIds.Contains(x.PlanId)).ToList();
            //获取仓储人员
            var subs = _planNodesSubRepository.GetAll().Where(x => planIds.Contains(x.PlanId) && x.WHId != null).ToList();

            List<Guid> conPlanIds = null;
            decimal? PlanSendAmount = null;
            foreach (var item in contractList)
            {
                conPlanIds = planDatas.Where(x => x.ContractId == item.Id).Select(x => x.Id).ToList();
                // Summed PlanSendAmount over all of the contract's handovers, with null counted as
                // 0.
                PlanSendAmount = handoverDatas.Where(x => x.ContractId == item.Id).Sum(x => x.PlanSendAmount ?? 0);
                // Rate is the sum over the first ContractSubs entry's Count, times 100. For
                // example, 250 over 1000 gives "25.00%". A contract with no subs, or with a Count
                // of zero, throws here.
                decimal? Rate = PlanSendAmount / Convert.ToDecimal(item.ContractSubs[0].Count) * planRate;
                result.Add(new { conId = item.Id, conNo = item.ConNo, conExpiryDate = item.ExpiryDate, schedule = Rate.Value.ToString("0.00") + "%", orgId = item.DemanderDeptId, userIds = getUserIds(conPlanIds, agents), warehouseIds = getWarehouseIds(conPlanIds, subs) });
            }
            return result;
        }

        /// <summary>
        /// 获取通知人员
        /// </summary>
        /// <param name="planIds"></param>
        /// <param name="list"></param>
        /// <returns></returns>
        private List<long> getUserIds(List<Guid> planIds, List<PlanNodesAgent> list)
        {
            // Distinct agent user ids across the contract's plans. AgentUserId.Value throws on a
            // null id.
            return list.Where(x => planIds.Contains(x.PlanId)).Select(x => x.AgentUserId.Value).Distinct().ToList();
        }

        /// <summary>
        /// 获取仓储人员
        /// </summary>
        /// <param name="planIds"></param>
        /// <param name="list"></param>
        /// <returns></returns>
        private List<Guid> getWarehouseIds(List<Guid> planIds, List<PlanNodesSub> list)
        {
            // Distinct warehouse ids across the contract's plans. The list passed in holds only
            // subs with a WHId.
            return list.Where(x => planIds.Contains(x.PlanId)).Select(x => x.WHId.Value).Distinct().ToList();
        }

        /// <summary>
        /// 获取交货表头信息(PlanSub id)
        /// </summary>
        /// <param name="planNodeSubId"></param>
        /// <returns></returns>
        public object GetPlanHandoverInfo(Guid planNodeSubId)
        {
            // Maps a plan sub id back to its handover and handover node ids, using the shared
            // PlanNodeSubId key. A match is expected, because there is no null check.
            var nodesSubs = _handoverNodesRepository.GetAll().AsNoTracking().Where(x => x.PlanNodeSubId == planNodeSubId).FirstOrDefault();
            return new { HandoverId = nodesSubs.HandoverId, HandoverNodesId = nodesSubs.Id };
        }

    }
}
