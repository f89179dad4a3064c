/*
 * Builds a TMDbContext for EF Core design-time tools such as migrations, reading the "Default"
 * connection string from the Web.Host project's configuration.
 */
using System.IO;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Design;
using Microsoft.Extensions.Configuration;
using DALREREL.TORNEVEL.Core;

namespace DALREREL.TORNEVEL.TM
{
    /// <summary>
    /// EF连接配置
    /// </summary>
    public class CERPTMDbContextFactory : IDesignTimeDbContextFactory<TMDbContext>
    {
        public TMDbContext CreateDbContext(string[] args)
        {
            // This changes the process-wide working directory, so the path below resolves from the
            // parent of wherever the tool was started.
            Directory.SetCurrentDirectory("..");
            var basePath = Directory.GetCurrentDirectory() + "\\DALREREL.TORNEVEL.Web.Host\\";

            var options = new DbContextOptionsBuilder<TMDbContext>();
            var configuration = AppConfigurations.Get(
                basePath
            );

            DbContextOptionsConfigurer<TMDbContext>.Configure(
                options,
                configuration.GetConnectionString("Default")
            );

            return new TMDbContext(options.Options);
        }
    }
}
