/*
 * Cash-on-delivery reminder: gives the base job push type 3 and, for executing contracts with
 * PayType 1 or 2, counts their transport rows. It counts rows with a shipped weight for PayType 1
 * and rows with a received weight for PayType 2, and yields the contract with that count as
 * SendCount.
 */
using Abp.Domain.Repositories;
using Abp.Threading.Timers;
using DALREREL.TORNEVEL.Contract.Domain.Entities;
using DALREREL.TORNEVEL.Pub.Domain.Entities;
using DALREREL.TORNEVEL.TM.Domain.Entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DALREREL.TORNEVEL.Web.Host.jobs
{
    /// <summary>
    /// 货到付款提醒：执行中的合同，付款方式为发货款（已有发货车辆）或到货款（已有到货车辆）
    /// </summary>
    public class CashonDeliveryJob : ContractReminderJob
    {
        /// <summary>
        /// Transport records; a row belongs to a contract through Plan.ContractId.
        /// </summary>
        private readonly IRepository<PlanNodesTransData, Guid> _transDataRepository;

        public CashonDeliveryJob(AbpAsyncTimer timer, IRepository<ContractMain, Guid> contractRepository, IRepository<TimelyReminderLog, Guid> logRepository,
            IRepository<PlanNodesTransData, Guid> transDataRepository)
            : base(timer, contractRepository, logRepository)
        {
            _transDataRepository = transDataRepository;
        }

        protected override int PushType => 3;

        protected override string MsgCode => "0703";

        protected override string Title => "已发运到货，请支付货款";

        protected override IEnumerable<(ContractMain Contract, decimal SendCount)> GetDueContracts(IQueryable<ContractMain> contracts)
        {
            foreach (var contract in contracts.Where(x => x.ConState == 2).ToList())
            {
                var payType = GetPayTip(contract)?.PayType;
                // A missing tip (null) or any other pay type skips the contract.
                if (payType != 1 && payType != 2)
                    continue;
                //发货款按发货车数，到货款按到货车数
                var count = _transDataRepository.GetAll().Count(x => x.Plan.ContractId == contract.Id && (payType == 1 ? x.SendSuttle > 0 : x.RecSuttle > 0));
                // With a count of 0 the contract is not yielded and so not logged, and it is
                // checked again the next hour.
                if (count > 0)
                    yield return (contract, count);
            }
        }
    }
}
