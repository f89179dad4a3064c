/*
 * Publishes notifications to selected users through ABP's notification publisher. Each send looks
 * up the NotificationLink for the message code and its NotificationType, then keeps only the users
 * allowed to get it and publishes once to all of them under the type's notification name. Async
 * and sync versions apply the same rules; single-user overloads wrap the id in a one-item array.
 * AbpSession, settingService, sysUserManager and userService are set by property injection and
 * must be filled before a send runs.
 */
using Abp.Domain.Repositories;
using Abp.Domain.Services;
using Abp.Domain.Uow;
using Abp.UI;
using Abp.Authorization;
using Abp.Notifications;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using DALREREL.TORNEVEL.Authorization.Users;
using Abp.Runtime.Session;
using Abp;
using DALREREL.TORNEVEL.Core.Application;
using DALREREL.TORNEVEL.Core;

namespace DALREREL.TORNEVEL.Notifications
{
    public class NotificationService : DomainService
    {
        private readonly INotificationSubscriptionManager _notificationSubscriptionManager;
        private readonly INotificationPublisher _notiticationPublisher;
        private readonly IRepository<NotificationLink,string> _linkRepoistory;
        private readonly IRepository<NotificationType> _typeRepoistory;
        public IAbpSession AbpSession { get; set; }
        public SettingService settingService { get; set; }
        public SysUserManager sysUserManager { get; set; }
        public UserService userService { get; set; }
        public NotificationService(INotificationSubscriptionManager notificationSubscriptionManager,
            INotificationPublisher notiticationPublisher,
            IRepository<NotificationLink, string> linkRepoistory,
            IRepository<NotificationType> typeRepoistory)
        {
            _notificationSubscriptionManager = notificationSubscriptionManager;
            _notiticationPublisher = notiticationPublisher;
            _linkRepoistory = linkRepoistory;
            _typeRepoistory = typeRepoistory;
        }
        /// <summary>
        /// Delegates to the array overload, so the same filtering applies to one user.
        /// </summary>
        public async Task SendMessageAsync(NotifyData data,long userId)
        {
            await SendMessageAsync(data, new long[] { userId });
        }
        public void SendMessage(NotifyData data, long userId)
        {
            SendMessage(data, new long[] { userId });
        }
        public async Task SendMessageAsync(NotifyData data, long[] userIds)
        {
            var userIdentifiers = new List<UserIdentifier>();
            // An unknown message code means nothing is published and the method returns quietly.
            var msgType=_linkRepoistory.GetAll().AsNoTracking().Where(x => x.Id == data.MsgCode).FirstOrDefault();
            if (msgType == null) return;
            var notifyType = _typeRepoistory.GetAll().AsNoTracking().Where(x => x.Id == msgType.TypeCode).FirstOrDefault();
            foreach (var userId in userIds)
            {
                // The setting is read as a comma-separated list of type codes the user has turned
                // on.
                var userNotifications = settingService.GetSettingValueForUser("User.Notifications", userId);
                var userPermits = await sysUserManager.GetUserPermitAsync(userId);
                // Wrapping both sides in commas makes the match whole-item: setting "1,13" becomes
                // ",1,13,", which contains ",13," but not ",3,", so type 3 is not matched by 13.
                if (string.IsNullOrEmpty(msgType.FunctionId) || (string.Format(",{0},",userNotifications).Contains(string.Format(",{0},",msgType.TypeCode)) && userPermits.Contains(msgType.FunctionId)))
                    userIdentifiers.Add(new UserIdentifier(AbpSession.TenantId, userId));
            }
            // Publishing happens once for the whole filtered list, and is skipped when no user
            // qualified.
            if (userIdentifiers.Count > 0)
                await _notiticationPublisher.PublishAsync(notifyType.NotificationName, data, severity: NotificationSeverity.Info, userIds: userIdentifiers.ToArray());
        }
        public void SendMessage(NotifyData data, long[] userIds)
        {
            var userIdentifiers = new List<UserIdentifier>();
            var msgType = _linkRepoistory.GetAll().AsNoTracking().Where(x => x.Id == data.MsgCode).FirstOrDefault();
            if (msgType == null) return;
            var notifyType = _typeRepoistory.GetAll().AsNoTracking().Where(x=>x.Id==msgType.TypeCode).FirstOrDefault();
            foreach (var userId in userIds)
            {
                    var userNotifications =  settingService.GetSettingValueForUser("User.Notifications", userId);
                // Blocks on the async permission lookup with .Result so this overload can run from
                // synchronous code.
                var userPermits = sysUserManager.GetUserPermitAsync(userId).Result;
                if (string.IsNullOrEmpty(msgType.FunctionId) || (string.Format(",{0},",userNotifications).Contains(string.Format(",{0},", msgType.TypeCode)) && userPermits.Contains(msgType.FunctionId)))
                    userIdentifiers.Add(new UserIdentifier(AbpSession.TenantId, userId));
            }
            if (userIdentifiers.Count>0)
                Abp.Threading.AsyncHelper.RunSync(() => _notiticationPublisher.PublishAsync(notifyType.NotificationName, data, severity: NotificationSeverity.Info, userIds: userIdentifiers.ToArray()));
        }
    }
}
