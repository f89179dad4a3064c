/*
 * Named accessors for three setting caches, each holding a dictionary of Setting by name.
 * Application-level and user-level caches take string keys; the organization cache is keyed by
 * organization id. Getting them through these methods keeps cache names and key types the same for
 * every reader and writer.
 */
using Abp.Runtime.Caching;
using DALREREL.TORNEVEL.Configuration;
using System;
using System.Collections.Generic;

namespace DALREREL.TORNEVEL.Core.Extension
{
    /// <summary>
    /// 参数设置的缓存
    /// </summary>
    public static class SettingCacheExtensions
    {
        public static ITypedCache<string, Dictionary<string, Setting>> GetApplicationSettingsCache(this ICacheManager cacheManager)
        {
            return cacheManager.GetCache<string, Dictionary<string, Setting>>("ApplicationSetting");
        }

        public static ITypedCache<Guid, Dictionary<string, Setting>> GetOrganizationSettingsCache(this ICacheManager cacheManager)
        {
            return cacheManager.GetCache<Guid, Dictionary<string, Setting>>("OrganizationSetting");
        }

        public static ITypedCache<string, Dictionary<string, Setting>> GetUserSettingsCache(this ICacheManager cacheManager)
        {
            return cacheManager.GetCache<string, Dictionary<string, Setting>>("UserSetting");
        }
    }
}
