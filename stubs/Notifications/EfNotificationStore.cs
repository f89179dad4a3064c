// Stand-in for Abp.Zero's NotificationStore (not served; ABP core only has NullNotificationStore): notifications kept through EF repositories.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;

namespace Abp.Notifications
{
    /// <summary>Stores notifications in NotificationInfo / TenantNotificationInfo / UserNotificationInfo / NotificationSubscriptionInfo rows.</summary>
    public class EfNotificationStore : INotificationStore
    {
        private readonly IRepository<NotificationInfo, Guid> _notifications;
        private readonly IRepository<TenantNotificationInfo, Guid> _tenantNotifications;
        private readonly IRepository<UserNotificationInfo, Guid> _userNotifications;
        private readonly IRepository<NotificationSubscriptionInfo, Guid> _subscriptions;
        private readonly IUnitOfWorkManager _uowManager;

        public EfNotificationStore(
            IRepository<NotificationInfo, Guid> notifications,
            IRepository<TenantNotificationInfo, Guid> tenantNotifications,
            IRepository<UserNotificationInfo, Guid> userNotifications,
            IRepository<NotificationSubscriptionInfo, Guid> subscriptions,
            IUnitOfWorkManager uowManager)
        {
            _notifications = notifications;
            _tenantNotifications = tenantNotifications;
            _userNotifications = userNotifications;
            _subscriptions = subscriptions;
            _uowManager = uowManager;
        }

        // Runs work in a unit of work (joins the current one if any) and saves.
        private T InUow<T>(Func<T> work)
        {
            using (var uow = _uowManager.Begin())
            {
                var result = work();
                uow.Complete();
                return result;
            }
        }

        private void InUow(Action work) => InUow(() => { work(); return 0; });

        // --- subscriptions ---

        public void InsertSubscription(NotificationSubscriptionInfo subscription) => InUow(() => { _subscriptions.Insert(subscription); });
        /// <summary>
        /// Like every Async member of this store, this one runs the synchronous work on the calling
        /// thread and returns an already finished task. Any exception is thrown at the call instead
        /// of arriving in a faulted task. Abp.Zero's store awaits asynchronous repository calls
        /// instead.
        /// </summary>
        public Task InsertSubscriptionAsync(NotificationSubscriptionInfo subscription) { InsertSubscription(subscription); return Task.CompletedTask; }

        public void DeleteSubscription(UserIdentifier user, string notificationName, string entityTypeName, string entityId)
            => InUow(() => _subscriptions.Delete(s => s.TenantId == user.TenantId && s.UserId == user.UserId
                && s.NotificationName == notificationName && s.EntityTypeName == entityTypeName && s.EntityId == entityId));
        public Task DeleteSubscriptionAsync(UserIdentifier user, string notificationName, string entityTypeName, string entityId)
        { DeleteSubscription(user, notificationName, entityTypeName, entityId); return Task.CompletedTask; }

        public List<NotificationSubscriptionInfo> GetSubscriptions(string notificationName, string entityTypeName, string entityId, string targetNotifiers)
            => InUow(() => FilterTargets(_subscriptions.GetAllList(s => s.NotificationName == notificationName
                && s.EntityTypeName == entityTypeName && s.EntityId == entityId), targetNotifiers));
        public Task<List<NotificationSubscriptionInfo>> GetSubscriptionsAsync(string notificationName, string entityTypeName, string entityId, string targetNotifiers)
            => Task.FromResult(GetSubscriptions(notificationName, entityTypeName, entityId, targetNotifiers));

        /// <summary>
        /// All matching subscriptions are loaded in one query, and the asked tenant ids are then
        /// kept in memory. Abp.Zero's store instead queries once per tenant id, with the unit of
        /// work switched to that tenant.
        /// </summary>
        public List<NotificationSubscriptionInfo> GetSubscriptions(int?[] tenantIds, string notificationName, string entityTypeName, string entityId, string targetNotifiers)
            => InUow(() => FilterTargets(_subscriptions.GetAllList(s => s.NotificationName == notificationName
                && s.EntityTypeName == entityTypeName && s.EntityId == entityId), targetNotifiers)
                .Where(s => tenantIds.Contains(s.TenantId)).ToList());
        public Task<List<NotificationSubscriptionInfo>> GetSubscriptionsAsync(int?[] tenantIds, string notificationName, string entityTypeName, string entityId, string targetNotifiers)
            => Task.FromResult(GetSubscriptions(tenantIds, notificationName, entityTypeName, entityId, targetNotifiers));

        public List<NotificationSubscriptionInfo> GetSubscriptions(UserIdentifier user)
            => InUow(() => _subscriptions.GetAllList(s => s.TenantId == user.TenantId && s.UserId == user.UserId));
        public Task<List<NotificationSubscriptionInfo>> GetSubscriptionsAsync(UserIdentifier user) => Task.FromResult(GetSubscriptions(user));

        public bool IsSubscribed(UserIdentifier user, string notificationName, string entityTypeName, string entityId, string targetNotifiers)
            => InUow(() => FilterTargets(_subscriptions.GetAllList(s => s.TenantId == user.TenantId && s.UserId == user.UserId
                && s.NotificationName == notificationName && s.EntityTypeName == entityTypeName && s.EntityId == entityId), targetNotifiers).Any());
        public Task<bool> IsSubscribedAsync(UserIdentifier user, string notificationName, string entityTypeName, string entityId, string targetNotifiers)
            => Task.FromResult(IsSubscribed(user, notificationName, entityTypeName, entityId, targetNotifiers));

        // Keeps rows with no target notifiers or whose comma list contains the asked one (as Abp.Zero does).
        private static List<NotificationSubscriptionInfo> FilterTargets(List<NotificationSubscriptionInfo> list, string targetNotifiers)
            => string.IsNullOrEmpty(targetNotifiers) ? list
               : list.Where(s => string.IsNullOrEmpty(s.TargetNotifiers) || s.TargetNotifiers.Split(',').Contains(targetNotifiers)).ToList();

        // --- notifications ---

        public void InsertNotification(NotificationInfo notification) => InUow(() => { _notifications.Insert(notification); });
        public Task InsertNotificationAsync(NotificationInfo notification) { InsertNotification(notification); return Task.CompletedTask; }

        public NotificationInfo GetNotificationOrNull(Guid notificationId) => InUow(() => _notifications.FirstOrDefault(notificationId));
        public Task<NotificationInfo> GetNotificationOrNullAsync(Guid notificationId) => Task.FromResult(GetNotificationOrNull(notificationId));

        public void DeleteNotification(NotificationInfo notification) => InUow(() => _notifications.Delete(notification.Id));
        public Task DeleteNotificationAsync(NotificationInfo notification) { DeleteNotification(notification); return Task.CompletedTask; }

        public void InsertTenantNotification(TenantNotificationInfo tenantNotificationInfo) => InUow(() => { _tenantNotifications.Insert(tenantNotificationInfo); });
        public Task InsertTenantNotificationAsync(TenantNotificationInfo tenantNotificationInfo) { InsertTenantNotification(tenantNotificationInfo); return Task.CompletedTask; }

        public Task<List<GetNotificationsCreatedByUserOutput>> GetNotificationsPublishedByUserAsync(UserIdentifier user, string notificationName, DateTime? startDate, DateTime? endDate)
        {
            var result = InUow(() =>
            {
                // Published ones are tenant notifications; not yet published ones are still NotificationInfo rows.
                var published = _tenantNotifications.GetAll().Where(n => n.CreatorUserId == user.UserId && n.TenantId == user.TenantId && n.NotificationName == notificationName);
                var pending = _notifications.GetAll().Where(n => n.CreatorUserId == user.UserId && n.NotificationName == notificationName);
                if (startDate.HasValue) { published = published.Where(n => n.CreationTime >= startDate.Value); pending = pending.Where(n => n.CreationTime >= startDate.Value); }
                if (endDate.HasValue) { published = published.Where(n => n.CreationTime <= endDate.Value); pending = pending.Where(n => n.CreationTime <= endDate.Value); }
                return published.ToList().Select(n => new GetNotificationsCreatedByUserOutput
                    { NotificationName = n.NotificationName, Data = n.Data, DataTypeName = n.DataTypeName, Severity = n.Severity, IsPublished = true, CreationTime = n.CreationTime })
                    .Concat(pending.ToList().Select(n => new GetNotificationsCreatedByUserOutput
                    { NotificationName = n.NotificationName, Data = n.Data, DataTypeName = n.DataTypeName, Severity = n.Severity, IsPublished = false, CreationTime = n.CreationTime }))
                    .OrderByDescending(n => n.CreationTime).ToList();
            });
            return Task.FromResult(result);
        }

        // --- user notifications ---

        public void InsertUserNotification(UserNotificationInfo userNotification) => InUow(() => { _userNotifications.Insert(userNotification); });
        public Task InsertUserNotificationAsync(UserNotificationInfo userNotification) { InsertUserNotification(userNotification); return Task.CompletedTask; }

        /// <summary>
        /// The tenantId argument is not used, and the row is found by its id alone. Abp.Zero's
        /// store first switches the unit of work to that tenant.
        /// </summary>
        public void UpdateUserNotificationState(int? tenantId, Guid userNotificationId, UserNotificationState state)
            => InUow(() =>
            {
                var un = _userNotifications.FirstOrDefault(userNotificationId);
                if (un != null) un.State = state;
            });
        public Task UpdateUserNotificationStateAsync(int? tenantId, Guid userNotificationId, UserNotificationState state)
        { UpdateUserNotificationState(tenantId, userNotificationId, state); return Task.CompletedTask; }

        public void UpdateAllUserNotificationStates(UserIdentifier user, UserNotificationState state)
            => InUow(() =>
            {
                foreach (var un in _userNotifications.GetAllList(n => n.UserId == user.UserId && n.TenantId == user.TenantId)) un.State = state;
            });
        public Task UpdateAllUserNotificationStatesAsync(UserIdentifier user, UserNotificationState state)
        { UpdateAllUserNotificationStates(user, state); return Task.CompletedTask; }

        /// <summary>
        /// Here too the tenantId argument is ignored, and the row is deleted by its id alone,
        /// unlike Abp.Zero.
        /// </summary>
        public void DeleteUserNotification(int? tenantId, Guid userNotificationId) => InUow(() => _userNotifications.Delete(userNotificationId));
        public Task DeleteUserNotificationAsync(int? tenantId, Guid userNotificationId) { DeleteUserNotification(tenantId, userNotificationId); return Task.CompletedTask; }

        public void DeleteAllUserNotifications(UserIdentifier user, UserNotificationState? state, DateTime? startDate, DateTime? endDate)
            => InUow(() =>
            {
                foreach (var un in QueryUser(user, state, startDate, endDate).ToList()) _userNotifications.Delete(un);
            });
        public Task DeleteAllUserNotificationsAsync(UserIdentifier user, UserNotificationState? state, DateTime? startDate, DateTime? endDate)
        { DeleteAllUserNotifications(user, state, startDate, endDate); return Task.CompletedTask; }

        private IQueryable<UserNotificationInfo> QueryUser(UserIdentifier user, UserNotificationState? state, DateTime? startDate, DateTime? endDate)
        {
            var q = _userNotifications.GetAll().Where(n => n.UserId == user.UserId && n.TenantId == user.TenantId);
            if (state.HasValue) q = q.Where(n => n.State == state.Value);
            if (startDate.HasValue) q = q.Where(n => n.CreationTime >= startDate.Value);
            if (endDate.HasValue) q = q.Where(n => n.CreationTime <= endDate.Value);
            return q;
        }

        public List<UserNotificationInfoWithNotificationInfo> GetUserNotificationsWithNotifications(UserIdentifier user, UserNotificationState? state, int skipCount, int maxResultCount, DateTime? startDate, DateTime? endDate)
            => InUow(() =>
            {
                var rows = (from un in QueryUser(user, state, startDate, endDate)
                            join tn in _tenantNotifications.GetAll() on un.TenantNotificationId equals tn.Id
                            orderby un.CreationTime descending
                            select new { un, tn }).Skip(skipCount).Take(maxResultCount).ToList();
                return rows.Select(r => new UserNotificationInfoWithNotificationInfo(r.un, r.tn)).ToList();
            });
        public Task<List<UserNotificationInfoWithNotificationInfo>> GetUserNotificationsWithNotificationsAsync(UserIdentifier user, UserNotificationState? state, int skipCount, int maxResultCount, DateTime? startDate, DateTime? endDate)
            => Task.FromResult(GetUserNotificationsWithNotifications(user, state, skipCount, maxResultCount, startDate, endDate));

        public int GetUserNotificationCount(UserIdentifier user, UserNotificationState? state, DateTime? startDate, DateTime? endDate)
            => InUow(() => QueryUser(user, state, startDate, endDate).Count());
        public Task<int> GetUserNotificationCountAsync(UserIdentifier user, UserNotificationState? state, DateTime? startDate, DateTime? endDate)
            => Task.FromResult(GetUserNotificationCount(user, state, startDate, endDate));

        /// <summary>
        /// Here too the tenantId argument is ignored, unlike Abp.Zero, and both rows are looked up
        /// by id alone.
        /// </summary>
        public UserNotificationInfoWithNotificationInfo GetUserNotificationWithNotificationOrNull(int? tenantId, Guid userNotificationId)
            => InUow(() =>
            {
                var un = _userNotifications.FirstOrDefault(userNotificationId);
                if (un == null) return null;
                var tn = _tenantNotifications.FirstOrDefault(un.TenantNotificationId);
                return tn == null ? null : new UserNotificationInfoWithNotificationInfo(un, tn);
            });
        public Task<UserNotificationInfoWithNotificationInfo> GetUserNotificationWithNotificationOrNullAsync(int? tenantId, Guid userNotificationId)
            => Task.FromResult(GetUserNotificationWithNotificationOrNull(tenantId, userNotificationId));
    }
}
