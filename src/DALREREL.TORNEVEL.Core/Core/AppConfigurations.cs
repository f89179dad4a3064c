/*
 * Builds and caches configuration roots from appsettings.json, an optional environment-specific
 * file and environment variables. It also gives design-time DbContexts their SQL Server setup.
 * Repeat calls with the same path, environment and flag share one cached root. GetAppConfiguration
 * lets hosting code fetch the root for its content root path and environment name.
 */
using Abp.Extensions;
using Microsoft.AspNetCore.Hosting;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using System.Collections.Concurrent;
using DALREREL.TORNEVEL.Core;

namespace DALREREL.TORNEVEL.Core
{
    /// <summary>
    /// 读取 appsettings.json（及 appsettings.{环境}.json）
    /// </summary>
    public static class AppConfigurations
    {
        private static readonly ConcurrentDictionary<string, IConfigurationRoot> ConfigurationCache = new ConcurrentDictionary<string, IConfigurationRoot>();

        public static IConfigurationRoot Get(string path, string environmentName = null, bool addUserSecrets = false)
        {
            // Example: path /app, environment Production and flag false give
            // "/app#Production#False". A null environment leaves the middle part empty.
            var cacheKey = path + "#" + environmentName + "#" + addUserSecrets;
            // Under concurrent first calls the factory may run more than once, but only one root
            // is stored and returned.
            return ConfigurationCache.GetOrAdd(cacheKey, _ =>
            {
                var builder = new ConfigurationBuilder()
                    .SetBasePath(path)
                    .AddJsonFile("appsettings.json", optional: true, reloadOnChange: true);
                // A null, empty or blank environment name skips the environment file.
                if (!environmentName.IsNullOrWhiteSpace())
                    builder = builder.AddJsonFile($"appsettings.{environmentName}.json", optional: true);
                // Environment variables are added last, so they override keys from both JSON
                // files.
                return builder.AddEnvironmentVariables().Build();
            });
        }
    }

    /// <summary>
    /// 设计时 DbContext 的数据库配置
    /// </summary>
    public static class DbContextOptionsConfigurer<TDbContext> where TDbContext : DbContext
    {
        public static void Configure(DbContextOptionsBuilder<TDbContext> builder, string connectionString)
        {
            // The context is configured for SQL Server with the given connection string.
            builder.UseSqlServer(connectionString);
        }
    }
}

namespace DALREREL.TORNEVEL
{
    public static class HostingEnvironmentExtensions
    {
#pragma warning disable CS0618
        /// <summary>
        /// IHostingEnvironment is obsolete, hence the warning suppression around the signature.
        /// </summary>
        public static IConfigurationRoot GetAppConfiguration(this IHostingEnvironment env)
#pragma warning restore CS0618
        {
            return AppConfigurations.Get(env.ContentRootPath, env.EnvironmentName);
        }
    }
}
