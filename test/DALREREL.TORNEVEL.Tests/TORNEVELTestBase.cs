/*
 * Builds an ABP integrated test harness on top of the web host module. PreInitialize gives each
 * test its own temporary content root holding a copy of appsettings.json, and registers the
 * ASP.NET Core services the host's Startup expects into Windsor. TORNEVELTestModule then points
 * the default connection string at test.db in that root and switches off background job execution.
 * The constructor logs in through SysLogInManager and puts the resulting identity in a
 * TestPrincipalAccessor, which AbpSessionExtension reads as the default IAbpSession.
 * UsingDbContext runs a query inside a unit of work.
 */
using Abp.Configuration.Startup;
using Abp.Dependency;
using Abp.Modules;
using Abp.Runtime.Session;
using Abp.TestBase;
using Castle.MicroKernel.Registration;
using DALREREL.TORNEVEL.Authorization;
using DALREREL.TORNEVEL.Core.Extension;
using DALREREL.Web.Host.Startup;
using Microsoft.AspNetCore.Hosting;
using Castle.Windsor.MsDependencyInjection;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.FileProviders;
using System;
using System.IO;
using System.Security.Claims;
using System.Threading.Tasks;

namespace DALREREL.TORNEVEL.Tests
{
    /// <summary>
    /// The program's modules on a fresh SQLite file, logged in as the seeded admin through the real login.
    /// </summary>
    public abstract class TORNEVELTestBase : AbpIntegratedTestBase<TORNEVELTestModule>
    {
        protected TORNEVELTestBase()
        {
            // The base constructor has already initialized every module, so SysLogInManager can be
            // resolved here. The wait is synchronous because a constructor cannot await, and it
            // means every test starts logged in.
            LoginAs("Admin", "123qwe").GetAwaiter().GetResult();
        }

        protected override void PreInitialize()
        {
            // A fresh GUID folder per test instance gives each test its own database file, so
            // tests never see each other's rows.
            var root = Path.Combine(Path.GetTempPath(), "tornevel-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(root, "wwwroot"));
            var env = new TestHostEnvironment(root);
            //the ASP.NET Core services that the host's Startup adds
            var services = new ServiceCollection();
            // One instance is registered under both the new and the obsolete interface, so every
            // consumer sees the same root.
            services.AddSingleton<IWebHostEnvironment>(env);
            services.AddSingleton<IHostingEnvironment>(env);
            services.AddLogging();
            services.AddHttpContextAccessor();
            services.AddControllersWithViews().AddNewtonsoftJson();
            services.AddSignalR();
            // This is called for its side effect of copying the ServiceCollection registrations
            // into the Windsor container. The provider it returns is not kept.
            WindsorRegistrationHelper.CreateServiceProvider(LocalIocManager.IocContainer, services);
            // A single accessor instance is registered so that LoginAs and the session share one
            // Principal. Registering it before base.PreInitialize makes it available while modules
            // initialize.
            LocalIocManager.IocContainer.Register(Component.For<TestPrincipalAccessor>().Instance(new TestPrincipalAccessor()),
                Component.For<Castle.Core.Logging.ILogger>().Instance(Castle.Core.Logging.NullLogger.Instance));
            base.PreInitialize();
        }

        /// <summary>
        /// Logs in through SysLogInManager and makes its claims the current principal.
        /// </summary>
        protected async Task LoginAs(string loginName, string password)
        {
            var result = await Resolve<SysLogInManager>().LoginAsync(loginName, password);
            // Replacing Principal on the shared singleton switches the user for every later
            // Session read, so a test can call LoginAs again to act as someone else.
            Resolve<TestPrincipalAccessor>().Principal = new ClaimsPrincipal(result.Identity);
        }

        protected AbpSessionExtension Session => Resolve<AbpSessionExtension>();

        protected T UsingDbContext<T>(Func<DALREREL.TORNEVEL.Core.TORNEVELDbContext, T> func)
        {
            T result = default;
            // GetDbContext needs the current unit of work, so it must run inside WithUnitOfWork.
            // That method takes an Action, which is why the value escapes through the captured
            // result variable.
            WithUnitOfWork(() => result = func(Abp.EntityFrameworkCore.Uow.UnitOfWorkExtensions.GetDbContext<DALREREL.TORNEVEL.Core.TORNEVELDbContext>(
                Resolve<Abp.Domain.Uow.IUnitOfWorkManager>().Current)));
            return result;
        }
    }

    [DependsOn(typeof(TORNEVELWebHostModule), typeof(AbpTestBaseModule))]
    public class TORNEVELTestModule : AbpModule
    {
        public override void PreInitialize()
        {
            // This works because the test base's PreInitialize, which registered the environment,
            // runs before any module's PreInitialize.
            var env = IocManager.Resolve<IWebHostEnvironment>();
            Configuration.DefaultNameOrConnectionString = "Data Source=" + Path.Combine(env.ContentRootPath, "test.db");
            // With job execution off, jobs queued during a test stay stored and never run on
            // another thread mid-test.
            Configuration.BackgroundJobs.IsJobExecutionEnabled = false;
        }

        /// <summary>
        /// Initialize runs after every module's PreInitialize, so IsDefault lets these
        /// registrations override earlier ones for the same services. The distinct names keep them
        /// from clashing with other components.
        /// </summary>
        public override void Initialize()
        {
            //the program's session over the test's principal, in place of the test base's TestAbpSession
            IocManager.IocContainer.Register(
                Component.For<IPrincipalAccessor>().UsingFactoryMethod(k => k.Resolve<TestPrincipalAccessor>()).IsDefault().Named("TestPrincipalAccessor"),
                Component.For<IAbpSession>().UsingFactoryMethod(k => k.Resolve<AbpSessionExtension>()).IsDefault().Named("TestAbpSessionExtension"));
        }
    }

    public class TestPrincipalAccessor : IPrincipalAccessor
    {
        public ClaimsPrincipal Principal { get; set; }
    }

    public class TestHostEnvironment : IWebHostEnvironment, IHostingEnvironment
    {
        public TestHostEnvironment(string root)
        {
            ContentRootPath = root;
            WebRootPath = Path.Combine(root, "wwwroot");
            // File.Copy throws if appsettings.json is missing from the test output folder or
            // already exists in root.
            File.Copy(Path.Combine(AppContext.BaseDirectory, "appsettings.json"), Path.Combine(root, "appsettings.json"));
            // PhysicalFileProvider throws for a missing directory. That is why PreInitialize
            // creates root and wwwroot before constructing this environment.
            ContentRootFileProvider = new PhysicalFileProvider(root);
            WebRootFileProvider = new PhysicalFileProvider(WebRootPath);
        }

        public string EnvironmentName { get; set; } = "Test";
        public string ApplicationName { get; set; } = "DALREREL.TORNEVEL.Tests";
        public string WebRootPath { get; set; }
        public IFileProvider WebRootFileProvider { get; set; }
        public string ContentRootPath { get; set; }
        public IFileProvider ContentRootFileProvider { get; set; }
    }
}
