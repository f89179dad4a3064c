/*
 * Domain service over the organization repository. CreateAsync inserts the unit and saves the
 * current unit of work at once, so the row exists in the database before the method returns.
 * UpdateAsync and Delete only pass the change to the repository and leave the save to the
 * surrounding unit of work.
 */
using Abp.Domain.Repositories;
using Abp.Domain.Services;
using System;
using System.Threading.Tasks;

namespace DALREREL.TORNEVEL.Organizations
{
    /// <summary>
    /// 组织机构管理
    /// </summary>
    public class OrganizationUnitManager : DomainService
    {
        private readonly IRepository<OrganizationUnit, Guid> _orgRepository;

        public OrganizationUnitManager(IRepository<OrganizationUnit, Guid> orgRepository)
        {
            _orgRepository = orgRepository;
        }

        /// <summary>
        /// 新增组织（保存后返回，带Id）
        /// </summary>
        public virtual async Task<OrganizationUnit> CreateAsync(OrganizationUnit org)
        {
            await _orgRepository.InsertAsync(org);
            await CurrentUnitOfWork.SaveChangesAsync();
            return org;
        }

        public virtual Task UpdateAsync(OrganizationUnit org)
        {
            return _orgRepository.UpdateAsync(org);
        }

        public virtual void Delete(Guid id)
        {
            // OrganizationUnit is a fully audited entity and so soft-deletable, which means ABP
            // marks the row deleted instead of removing it.
            _orgRepository.Delete(id);
        }
    }
}
