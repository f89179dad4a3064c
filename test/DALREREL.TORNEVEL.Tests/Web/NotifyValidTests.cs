/*
 * Tests NotifyValidAppService against notifications that NotificationService sends to the
 * logged-in user. Notify sends a message and returns the TenantNotificationId of that user's
 * newest UserNotification, and State reads back the read state for that id. The second test
 * inserts two ContractMain rows that differ only in ConState. It expects ValidNotify to return
 * true for ConState 1 and false for ConState 0, while marking the notification read either way.
 */
using Abp.Domain.Repositories;
using Abp.Notifications;
using DALREREL.TORNEVEL.Contract.Domain.Entities;
using DALREREL.TORNEVEL.Notifications;
using DALREREL.TORNEVEL.Web.Host.Application;
using System;
using System.Linq;
using Xunit;

namespace DALREREL.TORNEVEL.Tests.Web
{
    public class NotifyValidTests : TORNEVELTestBase
    {
        private Guid Notify(string msgCode)
        {
            // Session.UserId.Value would throw without a login; the base constructor guarantees
            // one.
            WithUnitOfWork(() => Resolve<NotificationService>().SendMessage(new NotifyData { MsgCode = msgCode, Title = "t", Content = "c" }, Session.UserId.Value));
            // The newest row by CreationTime is taken as the one just sent. First throws if
            // sending stored nothing for this user.
            return UsingDbContext(db => db.UserNotifications.Where(x => x.UserId == Session.UserId).OrderByDescending(x => x.CreationTime).First().TenantNotificationId);
        }

        /// <summary>
        /// Single also asserts that exactly one user notification exists per notification id, and
        /// throws on zero or several.
        /// </summary>
        private UserNotificationState State(Guid notificationId) =>
            UsingDbContext(db => db.UserNotifications.Single(x => x.TenantNotificationId == notificationId).State);

        [Fact]
        public void ReadNotify_marks_the_users_notification_read()
        {
            var id = Notify("0701");
            WithUnitOfWork(() => Resolve<NotifyValidAppService>().ReadNotify(new NotifyValidAppService.ValidNotifyParam { NotifiyId = id, WorkType = 1 }));
            Assert.Equal(UserNotificationState.Read, State(id));
        }

        [Fact]
        public void ValidNotify_marks_read_and_asks_the_module_of_the_work_type_whether_the_record_is_still_actionable()
        {
            var committed = new ContractMain { ConNo = "HT1", ConName = "合同", ConState = 1 };
            var draft = new ContractMain { ConNo = "HT2", ConName = "合同", ConState = 0 };
            // Both inserts commit in their own unit of work, so the rows are saved and their Ids
            // are set before Valid uses them.
            WithUnitOfWork(() => { Resolve<IRepository<ContractMain, Guid>>().Insert(committed); Resolve<IRepository<ContractMain, Guid>>().Insert(draft); });
            var id = Notify("0101");

            // The local function wraps each ValidNotify call in its own unit of work and returns
            // the result through the captured variable.
            bool Valid(Guid contractId) { var result = false; WithUnitOfWork(() => result = Resolve<NotifyValidAppService>().ValidNotify(
                new NotifyValidAppService.ValidNotifyParam { NotifiyId = id, WorkType = 1, Id = contractId, MsgCode = "0101" })); return result; }

            Assert.True(Valid(committed.Id));
            Assert.False(Valid(draft.Id));
            // After both checks, including the one returning false, the notification is still
            // expected to be Read.
            Assert.Equal(UserNotificationState.Read, State(id));
        }
    }
}
