// Stand-in for SQL Server migrations (compiled, never applied here): creates the missing tables/columns/indexes of a DbContext's model in SQLite.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Migrations.Operations;
using Microsoft.EntityFrameworkCore.Storage;

namespace Abp.EntityFrameworkCore.SqlServerStandIn
{
    /// <summary>"Create if missing", table by table, so several contexts can share one database in any order.</summary>
    public static class SqliteSchema
    {
        private static readonly object Gate = new object();

        // Per database file: the context types already ensured, and the table count seen after that
        // (a different count, e.g. a deleted and re-created file, makes it ensure again).
        private static readonly Dictionary<string, (HashSet<Type> Types, long TableCount)> Ensured =
            new Dictionary<string, (HashSet<Type>, long)>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Ensures the tables of the given context types on this connection; createContext makes a context on it (using the transaction, if any).</summary>
        public static void Ensure(SqliteConnection connection, SqliteTransaction transaction, IEnumerable<Type> contextTypes, Func<Type, DbContext> createContext)
        {
            lock (Gate)
            {
                var key = connection.DataSource ?? "";
                var count = TableCount(connection, transaction);
                if (!Ensured.TryGetValue(key, out var state) || state.TableCount != count || key == ":memory:" || key == "")
                    state = (new HashSet<Type>(), count);
                foreach (var type in contextTypes.Where(t => !state.Types.Contains(t)).ToList())
                {
                    try
                    {
                        using (var context = createContext(type))
                            CreateMissing(context);
                    }
                    catch (Exception e)
                    {
                        throw new InvalidOperationException($"Creating the SQLite tables of {type.FullName} failed: {e.Message}", e);
                    }
                    state.Types.Add(type);
                }
                Ensured[key] = (state.Types, TableCount(connection, transaction));
            }
        }

        /// <summary>True when this context type was already ensured on the database of the connection.</summary>
        public static bool IsEnsured(SqliteConnection connection, Type contextType)
        {
            lock (Gate)
                return Ensured.TryGetValue(connection.DataSource ?? "", out var state) && state.Types.Contains(contextType);
        }

        /// <summary>Creates the context's missing tables (no foreign keys), adds missing columns, creates missing indexes and the cascade-delete triggers.</summary>
        public static void CreateMissing(DbContext context)
        {
            var connection = (SqliteConnection)context.Database.GetDbConnection();
            var transaction = (SqliteTransaction)context.Database.CurrentTransaction?.GetDbTransaction();
            var model = context.GetService<IDesignTimeModel>().Model;
            var operations = context.GetService<IMigrationsModelDiffer>().GetDifferences(null, model.GetRelationalModel());
            var generator = context.GetService<IMigrationsSqlGenerator>();

            var existing = new HashSet<string>(Query(connection, transaction, "SELECT name FROM sqlite_master WHERE type='table'"), StringComparer.OrdinalIgnoreCase);
            var createdNow = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            // SQL Server's ON DELETE CASCADE between tables of this context (no foreign keys are created here, so no other check applies)
            var cascades = operations.OfType<CreateTableOperation>().SelectMany(t => t.ForeignKeys)
                .Where(fk => fk.OnDelete == ReferentialAction.Cascade && !string.Equals(fk.PrincipalTable, fk.Table, StringComparison.OrdinalIgnoreCase)).ToList();

            void Run(MigrationOperation op, Func<string, string> patch)
            {
                foreach (var command in generator.Generate(new[] { op }, model))
                    Execute(connection, transaction, patch(command.CommandText));
            }

            foreach (var op in operations)
            {
                switch (op)
                {
                    // An existing table only gains its missing columns, skipping computed ones;
                    // columns whose type or nullability changed and columns no longer in the model
                    // stay as they are, where a migration would alter or drop them.
                    case CreateTableOperation table when existing.Contains(table.Name):
                        var columns = new HashSet<string>(Query(connection, transaction, $"SELECT name FROM pragma_table_info('{table.Name.Replace("'", "''")}')"), StringComparer.OrdinalIgnoreCase);
                        foreach (var column in table.Columns.Where(c => !columns.Contains(c.Name) && c.ComputedColumnSql == null))
                            Run(ToAddColumn(column), sql => sql);
                        break;
                    case CreateTableOperation table:
                        // Foreign keys are removed from the generated CREATE TABLE, whereas SQL
                        // Server migrations create them, so references are not enforced here and
                        // only cascading deletes are imitated, by the triggers made at the end.
                        table.ForeignKeys.Clear();
                        Run(table, sql => ReplaceFirst(sql, "CREATE TABLE ", "CREATE TABLE IF NOT EXISTS "));
                        existing.Add(table.Name);
                        createdNow.Add(table.Name);
                        break;
                    case CreateIndexOperation _:
                        Run(op, sql => ReplaceFirst(ReplaceFirst(sql, "CREATE INDEX ", "CREATE INDEX IF NOT EXISTS "), "CREATE UNIQUE INDEX ", "CREATE UNIQUE INDEX IF NOT EXISTS "));
                        break;
                    case InsertDataOperation insert when createdNow.Contains(insert.Table):
                        Run(op, sql => sql); // HasData seed of a table made just now
                        break;
                }
            }
            // ON DELETE CASCADE is imitated by one AFTER DELETE trigger for each cascading foreign
            // key between two different tables of this context; a key pointing at its own table
            // gets none.
            foreach (var fk in cascades)
                Execute(connection, transaction, $"CREATE TRIGGER IF NOT EXISTS \"CASCADE_{fk.Name}\" AFTER DELETE ON \"{fk.PrincipalTable}\" BEGIN DELETE FROM \"{fk.Table}\" WHERE "
                    + string.Join(" AND ", fk.Columns.Select((c, i) => $"\"{c}\" = OLD.\"{fk.PrincipalColumns[i]}\"")) + "; END");
        }

        // ALTER TABLE ADD COLUMN needs a default for NOT NULL columns: the CLR default.
        private static AddColumnOperation ToAddColumn(AddColumnOperation c)
        {
            var add = new AddColumnOperation
            {
                Name = c.Name, Table = c.Table, Schema = c.Schema, ClrType = c.ClrType, ColumnType = c.ColumnType,
                IsUnicode = c.IsUnicode, IsFixedLength = c.IsFixedLength, MaxLength = c.MaxLength, Precision = c.Precision, Scale = c.Scale,
                IsRowVersion = c.IsRowVersion, IsNullable = c.IsNullable, DefaultValue = c.DefaultValue, DefaultValueSql = c.DefaultValueSql,
                Collation = c.Collation, Comment = c.Comment
            };
            if (!add.IsNullable && add.DefaultValue == null && add.DefaultValueSql == null)
                add.DefaultValue = add.ClrType == typeof(string) ? "" : add.ClrType == typeof(byte[]) ? new byte[0] : Activator.CreateInstance(add.ClrType);
            return add;
        }

        private static string ReplaceFirst(string text, string find, string replacement)
        {
            var i = text.IndexOf(find, StringComparison.Ordinal);
            return i < 0 || text.IndexOf(replacement, StringComparison.Ordinal) >= 0 ? text : text.Substring(0, i) + replacement + text.Substring(i + find.Length);
        }

        private static long TableCount(SqliteConnection connection, SqliteTransaction transaction)
        {
            using (var cmd = connection.CreateCommand())
            {
                cmd.Transaction = transaction;
                cmd.CommandText = "SELECT count(*) FROM sqlite_master WHERE type='table'";
                return (long)cmd.ExecuteScalar();
            }
        }

        private static List<string> Query(SqliteConnection connection, SqliteTransaction transaction, string sql)
        {
            var result = new List<string>();
            using (var cmd = connection.CreateCommand())
            {
                cmd.Transaction = transaction;
                cmd.CommandText = sql;
                using (var reader = cmd.ExecuteReader())
                    while (reader.Read()) result.Add(reader.GetString(0));
            }
            return result;
        }

        private static void Execute(SqliteConnection connection, SqliteTransaction transaction, string sql)
        {
            using (var cmd = connection.CreateCommand())
            {
                cmd.Transaction = transaction;
                cmd.CommandText = sql;
                cmd.ExecuteNonQuery();
            }
        }
    }
}
