/*
 * Builds an AdminDbContext at design time for EF Core tooling, using the Default connection string
 * from the Web.Host project's configuration.
 */
using DALREREL.TORNEVEL.Core;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Design;
using Microsoft.Extensions.Configuration;
using System.IO;

namespace DALREREL.TORNEVEL.Admin
{
    public class TORNEVELApplicationDbContextFactory : IDesignTimeDbContextFactory<AdminDbContext>
    {
        public AdminDbContext CreateDbContext(string[] args)
        {
            // Moves the working directory up one level, so the path below resolves only when the
            // tool runs from a sibling folder of DALREREL.TORNEVEL.Web.Host.
            Directory.SetCurrentDirectory("..");
            var path = Directory.GetCurrentDirectory() + "\\DALREREL.TORNEVEL.Web.Host\\";
            var builder = new DbContextOptionsBuilder<AdminDbContext>();
            var configuration = AppConfigurations.Get(path);

            DbContextOptionsConfigurer<AdminDbContext>.Configure(builder, configuration.GetConnectionString("Default"));

            return new AdminDbContext(builder.Options);
        }
    }
}
