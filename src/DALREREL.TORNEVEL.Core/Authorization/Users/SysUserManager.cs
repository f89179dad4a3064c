/*
 * Manages users through SysUserStore and four repositories: it creates, updates, deletes and finds
 * users, and it answers access questions. These are a user's granted functions, an organization's
 * sub-admins, a department's leaders and a user's roles. CreateAsync replaces the clear password
 * with a PasswordOperator hash before storing, then saves the unit of work at once. UpdateAsync
 * and DeleteAsync do not save themselves. The repository queries that return data use
 * AsNoTracking, so their results are not tracked by the context. PasswordOperator keeps one shared
 * Identity PasswordHasher for hashing and verification.
 */
using Abp.Dependency;
using Abp.Domain.Repositories;
using Abp.Domain.Services;
using Abp.Domain.Uow;
using DALREREL.TORNEVEL.Authorization.Roles;
using DALREREL.TORNEVEL.Departments;
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Options;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DALREREL.TORNEVEL.Authorization.Users
{
    /// <summary>
    /// 用户管理
    /// </summary>
    public class SysUserManager : DomainService
    {
        private readonly SysUserStore _userStore;
        private readonly IRepository<SysUserRole, Guid> _userRoleRepository;
        private readonly IRepository<RolePermissionSetting, Guid> _rolePermissionRepository;
        private readonly IRepository<UserOrganizationUnit, Guid> _userOrgRepository;
        private readonly IRepository<UserDepartment, Guid> _userDeptRepository;

        public SysUserManager(SysUserStore userStore,
            IRepository<SysUserRole, Guid> userRoleRepository,
            IRepository<RolePermissionSetting, Guid> rolePermissionRepository,
            IRepository<UserOrganizationUnit, Guid> userOrgRepository,
            IRepository<UserDepartment, Guid> userDeptRepository)
        {
            _userStore = userStore;
            _userRoleRepository = userRoleRepository;
            _rolePermissionRepository = rolePermissionRepository;
            _userOrgRepository = userOrgRepository;
            _userDeptRepository = userDeptRepository;
        }

        /// <summary>
        /// 新增用户（密码以明文传入，保存哈希）
        /// </summary>
        public virtual async Task<SysUser> CreateAsync(SysUser user)
        {
            // Callers must pass the clear password; the same instance is returned, now carrying
            // the hash instead of the plain text.
            user.LoginPassword = PasswordOperator.HashPassword(user.LoginPassword);
            await _userStore.CreateSync(user);
            // Flushes right away, so the inserted row and any generated values exist before the
            // method returns.
            await CurrentUnitOfWork.SaveChangesAsync();
            return user;
        }

        public virtual async Task<SysUser> UpdateAsync(SysUser user)
        {
            await _userStore.UpdateAsync(user);
            return user;
        }

        public virtual async Task<bool> DeleteAsync(SysUser user)
        {
            await _userStore.DeleteAsync(user);
            return true;
        }

        public virtual Task<SysUser> FindByIdAsync(long userId)
        {
            return _userStore.FindByUserIdAsync(userId);
        }

        /// <summary>
        /// 用户通过角色获得的功能
        /// </summary>
        public virtual async Task<List<string>> GetUserPermitAsync(long userId)
        {
            // Kept as an unexecuted query, so EF folds it into the permission query below as a
            // subquery instead of loading the role ids first.
            var roleIds = _userRoleRepository.GetAll().Where(x => x.UserId == userId).Select(x => x.RoleId);
            var permits = await _rolePermissionRepository.GetAll().AsNoTracking()
                .Where(x => roleIds.Contains(x.RoleId) && x.IsGranted).Select(x => x.FuncId).Distinct().ToListAsync();
            var userPermits = await _userStore.GetPermissionsAsync(userId);
            // Union merges the role grants with the user's own granted entries and drops
            // duplicates. For example, roles grant {F1,F2} and the user has F2 and F3 granted,
            // giving {F1,F2,F3}. A direct entry with IsGranted false is only filtered out; it does
            // not take away a role grant.
            return permits.Union(userPermits.Where(x => x.IsGranted).Select(x => x.FuncId)).ToList();
        }

        /// <summary>
        /// 机构的子管理员（拥有子管理员角色的用户）
        /// </summary>
        public virtual IList<long> GetSubAdmin(Guid orgId)
        {
            // Users linked to the organization, kept as a query and used as a subquery below.
            var orgUsers = _userOrgRepository.GetAll().Where(x => x.OrgId == orgId).Select(x => x.UserId);
            // Keeps user-role links whose role has IsSubAdmin set. Distinct stops a user with two
            // sub-admin roles from appearing twice.
            return _userRoleRepository.GetAll().AsNoTracking()
                .Where(x => orgUsers.Contains(x.UserId) && x.Role.IsSubAdmin)
                .Select(x => x.UserId).Distinct().ToList();
        }

        /// <summary>
        /// 部门负责人
        /// </summary>
        public virtual long[] GetLeaderByDeptId(Guid deptId)
        {
            // A user marked as leader more than once in the department is returned once; the array
            // is empty when nobody is leader.
            return _userDeptRepository.GetAll().AsNoTracking()
                .Where(x => x.DepartmentId == deptId && x.IsLeader).Select(x => x.UserId).Distinct().ToArray();
        }

        public virtual List<SysRole> GetRolesByUserId(long userId)
        {
            // Projects through the Role navigation of the user's link rows, so roles without a
            // link row for this user never appear.
            return _userRoleRepository.GetAll().AsNoTracking().Where(x => x.UserId == userId).Select(x => x.Role).ToList();
        }
    }

    /// <summary>
    /// 密码哈希（与种子数据相同的 ASP.NET Identity 格式）
    /// </summary>
    public static class PasswordOperator
    {
        /// <summary>
        /// One shared hasher with default PasswordHasherOptions; both methods below pass null as
        /// the user.
        /// </summary>
        private static readonly PasswordHasher<SysUser> Hasher = new PasswordHasher<SysUser>(new OptionsWrapper<PasswordHasherOptions>(new PasswordHasherOptions()));

        public static string HashPassword(string password)
        {
            return Hasher.HashPassword(null, password);
        }

        public static bool VerifyHashedPassword(string hashedPassword, string password)
        {
            // An empty stored hash or a null input counts as a failed check and never reaches the
            // hasher.
            if (string.IsNullOrEmpty(hashedPassword) || password == null)
                return false;
            // Success and SuccessRehashNeeded both count as a match; only Failed returns false.
            return Hasher.VerifyHashedPassword(null, hashedPassword, password) != PasswordVerificationResult.Failed;
        }
    }
}
