/*
 * Exposes application-wide, organization-level and per-user settings as an ABP application
 * service, passing each call straight to the injected SettingService. Organization calls take the
 * org id from userService, and user calls take the user id from AbpSession; both read .Value, so
 * an absent id throws.
 */
using Abp.Application.Services.Dto;
using Abp.Auditing;
using Abp.Authorization;
using System;
using System.Collections.Generic;
using DALREREL.TORNEVEL.Authorization;
using DALREREL.TORNEVEL.Configuration;
using DALREREL.TORNEVEL.Core;
using DALREREL.TORNEVEL.Core.Application;
using Microsoft.AspNetCore.Mvc;

namespace DALREREL.TORNEVEL.Admin.Application.Services
{
    /// <summary>
    /// Every method needs a signed-in caller, and Save also needs the "Admin" permission.
    /// </summary>
    [AbpAuthorize()]
    public class SettingAppService : Abp.Application.Services.ApplicationService
    {
        /// <summary>
        /// Set by property injection, not the constructor; the org methods dereference it without a
        /// check.
        /// </summary>
        public UserService userService { get; set; }

        private readonly SettingService _settingService = null;

        public SettingAppService(SettingService settingService)
        {
            _settingService = settingService;
        }

        [DisableAuditing]
        public IList<Setting> GetSysAllSetting()
        {
            return _settingService.GetAllSettingForApplication();
        }

        [AbpAuthorize("Admin")]
        public bool Save(IList<Setting> settings)
        {
            return _settingService.ChangeSettingForApplication(settings);
        }

        [DisableAuditing]
        public IList<Setting> GetOrgAllSetting()
        {
            return _settingService.GetAllSettingForOrgization(userService.OrgId.Value);
        }

        [HttpPost]
        public bool UpdateOrgSetting(IList<Setting> settings)
        {
            return _settingService.ChangeSettingForOrgization(settings, userService.OrgId.Value);
        }

        /// <summary>
        /// Unlike the other org methods, the caller supplies the org id instead of it coming from
        /// userService.
        /// </summary>
        [DisableAuditing]
        public string GetOrgSettingValue(string name, Guid orgId)
        {
            return _settingService.GetSettingValueForOrgization(name, orgId);

        }

        [DisableAuditing]
        public IList<string> GetUserNotifications()
        {
            var value = _settingService.GetSettingValueForUser("User.Notifications", AbpSession.UserId.Value);
            // The value is stored as one comma-separated string, so "a,b" yields two entries.
            return value.Split(",");
        }

        [HttpPost]
        public Setting SetUserNotifications(EntityDto<string> setValue)
        {
            // setValue.Id holds the whole value to store, in the comma-separated form
            // GetUserNotifications splits.
            var setting = _settingService.ChangeSettingForUser("User.Notifications", setValue.Id, AbpSession.UserId.Value);
            return setting;
        }

        public class SettingDto
        {
            public string Name { get; set; }

            public string Value { get; set; }
        }



    }
}
