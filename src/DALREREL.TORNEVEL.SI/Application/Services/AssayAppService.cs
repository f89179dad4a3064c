/*
 * An ABP application service for assay records. Create, read, update and delete of AssayMain come
 * from the AsyncCrudAppService base class, with AssayInputDto as the input type. This class adds
 * read-only lookup endpoints for the assay screens: assay ranges, handovers and their nodes,
 * reject records, plans, plan nodes and plan sub-nodes. Each lookup builds an EF Core query from
 * optional ids or keywords, then projects or maps the rows to DTOs. The private helper
 * GetTranTypeName turns a transport code into a label, and both handover endpoints use it to build
 * node names.
 */
using Abp.Application.Services;
using Abp.Application.Services.Dto;
using Abp.Auditing;
using Abp.Authorization;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using Abp.Extensions;
using Abp.Linq.Extensions;
using Abp.UI;
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using DALREREL.TORNEVEL.Contract.Domain.Entities;
using DALREREL.TORNEVEL.Core.Application;
using DALREREL.TORNEVEL.Notifications;
using DALREREL.TORNEVEL.Pub.Domain.Entities;
using DALREREL.TORNEVEL.Pub.Domain.Service;
using DALREREL.TORNEVEL.SI.Application.Dtos;
using DALREREL.TORNEVEL.SI.Domain.Entities;
using DALREREL.TORNEVEL.SI.Domain.Manage;
using DALREREL.TORNEVEL.TM.Application.Dtos;
using DALREREL.TORNEVEL.TM.Domain.Entities;

namespace DALREREL.TORNEVEL.SI.Application.Services
{
    /// <summary>
    /// 化验信息
    /// </summary>
    [AbpAuthorize]
    public class AssayAppService : AsyncCrudAppService<AssayMain, AssayMainDto, Guid, AssayInputDto>, IAssayAppService
    {
        private IRepository<ContractMain, Guid> _contractMainRespository;
        private IRepository<ContractSub, Guid> _contractSubRespository;
        private IRepository<AssayRange, Guid> _assayRangeRespository;
        private IRepository<AssaySub, Guid> _assaySubRespository;

        private IRepository<AssayReject, Guid> _assayRejectRespository;

        /// <summary>
        /// Public settable properties like this one are left to ABP's property injection rather
        /// than the constructor. They stay null if the container cannot resolve them.
        /// GetPlanNodesListDto calls through DeliveryTypeManage, so it depends on that property
        /// being filled.
        /// </summary>
        public NotificationService _notificationService { get; set; }
        private IRepository<Attachments, Guid> _pubAttRespository;
        private IRepository<PlanNodesTransData, Guid> _tmPlanNodesTransDataRespository;
        private readonly IRepository<PlanNodesAgent, Guid> _tmPlanNodesAgentRespository;
        private IRepository<Plan, Guid> _tmPlanRespository;
        private IRepository<PlanNodes, Guid> _tmPlanNodesRespository;
        private IRepository<PlanNodesSub, Guid> _tmPlanNodesSubRespository;

        public DeliveryTypeManage _deliveryTypeManage { get; set; }
        public DeliveryTypeManage DeliveryTypeManage { get; set; }
        public UserService _userService { get; set; }
        public AttachmentManage attachmentManage { get; set; }
        public BillNumberManage billNumberManage { get; set; }

        private readonly IRepository<Handover, Guid> _handoverRepository;
        private readonly IRepository<HandoverNodes, Guid> _handoverNodesRepository;
        private readonly IRepository<HandoverNodesTransData, Guid> _handoverNodesTransRepository;
        /// <summary>
        /// Every repository arrives through the constructor and is kept in a field. The AssayMain
        /// repository goes to the base class, which uses it for the standard CRUD endpoints.
        /// </summary>
        public AssayAppService(
            IRepository<AssayMain, Guid> respository,
            IRepository<Attachments, Guid> pubAttRespository,
            IRepository<AssaySub, Guid> assaySubRespository,
            IRepository<ContractMain, Guid> contractMainRespository,
            IRepository<ContractSub, Guid> contractSubRespository,
            IRepository<PlanNodesTransData, Guid> tmPlanNodesTransDataRespository,
            IRepository<Plan, Guid> tmPlanRespository,
            IRepository<PlanNodes, Guid> tmPlanNodesRespository,
            IRepository<PlanNodesSub, Guid> tmPlanNodesSubRespository,
            IRepository<AssayReject, Guid> assayRejectRespository,
            IRepository<AssayRange, Guid> assayRangeRespository,
            IRepository<Handover, Guid> handoverRepository,
            IRepository<HandoverNodes, Guid> handoverNodesRepository,
            IRepository<HandoverNodesTransData, Guid> handoverNodesTransRepository,
            IRepository<PlanNodesAgent, Guid> tmPlanNodesAgentRespository) : base(respository)
        {
            _pubAttRespository = pubAttRespository;
            _assaySubRespository = assaySubRespository;
            _contractMainRespository = contractMainRespository;
            _tmPlanNodesTransDataRespository = tmPlanNodesTransDataRespository;
            _contractSubRespository = contractSubRespository;
            _assayRejectRespository = assayRejectRespository;
            _assayRangeRespository = assayRangeRespository;
            _tmPlanNodesAgentRespository = tmPlanNodesAgentRespository;
            _tmPlanRespository = tmPlanRespository;
            _tmPlanNodesRespository = tmPlanNodesRespository;
            _tmPlanNodesSubRespository = tmPlanNodesSubRespository;
            _handoverRepository = handoverRepository;
            _handoverNodesRepository = handoverNodesRepository;
            _handoverNodesTransRepository = handoverNodesTransRepository;
        }

        /// <summary>
        /// 获取规格列表
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [DisableAuditing]
        public async Task<PagedResultDto<dynamic>> GetAssayRangeList(AssayRangesInputDto input)
        {
            // Each WhereIf adds its condition only when that input id has a value, so an input
            // with no ids returns every assay range. Most filters reach through the AssayMain
            // navigation, but AssayId is compared directly with the range's own AssayMainId.
            var query = _assayRangeRespository.GetAll()
                .WhereIf(input.ContractId.HasValue, x => x.AssayMain.ConId == input.ContractId)
                .WhereIf(input.PlanId.HasValue, x => x.AssayMain.PlanId == input.PlanId)
                .WhereIf(input.HandoverId.HasValue, x => x.AssayMain.HandoverId == input.HandoverId)
                .WhereIf(input.AssayId.HasValue, x => x.AssayMainId == input.AssayId)
                .WhereIf(input.NodeId.HasValue, x => x.AssayMain.TransNodeId == input.NodeId)
                .WhereIf(input.NodeSubId.HasValue, x => x.AssayMain.PlanNodeSubId == input.NodeSubId);
            // The count and the list run over the same unpaged query, so the total equals the
            // number of items returned.
            var count = await query.CountAsync();
            // The rows are loaded first and then projected in memory to just the Id and the
            // VVCode, exposed as Name for selection lists.
            dynamic list = (await query.ToListAsync()).Select(x => new { x.Id, Name = x.VVCode }).ToList();
            return new PagedResultDto<dynamic>(count, list);
        }
        /// <summary>
        /// 获取交接单列表
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [DisableAuditing]
        public PagedResultDto<HandoverDto> GetHandoverList(EntityDto<Guid> input)
        {
            // Loads every handover of the contract whose id is input.Id, with its nodes included.
            // Because of AsNoTracking, the renaming below only changes the returned objects and is
            // not saved.
            var query = _handoverRepository.GetAll().Include(x => x.HandoverNodes).AsNoTracking()
                .Where(x => x.ContractId == input.Id).ToList();
            foreach (var item in query)
            {
                foreach (var nitem in item.HandoverNodes)
                {
                    // TransType must have a value, because .Value throws on a null Nullable.
                    // Example: an unnamed node with TransType 1 and NodeIndex 2 becomes "汽运2", and
                    // a node named "A" with the same values becomes "A(汽运2)".
                    if (string.IsNullOrWhiteSpace(nitem.NodesName))
                    {
                        nitem.NodesName = string.Format("{0}{1}", GetTranTypeName(nitem.TransType.Value), nitem.NodeIndex);
                    }
                    else
                    {
                        nitem.NodesName = string.Format("{0}({1}{2})", nitem.NodesName, GetTranTypeName(nitem.TransType.Value), nitem.NodeIndex);
                    }
                }
            }
            // The total is the full handover count for the contract; no paging is applied.
            var result = new PagedResultDto<HandoverDto>(query.Count, ObjectMapper.Map<List<HandoverDto>>(query));

            return result;
        }
        /// <summary>
        /// 编辑获取交接单节点
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [DisableAuditing]
        public ListResultDto<dynamic> GetHandoverNodeList(EntityDto<Guid> input)
        {
            // Here input.Id is a plan id. Only the first handover found for that plan is used,
            // together with its nodes.
            var query = _handoverRepository.GetAll().Include(x => x.HandoverNodes)
             .AsNoTracking().FirstOrDefault(x => x.PlanId == input.Id);
            if (query == null)
            {
                // A plan with no handover gives an empty list rather than null.
                return new ListResultDto<dynamic>(new List<dynamic>());
            }
            // Each node is projected to its handover id, its own id, the handover code and the
            // transport label. An unnamed node gets a name made from the handover place name and
            // the transport label in double parentheses. For example, place "P" with TransType 3
            // gives "P((船运))". The result is sorted by that name in memory.
            return new ListResultDto<dynamic>(query.HandoverNodes.Select(x => new
            {
                x.HandoverId,
                Id = x.Id,
                Handover = x.Handover.HandoverCode,
                TransType = GetTranTypeName(x.TransType.Value),
                NodesName = string.IsNullOrWhiteSpace(x.NodesName) ? string.Format("{0}(({1}))",
                x.Handover.HandoverPlaceName, GetTranTypeName(x.TransType.Value))
                : x.NodesName
            }).OrderBy(x => x.NodesName).ToList());
        }

        /// <summary>
        /// Maps transport codes 1, 2 and 3 to the road, rail and ship labels. Any other code falls
        /// through the switch and gives an empty string.
        /// </summary>
        private string GetTranTypeName(int type)
        {
            var result = string.Empty;
            switch (type)
            {
                case 1:
                    result = "汽运";
                    break;
                case 2:
                    result = "火运";
                    break;
                case 3:
                    result = "船运";
                    break;
            }
            return result;
        }
        /// <summary>
        /// 获取入场失败记录
        /// </summary>
        /// <returns></returns>
        [DisableAuditing]
        public Task<PagedResultDto<AssayRejectDto>> GetEnRejectList(AssayRejectInputDto input)
        {
            // Entry rejects are stored with RejectMode 1.
            return GetRejectList(input, 1);
        }
        /// <summary>
        /// 查询化验员检测失败记录
        /// </summary>
        /// <returns></returns>
        [DisableAuditing]
        public Task<PagedResultDto<AssayRejectDto>> GetAssayRejectList(AssayRejectInputDto input)
        {
            // Assayer rejects are stored with RejectMode 2.
            return GetRejectList(input, 2);
        }
        /// <summary>
        /// 查询岗位检测失败记录
        /// </summary>
        /// <returns></returns>
        [DisableAuditing]
        public Task<PagedResultDto<AssayRejectDto>> GetAgentRejectList(AssayRejectInputDto input)
        {
            // Post rejects are stored with RejectMode 3.
            return GetRejectList(input, 3);
        }
        /// <summary>
        /// 查询检测失败记录
        /// </summary>
        /// <param name="rejectMode">1入场，2化验员，3岗位</param>
        /// <returns></returns>
        [DisableAuditing]
        public async Task<PagedResultDto<AssayRejectDto>> GetRejectList(AssayRejectInputDto input, int rejectMode)
        {
            // A rejectMode of zero or less turns off the mode filter, so every reject matches it.
            // The other filters reach the assay main record through AssaySub. Note that
            // input.AssayId is compared with AssaySubId, not with the main record id.
            var query = _assayRejectRespository.GetAll().WhereIf(rejectMode > 0, x => x.RejectMode == rejectMode)
                .WhereIf(input.ContractId.HasValue, x => x.AssaySub.AssayMain.ConId == input.ContractId)
                .WhereIf(input.PlanId.HasValue, x => x.AssaySub.AssayMain.PlanId == input.PlanId)
                .WhereIf(input.HandoverId.HasValue, x => x.AssaySub.AssayMain.HandoverId == input.HandoverId)
                .WhereIf(input.AssayId.HasValue, x => x.AssaySubId == input.AssayId)
                .WhereIf(input.NodeId.HasValue, x => x.AssaySub.AssayMain.TransNodeId == input.NodeId)
                .WhereIf(input.NodeSubId.HasValue, x => x.AssaySub.AssayMain.PlanNodeSubId == input.NodeSubId);
            // The total is counted before paging, so it reflects every matching reject and not
            // just the current page.
            var count = await query.CountAsync();
            // Newest rejects come first. PageBy applies the skip and take taken from the input's
            // paging values.
            List<AssayReject> resultList = await query.OrderByDescending(x => x.CreationTime).PageBy(input).ToListAsync();
            var result = new PagedResultDto<AssayRejectDto>(count, ObjectMapper.Map<List<AssayRejectDto>>(resultList));

            return result;
        }
        /// <summary>
        /// 合同计划获取列表
        /// </summary>
        /// <param name="keyWord">关键词</param>
        /// <returns></returns>
        [DisableAuditing]
        public ListResultDto<dynamic> GetPlanListDto(string keyWord, Guid? conId)
        {
            // The keyword matches either the contract number or the plan code. With no keyword and
            // no conId, every plan is returned.
            var query = _tmPlanRespository.GetAll().AsNoTracking();
            if (!string.IsNullOrWhiteSpace(keyWord))
            {
                query = query.Where(x => x.ContractNo.Contains(keyWord) || x.PlanCode.Contains(keyWord));
            }
            if (conId.HasValue)
            {
                query = query.Where(x => x.ContractId == conId);
            }

            // The plans are loaded and then projected in memory to their id, plan code and
            // handover type before mapping.
            var query2 = query.ToList().Select(x => new
            {
                x.Id,
                x.PlanCode,
                HandoverType = x.HandoverType
            }).ToList();
            return new ListResultDto<dynamic>(ObjectMapper.Map<List<dynamic>>(query2));
        }
        /// <summary>
        /// 合同计划模式节点获取列表
        /// </summary>
        /// <param name="keyWord">关键词</param>
        /// <returns></returns>
        [DisableAuditing]
        public ListResultDto<dynamic> GetPlanNodesListDto(string keyWord, Guid? planId)
        {
            // Plan and PlanNodesSubs are included because the loop below reads the plan's handover
            // type and the first sub-node's name. Booking-car nodes are always excluded.
            var query = _tmPlanNodesRespository.GetAllIncluding(x => x.Plan, x => x.PlanNodesSubs).AsNoTracking();
            query = query.Where(x => x.NodeType != (int)CBeingExaminedNodeType.BookingCar);
            if (!string.IsNullOrWhiteSpace(keyWord))
            {
                query = query.Where(x => x.NodeName.Contains(keyWord));
            }
            if (planId.HasValue)
            {

                query = query.Where(x => x.PlanId == planId);
            }
            else
            {
                // Without a planId, only nodes whose PlanId is null match. This is not a wildcard
                // over all plans.
                query = query.Where(x => x.PlanId == null);
            }
            List<PlanNodeDto> list = new List<PlanNodeDto>();
            // Ordering by OrderNum keeps the output entries in the plan's node order.
            var list2 = query.OrderBy(x => x.OrderNum).ToList();
            // These two variables are declared outside the loop but are only read in the discharge
            // branch, which sets both of them first.
            var isBalance = false;
            var transmitType = (int)CNodeTransmitType.Send;
            foreach (var item in list2)
            {
                // For handover types 0103, 0104 and 0105, the node shows the name of its first
                // sub-node when it has one. This changes only the loaded copy, since the query is
                // not tracked.
                if (item.Plan.HandoverType == "0103"
                  || item.Plan.HandoverType == "0104"
                  || item.Plan.HandoverType == "0105")
                {
                    item.NodeName = item.PlanNodesSubs.FirstOrDefault() != null ? item.PlanNodesSubs.FirstOrDefault().SubName : item.NodeName;
                }

                // A factory node can act as both receiver and sender. How it is listed depends on
                // whether the handover type counts as a closed port loop.
                if (item.NodeType == (int)CBeingExaminedNodeType.Factory)
                {
                    // A closed port loop produces two entries that share the same Id. NewId tells
                    // them apart by adding "/" and the integer transmit type, for example
                    // "id/receive-value" and "id/send-value". The receive entry is not a balance
                    // point. The send entry has AssayMode 3 and IsBalance true.
                    if (DeliveryTypeManage.IsPortClosure(item.Plan.HandoverType))
                    {
                        //口岸封闭循环直接加上收货和发货
                        list.Add(new PlanNodeDto
                        {
                            Id = item.Id,
                            PlanId = item.PlanId,
                            NewId = string.Format("{0}/{1}", item.Id.ToString(), (int)CNodeTransmitType.Receive),
                            NodeName = string.Format("{0}({1})", item.NodeName, "收货"),
                            NodeType = item.NodeType,
                            TransmitType = (int)CNodeTransmitType.Receive,
                            AssayMode = (int)CNodeTransmitType.Receive,
                            IsBalance = false
                        });

                        list.Add(new PlanNodeDto
                        {
                            Id = item.Id,
                            PlanId = item.PlanId,
                            NewId = string.Format("{0}/{1}", item.Id.ToString(), (int)CNodeTransmitType.Send),
                            NodeName = string.Format("{0}({1})", item.NodeName, "发货"),
                            NodeType = item.NodeType,
                            TransmitType = (int)CNodeTransmitType.Send,
                            AssayMode = 3,
                            IsBalance = true
                        });
                        continue;
                    }

                    // Otherwise one combined entry is added. Both TransmitType and AssayMode come
                    // from RecOrSend for the plan's handover type, and the entry is marked as a
                    // balance point.
                    list.Add(new PlanNodeDto
                    {
                        Id = item.Id,
                        PlanId = item.PlanId,
                        NewId = item.Id.ToString(),
                        NodeName = string.Format("{0}({1})", item.NodeName, "收货/发货"),
                        NodeType = item.NodeType,
                        TransmitType = DeliveryTypeManage.RecOrSend(item.Plan.HandoverType),
                        AssayMode = DeliveryTypeManage.RecOrSend(item.Plan.HandoverType),
                        IsBalance = true
                    });
                    continue;

                }

                // A discharge node is always listed as sending. It is a balance point only when
                // the handover type is "0101", and in that case AssayMode becomes 3 instead of the
                // send value.
                if (item.NodeType == (int)CBeingExaminedNodeType.Discharge)
                {
                    //是否是发货
                    isBalance = item.Plan.HandoverType == "0101";
                    //装船是发货
                    transmitType = (int)CNodeTransmitType.Send;
                    list.Add(new PlanNodeDto
                    {
                        Id = item.Id,
                        PlanId = item.PlanId,
                        NewId = item.Id.ToString(),
                        NodeName = string.Format("{0}({1})", item.NodeName, "发货"),
                        NodeType = item.NodeType,
                        IsBalance = isBalance,
                        TransmitType = transmitType,
                        AssayMode = isBalance ? 3 : transmitType
                    });
                    continue;
                }
                //卸船永远是收货
                if (item.NodeType == (int)CBeingExaminedNodeType.WharfOutPort)
                {

                    // A wharf out-port node is always a non-balance receive entry. Node types not
                    // handled by any branch in this loop add nothing to the result.
                    list.Add(new PlanNodeDto
                    {
                        Id = item.Id,
                        PlanId = item.PlanId,
                        NewId = item.Id.ToString(),
                        NodeName = string.Format("{0}({1})", item.NodeName, "收货"),
                        NodeType = item.NodeType,
                        IsBalance = false,
                        TransmitType = (int)CNodeTransmitType.Receive,
                        AssayMode = (int)CNodeTransmitType.Receive
                    });
                    continue;
                }



            }

            // The typed PlanNodeDto list is returned as a dynamic list result.
            ListResultDto<dynamic> result = new ListResultDto<dynamic>(list);
            return result;
        }
        /// <summary>
        /// 合同计划模式子节点获取列表
        /// </summary>
        /// <param name="keyWord">关键词</param>
        /// <returns></returns>
        [DisableAuditing]
        public ListResultDto<PlanNodesSubDto> GetPlanNodesSubListDto(string keyWord, Guid? planId, Guid? nodeId)
        {

            // The keyword matches either the sub-node code or the sub-node name.
            var query = _tmPlanNodesSubRespository.GetAll().AsNoTracking();
            if (!string.IsNullOrWhiteSpace(keyWord))
            {
                query = query.Where(x => x.SubCode.Contains(keyWord) || x.SubName.Contains(keyWord));
            }
            if (planId.HasValue)
            {
                query = query.Where(x => x.PlanId == planId);
            }
            else
            {
                // As with nodes, a missing planId matches only sub-nodes with a null PlanId, not
                // all of them.
                query = query.Where(x => x.PlanId == null);
            }
            if (nodeId.HasValue)
            {

                query = query.Where(x => x.NodeId == nodeId);
            }
            else
            {
                // A missing nodeId likewise restricts the result to sub-nodes with a null NodeId.
                // Passing only a planId therefore returns that plan's sub-nodes that are not
                // attached to any node.
                query = query.Where(x => x.NodeId == null);
            }
            // The query runs here and the loaded entities are mapped to PlanNodesSubDto, with no
            // paging or ordering applied.
            ListResultDto<PlanNodesSubDto> result = new ListResultDto<PlanNodesSubDto>(ObjectMapper.Map<List<PlanNodesSubDto>>(query.ToList()));
            return result;
        }

    }
}
