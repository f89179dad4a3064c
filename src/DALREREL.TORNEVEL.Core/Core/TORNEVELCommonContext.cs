/*
 * Abstract EF Core base for the module contexts. After ABP's normal handling of each added entity,
 * it stamps the creating organization and department from the current session.
 */
using Abp.EntityFrameworkCore;
using DALREREL.TORNEVEL.Core.Extension;
using DALREREL.TORNEVEL.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;

namespace DALREREL.TORNEVEL.Core
{
    /// <summary>
    /// 各模块 DbContext 的基类：新增单据时记录创建机构和创建部门
    /// </summary>
    public abstract class TORNEVELCommonContext<TSelf> : AbpDbContext where TSelf : DbContext
    {
        protected TORNEVELCommonContext(DbContextOptions<TSelf> options)
            : base(options)
        {
        }

        protected override void ApplyAbpConceptsForAddedEntity(EntityEntry entry, long? userId)
        {
            // The base runs first, so ABP's own creation handling is applied before the extra
            // fields.
            base.ApplyAbpConceptsForAddedEntity(entry, userId);
            var session = AbpSession as AbpSessionExtension;
            // Any other session type carries no organization or department values, so the fields
            // are left alone.
            if (session == null)
                return;
            // Only empty values are filled. An id set by the caller is kept, and a session without
            // OrgId leaves the field null.
            if (entry.Entity is ICreateOrgDto org && org.CreateOrgId == null)
                org.CreateOrgId = session.OrgId;
            if (entry.Entity is ICreateDept dept && dept.CreateDeptId == null)
                dept.CreateDeptId = session.DeptId;
        }
    }
}
