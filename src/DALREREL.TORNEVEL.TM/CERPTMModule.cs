/*
 * Registers the TM module with ABP after the core and contract modules. Its application services
 * are exposed as controllers under "TM", and TMDbContext is wired to SQL Server. It also registers
 * this assembly's classes and the TMMapProfile AutoMapper profile. Settings go in PreInitialize
 * because ABP runs it before Initialize, where components are registered.
 */
using Abp.AspNetCore;
using Abp.AspNetCore.Configuration;
using Abp.AutoMapper;
using Abp.Dependency;
using Abp.EntityFrameworkCore.Configuration;
using Abp.Modules;
using Abp.Reflection.Extensions;
using AutoMapper;
using Microsoft.AspNetCore.Hosting;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using DALREREL.TORNEVEL.Core;
using DALREREL.TORNEVEL.TM.Application;

namespace DALREREL.TORNEVEL.TM
{
    [DependsOn(typeof(TORNEVELCoreModule), typeof(Contract.TORNEVELContractModule))]
    public class CERPTMModule : AbpModule
    {
        private readonly IHostingEnvironment _env;
        private readonly IConfigurationRoot _appConfiguration;

        public CERPTMModule(IHostingEnvironment env)
        {
            _env = env;
            _appConfiguration = env.GetAppConfiguration();
        }

        public override void PreInitialize()
        {
            //启用RPC
            Configuration.Modules.AbpAspNetCore().CreateControllersForAppServices(typeof(CERPTMModule).GetAssembly(), "TM", true);
            //数据库连接配置
            Configuration.Modules.AbpEfCore().AddDbContext<TMDbContext>(options =>
            {
                // An existing open connection is reused when ABP supplies one, so contexts can
                // share it; otherwise EF opens its own from the connection string.
                if (options.ExistingConnection != null)
                {
                    options.DbContextOptions.UseSqlServer(options.ExistingConnection);
                }
                else
                {
                    options.DbContextOptions.UseSqlServer(options.ConnectionString);
                }
            });

        }

        public override void Initialize()
        {
            var thisAssembly = typeof(CERPTMModule).GetAssembly();
            // Conventional registration adds this assembly's classes to the IoC container by ABP's
            // rules, so application services resolve without explicit registration.
            IocManager.RegisterAssemblyByConvention(thisAssembly);
            Configuration.Modules.AbpAutoMapper().Configurators.Add(cfg => cfg.AddProfile<TMMapProfile>());
        }
    }
}
