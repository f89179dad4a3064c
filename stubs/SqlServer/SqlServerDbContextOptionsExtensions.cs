// Stand-in for Microsoft.EntityFrameworkCore.SqlServer (SQL Server cannot run here): UseSqlServer configures SQLite instead.
using System.Data.Common;
using Abp.EntityFrameworkCore.SqlServerStandIn;

namespace Microsoft.EntityFrameworkCore
{
    public static class SqlServerDbContextOptionsExtensions
    {
        /// <summary>SQLite on the file the connection string names (its folder is created when missing).</summary>
        public static DbContextOptionsBuilder UseSqlServer(this DbContextOptionsBuilder optionsBuilder, string connectionString)
        {
            connectionString = SqliteStandIn.ResolveNameOrConnectionString(connectionString);
            SqliteStandIn.EnsureDirectory(connectionString);
            return optionsBuilder.UseSqlite(connectionString).AddInterceptors(SqliteConnectionPreparer.Instance)
                .ReplaceService<Microsoft.EntityFrameworkCore.Query.IMethodCallTranslatorProvider, SqliteGuidMethodCallTranslatorProvider>();
        }

        /// <summary>SQLite on an existing (SQLite) connection.</summary>
        public static DbContextOptionsBuilder UseSqlServer(this DbContextOptionsBuilder optionsBuilder, DbConnection connection)
            => optionsBuilder.UseSqlite(connection).AddInterceptors(SqliteConnectionPreparer.Instance)
                .ReplaceService<Microsoft.EntityFrameworkCore.Query.IMethodCallTranslatorProvider, SqliteGuidMethodCallTranslatorProvider>();

        public static DbContextOptionsBuilder<TContext> UseSqlServer<TContext>(this DbContextOptionsBuilder<TContext> optionsBuilder, string connectionString) where TContext : DbContext
            => (DbContextOptionsBuilder<TContext>)UseSqlServer((DbContextOptionsBuilder)optionsBuilder, connectionString);

        public static DbContextOptionsBuilder<TContext> UseSqlServer<TContext>(this DbContextOptionsBuilder<TContext> optionsBuilder, DbConnection connection) where TContext : DbContext
            => (DbContextOptionsBuilder<TContext>)UseSqlServer((DbContextOptionsBuilder)optionsBuilder, connection);
    }
}

namespace Microsoft.EntityFrameworkCore.Metadata
{
    /// <summary>Named by the compiled SQL Server migrations (never applied here).</summary>
    public enum SqlServerValueGenerationStrategy { None, SequenceHiLo, IdentityColumn }
}
