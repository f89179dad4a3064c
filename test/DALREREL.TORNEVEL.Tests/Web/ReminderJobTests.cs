/*
 * Seeds contracts in several states and payment types, then runs the advance-charge, settlement
 * and cash-on-delivery reminder jobs twice each. The test checks that each job reminds its one due
 * contract exactly once, writes a reminder log and leaves an unread notification for the session
 * user.
 */
using Abp.Domain.Repositories;
using Abp.Notifications;
using DALREREL.TORNEVEL.Contract.Domain.Entities;
using DALREREL.TORNEVEL.Pub.Domain.Entities;
using DALREREL.TORNEVEL.TM.Domain.Entities;
using DALREREL.TORNEVEL.Web.Host.jobs;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace DALREREL.TORNEVEL.Tests.Web
{
    public class ReminderJobTests : TORNEVELTestBase
    {
        /// <summary>
        /// Builds the contract number from its arguments, e.g. (2, 1) gives "HT21" and tip value
        /// {"PayType":1}; with a null payType no payment tip is attached and the number is "HT3"
        /// for state 3.
        /// </summary>
        private Guid NewContract(short conState, int? payType)
        {
            var contract = new ContractMain { ConNo = "HT" + conState + payType, ConName = "合同", ConState = conState };
            if (payType.HasValue)
                contract.ConPaymentTip = new ConPaymentTip { OrgId = Session.OrgId.Value, Value = "{\"PayType\":" + payType + "}" };
            // Inserting in its own unit of work commits the contract before any job queries it.
            WithUnitOfWork(() => Resolve<IRepository<ContractMain, Guid>>().Insert(contract));
            return contract.Id;
        }

        private void NewReceipt(Guid contractId)
        {
            WithUnitOfWork(() =>
            {
                // The plan and its transport record go into one unit of work so the record can
                // reference the inserted plan.
                var plan = Resolve<IRepository<Plan, Guid>>().Insert(new Plan
                {
                    ContractId = contractId, PlanCode = "P1", ProductName = "煤", Unit = "吨", HandoverType = "1",
                    HandoverPlaceAddr = "港", Origin = "甲", Destination = "乙"
                });
                Resolve<IRepository<PlanNodesTransData, Guid>>().Insert(new PlanNodesTransData { Plan = plan, SendNodeId = Guid.NewGuid(), VVCode = "鲁F12345", UnitName = "吨", SendSuttle = 30, RecSuttle = 29.5m });
            });
        }

        [Fact]
        public async Task Each_reminder_job_reminds_the_due_contracts_once()
        {
            var advance = NewContract(2, 0);
            NewContract(0, 0);              //草稿：未到期
            var settle = NewContract(3, null);
            NewContract(2, 1);              //发货款，尚未发货：未到期
            var arrival = NewContract(2, 2);
            NewReceipt(arrival);

            Assert.Equal(1, await Resolve<AdvanceChargeJob>().RemindAsync());
            Assert.Equal(1, await Resolve<SettlementJob>().RemindAsync());
            Assert.Equal(1, await Resolve<CashonDeliveryJob>().RemindAsync());
            // A second run finds nothing, so an already reminded contract is not reminded again.
            Assert.Equal(0, await Resolve<AdvanceChargeJob>().RemindAsync());
            Assert.Equal(0, await Resolve<SettlementJob>().RemindAsync());
            Assert.Equal(0, await Resolve<CashonDeliveryJob>().RemindAsync());

            WithUnitOfWork(() =>
            {
                // Ordering by PushType is expected to put the logs in advance, settlement, arrival
                // order.
                var logs = Resolve<IRepository<TimelyReminderLog, Guid>>().GetAllList().OrderBy(x => x.PushType).ToList();
                Assert.Equal(new[] { advance, settle, arrival }, logs.Select(x => x.SourceId));
                Assert.Equal(1, logs[2].SendCount);
            });
            // One unread notification per reminder gives three.
            var notifications = UsingDbContext(db => db.UserNotifications.Count(x => x.UserId == Session.UserId && x.State == UserNotificationState.Unread));
            Assert.Equal(3, notifications);
        }
    }
}
