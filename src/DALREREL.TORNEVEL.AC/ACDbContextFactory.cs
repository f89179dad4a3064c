/*
 * Builds an ACDbContext for design-time tools outside the running host. It moves the whole
 * process's working directory up one level and reads configuration from the sibling Web.Host
 * folder. It then applies that configuration's "Default" connection string.
 */
using System.IO;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Design;
using Microsoft.Extensions.Configuration;
using DALREREL.TORNEVEL.Core;

namespace DALREREL.TORNEVEL.AC
{
    public class ACDbContextFactory : IDesignTimeDbContextFactory<ACDbContext>
    {
        public ACDbContext CreateDbContext(string[] args)
        {

            Directory.SetCurrentDirectory("..");

            var builder = new DbContextOptionsBuilder<ACDbContext>();

            var path = Path.Combine(Directory.GetCurrentDirectory(), "DALREREL.TORNEVEL.Web.Host");
            var configuration = AppConfigurations.Get(path);

            DbContextOptionsConfigurer<ACDbContext>.Configure(
            builder,
            configuration.GetConnectionString("Default")
            );

            return new ACDbContext(builder.Options);
        }
    }
}
