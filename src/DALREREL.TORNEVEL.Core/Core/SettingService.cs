/*
 * Reads and writes named settings at three scopes, all backed by one repository and three typed
 * caches. The scopes are application (no OrgId and no UserId), organization and user. The
 * application dictionary is loaded once into its cache. Organization and user dictionaries start
 * from the application settings marked Inheritable 1 or 2 respectively, and the scope's own rows
 * then override them by name. The public getters fall back to application settings and return ""
 * when nothing is found. Writes upsert by (Name, OrgId, UserId), encrypt two password-related
 * names, and clear the matching cache entries.
 */
using Abp.Dependency;
using Abp.Domain.Repositories;
using Abp.Domain.Services;
using Abp.Runtime.Caching;
using Abp.Runtime.Session;
using Microsoft.EntityFrameworkCore;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System;
using DALREREL.TORNEVEL.Configuration;
using DALREREL.TORNEVEL.Core.Application;
using DALREREL.TORNEVEL.Core.Extension;

namespace DALREREL.TORNEVEL.Core;

public class SettingService : IDomainService, ITransientDependency
{
    public IAbpSession AbpSession { get; set; }
    public UserService userService { set; get; }
    private readonly IRepository<DALREREL.TORNEVEL.Configuration.Setting, System.Guid> _settingRepository;
    /// <summary>
    /// The application cache uses one fixed key, the organization cache is keyed by org Guid, and
    /// the user cache by "UserSetting@" plus the user id.
    /// </summary>
    private readonly ITypedCache<string, Dictionary<string, DALREREL.TORNEVEL.Configuration.Setting>> _applicationSettingCache;
    private readonly ITypedCache<Guid, Dictionary<string, DALREREL.TORNEVEL.Configuration.Setting>> _organizationSettingCache;
    private readonly ITypedCache<string, Dictionary<string, DALREREL.TORNEVEL.Configuration.Setting>> _userSettingCache;

    /// <summary>
    /// Initializes a new instance of the <see cref="SettingService"/> class.
    /// </summary>
    /// <param name="settingRepository">The setting repository.</param>
    public SettingService(IRepository<DALREREL.TORNEVEL.Configuration.Setting, Guid> settingRepository, ICacheManager cacheManager)
    {
        _settingRepository = settingRepository;
        _applicationSettingCache = cacheManager.GetApplicationSettingsCache();
        _organizationSettingCache = cacheManager.GetOrganizationSettingsCache();
        _userSettingCache = cacheManager.GetUserSettingsCache();
    }

    /// <summary>
    /// 新增
    /// </summary>
    /// <param name="setting"></param>
    public async Task<DALREREL.TORNEVEL.Configuration.Setting> Create(DALREREL.TORNEVEL.Configuration.Setting setting)
    {
        // Inserts the entity as given; unlike the Change methods, it applies no SetCryptoData step
        // and clears no cache.
        return await _settingRepository.InsertAsync(setting);
    }

    #region 从系统库中读取参数

    /// <summary>
    /// 应用程序参数
    /// </summary>
    /// <param name="name"></param>
    public string GetSettingValueForApplication(string name)
    {
        // Blocks on the cached dictionary. TryGetValue leaves setting null when the name is
        // absent, and both that case and a null Value return "".
        GetApplicationSettingsAsync().Result.TryGetValue(name, out var setting);
        if (setting == null)
        {
            return "";
        }
        if (setting.Value == null)
        {
            return "";
        }
        return setting.Value;
    }

    /// <summary>
    /// 通过机构
    /// </summary>
    /// <param name="name"></param>
    /// <param name="orgId"></param>
    public string GetSettingValueForOrgization(string name, Guid orgId)
    {
        // The organization dictionary already holds Inheritable == 1 application settings, so the
        // fallback below only finds other application names. For example, a name stored only at
        // application scope with Inheritable 0 is missing here and found on the next lookup.
        GetOrgizationSettingsAsync(orgId).Result.TryGetValue(name, out var setting);
        if (setting == null)
        {
            GetApplicationSettingsAsync().Result.TryGetValue(name, out setting);
        }

        if (setting == null)
        {
            return "";
        }
        if (setting.Value == null)
        {
            return "";
        }
        return setting.Value;
    }

    /// <summary>
    /// 通过用户
    /// </summary>
    /// <param name="name"></param>
    /// <param name="userId"></param>
    public string GetSettingValueForUser(string name, long userId)
    {
        // The same as the organization lookup, except the user dictionary already holds the
        // Inheritable == 2 application settings.
        GetUserSettingsAsync(userId).Result.TryGetValue(name, out var setting);
        if (setting == null)
        {
            GetApplicationSettingsAsync().Result.TryGetValue(name, out setting);
        }

        if (setting == null)
        {
            return "";
        }
        if (setting.Value == null)
        {
            return "";
        }
        return setting.Value;
    }

    /// <summary>
    /// 获取所有的应用程序设置参数
    /// </summary>
    public List<DALREREL.TORNEVEL.Configuration.Setting> GetAllSettingForApplication()
    {
        // Returns application-scope settings only, with the password-related values already
        // decrypted by LoadApplicationSettings.
        return GetApplicationSettingsAsync().Result.Values.ToList();
    }
    #endregion

    #region 缓存
    /// <summary>
    /// 获得应用程序级别的设置
    /// </summary>
    private async Task<Dictionary<string, DALREREL.TORNEVEL.Configuration.Setting>> GetApplicationSettingsAsync()
    {
        // On a cache miss, LoadApplicationSettings builds the dictionary under this fixed key.
        // ChangeSettingForApplication removes the same key.
        return await _applicationSettingCache.GetAsync("AbpApplicationSettingsCache", LoadApplicationSettings);
    }

    /// <summary>
    /// 获得机构级别的设置
    /// </summary>
    /// <param name="orgId"></param>
    private async Task<Dictionary<string, DALREREL.TORNEVEL.Configuration.Setting>> GetOrgizationSettingsAsync(Guid orgId)
    {
        // Application entries go in first and the organization's own rows overwrite them by name.
        // For example, application "A"="1" with Inheritable 1 and organization row "A"="2" give
        // dict["A"].Value == "2".
        return await _organizationSettingCache.GetAsync(orgId, () =>
        {
            var dicts = new Dictionary<string, DALREREL.TORNEVEL.Configuration.Setting>();
            // Only Inheritable == 1 entries are copied. Their values were already decrypted when
            // the application dictionary was loaded, so they are not decrypted again.
            var applicationSettingsList = GetApplicationSettingsAsync().Result.Values.ToList().Where(x => x.Inheritable == 1).ToList();
            foreach (var item in applicationSettingsList)
            {
                //已解密
                dicts[item.Name] = item;
            }
            // AsNoTracking means assigning the decrypted Value below does not mark the entity
            // modified in the context.
            var setlist = _settingRepository.GetAll().AsNoTracking().Where(x => x.OrgId == orgId).ToList();
            foreach (var item in setlist)
            {
                //解密
                item.Value = GetCryptoData(item.Name, item.Value);
                dicts[item.Name] = item;
            }
            return Task.FromResult(dicts);
        });
    }

    /// <summary>
    /// 获得用户级别的设置
    /// </summary>
    /// <param name="userId"></param>
    private async Task<Dictionary<string, DALREREL.TORNEVEL.Configuration.Setting>> GetUserSettingsAsync(long userId)
    {
        // For example, userId 42 gives "UserSetting@42". This must match the key built in both
        // ChangeSettingForUser overloads, or invalidation misses the entry.
        var __cache_key = "UserSetting@" + userId;
        return await _userSettingCache.GetAsync(__cache_key, () =>
        {
            var dicts = new Dictionary<string, DALREREL.TORNEVEL.Configuration.Setting>();
            var applicationSettingsList = GetApplicationSettingsAsync().Result.Values.ToList().Where(x => x.Inheritable == 2).ToList();
            foreach (var item in applicationSettingsList)
            {
                //已解密
                dicts[item.Name] = item;
            }
            var setlist = _settingRepository.GetAll().AsNoTracking().Where(x => x.UserId == userId).ToList();
            foreach (var item in setlist)
            {
                //解密
                item.Value = GetCryptoData(item.Name, item.Value);
                dicts[item.Name] = item;
            }
            return Task.FromResult(dicts);
        });
    }

    #endregion 缓存

    #region  单个用户

    /// <summary>
    /// 所有用户设置参数项
    /// </summary>
    /// <param name="userId"></param>
    public List<DALREREL.TORNEVEL.Configuration.Setting> GetAllSettingForUser(long userId)
    {
        // Reads the database directly, not the cache. Values are not decrypted and not merged, so
        // a name defined both for the user and at application scope appears twice.
        var setlist = _settingRepository.GetAll().AsNoTracking().Where(x => x.UserId == userId || (x.OrgId == null && x.UserId == null)).ToList();
        return setlist;
    }

    #endregion 单个用户

    #region 系统管理界面

    /// <summary>
    /// 单个机构设置参数
    /// </summary>
    /// <param name="orgId"></param>
    public List<DALREREL.TORNEVEL.Configuration.Setting> GetAllSettingForOrgization(Guid orgId)
    {
        // Returns the merged organization dictionary: inherited application values plus the
        // organization's own rows, decrypted.
        return GetOrgizationSettingsAsync(orgId).Result.Values.ToList();
    }

    /// <summary>
    /// All three caches are cleared, because the organization and user dictionaries embed copies of
    /// application settings.
    /// </summary>
    public bool ChangeSettingForApplication(IList<DALREREL.TORNEVEL.Configuration.Setting> list)
    {
        var result = ChangeSetting(list, null, null);
        _applicationSettingCache.Remove("AbpApplicationSettingsCache");
        _organizationSettingCache.Clear();
        _userSettingCache.Clear();
        return result;
    }

    public DALREREL.TORNEVEL.Configuration.Setting ChangeSettingForApplication(string name, string value)
    {
        var result = ChangeSettingByName(name, value, null, null);
        _applicationSettingCache.Remove("AbpApplicationSettingsCache");
        _organizationSettingCache.Clear();
        _userSettingCache.Clear();
        return result;
    }

    public bool ChangeSettingForOrgization(IList<DALREREL.TORNEVEL.Configuration.Setting> list, Guid orgId)
    {
        // Only this organization's cache entry is dropped; the application and user caches keep
        // their contents.
        _organizationSettingCache.RemoveAsync(orgId);
        return ChangeSetting(list, orgId, null);
    }

    public DALREREL.TORNEVEL.Configuration.Setting ChangeSettingForOrgization(string name, string value, Guid orgId)
    {
        _organizationSettingCache.RemoveAsync(orgId);
        return ChangeSettingByName(name, value, orgId, null);
    }

    public bool ChangeSettingForUser(IList<DALREREL.TORNEVEL.Configuration.Setting> list, long userId)
    {
        var __cache_key = "UserSetting@" + userId;
        // Only this user's cache entry is dropped; the organization and application caches are
        // untouched.
        _userSettingCache.RemoveAsync(__cache_key);
        return ChangeSetting(list, null, userId);
    }

    /// <summary>
    /// 根据提交人Id和值修改参数
    /// </summary>
    /// <param name="name"></param>
    /// <param name="value"></param>
    /// <param name="userId"></param>
    public DALREREL.TORNEVEL.Configuration.Setting ChangeSettingForUser(string name, string value, long userId)
    {
        var __cache_key = "UserSetting@" + userId;
        _userSettingCache.RemoveAsync(__cache_key);
        return ChangeSettingByName(name, value, null, userId);
    }
    #endregion 系统管理界面

    #region 内部方法
    /// <summary>
    /// One query loads the existing rows for all submitted names at exactly this scope. A null
    /// orgId or userId matches rows whose column is null, so (null, null) selects application rows.
    /// The method returns false if anything throws, and true otherwise.
    /// </summary>
    private bool ChangeSetting(IList<DALREREL.TORNEVEL.Configuration.Setting> list, Guid? orgId, long? userId)
    {
        try
        {
            //配置name列表
            var settingNames = list.Select(x => x.Name).ToList();
            var settinglist = _settingRepository.GetAll().AsNoTracking()
                .Where(x => settingNames.Contains(x.Name) && x.OrgId == orgId && x.UserId == userId).ToList();

            foreach (var item in list)
            {
                // Matching is by name within the rows loaded before the loop, so it sees only rows
                // that existed before this call.
                var setting = settinglist.FirstOrDefault(x => x.Name == item.Name);
                if (setting == null)
                {
                    // New rows get Inheritable 0, which matches neither the organization filter
                    // (1) nor the user filter (2), so they are not inherited by other scopes.
                    setting = new DALREREL.TORNEVEL.Configuration.Setting()
                    {
                        Name = item.Name,
                        Value = SetCryptoData(item.Name, item.Value),
                        Inheritable = 0,
                        OrgId = orgId,
                        UserId = userId
                    };
                    _settingRepository.Insert(setting);
                }
                else
                {
                    // The row came from an AsNoTracking query, so Update attaches it and marks it
                    // modified. Without that call the new value would not be written.
                    setting.Value = SetCryptoData(item.Name, item.Value);
                    _settingRepository.Update(setting);
                }
            }

            return true;

        }
        catch (Exception)
        {
            return false;
        }

    }

    /// <summary>
    /// 加密
    /// </summary>
    /// <param name="name"></param>
    /// <param name="value"></param>
    private string SetCryptoData(string name, string value)
    {
        // Only these two names are encrypted; any other value is stored as passed.
        if (name == "Sys.DefaultPassword" || name == "Sys.ResetPassword")
        {
            value = Crypto.AESEncrypt(value, "<SETTING_ENCRYPTION_KEY>");
        }
        return value;
    }

    /// <summary>
    /// 解密
    /// </summary>
    /// <param name="name"></param>
    /// <param name="value"></param>
    private string GetCryptoData(string name, string value)
    {
        // This list of names must match the one in SetCryptoData, or readers would get stored
        // ciphertext, or try to decrypt plain values.
        if (name == "Sys.DefaultPassword" || name == "Sys.ResetPassword")
        {
            value = Crypto.AESDecrypt(value, "<SETTING_ENCRYPTION_KEY>");
        }
        return value;
    }

    /// <summary>
    /// 根据机构Id、用户Id和值修改参数
    /// </summary>
    /// <param name="name"></param>
    /// <param name="value"></param>
    /// <param name="orgId"></param>
    /// <param name="userId"></param>
    public DALREREL.TORNEVEL.Configuration.Setting ChangeSettingByName(string name, string value, Guid? orgId, long? userId)
    {
        // This single-name upsert clears no cache itself. The Change wrappers do that, so a direct
        // call leaves cached dictionaries stale until they are cleared.
        var setting = _settingRepository.FirstOrDefault(x => x.Name == name && x.OrgId == orgId && x.UserId == userId);
        if (setting == null)
        {
            setting = new DALREREL.TORNEVEL.Configuration.Setting()
            {
                OrgId = orgId,
                UserId = userId,
                Name = name,
                Value = SetCryptoData(name, value),
                Inheritable = 0
            };
            return _settingRepository.Insert(setting);
        }
        else
        {
            setting.Value = SetCryptoData(name, value);
            return _settingRepository.Update(setting);
        }
    }

    #endregion 内部方法
    /// <summary>
    /// Builds the application dictionary from rows with no OrgId and no UserId, decrypting the two
    /// password-related names. If two rows share a name, the one read later overwrites the earlier
    /// one.
    /// </summary>
    private Task<Dictionary<string, DALREREL.TORNEVEL.Configuration.Setting>> LoadApplicationSettings()
    {
        var dicts = new Dictionary<string, DALREREL.TORNEVEL.Configuration.Setting>();
        var setlist = _settingRepository.GetAll().AsNoTracking().Where(x => x.OrgId == null && x.UserId == null).ToList();
        foreach (var item in setlist)
        {
            //解密
            item.Value = GetCryptoData(item.Name, item.Value);
            dicts[item.Name] = item;
        }
        return Task.FromResult(dicts);
    }
}
