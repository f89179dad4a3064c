/*
 * Supplies the contract data context at run time, through options passed to its constructor, and
 * at design time, when EF Core tooling calls the factory. The factory moves to the parent
 * directory, reads configuration from the Web.Host folder there, and passes that configuration's
 * "Default" connection string to the shared options configurer.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Design;
using Microsoft.Extensions.Configuration;
using DALREREL.TORNEVEL.Core;
using DALREREL.TORNEVEL.Contract.Domain.Entities;
using System.IO;

namespace DALREREL.TORNEVEL.Contract
{
    public class TORNEVELContractDbContextFactory : IDesignTimeDbContextFactory<ContractDbContext>
    {
        public ContractDbContext CreateDbContext(string[] args)
        {
            // This changes the working directory for the whole process, so the Web.Host path below
            // is resolved one level above the folder the tool was started in.
            Directory.SetCurrentDirectory("..");
            // The path is joined with backslashes, so it matches a Windows folder layout, and it
            // ends with a separator so it can be used as a base directory.
            var hostPath = Directory.GetCurrentDirectory() + "\\DALREREL.TORNEVEL.Web.Host\\";
            var configPath = hostPath;
            var builder = new DbContextOptionsBuilder<ContractDbContext>();
            var configuration = AppConfigurations.Get(configPath);

            DbContextOptionsConfigurer<ContractDbContext>.Configure(
                builder,
                configuration.GetConnectionString("Default")
                );

            return new ContractDbContext(builder.Options);
        }
    }
    public class ContractDbContext : TORNEVELCommonContext<ContractDbContext>
    {
        /* Define a DbSet for each entity of the application */
        public virtual DbSet<ContractMain> ContractMain { get; set; }
        public virtual DbSet<ConDataAuthority> ConDataAuthority { get; set; }
        public virtual DbSet<ContractSub> ContractSub { get; set; }
        public virtual DbSet<ConChange> ConChange { get; set; }
        public virtual DbSet<Con_ProductStandard> Con_ProductStandard { get; set; }
        public virtual DbSet<Con_StandardDeduction> Con_StandardDeduction { get; set; }
        public virtual DbSet<ConPaymentTip> ConPaymentTip { get; set; }

        public ContractDbContext(DbContextOptions<ContractDbContext> options)
            : base(options)
        {

        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // No mappings are added here, so model configuration is left to the base context and
            // to EF Core conventions for the DbSet types above.
            base.OnModelCreating(modelBuilder);
        }
    }
}
