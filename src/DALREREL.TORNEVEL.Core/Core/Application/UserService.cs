/*
 * Gives domain code the current login's identity, organization, department and customer, plus
 * lookups of related users. Simple ids come straight from the ABP session. The full user record,
 * the organization and the customer come through named caches whose factories query the
 * repositories without change tracking on a miss. UserCacheItemInvalidator evicts those same keys
 * when the entities change. Most members cast or unwrap session values and so expect a logged-in
 * user with an organization.
 */
using Abp.Domain.Repositories;
using Abp.Domain.Services;
using Abp.Linq.Extensions;
using Abp.Runtime.Caching;
using Microsoft.EntityFrameworkCore;
using DALREREL.TORNEVEL.Authorization.Roles;
using DALREREL.TORNEVEL.Authorization.Users;
using DALREREL.TORNEVEL.Core.Application.Cache;
using DALREREL.TORNEVEL.Core.Extension;
using DALREREL.TORNEVEL.Organizations;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DALREREL.TORNEVEL.Core.Application
{
    public partial class UserService : DomainService
    {
        public AbpSessionExtension AbpSession { get; set; }
        private readonly IRepository<SysUser, long> _repoistory;
        private readonly IRepository<UserOrganizationUnit, Guid> _userOrgRepoistory;
        private readonly IRepository<OrganizationUnit, Guid> _orgRepoistory;
        private readonly IRepository<Customer, Guid> _customerRepository;
        private readonly IRepository<CustomerAssociated, Guid> _customerAssociatedRepository;
        /// <summary>
        /// Filled by property injection after construction, so they cannot be used inside the
        /// constructor.
        /// </summary>
        public SysUserManager sysUserManager { get; set; }
        public ICacheManager cacheManager { get; set; }

        public UserService(IRepository<SysUser, long> repoistory, IRepository<UserOrganizationUnit,Guid> userOrgRepoistory, IRepository<OrganizationUnit, Guid> orgRepoistory
            , IRepository<Customer, Guid> customerRepository, IRepository<CustomerAssociated, Guid> customerAssociatedRepository)
        {
            this._repoistory = repoistory;
            this._userOrgRepoistory = userOrgRepoistory;
            this._orgRepoistory = orgRepoistory;
            this._customerRepository = customerRepository;
            this._customerAssociatedRepository = customerAssociatedRepository;
        }

        /// <summary>
        /// The cast throws InvalidOperationException when the session has no user.
        /// </summary>
        public long UserId { get { return (long)AbpSession.UserId; } }

        public Guid? OrgId { get { return AbpSession.OrgId; } }

        public Guid? DeptId { get { return AbpSession.DeptId; } }

        public string LoginName { get { return AbpSession.LoginName; } }

        /// <summary>
        /// Each of these reads goes through the cached login item, so it reflects the user row as
        /// it was when the cache entry was built.
        /// </summary>
        public SysUser CurrentUser { get { return this.GetCurrentLoginUser().UserInfo; } }

        public string UserName { get { return this.GetCurrentLoginUser().UserInfo.UserName; } }

        public Guid? CustomerId { get { return this.GetCurrentLoginUser().CustomerId; } }

        public OrganizationUnit OrgInfo { get { return GetOrganizationFromCache((Guid)AbpSession.OrgId); } }        
        
        public IList<long> GetSubAdmin()
        {
            return sysUserManager.GetSubAdmin((Guid)AbpSession.OrgId);
        }
        //获取需要发送验证信息的用户
        public long[] GetSendUsersId()
        {
            // Result is the org's sub-admins followed by the department leaders minus the current
            // user, and duplicates are kept. For example, sub-admins {1,2}, leaders {2,7} and
            // current user 7 give {1,2,2}; Remove drops only the first occurrence.
            var array=sysUserManager.GetSubAdmin((Guid)AbpSession.OrgId).ToArray();
            var deptLeaderArray= this.GetCurrentDeptLeader();
            if (deptLeaderArray != null)
            {
                var deptLeaderList = deptLeaderArray.ToList();
                deptLeaderList.Remove((long)AbpSession.UserId);
                array=array.Concat(deptLeaderList).ToArray();
            }
            return array;
        }
        
        //获取当前登录用户的权限
        public async Task<List<string>> GetUserPermits()
        {
            return await sysUserManager.GetUserPermitAsync((long)AbpSession.UserId);
        }

        public long[] GetCurrentDeptLeader()
        {
            // Without a department there is no leader lookup and callers get null, which
            // GetSendUsersId checks for.
            if (AbpSession.DeptId.HasValue)
                return sysUserManager.GetLeaderByDeptId(AbpSession.DeptId.Value);
            else
            { 
                return null;
            }

        }

        //获取当前登录用户的角色
        public List<SysRole> GetUserRoles()
        {
            return sysUserManager.GetRolesByUserId((long)AbpSession.UserId);
        }
        
        private UserCacheItem GetCurrentLoginUser()
        {
            // Keyed by the session user id as text; the factory runs only on a miss, and its item
            // is shared by every later read until the invalidator removes the key.
            return cacheManager.GetCache<string, UserCacheItem>("LoginUserCache")
                .Get(AbpSession.UserId.ToString(), _ =>
                {
                    var currentItem = new UserCacheItem();

                    currentItem.UserId = (long)AbpSession.UserId;
                    currentItem.UserInfo = _repoistory.GetAll().AsNoTracking().Where(x => x.Id == AbpSession.UserId.Value).FirstOrDefault();
                    // Customer link comes from the session organization's association row marked
                    // IsSelf, not from the user; no such row leaves CustomerId null.
                    currentItem.CustomerId = _customerAssociatedRepository.GetAll().AsNoTracking()
                        .Where(x => x.OrgId == AbpSession.OrgId.Value && x.IsSelf == true).FirstOrDefault()?.CustomerId;

                    return currentItem;
                });
        }

        /// <summary>
        /// 获取当前组织信息缓存
        /// </summary>
        /// <returns></returns>
        public OrganizationUnit GetOrganizationFromCache(Guid OrgId)
        {
            // Same pattern keyed by the organization id text; a missing unit yields null.
            return cacheManager.GetCache<string, OrganizationUnit>("OrgCache")
                .Get(OrgId.ToString(), _ =>
                {
                    return _orgRepoistory.GetAll().AsNoTracking().Where(x => x.Id == OrgId).FirstOrDefault();
                });
        }
        /// <summary>
        /// 获取当前客户缓存
        /// </summary>
        /// <returns></returns>
        public Customer GetCustomerFromCache(Guid CustomerId)
        {
            return cacheManager.GetCache<string, Customer>("CustomerCache")
                .Get(CustomerId.ToString(), _ =>
                {
                    return _customerRepository.GetAll().AsNoTracking().Where(x => x.Id == CustomerId).FirstOrDefault();
                });
        }

        /// <summary>
        /// Reads the database directly, bypassing LoginUserCache.
        /// </summary>
        public SysUser GetUserByIdAsync(long userId)
        {
            return _repoistory.GetAll().AsNoTracking().Where(x => x.Id == userId).FirstOrDefault();
        }

        public SysUser GetOrgMainUser(Guid orgId)
        {
            // Main-account users who are members of the given organization; with several matches
            // the one returned is whichever the query yields first, and none gives null.
            var user= _repoistory.GetAll().AsNoTracking().Where(x=>x.IsMainAccount==true).Join(_userOrgRepoistory.GetAll().Where(x=>x.OrgId==orgId), user => user.Id, rela => rela.UserId, (user,real)=>user).FirstOrDefault();
            return user;
        }

        public SysUser GetPlatFormForwarder()
        {
            // Joins every organization unit to its members and then to admin users, so the result
            // is the first admin belonging to any organization, not a specific one.
            var user = _orgRepoistory.GetAll().AsNoTracking()
                .Join(_userOrgRepoistory.GetAll(), a => a.Id, b => b.OrgId, (a, b) => new {b.UserId })
                .Join(_repoistory.GetAll().AsNoTracking().Where(x => x.IsAdmin == true), c => c.UserId, d => d.Id, (c, d) => d).FirstOrDefault();
            return user;
        }
        public List<string> GetDriverIds(List<long> userIds)
        {
            // Returns one DeviceId per user found; ids with no user are skipped and an empty list
            // gives an empty result.
            var user = _repoistory.GetAll().AsNoTracking().Where(x => userIds.Contains(x.Id)).Select(x => x.DeviceId).ToList();
            return user;
        }
    }
}
