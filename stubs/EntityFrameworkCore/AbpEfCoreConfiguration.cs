// Stand-in for Abp.EntityFrameworkCore (not served): Configuration.Modules.AbpEfCore().AddDbContext<T>(...).
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Reflection;
using Abp.Configuration.Startup;
using Microsoft.EntityFrameworkCore;

namespace Abp.EntityFrameworkCore.Configuration
{
    public interface IAbpEfCoreConfiguration
    {
        void AddDbContext<TDbContext>(Action<AbpDbContextConfiguration<TDbContext>> action) where TDbContext : DbContext;
    }

    /// <summary>Holds the AddDbContext actions of the modules, by context type.</summary>
    public class AbpEfCoreConfiguration : IAbpEfCoreConfiguration
    {
        internal readonly Dictionary<Type, Delegate> Actions = new Dictionary<Type, Delegate>();

        public void AddDbContext<TDbContext>(Action<AbpDbContextConfiguration<TDbContext>> action) where TDbContext : DbContext
        {
            Actions[typeof(TDbContext)] = action;
        }

        /// <summary>Runs the registered action for the type (or plain SQLite when none) and creates the context with those options.</summary>
        internal static DbContext CreateDbContext(AbpEfCoreConfiguration configuration, Type dbContextType, string connectionString, DbConnection existingConnection)
        {
            // The options are created with Activator from the options alone, unlike ABP, which
            // resolves the context from its IoC container; so here the type needs a public
            // constructor that takes just the options.
            var method = typeof(AbpEfCoreConfiguration).GetMethod(nameof(BuildOptions), BindingFlags.NonPublic | BindingFlags.Static).MakeGenericMethod(dbContextType);
            var options = (DbContextOptions)method.Invoke(null, new object[] { configuration, connectionString, existingConnection });
            return (DbContext)Activator.CreateInstance(dbContextType, options);
        }

        private static DbContextOptions BuildOptions<TDbContext>(AbpEfCoreConfiguration configuration, string connectionString, DbConnection existingConnection)
            where TDbContext : DbContext
        {
            var config = new AbpDbContextConfiguration<TDbContext>(connectionString, existingConnection);
            // With no registered action this falls back to SQL Server on the given connection or
            // string, unlike ABP, which throws when it finds no configurer or registered options
            // for the context.
            if (configuration != null && configuration.Actions.TryGetValue(typeof(TDbContext), out var action))
                ((Action<AbpDbContextConfiguration<TDbContext>>)action)(config);
            else if (existingConnection != null)
                config.DbContextOptions.UseSqlServer(existingConnection);
            else
                config.DbContextOptions.UseSqlServer(connectionString);
            return config.DbContextOptions.Options;
        }
    }

    /// <summary>What the AddDbContext action receives.</summary>
    public class AbpDbContextConfiguration<TDbContext> where TDbContext : DbContext
    {
        public string ConnectionString { get; }
        public DbConnection ExistingConnection { get; }
        public DbContextOptionsBuilder<TDbContext> DbContextOptions { get; }

        public AbpDbContextConfiguration(string connectionString, DbConnection existingConnection)
        {
            ConnectionString = connectionString;
            ExistingConnection = existingConnection;
            DbContextOptions = new DbContextOptionsBuilder<TDbContext>();
        }
    }

    public static class AbpEfCoreConfigurationExtensions
    {
        public static IAbpEfCoreConfiguration AbpEfCore(this IModuleConfigurations configurations)
            => configurations.AbpConfiguration.Get<IAbpEfCoreConfiguration>();
    }
}

namespace Abp.EntityFrameworkCore.Configuration.Startup
{
    /// <summary>Same extension for files that import this namespace (as the AC module does).</summary>
    public static class AbpEfCoreStartupConfigurationExtensions
    {
        public static Abp.EntityFrameworkCore.Configuration.IAbpEfCoreConfiguration AbpEfCore(this IModuleConfigurations configurations)
            => configurations.AbpConfiguration.Get<Abp.EntityFrameworkCore.Configuration.IAbpEfCoreConfiguration>();
    }
}
