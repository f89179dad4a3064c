/*
 * Advance-payment reminder: gives the base job push type 1, its message code and title, and
 * selects executing contracts (ConState 2) whose payment tip has PayType 0, each with SendCount 0.
 */
using Abp.Domain.Repositories;
using Abp.Threading.Timers;
using DALREREL.TORNEVEL.Contract.Domain.Entities;
using DALREREL.TORNEVEL.Pub.Domain.Entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DALREREL.TORNEVEL.Web.Host.jobs
{
    /// <summary>
    /// 预付款提醒：执行中的合同，付款方式为预付款
    /// </summary>
    public class AdvanceChargeJob : ContractReminderJob
    {
        public AdvanceChargeJob(AbpAsyncTimer timer, IRepository<ContractMain, Guid> contractRepository, IRepository<TimelyReminderLog, Guid> logRepository)
            : base(timer, contractRepository, logRepository)
        {
        }

        protected override int PushType => 1;

        protected override string MsgCode => "0701";

        protected override string Title => "需支付预付款";

        protected override IEnumerable<(ContractMain Contract, decimal SendCount)> GetDueContracts(IQueryable<ContractMain> contracts)
        {
            // ToList runs the state filter in the database. The PayType test needs GetPayTip's
            // JSON parse, so it runs in memory. A contract without a tip gives null, which never
            // equals 0, so it is skipped.
            return contracts.Where(x => x.ConState == 2).ToList()
                .Where(x => GetPayTip(x)?.PayType == 0)
                .Select(x => (x, 0m));
        }
    }
}
