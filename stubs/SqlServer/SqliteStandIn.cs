// Stand-in for SQL Server (cannot run here): opening SQLite connections the way the project needs them.
using System;
using System.Configuration;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore.Diagnostics;

namespace Abp.EntityFrameworkCore.SqlServerStandIn
{
    /// <summary>Connection-string handling and per-connection setup (busy timeout, WAL, T-SQL helper functions).</summary>
    public static class SqliteStandIn
    {
        /// <summary>How long a connection waits for another one's lock before failing.</summary>
        public const int BusyTimeoutMs = 30000;

        /// <summary>A connection string as given, or the one a name stands for (as ABP's resolver did, from the .config file).</summary>
        public static string ResolveNameOrConnectionString(string nameOrConnectionString)
        {
            if (string.IsNullOrWhiteSpace(nameOrConnectionString) || nameOrConnectionString.Contains("="))
                return nameOrConnectionString;
            var fromConfig = ConfigurationManager.ConnectionStrings[nameOrConnectionString];
            return fromConfig?.ConnectionString ?? nameOrConnectionString;
        }

        /// <summary>Creates the folder of a file data source when it is missing.</summary>
        public static void EnsureDirectory(string connectionString)
        {
            var dataSource = new SqliteConnectionStringBuilder(connectionString).DataSource;
            if (string.IsNullOrEmpty(dataSource) || dataSource == ":memory:" || dataSource.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
                return;
            var dir = Path.GetDirectoryName(Path.GetFullPath(dataSource));
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
        }

        /// <summary>Opens a connection for the (resolved) connection string, set up by <see cref="Prepare"/>.</summary>
        public static SqliteConnection Open(string connectionString)
        {
            connectionString = ResolveNameOrConnectionString(connectionString);
            EnsureDirectory(connectionString);
            var connection = new SqliteConnection(connectionString) { DefaultTimeout = BusyTimeoutMs / 1000 };
            connection.Open();
            Prepare(connection);
            return connection;
        }

        /// <summary>Busy timeout, WAL journal, and the SQLite functions that stand in for T-SQL ones.</summary>
        public static void Prepare(SqliteConnection connection)
        {
            using (var cmd = connection.CreateCommand())
            {
                cmd.CommandText = "PRAGMA busy_timeout = " + BusyTimeoutMs + "; PRAGMA journal_mode = WAL;";
                cmd.ExecuteNonQuery();
            }
            connection.CreateFunction("NEWID", () => Guid.NewGuid().ToString().ToUpperInvariant());
            connection.CreateFunction<string, long, string>("TSQL_DATEFMT", FormatDate, isDeterministic: true);
        }

        /// <summary>CONVERT(varchar, date, style) for the usual styles; null when the value is no date.</summary>
        public static string FormatDate(string value, long style)
        {
            if (value == null) return null;
            if (!DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out var d)
                && !DateTime.TryParse(value, CultureInfo.CurrentCulture, DateTimeStyles.None, out d))
                return null;
            switch (style)
            {
                case 23: return d.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                case 111: return d.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture);
                case 112: return d.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
                case 108: case 8: return d.ToString("HH:mm:ss", CultureInfo.InvariantCulture);
                case 20: case 120: return d.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                case 21: case 121: case 25: return d.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
                case 126: return d.ToString("yyyy-MM-ddTHH:mm:ss.fff", CultureInfo.InvariantCulture);
                default: return d.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            }
        }
    }

    /// <summary>Prepares connections that EF opens itself (UseSqlServer(string)).</summary>
    public class SqliteConnectionPreparer : DbConnectionInterceptor
    {
        public static readonly SqliteConnectionPreparer Instance = new SqliteConnectionPreparer();

        public override void ConnectionOpened(DbConnection connection, ConnectionEndEventData eventData)
        {
            if (connection is SqliteConnection sqlite) SqliteStandIn.Prepare(sqlite);
        }

        public override Task ConnectionOpenedAsync(DbConnection connection, ConnectionEndEventData eventData, CancellationToken cancellationToken = default)
        {
            ConnectionOpened(connection, eventData);
            return Task.CompletedTask;
        }
    }
}
