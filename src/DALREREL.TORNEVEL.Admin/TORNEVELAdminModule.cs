/*
 * ABP module for the admin area, loaded after the core and pub modules it depends on. In
 * PreInitialize it sets up localization, exposes this assembly's application services as
 * controllers under "Admin", and binds AdminDbContext to SQL Server. In Initialize, which ABP runs
 * afterwards, it registers this assembly's types with the container and adds its AutoMapper maps.
 */
using Abp.AspNetCore;
using Abp.Dependency;
using Abp.Modules;
using Abp.Reflection.Extensions;
using AutoMapper;
using DALREREL.TORNEVEL.Navigation;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Abp.AspNetCore.Configuration;
using Abp.AutoMapper;
using Abp.EntityFrameworkCore.Configuration;
using Microsoft.EntityFrameworkCore;
using DALREREL.TORNEVEL.Admin.Localization;
using DALREREL.TORNEVEL.Pub;

namespace DALREREL.TORNEVEL.Admin
{
    [DependsOn(
        typeof(TORNEVELCoreModule),
        typeof(TORNEVELPubModule)
    )]
    public class TORNEVELAdminModule : AbpModule
    {
        private readonly IHostingEnvironment _env;
        private readonly IConfigurationRoot _appConfiguration;

        public TORNEVELAdminModule(IHostingEnvironment env)
        {
            _env = env;
            _appConfiguration = env.GetAppConfiguration();
        }

        public override void PreInitialize()
        {
            TORNEVELLocalizationConfigurer.Configure(Configuration.Localization);
            // Dates in app service responses follow the MVC date-time format.
            Configuration.Modules.AbpAspNetCore().UseMvcDateTimeFormatForAppServices = true;
            // useConventionalHttpVerbs lets ABP choose each action's HTTP verb from method name
            // prefixes such as Get or Delete.
            Configuration.Modules.AbpAspNetCore().CreateControllersForAppServices(
               typeof(TORNEVELAdminModule).GetAssembly(), "Admin", useConventionalHttpVerbs: true);

            Configuration.Modules.AbpEfCore().AddDbContext<AdminDbContext>(options =>
            {
                // An existing connection is reused when one is supplied; otherwise the context
                // connects from the connection string.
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
            var thisAssembly = typeof(TORNEVELAdminModule).GetAssembly();
            IocManager.RegisterAssemblyByConvention(thisAssembly);

            // AddMaps picks up the AutoMap attributes on this assembly's DTOs, so new mapped DTOs
            // need no extra registration here.
            Configuration.Modules.AbpAutoMapper().Configurators.Add(cfg => cfg.AddMaps(thisAssembly));
        }
    }
}
