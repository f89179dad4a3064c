/*
 * Wires the contract module into ABP after the core and Pub modules. Before initialization, it
 * turns the assembly's application services into Web API controllers under the "CBM" name and
 * registers the contract context on SQL Server. During initialization, it registers the assembly's
 * types by convention and adds the contract AutoMapper profile.
 */
using Abp.AspNetCore;
using Abp.AspNetCore.Configuration;
using Abp.AutoMapper;
using Abp.EntityFrameworkCore;
using Abp.EntityFrameworkCore.Configuration;
using Abp.Modules;
using Abp.Reflection.Extensions;
using AutoMapper;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using DALREREL.TORNEVEL.Contract.Application;
using DALREREL.TORNEVEL.Core;

namespace DALREREL.TORNEVEL.Contract
{
    [DependsOn(
        typeof(TORNEVELCoreModule),
        typeof(Pub.TORNEVELPubModule)
        )]
    public class TORNEVELContractModule : AbpModule
    {
        private readonly IHostingEnvironment _env;
        private readonly IConfigurationRoot _appConfiguration;

        public TORNEVELContractModule(IHostingEnvironment env)
        {
            _env = env;
            // Configuration is loaded once, from the hosting environment, when ABP constructs the
            // module.
            _appConfiguration = env.GetAppConfiguration();
        }

        public override void PreInitialize()
        {
            //修改接口日期返回格式
            Configuration.Modules.AbpAspNetCore()
                  .UseMvcDateTimeFormatForAppServices = true;
            //添加该条配置后会给该Module下的ApplicationService类型的自动创建WebAPI控制器
            Configuration.Modules.AbpAspNetCore()
                .CreateControllersForAppServices(
                   typeof(ContractDbContext).GetAssembly(),
                    "CBM"
                );
            // Each contract context instance gets its SQL Server options from this callback, and
            // the branch below chooses where the connection comes from.
            Configuration.Modules.AbpEfCore().AddDbContext<ContractDbContext>(options =>
            {
                // When ABP already holds a connection object, reusing it keeps this context on
                // that connection instead of opening a separate one from the connection string.
                if (options.ExistingConnection != null)
                {
                    Microsoft.EntityFrameworkCore.SqlServerDbContextOptionsExtensions.UseSqlServer(options.DbContextOptions, options.ExistingConnection);
                }
                else
                {
                    Microsoft.EntityFrameworkCore.SqlServerDbContextOptionsExtensions.UseSqlServer(options.DbContextOptions, options.ConnectionString);
                }
            }
            );
        }

        public override void Initialize()
        {
            var thisAssembly = typeof(TORNEVELContractModule).GetAssembly();
            // This registers the assembly's classes that follow ABP's conventions with the
            // dependency injection container.
            IocManager.RegisterAssemblyByConvention(thisAssembly);
            // The profile is added to the configurators list, so its maps take effect when ABP
            // builds the mapper, not at this point.
            Configuration.Modules
                .AbpAutoMapper().Configurators
                .Add(cfg => cfg.AddProfile<ContractMapProfile>());
        }
    }
}
