/*
 * Domain service for roles whose create and update calls pass straight to SysRoleStore, returning
 * the store's boolean outcome unchanged.
 */
using Abp.Domain.Services;
using System.Threading.Tasks;

namespace DALREREL.TORNEVEL.Authorization.Roles
{
    /// <summary>
    /// 角色管理
    /// </summary>
    public class SysRoleManager : DomainService
    {
        private readonly SysRoleStore _roleStore;

        public SysRoleManager(SysRoleStore roleStore)
        {
            _roleStore = roleStore;
        }

        public virtual Task<bool> CreateAsync(SysRole role)
        {
            return _roleStore.CreateAsync(role);
        }

        public virtual Task<bool> UpdateAsync(SysRole role)
        {
            return _roleStore.UpdateAsync(role);
        }
    }
}
