/*
 * ABP module that adds a real-time notifier that pushes user notifications to devices. ABP passes
 * the batch to SendNotificationsAsync. For each notification, the notifier opens a unit of work to
 * look up that user's device ids. It then pushes the title and content from the notification data
 * to each non-empty id.
 */
using Abp.Dependency;
using Abp.Domain.Uow;
using Abp.Modules;
using Abp.Notifications;
using DALREREL.TORNEVEL.Core.Application;
using DALREREL.TORNEVEL.Notifications;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DALREREL.TORNEVEL.MobilePush
{
    /// <summary>
    /// 移动端推送：用户消息推送到用户登记的设备（SessionAppService.PostRegisterDeviceId）
    /// </summary>
    [DependsOn(typeof(TORNEVELCoreModule))]
    public class MobilePushModule : AbpModule
    {
        public override void PreInitialize()
        {
            // Adding the notifier to Notifiers makes ABP hand published notifications to it
            // alongside any other notifiers.
            Configuration.Notifications.Notifiers.Add<MobilePushRealTimeNotifier>();
        }

        public override void Initialize()
        {
            // Transient lifetime, so each resolve creates a new notifier.
            IocManager.Register<MobilePushRealTimeNotifier>(DependencyLifeStyle.Transient);
        }
    }

    /// <summary>
    /// 把每条用户消息交给推送服务，发往该用户的设备
    /// </summary>
    public class MobilePushRealTimeNotifier : IRealTimeNotifier
    {
        private readonly IMobilePushClient _pushClient;
        private readonly IUnitOfWorkManager _unitOfWorkManager;
        /// <summary>
        /// Filled by property injection, not through the constructor.
        /// </summary>
        public UserService userService { get; set; }

        public MobilePushRealTimeNotifier(IMobilePushClient pushClient, IUnitOfWorkManager unitOfWorkManager)
        {
            _pushClient = pushClient;
            _unitOfWorkManager = unitOfWorkManager;
        }

        /// <summary>
        /// False lets ABP use this notifier even when a publisher does not name it as a target.
        /// </summary>
        public bool UseOnlyIfRequestedAsTarget => false;

        public async Task SendNotificationsAsync(UserNotification[] userNotifications)
        {
            foreach (var userNotification in userNotifications)
            {
                List<string> deviceIds;
                // The lookup runs in its own unit of work, so it has one even when ABP calls the
                // notifier outside a request's unit of work.
                using (var uow = _unitOfWorkManager.Begin())
                {
                    deviceIds = userService.GetDriverIds(new List<long> { userNotification.UserId });
                    await uow.CompleteAsync();
                }
                // Data that is not NotifyData becomes null, and the push still goes out with null
                // title and content.
                var data = userNotification.Notification.Data as NotifyData;
                // Null or empty device ids are skipped, so a user without registered ids receives
                // no push.
                foreach (var deviceId in deviceIds.Where(x => !string.IsNullOrEmpty(x)))
                {
                    await _pushClient.PushAsync(deviceId, data?.Title, data?.Content);
                }
            }
        }
    }
}
