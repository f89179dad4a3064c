/*
 * Checks a login name or email and password against stored users, counts wrong passwords toward a
 * timed lockout, and on success builds a bearer claims identity with user, organization, main
 * department, data range and led-department claims. LoginAsync loads the user with its Orgs and
 * returns a LoginResult whose type says which check failed. It saves changed counters through the
 * current unit of work, and only its success path calls CreateIdentity. LoginResultTypeHelper
 * turns a failed result type into the exception shown to the user. TokenAuthConfiguration holds
 * the JWT key, credentials, issuer, audience and lifetime values.
 */
using Abp.Dependency;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using Abp.MultiTenancy;
using Abp.Runtime.Security;
using Abp.Timing;
using Abp.UI;
using DALREREL.TORNEVEL.Authorization.Users;
using DALREREL.TORNEVEL.Departments;
using Microsoft.EntityFrameworkCore;
using Microsoft.IdentityModel.Tokens;
using System;
using System.Linq;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Threading.Tasks;

namespace DALREREL.TORNEVEL.Authorization
{
    /// <summary>
    /// Success is 1, so the failure values are 2 to 5. A default (zero) value matches no member and
    /// falls to the default branch of LoginResultTypeHelper.
    /// </summary>
    public enum LoginResultType : byte
    {
        Success = 1,
        InvalidUserNameOrEmailAddress,
        InvalidPassword,
        UserIsNotActive,
        LockedOut
    }

    public class LoginResult
    {
        public LoginResultType Result { get; private set; }

        public SysUser User { get; private set; }

        public ClaimsIdentity Identity { get; private set; }

        /// <summary>
        /// Failure constructor: Identity stays null. User is passed for every failure except an
        /// unknown name, where no user was found.
        /// </summary>
        public LoginResult(LoginResultType result, SysUser user = null)
        {
            Result = result;
            User = user;
        }

        /// <summary>
        /// Success constructor, used only on LoginAsync's final path to pair the user with the
        /// identity from CreateIdentity.
        /// </summary>
        public LoginResult(SysUser user, ClaimsIdentity identity) : this(LoginResultType.Success, user)
        {
            Identity = identity;
        }
    }

    /// <summary>
    /// 登录：校验用户和密码，生成带用户、机构、部门和数据范围的身份声明
    /// </summary>
    public class SysLogInManager : ITransientDependency
    {
        /// <summary>
        /// Custom claim type names written by CreateIdentity; code reading these claims has to use
        /// the same strings.
        /// </summary>
        public const string OrgIdClaimType = "OrgId";
        public const string DeptIdClaimType = "DeptId";
        public const string LoginNameClaimType = "LoginName";
        public const string DataRangeClaimType = "DataRange";
        public const string MangerDeptIdsClaimType = "MangerDeptIds";

        private readonly IRepository<SysUser, long> _userRepository;
        private readonly IRepository<UserDepartment, Guid> _userDeptRepository;
        private readonly IUnitOfWorkManager _unitOfWorkManager;
        /// <summary>
        /// Property-injected and not set by the constructor. CreateIdentity calls it for the user's
        /// roles, so it must be set before any login can succeed.
        /// </summary>
        public SysUserManager userManager { get; set; }

        public SysLogInManager(IRepository<SysUser, long> userRepository, IRepository<UserDepartment, Guid> userDeptRepository, IUnitOfWorkManager unitOfWorkManager)
        {
            _userRepository = userRepository;
            _userDeptRepository = userDeptRepository;
            _unitOfWorkManager = unitOfWorkManager;
        }

        /// <summary>
        /// The checks run in this order: user lookup, active lockout, password, active flag.
        /// Because the active flag comes after the password, an inactive user who types a wrong
        /// password gets InvalidPassword and still adds a failed attempt.
        /// </summary>
        [UnitOfWork]
        public virtual async Task<LoginResult> LoginAsync(string userNameOrEmailAddress, string password, bool shouldLockout = true)
        {
            // The same input is matched against both the login name and the email, and
            // FirstOrDefault takes one match if several users share it. Orgs is included because
            // CreateIdentity reads the first org.
            var user = await _userRepository.GetAllIncluding(x => x.Orgs)
                .FirstOrDefaultAsync(x => x.LoginName == userNameOrEmailAddress || x.EmailAddress == userNameOrEmailAddress);
            if (user == null)
                return new LoginResult(LoginResultType.InvalidUserNameOrEmailAddress);
            // A locked user is refused before the password is verified, so attempts during the
            // lockout don't raise the failure count.
            if (user.IsLockoutEnabled && user.LockoutEndDateUtc > Clock.Now)
                return new LoginResult(LoginResultType.LockedOut, user);
            if (!PasswordOperator.VerifyHashedPassword(user.LoginPassword, password))
            {
                // The count grows on every wrong password, even when shouldLockout is false or
                // lockout is disabled. Only a successful login or a lockout resets it.
                user.AccessFailedCount++;
                //连续输错 5 次锁定 5 分钟
                if (shouldLockout && user.IsLockoutEnabled && user.AccessFailedCount >= 5)
                {
                    // Example: the fifth wrong password in a row sets the lockout end five minutes
                    // after Clock.Now and resets the count to 0. After the lockout, another five
                    // failures are needed to lock the account again.
                    user.LockoutEndDateUtc = Clock.Now.AddMinutes(5);
                    user.AccessFailedCount = 0;
                }
                // Stores the raised count, and any new lockout end, before the failure result is
                // returned.
                await _unitOfWorkManager.Current.SaveChangesAsync();
                return new LoginResult(LoginResultType.InvalidPassword, user);
            }
            if (!user.IsActive)
                return new LoginResult(LoginResultType.UserIsNotActive, user);

            // A successful login clears the failure count and stamps the last login time before
            // the identity is built.
            user.AccessFailedCount = 0;
            user.LastLoginTime = Clock.Now;
            await _unitOfWorkManager.Current.SaveChangesAsync();
            return new LoginResult(user, CreateIdentity(user));
        }

        private ClaimsIdentity CreateIdentity(SysUser user)
        {
            // A non-empty authentication type makes ClaimsIdentity.IsAuthenticated true for this
            // identity.
            var identity = new ClaimsIdentity("Bearer");
            identity.AddClaim(new Claim(ClaimTypes.NameIdentifier, user.Id.ToString()));
            identity.AddClaim(new Claim(ClaimTypes.Name, user.LoginName));
            //未启用多租户：与 AbpSession.TenantId 一致的默认租户（SignalR 按租户和用户查找在线客户端）
            identity.AddClaim(new Claim(AbpClaimTypes.TenantId, MultiTenancyConsts.DefaultTenantId.ToString()));
            identity.AddClaim(new Claim(LoginNameClaimType, user.LoginName));
            // A new GUID per login gives each token its own jti. The iat claim holds the current
            // UTC time in Unix seconds, typed Integer64.
            identity.AddClaim(new Claim(JwtRegisteredClaimNames.Jti, Guid.NewGuid().ToString()));
            identity.AddClaim(new Claim(JwtRegisteredClaimNames.Iat, DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString(), ClaimValueTypes.Integer64));
            // Only the first linked org is used; a user with no orgs gets no OrgId claim.
            var org = user.Orgs?.FirstOrDefault();
            if (org != null)
                identity.AddClaim(new Claim(OrgIdClaimType, org.OrgId.ToString()));
            // The user's department links are read once, untracked, and reused for both the DeptId
            // and the MangerDeptIds claims.
            var depts = _userDeptRepository.GetAll().AsNoTracking().Where(x => x.UserId == user.Id).ToList();
            // The main department wins; otherwise the first link is used. With no links, no DeptId
            // claim is written.
            var mainDept = depts.FirstOrDefault(x => x.IsMain) ?? depts.FirstOrDefault();
            if (mainDept != null)
                identity.AddClaim(new Claim(DeptIdClaimType, mainDept.DepartmentId.ToString()));
            //数据范围取各角色中最大的范围（数值最小）
            var ranges = userManager.GetRolesByUserId(user.Id).Select(x => int.TryParse(x.DataRange, out var r) ? r : 1).ToList();
            identity.AddClaim(new Claim(DataRangeClaimType, (ranges.Count > 0 ? ranges.Min() : 1).ToString()));
            // Comma-joined ids of the departments the user leads; two leader links give "id1,id2".
            // With none, the claim is still added, with no ids in its value.
            identity.AddClaim(new Claim(MangerDeptIdsClaimType, string.Join(",", depts.Where(x => x.IsLeader).Select(x => x.DepartmentId))));
            return identity;
        }
    }

    /// <summary>
    /// 登录失败的提示
    /// </summary>
    public class LoginResultTypeHelper : ITransientDependency
    {
        /// <summary>
        /// Returns, rather than throws, the exception for a failed login type. Unknown user and
        /// wrong password share one message, so the two can't be told apart. Passing Success yields
        /// a plain Exception. accessFailedCount and tenancyName are not read.
        /// </summary>
        public Exception CreateExceptionForFailedLoginAttempt(LoginResultType result, int accessFailedCount, string usernameOrEmailAddress, string tenancyName)
        {
            switch (result)
            {
                case LoginResultType.Success:
                    return new Exception("Don't call this method with a success result!");
                case LoginResultType.InvalidUserNameOrEmailAddress:
                case LoginResultType.InvalidPassword:
                    return new UserFriendlyException("登录失败", "用户名或密码错误");
                case LoginResultType.UserIsNotActive:
                    // This is the only message that includes the entered name or email.
                    return new UserFriendlyException("登录失败", "用户未激活：" + usernameOrEmailAddress);
                case LoginResultType.LockedOut:
                    return new UserFriendlyException("登录失败", "用户已锁定，请稍后再试");
                default:
                    return new UserFriendlyException("登录失败");
            }
        }
    }

    /// <summary>
    /// JWT 令牌配置（来自 Authentication:JwtBearer）
    /// </summary>
    public class TokenAuthConfiguration
    {
        /// <summary>
        /// SigningCredentials is set separately from SecurityKey; this type doesn't build one from
        /// the other.
        /// </summary>
        public SymmetricSecurityKey SecurityKey { get; set; }

        public string Issuer { get; set; }

        public string Audience { get; set; }

        public SigningCredentials SigningCredentials { get; set; }

        public TimeSpan Expiration { get; set; }
    }
}
