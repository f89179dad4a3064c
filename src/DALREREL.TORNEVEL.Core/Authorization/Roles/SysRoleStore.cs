/*
 * Stores SysRole entities and each role's RolePermissionSetting rows through ABP repositories.
 * Create and update write the role and then flush through the ambient unit of work, if there is
 * one. Lookups by code or name can be narrowed to one organisation. The permission methods add,
 * read and delete setting rows matched on RoleId, FuncId and IsGranted. They never call
 * SaveChanges, so their writes persist only when the surrounding unit of work saves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Abp;
using Abp.Dependency;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using Castle.Core.Logging;


namespace DALREREL.TORNEVEL.Authorization.Roles
{
    /// <summary>
    /// 角色存储服务
    /// </summary>
    public class SysRoleStore : ITransientDependency
    {
        #region 构造函数依赖项

        /// <summary>
        /// 日志客户端
        /// </summary>
        private readonly ILogger _Logger;
        /// <summary>
        /// 角色存储
        /// </summary>
        private readonly IRepository<SysRole, string> _roleRepository;
        /// <summary>
        /// 工作单元
        /// </summary>
        private readonly IUnitOfWorkManager _unitOfWorkManager;
        /// <summary>
        /// 角色权限设置仓储
        /// </summary>
        private readonly IRepository<RolePermissionSetting, Guid> _rolePermissionSettingRepository;
        #endregion
        #region 构造函数
        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="unitOfWorkManager">工作单元</param>
        /// <param name="roleRepository">角色存储</param>
        /// <param name="rolePermissionSettingRepository">角色权限设置仓储</param>
        /// <param name="logger">日志客户端</param>
        public SysRoleStore(IUnitOfWorkManager unitOfWorkManager,
            IRepository<SysRole,string> roleRepository,
            IRepository<RolePermissionSetting,Guid> rolePermissionSettingRepository,  ILogger logger)
        {
            // The class is an ITransientDependency, so the container builds a new store, with
            // these injected services, each time one is resolved.
            _unitOfWorkManager = unitOfWorkManager;
            _roleRepository = roleRepository;
            _rolePermissionSettingRepository = rolePermissionSettingRepository;
            _Logger = logger;
        }
        #endregion
        /// <summary>
        /// 保存修改
        /// </summary>
        /// <param name="cancellationToken">取消标记</param>
        protected Task SaveChanges(CancellationToken cancellationToken)
        {
            // With no ambient unit of work this returns an already completed task and nothing is
            // flushed. With one, SaveChangesAsync writes pending changes without completing the
            // unit of work.
            return _unitOfWorkManager.Current == null ? Task.CompletedTask : _unitOfWorkManager.Current.SaveChangesAsync();
        }

        /// <summary>
        /// 创建新的角色并保存到数据库
        /// </summary>
        /// <param name="role">角色</param>
        /// <param name="cancellationToken">取消标记</param>
        public virtual async Task<bool> CreateAsync(SysRole role, CancellationToken cancellationToken = new CancellationToken())
        {
            // Checked before any repository call, so a cancelled call leaves nothing inserted.
            cancellationToken.ThrowIfCancellationRequested();
            // Check.NotNull throws ArgumentNullException for a null role.
            Abp.Check.NotNull(role, nameof(role));
            await _roleRepository.InsertAsync(role);
            // Flushing here makes database errors on the insert surface inside this call when a
            // unit of work is active.
            await this.SaveChanges(cancellationToken);
            // The result is always true when no exception escapes, so callers cannot get false
            // from this method.
            return true;
        }

        /// <summary>
        /// 更新某个角色到数据库
        /// </summary>
        /// <param name="role">角色</param>
        /// <param name="cancellationToken">取消标记</param>
        public virtual async Task<bool> UpdateAsync(SysRole role, CancellationToken cancellationToken = new CancellationToken())
        {
            cancellationToken.ThrowIfCancellationRequested();
            Abp.Check.NotNull(role, nameof(role));
            await _roleRepository.UpdateAsync(role);
            try
            {
                // A concurrency conflict raised while flushing is logged as a warning and reported
                // as false instead of being thrown.
                await this.SaveChanges(cancellationToken);
            }
            catch (AbpDbConcurrencyException ex)
            {
                this._Logger.Warn(ex.ToString(),ex);
                return false;
            }
            await this.SaveChanges(cancellationToken);
            // True means the flushes finished without a concurrency conflict.
            return true;
        }

        /// <summary>
        /// 按角色标识/组织标识查询角色。
        /// </summary>
        /// <param name="roleCode">编码</param>
        /// <param name="orgId">组织Id</param>
        public virtual async Task<SysRole> FindByCodeAsync(string roleCode, Guid? orgId = null)
        {
            // With orgId, both the code and the organisation must match. Without it, a role with
            // that code in any organisation matches; if several exist, FirstOrDefault returns one
            // of them, and null if none.
            if (orgId != null)
            {
                return await _roleRepository.FirstOrDefaultAsync(role => role.RoleCode == roleCode && role.OrgId == orgId.Value);
            }
            else
            {
                return await _roleRepository.FirstOrDefaultAsync(role => role.RoleCode == roleCode);
            }
        }
        /// <summary>
        ///按名称查找角色
        /// </summary>
        /// <param name="name">名称</param>
        /// <param name="orgId">组织Id</param>
        public virtual async Task<SysRole> FindByNameAsync(string name, Guid? orgId =null)
        {
            // Same rule as the code lookup: passing an org narrows by OrgId, otherwise the first
            // role with that name in any organisation is returned, or null.
            if (orgId != null)
            {
                return await _roleRepository.FirstOrDefaultAsync(role => role.RoleName == name && role.OrgId == orgId.Value);
            }
            else
            {
                return await _roleRepository.FirstOrDefaultAsync(role => role.RoleName == name);
            }
        }

        /// <summary>
        /// 按Id查找角色
        /// </summary>
        /// <param name="roleId">角色Id</param>
        public virtual async Task<SysRole> FindByIdAsync(string roleId)
        {
            // Logs the repository instance's hash code at debug level, so the log shows which
            // repository instance served the lookup.
            this._Logger.Debug("SysRoleStore 中的_roleRepository：" + _roleRepository.GetHashCode());
            // Returns null when no role has that Id.
            return await _roleRepository.FirstOrDefaultAsync(role => role.Id == roleId);
        }

        /// <summary>
        /// 添加角色权限
        /// </summary>
        /// <param name="role">角色</param>
        /// <param name="permissionGrant">授权权限</param>
        public virtual async Task AddPermissionAsync(SysRole role, PermissionGrantInfo permissionGrant)
        {
            // Duplicates are judged on the FuncId and IsGranted pair. With an existing row (F1,
            // true), adding (F1, true) inserts nothing, but adding (F1, false) inserts a second
            // row for F1.
            if (await HasPermissionAsync(role.Id,permissionGrant))
            {
                return;
            }
            // Only RoleId, FuncId and IsGranted are set here, taken from role.Id, so role must be
            // non-null.
            var newEntity = new RolePermissionSetting()
            {
                RoleId = role.Id,
                FuncId = permissionGrant.FuncId,
                IsGranted =  permissionGrant.IsGranted
            };
            // Queued through the repository without a save; it persists with the surrounding unit
            // of work.
            await this._rolePermissionSettingRepository.InsertAsync(newEntity);
        }

        /// <summary>
        /// 移除角色权限
        /// </summary>
        /// <param name="role">角色</param>
        /// <param name="permissionGrant">授权权限</param>
        public virtual async Task RemovePermissionAsync(SysRole role, PermissionGrantInfo permissionGrant)
        {
            // All three fields must match. A row for the same FuncId with the opposite IsGranted
            // is kept.
            await this._rolePermissionSettingRepository.DeleteAsync(permissionSetting =>
                permissionSetting.RoleId == role.Id && permissionSetting.FuncId == permissionGrant.FuncId && permissionSetting.IsGranted == permissionGrant.IsGranted);
        }

        /// <summary>
        /// 获取权限
        /// </summary>
        /// <param name="role">角色</param>
        public virtual Task<IList<PermissionGrantInfo>> GetPermissionsAsync(SysRole role)
        {
            // Uses only role.Id, so this gives the same result as the string overload.
            return this.GetPermissionsAsync(role.Id);
        }
        /// <summary>
        /// 获取权限
        /// </summary>
        /// <param name="roleId">角色Id</param>
        public async Task<IList<PermissionGrantInfo>> GetPermissionsAsync(string roleId)
        {
            // Loads every setting row for the role and maps each to a FuncId/IsGranted pair.
            // Returns an empty list when the role has none.
            var permissions = await this._rolePermissionSettingRepository.GetAllListAsync(p=>p.RoleId==roleId);
            return permissions.Select(p => new PermissionGrantInfo(p.FuncId, p.IsGranted)).ToList();
        }

        /// <summary>
        /// 判断是否存在角色权限
        /// </summary>
        /// <param name="roleId">角色Id</param>
        /// <param name="permissionGrant">授权权限</param>
        public virtual async Task<bool> HasPermissionAsync(string roleId, PermissionGrantInfo permissionGrant)
        {
            // True only when a row matches the role, FuncId and IsGranted together.
            return await this._rolePermissionSettingRepository.FirstOrDefaultAsync(p => p.RoleId == roleId
                                                 && p.FuncId == permissionGrant.FuncId && p.IsGranted == permissionGrant.IsGranted) != null;
        }

        /// <summary>
        /// 清空角色权限
        /// </summary>
        /// <param name="role">角色</param>
        public virtual async Task RemoveAllPermissionSettingsAsync(SysRole role)
        {
            // Deletes every setting row for the role. When there are none, nothing changes.
            await this._rolePermissionSettingRepository.DeleteAsync(s => s.RoleId == role.Id);
        }
    }
}
