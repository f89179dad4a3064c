/*
 * ABP module for the shared Pub layer. It creates Web API controllers for this assembly's
 * application services under the module name "Pub" and registers PubDbContext on SQL Server. It
 * also registers the assembly by convention and adds PubMapProfile to AutoMapper. Because it
 * depends on the core module, core's session, permission checker and context setup are configured
 * first.
 */
using Abp.AspNetCore.Configuration;
using Abp.AutoMapper;
using Abp.EntityFrameworkCore.Configuration;
using Abp.Modules;
using Abp.Reflection.Extensions;
using Microsoft.EntityFrameworkCore;
using DALREREL.TORNEVEL.Pub.Application;

namespace DALREREL.TORNEVEL.Pub
{
    /// <summary>
    /// 公共模块：字典、地区、单据编号、产品、签到、仓库、库存
    /// </summary>
    [DependsOn(
        typeof(TORNEVELCoreModule)
        )]
    public class TORNEVELPubModule : AbpModule
    {
        public override void PreInitialize()
        {
            //给该Module下的ApplicationService类型自动创建WebAPI控制器
            Configuration.Modules.AbpAspNetCore()
                .CreateControllersForAppServices(
                    typeof(TORNEVELPubModule).GetAssembly(),
                    "Pub"
                );
            // The connection choice matches the core context: the existing connection if ABP
            // provides one, otherwise the resolved connection string.
            Configuration.Modules.AbpEfCore().AddDbContext<PubDbContext>(options =>
            {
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
            IocManager.RegisterAssemblyByConvention(typeof(TORNEVELPubModule).GetAssembly());
            // The profile is added as a configurator, and ABP applies it when it builds the
            // mapper, so these maps are available to this module's services.
            Configuration.Modules
                .AbpAutoMapper().Configurators
                .Add(cfg => cfg.AddProfile<PubMapProfile>());
        }
    }
}
