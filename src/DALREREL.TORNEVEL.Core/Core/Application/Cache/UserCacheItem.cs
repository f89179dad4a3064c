/*
 * Keeps cached user, organization, customer and user-setting entries in step with the database by
 * evicting them when ABP entity events report a change. UserCacheItem is the value that
 * UserService stores in "LoginUserCache" under the user id. The invalidator removes that key, or
 * the matching id key in "OrgCache" or "CustomerCache", or the "UserSetting@" key, so the next
 * read through UserService's cache factories reloads from the repositories. Eviction is by exact
 * string key, so the key formats here must match the ones the readers build.
 */
using Abp.Dependency;
using Abp.Events.Bus.Entities;
using Abp.Events.Bus.Handlers;
using Abp.Runtime.Caching;
using DALREREL.TORNEVEL.Authorization.Users;
using DALREREL.TORNEVEL.Configuration;
using DALREREL.TORNEVEL.Organizations;
using System;
using System.Collections.Generic;

namespace DALREREL.TORNEVEL.Core.Application.Cache
{
    /// <summary>
    /// Snapshot built once per cache miss from the session and repositories; UserInfo and
    /// CustomerId can be null when no matching row exists.
    /// </summary>
    public class UserCacheItem
    {
        public long UserId { get; set; }
        public Guid OrgId { get; set; }
        public Guid? CustomerId { get; set; }
        public SysUser UserInfo { get; set; }
    }

    public class UserCacheItemInvalidator : IEventHandler<EntityChangedEventData<SysUser>>,
                                            IEventHandler<EntityDeletedEventData<SysUser>>,
                                            IEventHandler<EntityChangedEventData<OrganizationUnit>>,
                                            IEventHandler<EntityDeletedEventData<OrganizationUnit>>,
                                            IEventHandler<EntityChangedEventData<Customer>>,
                                            IEventHandler<EntityChangedEventData<Setting>>,
                                            ITransientDependency
    {
        private readonly ICacheManager _cacheManager;

        public UserService userService { get; set; }

        public UserCacheItemInvalidator(ICacheManager cacheManager)
        {
            _cacheManager = cacheManager;
        }
        public void HandleEvent(EntityChangedEventData<Setting> eventData)
        {
            // Key is the cache name, '@' and the setting's user id, e.g. user 42 gives
            // "UserSetting@42"; only that user's entry is dropped.
            var userKey = "UserSetting" + "@" + eventData.Entity.UserId.ToString();

            if (_cacheManager.GetCache("UserSetting") != null)
                _cacheManager.GetCache("UserSetting").Remove(userKey);
        }
        public void HandleEvent(EntityDeletedEventData<SysUser> eventData)
        {
            UpdateUserCache(eventData.Entity.Id);
        }

        public void HandleEvent(EntityChangedEventData<SysUser> eventData)
        {

            UpdateUserCache(eventData.Entity.Id);

        }

        /// <summary>
        /// Removes only the affected user's entry; long.ToString() gives the same text as
        /// UserService's key built from the nullable session user id, e.g. "42".
        /// </summary>
        private void UpdateUserCache(long Id)
        {
            //key格式：用户Id
            var userKey = Id.ToString();
            if (_cacheManager.GetCache("LoginUserCache") != null)
                _cacheManager.GetCache("LoginUserCache").Remove(userKey);
        }

        public void HandleEvent(EntityDeletedEventData<OrganizationUnit> eventData)
        {
            UpdateOrgInfoCache(eventData.Entity.Id.ToString());
        }

        public void HandleEvent(EntityChangedEventData<OrganizationUnit> eventData)
        {
            UpdateOrgInfoCache(eventData.Entity.Id.ToString());
        }
        private void UpdateOrgInfoCache(string Id)
        {
            if (_cacheManager.GetCache("OrgCache") != null)
            {
                //key格式：组织Id
                var OrgKey = Id.ToString();
                _cacheManager.GetCache("OrgCache").Remove(OrgKey);
            }
        }

        public void HandleEvent(EntityChangedEventData<Customer> eventData)
        {
            if (_cacheManager.GetCache("CustomerCache") != null)
            {
                //key格式：客户Id
                var customerKey = eventData.Entity.Id.ToString();
                _cacheManager.GetCache("CustomerCache").Remove(customerKey);
            }
        }
    }
}
