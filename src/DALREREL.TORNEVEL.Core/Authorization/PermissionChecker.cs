/*
 * Decides whether a user holds a function permission. The user-based async overload reads a cached
 * map from role id to granted function ids, built once from every granted role permission row,
 * loads the user's role ids, and succeeds if any of those roles grants the name. Otherwise it
 * falls back to the user's personal grants through SysUserStore.HasPermissionAsync. The name-only
 * overloads use the current AbpSession user, and the synchronous overloads block on the async
 * results.
 */
using Abp;
using Abp.Authorization;
using Abp.Dependency;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using Abp.Runtime.Caching;
using Abp.Runtime.Session;
using DALREREL.TORNEVEL.Authorization.Roles;
using DALREREL.TORNEVEL.Authorization.Users;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DALREREL.TORNEVEL.Authorization
{
    /// <summary>
    /// 权限检查：用户通过角色（及个人授权）获得的功能
    /// </summary>
    public class PermissionChecker : IPermissionChecker, ITransientDependency
    {
        public IAbpSession AbpSession { get; set; }
        private readonly ICacheManager _cacheManager;
        private readonly IRepository<RolePermissionSetting, Guid> _rolePermissionRepository;
        private readonly IRepository<SysUserRole, Guid> _userRoleRepository;
        private readonly SysUserStore _userStore;

        public PermissionChecker(ICacheManager cacheManager, IRepository<RolePermissionSetting, Guid> rolePermissionRepository,
            IRepository<SysUserRole, Guid> userRoleRepository, SysUserStore userStore)
        {
            _cacheManager = cacheManager;
            _rolePermissionRepository = rolePermissionRepository;
            _userRoleRepository = userRoleRepository;
            _userStore = userStore;
            // Starts as the null session until property injection replaces it; with no user id,
            // the name-only overloads return false.
            AbpSession = NullAbpSession.Instance;
        }

        public Task<bool> IsGrantedAsync(string permissionName)
        {
            return AbpSession.UserId.HasValue ? IsGrantedAsync(AbpSession.ToUserIdentifier(), permissionName) : Task.FromResult(false);
        }

        public bool IsGranted(string permissionName)
        {
            // Blocks on Result; an exception from the async path surfaces wrapped in an
            // AggregateException.
            return IsGrantedAsync(permissionName).Result;
        }

        [UnitOfWork]
        public virtual async Task<bool> IsGrantedAsync(UserIdentifier user, string permissionName)
        {
            // A null or empty permission name counts as granted, so no lookup is done.
            if (string.IsNullOrEmpty(permissionName))
                return true;
            //全部角色权限缓存（SessionAppService.DeleteCache 清除）
            var rolePermits = (Dictionary<string, List<string>>)_cacheManager.GetCache("PermitCache").Get("PermitCache@ALL", _ =>
                _rolePermissionRepository.GetAll().AsNoTracking().Where(x => x.IsGranted).ToList()
                    .GroupBy(x => x.RoleId).ToDictionary(g => g.Key, g => g.Select(x => x.FuncId).ToList()));
            // Role ids are read fresh on every check; only the role-to-function map is cached.
            var roleIds = await _userRoleRepository.GetAll().AsNoTracking().Where(x => x.UserId == user.UserId).Select(x => x.RoleId).ToListAsync();
            // Example: the user has roles A and B, and the cache holds {A: [x], B: [y]}; asking
            // for y matches through B and returns true. A role with no granted rows has no cache
            // key and is skipped.
            if (roleIds.Any(r => rolePermits.TryGetValue(r, out var funcs) && funcs.Contains(permissionName)))
                return true;
            // Reached only when no role grants the permission; a personal grant, checked with
            // IsGranted true, decides the result.
            return await _userStore.HasPermissionAsync(user.UserId, new PermissionGrantInfo(permissionName, true));
        }

        public bool IsGranted(UserIdentifier user, string permissionName)
        {
            return IsGrantedAsync(user, permissionName).Result;
        }
    }
}
