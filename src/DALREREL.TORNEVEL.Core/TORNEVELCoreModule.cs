/*
 * ABP module for the core layer. In PreInitialize it swaps in the project's session and permission
 * checker, registers the main EF Core context on SQL Server and fills JWT settings from
 * configuration. Initialize then registers the assembly by convention, and PostInitialize seeds
 * the host database. Modules that depend on this one, such as Pub, run their own PreInitialize
 * after this one.
 */
using Abp.AspNetCore;
using Abp.Authorization;
using Abp.AutoMapper;
using Abp.Configuration.Startup;
using Abp.Dapper;
using Abp.Dependency;
using Abp.EntityFrameworkCore;
using Abp.EntityFrameworkCore.Configuration;
using Abp.Modules;
using Abp.Reflection.Extensions;
using Abp.Runtime.Session;
using DALREREL.TORNEVEL.Authorization;
using DALREREL.TORNEVEL.Core;
using DALREREL.TORNEVEL.Core.Extension;
using DALREREL.TORNEVEL.Core.Seed;
using Microsoft.AspNetCore.Hosting;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.IdentityModel.Tokens;
using System;
using System.Text;

namespace DALREREL.TORNEVEL
{
    [DependsOn(
        typeof(AbpAspNetCoreModule),
        typeof(AbpAutoMapperModule),
        typeof(AbpEntityFrameworkCoreModule),
        typeof(AbpDapperModule))]
    public class TORNEVELCoreModule : AbpModule
    {
        private readonly IConfigurationRoot _appConfiguration;

        public TORNEVELCoreModule(IHostingEnvironment env)
        {
            _appConfiguration = env.GetAppConfiguration();
        }

        public override void PreInitialize()
        {
            // Registered as a singleton, so one AbpSessionExtension instance is shared.
            // AddQueryWhere depends on this replacement when it casts the session.
            Configuration.ReplaceService<IAbpSession, AbpSessionExtension>(DependencyLifeStyle.Singleton);
            Configuration.ReplaceService<IPermissionChecker, PermissionChecker>(DependencyLifeStyle.Transient);

            Configuration.Modules.AbpEfCore().AddDbContext<TORNEVELDbContext>(options =>
            {
                // When ABP supplies an open connection, the context reuses it. Otherwise it
                // connects with the resolved connection string.
                if (options.ExistingConnection != null)
                {
                    options.DbContextOptions.UseSqlServer(options.ExistingConnection);
                }
                else
                {
                    options.DbContextOptions.UseSqlServer(options.ConnectionString);
                }
            });

            IocManager.Register<TokenAuthConfiguration>();
            // Register defaults to singleton lifetime, so the instance resolved here, with the
            // settings below, is the one later consumers receive.
            var tokenAuthConfig = IocManager.Resolve<TokenAuthConfiguration>();
            // The key bytes are the ASCII encoding of the configured string. If the setting is
            // missing, GetBytes receives null, throws ArgumentNullException and startup stops.
            tokenAuthConfig.SecurityKey = new SymmetricSecurityKey(Encoding.ASCII.GetBytes(_appConfiguration["Authentication:JwtBearer:SecurityKey"]));
            tokenAuthConfig.Issuer = _appConfiguration["Authentication:JwtBearer:Issuer"];
            tokenAuthConfig.Audience = _appConfiguration["Authentication:JwtBearer:Audience"];
            // HMAC-SHA256 signs each token with the same symmetric key that validates it.
            tokenAuthConfig.SigningCredentials = new SigningCredentials(tokenAuthConfig.SecurityKey, SecurityAlgorithms.HmacSha256);
            // Tokens issued under this configuration expire one day after issue, which is 86400
            // seconds.
            tokenAuthConfig.Expiration = TimeSpan.FromDays(1);
        }

        public override void Initialize()
        {
            IocManager.RegisterAssemblyByConvention(typeof(TORNEVELCoreModule).GetAssembly());
        }

        public override void PostInitialize()
        {
            // PostInitialize runs after every module's Initialize, so seeding can resolve services
            // those modules registered.
            SeedHelper.SeedHostDb(IocManager);
        }
    }
}
