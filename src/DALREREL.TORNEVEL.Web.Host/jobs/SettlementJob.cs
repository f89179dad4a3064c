/*
 * Settlement reminder: gives the base job push type 2, its message code and title, and selects
 * every not-yet-reminded contract whose ConState is 3, each with SendCount 0.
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
    /// 结算提醒：已完成交货（合同状态 3）尚未结算的合同
    /// </summary>
    public class SettlementJob : ContractReminderJob
    {
        public SettlementJob(AbpAsyncTimer timer, IRepository<ContractMain, Guid> contractRepository, IRepository<TimelyReminderLog, Guid> logRepository)
            : base(timer, contractRepository, logRepository)
        {
        }

        protected override int PushType => 2;

        protected override string MsgCode => "0702";

        protected override string Title => "已完成交货，请办理结算";

        protected override IEnumerable<(ContractMain Contract, decimal SendCount)> GetDueContracts(IQueryable<ContractMain> contracts)
        {
            // ToList runs the state filter in the database; the tuples are built in memory.
            return contracts.Where(x => x.ConState == 3).ToList().Select(x => (x, 0m));
        }
    }
}
