/*
 * Entry point: builds the generic host with default configuration, runs the Startup class as the
 * web application, plugs ABP's Castle Windsor container in as the service provider, and blocks
 * until shutdown.
 */
using Abp.AspNetCore.Dependency;
using Abp.Dependency;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Hosting;

namespace DALREREL.TORNEVEL.Web.Host.Startup
{
    public class Program
    {
        public static void Main(string[] args)
        {
            CreateHostBuilder(args).Build().Run();
        }

        public static IHostBuilder CreateHostBuilder(string[] args) =>
            Microsoft.Extensions.Hosting.Host.CreateDefaultBuilder(args)
                .ConfigureWebHostDefaults(webBuilder => webBuilder.UseStartup<Startup>())
                .UseCastleWindsor(IocManager.Instance.IocContainer);
    }
}
