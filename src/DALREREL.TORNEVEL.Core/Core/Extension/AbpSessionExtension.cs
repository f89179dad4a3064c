/*
 * Extends ABP's claims session with organization, department, login name, data range and
 * managed-department values read from the current principal's claims. The claim types are declared
 * on SysLogInManager. Every property re-reads the claims on each access. Missing or malformed
 * values fall back instead of failing: ids become null, DataRange becomes 1, and a missing
 * department list becomes empty. The exception is a malformed entry in the managed-department
 * list, where Guid.Parse throws. That list is comma-separated with empty parts skipped, so "a,,b"
 * yields two ids.
 */
using Abp.Configuration.Startup;
using Abp.MultiTenancy;
using Abp.Runtime;
using Abp.Runtime.Session;
using DALREREL.TORNEVEL.Authorization;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DALREREL.TORNEVEL.Core.Extension
{
    /// <summary>
    /// 当前会话：在ABP会话之上读取登录时写入的机构、部门、登录名和数据范围
    /// </summary>
    public class AbpSessionExtension : ClaimsAbpSession
    {
        public AbpSessionExtension(IPrincipalAccessor principalAccessor, IMultiTenancyConfig multiTenancy,
            ITenantResolver tenantResolver, IAmbientScopeProvider<SessionOverride> sessionOverrideScopeProvider)
            : base(principalAccessor, multiTenancy, tenantResolver, sessionOverrideScopeProvider)
        {
        }

        /// <summary>
        /// A missing or non-Guid claim gives null; DeptId follows the same rule.
        /// </summary>
        public Guid? OrgId => Guid.TryParse(GetClaim(SysLogInManager.OrgIdClaimType), out var id) ? id : (Guid?)null;

        public Guid? DeptId => Guid.TryParse(GetClaim(SysLogInManager.DeptIdClaimType), out var id) ? id : (Guid?)null;

        public string LoginName => GetClaim(SysLogInManager.LoginNameClaimType);

        /// <summary>
        /// 数据范围：1 本机构，2 管理的部门，3 本部门及本人
        /// </summary>
        public int DataRange => int.TryParse(GetClaim(SysLogInManager.DataRangeClaimType), out var range) ? range : 1;

        /// <summary>
        /// 负责的部门
        /// </summary>
        public List<Guid> MangerDeptIds => (GetClaim(SysLogInManager.MangerDeptIdsClaimType) ?? "")
            .Split(',', StringSplitOptions.RemoveEmptyEntries).Select(Guid.Parse).ToList();

        private string GetClaim(string type)
        {
            // Returns null when there is no principal or no claim of that type; the first matching
            // claim wins.
            return PrincipalAccessor.Principal?.Claims.FirstOrDefault(c => c.Type == type)?.Value;
        }
    }
}
