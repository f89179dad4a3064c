/*
 * Base for the hourly payment reminders. DoWorkAsync calls RemindAsync, which opens one unit of
 * work and loads the ids already logged for this job's PushType. It then asks the subclass's
 * GetDueContracts which remaining creator-owned contracts are due, notifies each creator and
 * inserts a TimelyReminderLog row. Those rows keep a contract from being reminded twice for the
 * same type. Subclasses supply only PushType, MsgCode, Title and the due filter.
 */
using Abp.Dependency;
using Abp.Domain.Repositories;
using Abp.Threading.BackgroundWorkers;
using Abp.Threading.Timers;
using Abp.Timing;
using DALREREL.TORNEVEL.Contract.Application.Dtos;
using DALREREL.TORNEVEL.Contract.Domain.Entities;
using DALREREL.TORNEVEL.Core.Application;
using DALREREL.TORNEVEL.Notifications;
using DALREREL.TORNEVEL.Pub.Domain.Entities;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DALREREL.TORNEVEL.Web.Host.jobs
{
    /// <summary>
    /// 合同付款的定时提醒：找出到期的合同，提醒合同经办人，写入及时提醒日志（同一合同同一类型只提醒一次）
    /// </summary>
    public abstract class ContractReminderJob : AsyncPeriodicBackgroundWorkerBase, ISingletonDependency
    {
        protected readonly IRepository<ContractMain, Guid> ContractRepository;
        private readonly IRepository<TimelyReminderLog, Guid> _logRepository;
        /// <summary>
        /// Public settable, so Castle Windsor fills this and userService by property injection.
        /// </summary>
        public NotificationService notificationService { get; set; }
        public UserService userService { get; set; }

        protected ContractReminderJob(AbpAsyncTimer timer, IRepository<ContractMain, Guid> contractRepository, IRepository<TimelyReminderLog, Guid> logRepository)
            : base(timer)
        {
            ContractRepository = contractRepository;
            _logRepository = logRepository;
            // 60 × 60 × 1000 = 3,600,000 ms, one hour.
            Timer.Period = 60 * 60 * 1000; //每小时检查一次
        }

        /// <summary>
        /// 推送类型（1 预付款，2 结算，3 货到付款）
        /// </summary>
        protected abstract int PushType { get; }

        /// <summary>
        /// 消息编码
        /// </summary>
        protected abstract string MsgCode { get; }

        protected abstract string Title { get; }

        /// <summary>
        /// 到期需要提醒的合同及发送车数
        /// </summary>
        protected abstract IEnumerable<(ContractMain Contract, decimal SendCount)> GetDueContracts(IQueryable<ContractMain> contracts);

        protected override Task DoWorkAsync()
        {
            return RemindAsync();
        }

        /// <summary>
        /// 提醒到期且尚未提醒的合同，返回提醒的个数
        /// </summary>
        public async Task<int> RemindAsync()
        {
            using (var uow = UnitOfWorkManager.Begin())
            {
                // The already-reminded ids are held in memory, and Contains below becomes an SQL
                // IN list that grows by one id per reminded contract.
                var reminded = _logRepository.GetAll().Where(x => x.PushType == PushType).Select(x => x.SourceId).ToList();
                // The ConPaymentTip include gives GetPayTip its JSON without a further query. The
                // CreatorUserId filter guarantees that .Value below cannot throw.
                var contracts = ContractRepository.GetAllIncluding(x => x.ConPaymentTip).AsNoTracking()
                    .Where(x => x.CreatorUserId != null && !reminded.Contains(x.Id));
                // Materializing first runs all of the subclass's queries before any insert, and it
                // gives the count that is returned.
                var due = GetDueContracts(contracts).ToList();
                foreach (var (contract, sendCount) in due)
                {
                    var userId = contract.CreatorUserId.Value;
                    var content = string.Format("合同{0}（{1}）{2}", contract.ConNo, contract.ConName, Title);
                    await notificationService.SendMessageAsync(new NotifyData { MsgCode = MsgCode, Title = Title, Content = content, UserName = "系统", Target = "" }, userId);
                    // IsMobilePush is true when GetDriverIds returns at least one non-empty value
                    // for the creator.
                    await _logRepository.InsertAsync(new TimelyReminderLog
                    {
                        SourceId = contract.Id,
                        PushType = PushType,
                        PushTime = Clock.Now,
                        SendCount = sendCount,
                        PushContent = content,
                        IsMobilePush = userService.GetDriverIds(new List<long> { userId }).Any(x => !string.IsNullOrEmpty(x))
                    });
                }
                // Log rows are saved only here. An exception earlier leaves the unit of work
                // uncompleted, so none of this run's rows are kept and the same contracts come due
                // again next hour.
                await uow.CompleteAsync();
                return due.Count;
            }
        }

        /// <summary>
        /// 合同的付款提示（ConPaymentTip.Value 为 PayInfoTipDto 的 JSON）
        /// </summary>
        protected static PayInfoTipDto GetPayTip(ContractMain contract)
        {
            // A null tip or empty Value gives null. Malformed JSON throws out of DeserializeObject
            // and ends the whole run.
            return string.IsNullOrEmpty(contract.ConPaymentTip?.Value) ? null : JsonConvert.DeserializeObject<PayInfoTipDto>(contract.ConPaymentTip.Value);
        }
    }
}
