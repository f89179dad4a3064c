using Abp.Modules;
using Abp.Reflection.Extensions;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;

namespace DALREREL.TORNEVEL.Web.Host.Startup
{
    /// <summary>
    /// 启动模块：依赖已能编译的业务模块（全部模块加入后由 TORNEVELWebHostModule 代替）
    /// </summary>
    [DependsOn(
        typeof(Abp.AspNetCore.SignalR.AbpAspNetCoreSignalRModule),
        typeof(DALREREL.TORNEVEL.MobilePush.MobilePushModule),
        typeof(TORNEVELCoreModule)

        , typeof(DALREREL.TORNEVEL.Pub.TORNEVELPubModule)

        , typeof(DALREREL.TORNEVEL.Admin.TORNEVELAdminModule)

        , typeof(DALREREL.TORNEVEL.Contract.TORNEVELContractModule)

        , typeof(DALREREL.TORNEVEL.TM.CERPTMModule)

        , typeof(DALREREL.TORNEVEL.SI.CERPSIModule)

        , typeof(DALREREL.TORNEVEL.AC.CERPACModule)
    )]
    public class StartupModule : AbpModule
    {
        private readonly IConfigurationRoot _appConfiguration;

        public StartupModule(IHostingEnvironment env)
        {
            _appConfiguration = env.GetAppConfiguration();
        }

        public override void PreInitialize()
        {
            Configuration.DefaultNameOrConnectionString = _appConfiguration.GetConnectionString("Default");
        }

        public override void Initialize()
        {
            IocManager.RegisterAssemblyByConvention(typeof(StartupModule).GetAssembly());
        }
    }
}
