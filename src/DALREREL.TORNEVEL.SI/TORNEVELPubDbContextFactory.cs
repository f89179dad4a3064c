/*
 * Lets Entity Framework design-time tools create SIDbContext without the web host. It changes the
 * working directory to the parent folder, reads configuration from the DALREREL.TORNEVEL.Web.Host
 * folder there, and builds SQL Server options from the "Default" connection string.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Design;
using Microsoft.Extensions.Configuration;
using System.IO;
using DALREREL.TORNEVEL.Core;

namespace DALREREL.TORNEVEL.SI
{
    public class TORNEVELPubDbContextFactory : IDesignTimeDbContextFactory<SIDbContext>
    {
        public SIDbContext CreateDbContext(string[] args)
        {
            // This changes the current directory for the whole process, and the path below is
            // joined with Windows backslashes.
            System.IO.Directory.SetCurrentDirectory("..");
            var path = Directory.GetCurrentDirectory() + "\\DALREREL.TORNEVEL.Web.Host\\";
            var builder = new DbContextOptionsBuilder<SIDbContext>();
            var configuration = AppConfigurations.Get(path);

            DbContextOptionsConfigurer<SIDbContext>.Configure(builder, configuration.GetConnectionString("Default"));
            return new SIDbContext(builder.Options);
        }


    }
}
