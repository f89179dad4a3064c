/*
 * Marks the current user's unread copies of one tenant notification as read and, in ValidNotify,
 * can also ask a business-specific checker whether the linked record is still valid. ReadNotify
 * only does the marking. ValidNotify marks the copies first, then maps WorkType to a name through
 * NotifyType.GetTypeEnName. It resolves the INotifiyValidation registered under that name, calls
 * ValidationData and releases the service. Both endpoints use the property-injected userService
 * for the user id.
 */
using Abp.Application.Services;
using Abp.Domain.Repositories;
using DALREREL.TORNEVEL.Core.Application;
using DALREREL.TORNEVEL.Notifications;
using Abp.Dependency;
using Abp.Notifications;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using System;
using System.Linq;
using System.ComponentModel.DataAnnotations;

namespace DALREREL.TORNEVEL.Web.Host.Application
{
    /// <summary>
    /// 提醒消息更改
    /// </summary>
    public class NotifyValidAppService : ApplicationService
    {
        private IRepository<UserNotificationInfo, Guid> _userNRepository;
        /// <summary>
        /// Request shared by both endpoints: NotifiyId picks the notifications, while Id, WorkType,
        /// MsgCode and Param are read only by ValidNotify.
        /// </summary>
        public class ValidNotifyParam
        {
            [Required]
            //业务类型
            public int WorkType;
            //业务主键
            public Guid? Id;
            public Guid NotifiyId;
            public string MsgCode;

            public string Param;
        }

        public NotifyValidAppService(IRepository<UserNotificationInfo, Guid> userNRepository)
        {
            _userNRepository = userNRepository;

        }
        [HttpPost]
        public void ReadNotify(ValidNotifyParam input)
        {
            // Only rows that belong to the current user, match NotifiyId and are still Unread are
            // loaded, so repeat calls find nothing to change.
            var datas = _userNRepository.GetAll().AsNoTracking().Where(x => x.UserId == userService.UserId &&
                        x.TenantNotificationId == input.NotifiyId && x.State == UserNotificationState.Unread).ToList();
            foreach (var data in datas)
            {
                data.State = UserNotificationState.Read;
                // The rows were read untracked, so each changed row is handed to Update on its
                // own.
                _userNRepository.Update(data);
            }
        }
        public IocManager iocManager { get; set; }
        public UserService userService { get; set; }

        /// <summary>
        /// 前端检测个人消息，防止消失
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [HttpPost]
        public bool ValidNotify(ValidNotifyParam input)
        {
            var datas = _userNRepository.GetAll().AsNoTracking().Where(x => x.UserId == userService.UserId &&
                        x.TenantNotificationId == input.NotifiyId && x.State == UserNotificationState.Unread).ToList();
            foreach (var data in datas)
            {
                data.State = UserNotificationState.Read;
                _userNRepository.Update(data);
            }

            // With no business key there is nothing to check, so the call returns true once the
            // notifications are marked read.
            if (!input.Id.HasValue)
            {
                return true;
            }
            else
            {
                var type = NotifyType.GetTypeEnName(input.WorkType);
                // A work type with no name returns false before anything is resolved from the
                // container.
                if (string.IsNullOrEmpty(type))
                    return false;
                var service = iocManager.IocContainer.Resolve<INotifiyValidation>(type);
                var flag = service.ValidationData(input.Id.Value, input.MsgCode, input.Param);
                // The checker comes from the container, so it is released once its result is
                // taken.
                iocManager.Release(service);
                return flag;
            }
        }
    }
}
