/*
 * Issues JWT bearer tokens for user logins. Authenticate passes the credentials to
 * GetLoginResultAsync, which returns only a successful login and throws for any other result. The
 * identity's claims then go to CreateAccessToken, which signs a token with the issuer, audience,
 * lifetime and credentials from the injected TokenAuthConfiguration. The response carries the
 * token, an encrypted copy of it, its lifetime in seconds and the user id.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Abp.BackgroundJobs;
using Abp.Authorization;
using Abp.Domain.Uow;
using Abp.MultiTenancy;
using Microsoft.AspNetCore.Mvc;
using Abp.Runtime.Security;
using Microsoft.IdentityModel.Tokens;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using Abp.UI;
using Abp.Auditing;
using Abp.Domain.Entities;
using DALREREL.TORNEVEL.Authorization.Users;
using DALREREL.TORNEVEL.Models.TokenAuth;
using DALREREL.TORNEVEL.Authorization;

namespace DALREREL.TORNEVEL.Controllers
{
    [Route("api/[controller]/[action]")]
    [DisableAuditing]
    public class TokenAuthController : TORNEVELControllerBase
    {
        private readonly DALREREL.TORNEVEL.Authorization.SysLogInManager _logInManager;
        private readonly DALREREL.TORNEVEL.Authorization.Users.SysUserManager _userManager;
        private readonly LoginResultTypeHelper _abpLoginResultTypeHelper;

        private readonly TokenAuthConfiguration _configuration;
        public TokenAuthController(
            DALREREL.TORNEVEL.Authorization.SysLogInManager logInManager, 
            LoginResultTypeHelper abpLoginResultTypeHelper,
            DALREREL.TORNEVEL.Authorization.Users.SysUserManager userManager, IBackgroundJobManager backgroundJobManager, TokenAuthConfiguration configuration)
        {
            // The injected IBackgroundJobManager is not stored; only these four dependencies are
            // kept.
            _logInManager = logInManager;
            this._userManager = userManager;
            _abpLoginResultTypeHelper = abpLoginResultTypeHelper;
            _configuration = configuration;
        }

        [HttpPost]
        [UnitOfWork(isTransactional: false)]
        public async Task<AuthenticateResultModel> Authenticate([FromBody] AuthenticateModel model)
        {
            // Tenancy name is null here, so any failure message is built without a tenant;
            // reaching the next line means the login succeeded.
            var loginResult = await GetLoginResultAsync(model.UserNameOrEmailAddress, model.Password, null);
            // Every claim of the logged-in identity is copied into the token payload unchanged.
            var accessToken = CreateAccessToken(loginResult.Identity.Claims);

            return new AuthenticateResultModel
            {
                AccessToken = accessToken,
                EncryptedAccessToken = GetEncrpyedAccessToken(accessToken),
                ExpireInSeconds = (int)_configuration.Expiration.TotalSeconds,
                UserId = loginResult.User.Id,
            };
        }

        private async Task<DALREREL.TORNEVEL.Authorization.LoginResult> GetLoginResultAsync(string usernameOrEmailAddress, string password, string tenancyName)
        {
            // Passing shouldLockout true lets repeated bad passwords count toward locking the
            // account.
            var loginResult = await _logInManager.LoginAsync(usernameOrEmailAddress, password, shouldLockout: true);
            switch(loginResult.Result)
            {
                // Success is the only result handed back; every other LoginResultType falls to the
                // default branch.
                case LoginResultType.Success:
                    return loginResult;
                default:
                    {
                        // The failed-attempt count is sent only for InvalidPassword; other
                        // failures such as an unknown user pass 0.
                        throw _abpLoginResultTypeHelper.CreateExceptionForFailedLoginAttempt(
                            loginResult.Result,
                            loginResult.Result == LoginResultType.InvalidPassword ? loginResult.User.AccessFailedCount : 0,
                            usernameOrEmailAddress, tenancyName);
                    }
            }

        }

        private string CreateAccessToken(IEnumerable<Claim> claims, TimeSpan? expiration = null)
        {
            // One captured UTC time is used for both notBefore and expires, so the token's
            // lifetime is exactly the chosen expiration.
            var now = DateTime.UtcNow;

            var jwtSecurityToken = new JwtSecurityToken(
                issuer: _configuration.Issuer,
                audience: _configuration.Audience,
                claims: claims,
                notBefore: now,
                expires: now.Add(expiration ?? _configuration.Expiration),
                signingCredentials: _configuration.SigningCredentials
            );

            // WriteToken produces the compact header.payload.signature string.
            return new JwtSecurityTokenHandler().WriteToken(jwtSecurityToken);
        }

        private static string GetEncrpyedAccessToken(string accessToken)
        {
            // Uses a fixed pass phrase, so the same token always yields the same encrypted form
            // only if the cipher is deterministic; callers should treat the result as opaque.
            return
                SimpleStringCipher.Instance.Encrypt(accessToken, "<ENCRYPTION_PASS_PHRASE>");
        }
    }
}
