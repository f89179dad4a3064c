/*
 * Persists SysUser entities and their per-user UserPermissionSetting rows through ABP
 * repositories, as the IUserPermissionStore<SysUser> implementation. The user create, update,
 * delete and lookup members pass straight to the user repository without flushing, so those writes
 * persist with the caller's unit of work. GetUserNameFromDatabaseAsync instead opens its own unit
 * of work with the ambient transaction suppressed. Permission rows are keyed on UserId, FuncId and
 * IsGranted, with a duplicate check before insert. Reads come both as async lists and as a
 * synchronous no-tracking query.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Abp.Dependency;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using Abp.Linq;
using Abp.Runtime.Session;
using Castle.Core.Logging;
using Microsoft.EntityFrameworkCore;
using DALREREL.TORNEVEL.Authorization.Roles;

namespace DALREREL.TORNEVEL.Authorization.Users
{
    /// <summary>
    /// 用户存储服务
    /// </summary>
    public class SysUserStore : IUserPermissionStore<SysUser>, ITransientDependency
    {
        #region 构造函数依赖项

        /// <summary>
        /// 角色仓储
        /// </summary>
        private readonly IRepository<SysRole, string> _roleRepository;

        /// <summary>
        /// 用户角色仓储
        /// </summary>
        private readonly IRepository<SysUserRole, Guid> _userRoleRepository;

        /// <summary>
        /// 异步查询器
        /// </summary>
        private readonly IAsyncQueryableExecuter _asyncQueryableExecuter;

        /// <summary>
        /// 工作单元管理器
        /// </summary>
        private readonly IUnitOfWorkManager _unitOfWorkManager;

        /// <summary>
        /// 用户权限仓储
        /// </summary>
        private readonly IRepository<UserPermissionSetting, Guid> _userPermissionSettingRepository;

        /// <summary>
        /// 用户仓储
        /// </summary>
        private readonly IRepository<SysUser, long> _userRepository;
        #endregion
        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="unitOfWorkManager">工作单元管理器</param>
        /// <param name="userRepository">用户仓储</param>
        /// <param name="roleRepository">角色仓储</param>
        /// <param name="asyncQueryableExecuter">异步查询器</param>
        /// <param name="userPermissionSettingRepository">用户权限设置仓储</param>
        /// <param name="userRoleRepository">用户角色仓储</param>
        public SysUserStore(IUnitOfWorkManager unitOfWorkManager,
             IRepository<SysUser, long> userRepository,IRepository<SysRole,string> roleRepository,
            IAsyncQueryableExecuter asyncQueryableExecuter, IRepository<UserPermissionSetting, Guid> userPermissionSettingRepository, IRepository<SysUserRole, Guid> userRoleRepository)
        {
            // The constructor only stores the injected repositories and services. It queries
            // nothing.
            _unitOfWorkManager = unitOfWorkManager;
            _userRepository = userRepository;
            _roleRepository = roleRepository;
            _userRoleRepository = userRoleRepository;
            _asyncQueryableExecuter = asyncQueryableExecuter;
            _userPermissionSettingRepository = userPermissionSettingRepository;
            // Null-object defaults keep the public settable AbpSession and Logger usable even if
            // nothing assigns them later.
            AbpSession = NullAbpSession.Instance;
            Logger = NullLogger.Instance;
        }
        #endregion
        #region IUserStore核心实现

        /// <summary>
        /// Gets the user's username from the database.
        /// </summary>
        /// <param name="userId">The user's identifier.</param>
        /// <returns>
        /// A <see cref="T:System.Threading.Tasks.Task" /> that represents the result of the asynchronous query, the user's login name.
        /// </returns>
        public async Task<string> GetUserNameFromDatabaseAsync(long userId)
        {
            // Suppress makes the read run outside any ambient transaction, in a unit of work of
            // its own.
            using (var uow = _unitOfWorkManager.Begin(new UnitOfWorkOptions
            {
                Scope = System.Transactions.TransactionScopeOption.Suppress
            }))
            {
                // GetAsync throws when no user has this Id, unlike the FirstOrDefault lookups
                // below, which return null.
                var user = await this._userRepository.GetAsync(userId);
                // Completing before the using block ends marks this inner unit of work as
                // successful before it is disposed.
                await uow.CompleteAsync();
                // Only the LoginName of the loaded entity is returned.
                return user.LoginName;
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="T:Abp.Runtime.Session.IAbpSession" /> for the store.
        /// </summary>
        public IAbpSession AbpSession { get; set; }

        /// <summary>
        /// The logging service.
        /// </summary>
        public ILogger Logger { get; set; }

        /// <summary>
        /// 获取用户集合
        /// </summary>
        public virtual IQueryable<SysUser> Users
        {
            get
            {
                // Returns a deferred query over all users. Nothing runs until the caller
                // enumerates it, and callers can add filters first.
                return _userRepository.GetAll();
            }
        }
        /// <summary>
        /// 创建指定用户
        /// </summary>
        /// <param name="user">用户</param>
        public virtual async Task<SysUser> CreateSync(SysUser user)
        {
            // Returns the entity the repository inserted. There is no save here, so the row is
            // written when the unit of work saves.
            return await _userRepository.InsertAsync(user);
        }

        /// <summary>
        /// 更新指定用户
        /// </summary>
        /// <param name="user">用户</param>
        public virtual async Task UpdateAsync(SysUser user)
        {
            // No flush here. The change persists with the caller's unit of work.
            await _userRepository.UpdateAsync(user);
        }
        /// <summary>
        /// 删除指定用户
        /// </summary>
        /// <param name="user">用户</param>
        public virtual async Task DeleteAsync(SysUser user)
        {
            // Deletion goes through the repository, which also waits for the unit of work to save.
            await _userRepository.DeleteAsync(user);
        }

        /// <summary>
        /// 按Id获取用户
        /// </summary>
        /// <param name="userId">用户id</param>
        public virtual async Task<SysUser> FindByUserIdAsync(long userId)
        {
            // Returns null when the Id is not found.
            return await _userRepository.FirstOrDefaultAsync(user => user.Id == userId);
        }

        /// <summary>
        /// 按用户名或EMail获取用户
        /// </summary>
        /// <param name="userNameOrEmailAddress">用户名或EMail</param>
        public virtual async Task<SysUser> FindByNameOrEmailAsync(string userNameOrEmailAddress)
        {
            // A single string is compared against both LoginName and EmailAddress. If it matches
            // one user's login and another user's email, only the first row found is returned.
            return await _userRepository.FirstOrDefaultAsync(user => user.LoginName == userNameOrEmailAddress || user.EmailAddress == userNameOrEmailAddress);
        }
        #endregion
        #region 用户权限
        /// <summary>
        /// 添加用户权限
        /// </summary>
        /// <param name="user">用户</param>
        /// <param name="permissionGrant">授权权限</param>
        public virtual async Task AddPermissionAsync(SysUser user, PermissionGrantInfo permissionGrant)
        {
            // As in the role store, a row with the same FuncId but the opposite IsGranted does not
            // count as present, so both rows can exist.
            if (await HasPermissionAsync(user.Id,permissionGrant))
            {
                return;
            }
            // Only UserId, FuncId and IsGranted are filled, taken from user.Id, so user must be
            // non-null.
            var newEntity = new UserPermissionSetting()
            {
                UserId = user.Id,
                FuncId = permissionGrant.FuncId,
                IsGranted = permissionGrant.IsGranted
            };
            // Inserted without a save; it persists with the surrounding unit of work.
            await this._userPermissionSettingRepository.InsertAsync(newEntity);
        }

        /// <summary>
        /// 移除用户权限
        /// </summary>
        /// <param name="user">用户</param>
        /// <param name="permissionGrant">授权权限</param>
        public virtual async Task RemovePermissionAsync(SysUser user, PermissionGrantInfo permissionGrant)
        {
            // Removes only rows matching UserId, FuncId and IsGranted together.
            await this._userPermissionSettingRepository.DeleteAsync(permissionSetting =>
                permissionSetting.UserId == user.Id && permissionSetting.FuncId == permissionGrant.FuncId && permissionSetting.IsGranted == permissionGrant.IsGranted);
        }

        /// <summary>
        /// 获取用户权限
        /// </summary>
        /// <param name="userId">用户id</param>
        public virtual async Task<IList<PermissionGrantInfo>> GetPermissionsAsync(long userId)
        {
            // Empty list when the user has no setting rows.
            var permissions = await this._userPermissionSettingRepository.GetAllListAsync(p => p.UserId == userId);
            return permissions.Select(p=>new PermissionGrantInfo(p.FuncId,p.IsGranted)).ToList();
        }
        /// <summary>
        /// 获取用户权限
        /// </summary>
        /// <param name="userId">用户id</param>
        public IList<PermissionGrantInfo> GetPermissions(long userId)
        {
            // A blocking version of GetPermissionsAsync. AsNoTracking keeps the loaded rows out of
            // the change tracker, and the projection means only FuncId/IsGranted pairs come back.
            return _userPermissionSettingRepository.GetAll().AsNoTracking().Where(p => p.UserId == userId).Select(p => new PermissionGrantInfo(p.FuncId, p.IsGranted)).ToList();
        }
        /// <summary>
        /// 判断用户是否具有指定权限
        /// </summary>
        /// <param name="userId">用户id</param>
        /// <param name="permissionGrant">授权权限</param>
        public virtual async Task<bool> HasPermissionAsync(long userId,PermissionGrantInfo permissionGrant)
        {
            // True only when a row matches all three fields.
            return await this._userPermissionSettingRepository.FirstOrDefaultAsync(p =>
                    p.UserId == userId && p.FuncId == permissionGrant.FuncId &&
                    p.IsGranted == permissionGrant.IsGranted)!=null;
        }

        /// <summary>
        /// 清除用户权限
        /// </summary>
        /// <param name="user">用户</param>
        public virtual async Task RemoveAllPermissionSettingsAsync(SysUser user)
        {
            // Clears every setting row for the user. With none, this is a no-op.
            await this._userPermissionSettingRepository.DeleteAsync(s => s.UserId == user.Id);
        }
        #endregion

    }
}
