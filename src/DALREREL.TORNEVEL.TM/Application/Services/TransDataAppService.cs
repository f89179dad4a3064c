/*
 * Serves transport records for the current user's organization through an ABP application service
 * that requires an authenticated caller. The constructor keeps a set of repositories in readonly
 * fields, and public properties hold services supplied from outside. GetTransDatas first collects
 * the ids of plans created by the caller's organization. It then loads those plans' transport
 * records whose send or receive time falls on the current local day. Each record comes with its
 * send and receive nodes attached, and the list is ordered newest modification first.
 */
using Abp.Authorization;
using Abp.Application.Services;
using DALREREL.TORNEVEL.TM.Domain.Entities;
using DALREREL.TORNEVEL.Pub.Domain.Entities;
using DALREREL.TORNEVEL.Pub.Domain.Service;
using DALREREL.TORNEVEL.Authorization.Users;
using DALREREL.TORNEVEL.TM.Application.Dtos;
using Abp.Domain.Repositories;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using System;
using Abp.Extensions;
using Microsoft.EntityFrameworkCore;
using Abp.Runtime.Session;
using DALREREL.TORNEVEL.TM.Domain.Service;
using System.Data;
using Abp.Auditing;
using DALREREL.TORNEVEL.Contract.Domain.Entities;
using DALREREL.TORNEVEL.Contract.Application.Dtos;
using DALREREL.TORNEVEL.Pub.Application.Dtos;
using DALREREL.TORNEVEL.Contract.Domain.Service;
using Abp.Domain.Entities;
using System.Transactions;
using Abp;

namespace DALREREL.TORNEVEL.TM.Application.Services
{
    /// <summary>
    /// 运输数据
    /// </summary>
    [AbpAuthorize]
    public partial class TransDataAppService : ApplicationService
    {
        #region 属性
        /// <summary>
        /// These public settable service properties are filled after construction, not through the
        /// constructor parameters. GetTransDatas reads UserService.OrgId, so UserService must be
        /// set before that method runs.
        /// </summary>
        public AttachmentManage _attachmentManage { get; set; }
        public DALREREL.TORNEVEL.Core.Application.UserService UserService { get; set; }
        public DeliveryTypeManage DeliveryTypeManage { get; set; }
        public ConConfirmedValidation confirmedValidation { get; set; }
        public TMPublicService TMPublicService { get; set; }
        /// <summary>
        /// Main repository. GetTransDatas reads PlanNodesTransData through it, together with each
        /// record's send and receive plan nodes.
        /// </summary>
        private readonly IRepository<PlanNodesTransData, Guid> _repository;


        private readonly IRepository<Plan, Guid> _planRepository;
        private readonly IRepository<Attachments, Guid> _attrRepository;
        private readonly IRepository<PlanNodesSub, Guid> _nodeSubRepository;
        private readonly IRepository<PlanNodesVVInfo, Guid> _vvInfoRepository;
        private readonly IRepository<PlanNodesTransBill, Guid> _billRepository;
        private readonly IRepository<PlanNodes, Guid> _nodesRepository;
        private readonly IRepository<PlanNodesVVInfoHis, Guid> _vvInfoHisRepository;
        private readonly IRepository<PlanNodesAgent, Guid> _agentRepoistory;
        private readonly IRepository<Handover, Guid> _handoverRepoistory;
        private readonly IRepository<HandoverNodes, Guid> _handoverNodesRepoistory;
        private readonly IRepository<HandoverNodesTransData, Guid> _handoverNodesTransDataRepoistory;
        private readonly IRepository<HandoverNodesTransBill, Guid> _handBillRepoistory;
        private readonly IRepository<StockFlow, Guid> _stockFlowRepoistory;
        private readonly IRepository<StockInit, Guid> _stockInitRepoistory;
        private readonly IRepository<StockExisting, Guid> _stockExistingRepoistory;
        private readonly IRepository<StockFlowSub, Guid> _stockFlowSubRepoistory;
        private readonly IRepository<PubProduct, Guid> _pubProductRepoistory;
        private readonly IRepository<SysUser, long> _userRepository;
        private readonly IRepository<UserOrganizationUnit, Guid> _userOrgRepoistory;
        private readonly IRepository<Sign, Guid> _signRespository;
        /// <summary>
        /// Repositories arrive through this constructor and are kept in readonly fields, so the
        /// stores this service uses cannot be swapped after it is built.
        /// </summary>
        public TransDataAppService(
            IRepository<PlanNodesTransData, Guid> repository
            , IRepository<Sign, Guid> signRespository
            , IRepository<SysUser, long> userRepository
            , IRepository<Attachments, Guid> attrRepository
            , IRepository<PlanNodesSub, Guid> nodeSubRepository
            , IRepository<PlanNodesVVInfo, Guid> vvInfoRepository
            , IRepository<Plan, Guid> planRepository
            , IRepository<PlanNodesTransBill, Guid> billRepository
            , IRepository<PlanNodes, Guid> nodesRepository
            , IRepository<Handover, Guid> handoverRepository
            , IRepository<PlanNodesVVInfoHis, Guid> vvInfoHisRepository
            , IRepository<PlanNodesAgent, Guid> agentRepoistory
            , IRepository<Handover, Guid> handoverRepoistory
            , IRepository<HandoverNodes, Guid> handoverNodesRepoistory
            , IRepository<HandoverNodesTransData, Guid> handoverNodesTransDataRepoistory
            , IRepository<HandoverNodesTransBill, Guid> handBillRepoistory
            , IRepository<StockFlow, Guid> stockFlowRepoistory
            , IRepository<StockFlowSub, Guid> stockFlowSubRepoistory
            , IRepository<PubProduct, Guid> pubProductRepoistory
            , IRepository<StockInit, Guid> stockInitRepoistory
            , IRepository<StockExisting, Guid> stockExistingRepoistory
            , IRepository<UserOrganizationUnit, Guid> userOrgRepoistory
            )
        {
            _repository = repository;
            _signRespository = signRespository;
            _userRepository = userRepository;
            _attrRepository = attrRepository;
            _planRepository = planRepository;
            _vvInfoRepository = vvInfoRepository;
            _nodeSubRepository = nodeSubRepository;
            _billRepository = billRepository;
            _nodesRepository = nodesRepository;
            _vvInfoHisRepository = vvInfoHisRepository;
            _agentRepoistory = agentRepoistory;
            _handoverRepoistory = handoverRepoistory;
            _handoverNodesRepoistory = handoverNodesRepoistory;
            _handoverNodesTransDataRepoistory = handoverNodesTransDataRepoistory;
            _handBillRepoistory = handBillRepoistory;
            _stockFlowRepoistory = stockFlowRepoistory;
            _stockFlowSubRepoistory = stockFlowSubRepoistory;
            _pubProductRepoistory = pubProductRepoistory;
            _stockInitRepoistory = stockInitRepoistory;
            _stockExistingRepoistory = stockExistingRepoistory;
            _userOrgRepoistory = userOrgRepoistory;
        }
        #endregion
        /// <summary>
        /// 获取本机构计划下当天发运或接收的运输数据
        /// </summary>
        [DisableAuditing]
        public async Task<List<PlanNodesTransData>> GetTransDatas(int top)
        {
            // Builds the bounds of the current local day from the clock. The date is formatted as
            // text and parsed back with fixed times. For a day D, begin is D 00:00:00 and end is D
            // 23:59:59, and the filter below treats both bounds as inclusive.
            var nowData = DateTime.Now.ToString("yyyy-MM-dd");
            var begin = DateTime.Parse(string.Format("{0} 00:00:00", nowData));
            var end = DateTime.Parse(string.Format("{0} 23:59:59", nowData));
            // The ids of plans whose CreateOrgId equals the caller's organization are loaded into
            // a list first. The next query then tests membership with Contains. If the
            // organization has created no plans, the list is empty and no transport records match.
            var planIds = _planRepository.GetAll().AsNoTracking().Where(x => x.CreateOrgId == UserService.OrgId).Select(x => x.Id).ToList();
            // Because && binds tighter than ||, a record matches when its send time falls within
            // today or its receive time falls within today; either alone is enough. AsNoTracking
            // returns entities that the context does not track, so edits to them would not be
            // saved through this query. The send and receive nodes are included in the same query.
            var list = await _repository
                .GetAllIncluding(x => x.PlanSendNode, x => x.PlanRecNode).AsNoTracking()
                .Where(x => planIds.Contains(x.PlanId))
                .Where(x => (x.SendTime >= begin && x.SendTime <= end || x.RecTime >= begin && x.RecTime <= end)).OrderByDescending(x => x.LastModificationTime).ToListAsync();
            // Returns the whole filtered list, with the most recently modified records first.
            return list;
        }
    }
}
