/*
 * Sets up the SI assembly as an ABP module that loads after the TM and contract modules. Before
 * initialization, it publishes this assembly's application services as MVC controllers under the
 * "SI" prefix, applies MVC date-time formatting to them, and registers SIDbContext on SQL Server.
 * During initialization, it registers the assembly's types with the IoC container and adds
 * SIMapProfile to AutoMapper.
 */
using Abp.AspNetCore;
using Abp.AspNetCore.Configuration;
using Abp.AutoMapper;
using Abp.EntityFrameworkCore.Configuration;
using Abp.Modules;
using Abp.Reflection.Extensions;
using Microsoft.AspNetCore.Hosting;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using DALREREL.TORNEVEL.SI.Application;

namespace DALREREL.TORNEVEL.SI
{
    [DependsOn(typeof(TM.CERPTMModule), typeof(Contract.TORNEVELContractModule))]
    public class CERPSIModule : AbpModule
    {
        private readonly IHostingEnvironment _env;
        private readonly IConfigurationRoot _appConfiguration;

        public CERPSIModule(IHostingEnvironment env)
        {
            _env = env;
            // The configuration root is read once from the hosting environment when the module is
            // constructed.
            _appConfiguration = env.GetAppConfiguration();
        }

        public override void PreInitialize()
        {
            Configuration.Modules.AbpAspNetCore().UseMvcDateTimeFormatForAppServices = true;
            Configuration.Modules.AbpAspNetCore().CreateControllersForAppServices(typeof(CERPSIModule).GetAssembly(), "SI");
            Configuration.Modules.AbpEfCore().AddDbContext<SIDbContext>(options =>
            {
                // When ABP hands over an open connection, the context reuses it instead of opening
                // a new one from the connection string, so it can share that connection.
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
            var thisAssembly = typeof(CERPSIModule).GetAssembly();
            // The registrations here resolve the services that the controllers created during
            // pre-initialization call.
            IocManager.RegisterAssemblyByConvention(thisAssembly);
            Configuration.Modules.AbpAutoMapper().Configurators.Add(cfg => cfg.AddProfile<SIMapProfile>());
        }
    }
}
