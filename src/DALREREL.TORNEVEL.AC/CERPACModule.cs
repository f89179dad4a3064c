/*
 * Registers the accounting module with ABP, after the core and SI modules it depends on.
 * PreInitialize exposes this assembly's application services as web API controllers under the "AC"
 * name, and tells ABP to build ACDbContext on SQL Server. Initialize registers the assembly's
 * classes in the container by convention and adds the ACMapProfile AutoMapper profile. The
 * application configuration is read once, in the constructor.
 */
using Abp.AutoMapper;
using Abp.Configuration.Startup;
using Abp.Modules;
using DALREREL.TORNEVEL.Core;
using Microsoft.Extensions.DependencyInjection;
using Abp.Text;
using Abp.Dependency;
using DALREREL.TORNEVEL.AC.Application;
using Abp.Reflection.Extensions;
using Microsoft.AspNetCore.Hosting;
using Abp.AspNetCore.Configuration;
using Abp.Application.Navigation;
using Microsoft.Extensions.Configuration;
using Abp.Localization;
using Castle.Core.Configuration;
using Abp.Extensions;
using Abp.EntityFrameworkCore.Configuration.Startup;
using Microsoft.EntityFrameworkCore;

namespace DALREREL.TORNEVEL.AC
{
    [DependsOn(typeof(TORNEVELCoreModule), typeof(SI.CERPSIModule))]
    public class CERPACModule : AbpModule
    {
        private readonly IHostingEnvironment _env;
        private readonly IConfigurationRoot _appConfiguration;

        public CERPACModule(IHostingEnvironment env)
        {
            _env = env;
            _appConfiguration = env.GetAppConfiguration();
        }

        public override void PreInitialize()
        {
            Configuration.Modules.AbpAspNetCore().CreateControllersForAppServices(
                typeof(CERPACModule).GetAssembly(), "AC", true
                );
            Configuration.Modules.AbpEfCore().AddDbContext<ACDbContext>(options =>
            {
                // When ABP supplies an existing connection, the context reuses it. Otherwise a new
                // connection is opened from the connection string.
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
            var thisAssembly = typeof(CERPACModule).GetAssembly();

            IocManager.RegisterAssemblyByConvention(thisAssembly);

            Configuration.Modules.AbpAutoMapper().Configurators.Add(cfg => cfg.AddProfile<ACMapProfile>());
        }
    }
}
