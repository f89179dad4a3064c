/*
 * Sets up the web host as an ABP module that starts after the feature, push and SignalR modules it
 * depends on. The constructor loads the app configuration once, and ABP then calls PreInitialize,
 * Initialize and PostInitialize in that order. PreInitialize sets the connection string and API
 * controller generation, Initialize registers components, and PostInitialize hands three jobs to
 * the background worker manager.
 */
using Abp.AspNetCore;
using Abp.AspNetCore.Configuration;
using Abp.Configuration.Startup;
using Abp.Dependency;
using Abp.Domain.Uow;
using Abp.Modules;
using Abp.Reflection.Extensions;
using Abp.Threading.BackgroundWorkers;
using Castle.MicroKernel.Registration;
using DALREREL.TORNEVEL;
using DALREREL.TORNEVEL.Admin;
using DALREREL.TORNEVEL.AC;
using DALREREL.TORNEVEL.AC.Domain.Service;
using DALREREL.TORNEVEL.Contract;
using DALREREL.TORNEVEL.Contract.Domain.Service;
using DALREREL.TORNEVEL.Notifications;
using DALREREL.TORNEVEL.Pub;
using DALREREL.TORNEVEL.SI;
using DALREREL.TORNEVEL.SI.Domain.Service;
using DALREREL.TORNEVEL.TM;
using DALREREL.TORNEVEL.TM.Domain.Service;
using DALREREL.TORNEVEL.MobilePush;
using DALREREL.TORNEVEL.Web;
using DALREREL.TORNEVEL.Web.Host.jobs;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;


namespace DALREREL.Web.Host.Startup
{
    [DependsOn(
        typeof(TORNEVELPubModule),
        typeof(TORNEVELAdminModule),
        typeof(TORNEVELContractModule),
        typeof(CERPTMModule),
        typeof(CERPSIModule),
        typeof(CERPACModule),
        typeof(MobilePushModule),
        typeof(Abp.AspNetCore.SignalR.AbpAspNetCoreSignalRModule)
    )]
    public class TORNEVELWebHostModule : AbpModule
    {
        private readonly IHostingEnvironment _env;
        private readonly IConfigurationRoot _appConfiguration;

        public TORNEVELWebHostModule(IHostingEnvironment env)
        {
            _env = env;
            // Loaded here so the configuration is ready before PreInitialize reads the connection
            // string.
            _appConfiguration = env.GetAppConfiguration();
        }

        public override void PreInitialize()
        {
            // "Default" is the connection string named in the configuration's ConnectionStrings
            // section.
            Configuration.DefaultNameOrConnectionString = _appConfiguration.GetConnectionString("Default");

            // Builds API controllers for the application services in this assembly under the "Web"
            // module name; true lets HTTP verbs follow method-name conventions.
            Configuration.Modules.AbpAspNetCore()
                 .CreateControllersForAppServices(
                     typeof(TORNEVELWebHostModule).GetAssembly(), "Web", true
                 );
            // Swaps ABP's connection string resolver for the project's own, kept as a single
            // shared instance.
            Configuration.ReplaceService<IConnectionStringResolver, TORNEVELConnectionStringResolver>(DependencyLifeStyle.Singleton);
            Configuration.Modules.AbpAspNetCore().UseMvcDateTimeFormatForAppServices = true;
        }

        public override void Initialize()
        {
            IocManager.RegisterAssemblyByConvention(typeof(TORNEVELWebHostModule).GetAssembly());
            // All four register the same service, and the distinct names let code resolve one
            // specific implementation by name.
            IocManager.IocContainer.Register(Component.For<INotifiyValidation>().ImplementedBy<ACNotifiyValidation>().Named("ACNotifiyValidation"));
            IocManager.IocContainer.Register(Component.For<INotifiyValidation>().ImplementedBy<TMNotifiyValidation>().Named("TMNotifiyValidation"));
            IocManager.IocContainer.Register(Component.For<INotifiyValidation>().ImplementedBy<ConNotifiyValidation>().Named("ConNotifiyValidation"));
            IocManager.IocContainer.Register(Component.For<INotifiyValidation>().ImplementedBy<SINotifiyValidation>().Named("SINotifiyValidation"));
        }

        public override void PostInitialize()
        {
            // Runs after every module's Initialize, so the jobs and their dependencies are already
            // registered when resolved here.
            var workManager = IocManager.Resolve<IBackgroundWorkerManager>();
            workManager.Add(IocManager.Resolve<AdvanceChargeJob>());
            workManager.Add(IocManager.Resolve<SettlementJob>());
            workManager.Add(IocManager.Resolve<CashonDeliveryJob>());
        }
    }
}
