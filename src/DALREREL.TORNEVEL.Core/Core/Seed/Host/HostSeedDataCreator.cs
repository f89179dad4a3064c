/*
 * Reads each embedded resource ending in .json in name order. Each resource is an object mapping
 * table names to arrays of row objects. The rows are written with raw ADO.NET commands on the
 * context's own connection. Tables that the database lacks are skipped. Each row is inserted by
 * one INSERT … SELECT … WHERE NOT EXISTS statement on its Id. Commands join the context's current
 * transaction when one is open.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;
using Newtonsoft.Json.Linq;
using System.Data.Common;
using System.IO;
using System.Linq;

namespace DALREREL.TORNEVEL.Core.Seed.Host;
/// <summary>
/// 插入业务读取但没有代码写入的基础数据（Seed/Host/*.json：表名 → 行），已存在的 Id 不再插入
/// </summary>
public class HostSeedDataCreator
{
    private readonly TORNEVELDbContext _context;

    public HostSeedDataCreator(TORNEVELDbContext context)
    {
        _context = context;
    }

    public void Create()
    {
        var assembly = typeof(HostSeedDataCreator).Assembly;
        // Sorting by resource name gives a fixed load order across runs.
        foreach (var name in assembly.GetManifestResourceNames().Where(x => x.EndsWith(".json")).OrderBy(x => x))
        {
            using (var reader = new StreamReader(assembly.GetManifestResourceStream(name)))
            {
                foreach (var table in JObject.Parse(reader.ReadToEnd()).Properties())
                {
                    if (!TableExists(table.Name))
                        continue;
                    // Each element must be a JSON object whose values are scalars, since
                    // InsertIfMissing casts every value to JValue.
                    foreach (JObject row in table.Value)
                        InsertIfMissing(table.Name, row);
                }
            }
        }
    }

    private DbCommand CreateCommand(string sql)
    {
        var command = _context.Database.GetDbConnection().CreateCommand();
        // A command on a connection with an open transaction must carry that transaction; null
        // when none is active.
        command.Transaction = _context.Database.CurrentTransaction?.GetDbTransaction();
        command.CommandText = sql;
        return command;
    }

    private bool TableExists(string table)
    {
        try
        {
            // WHERE 1=0 returns no rows, so only the existence of the table is tested; a missing
            // table raises DbException and yields false.
            using (var command = CreateCommand($"SELECT COUNT(*) FROM \"{table}\" WHERE 1=0"))
                command.ExecuteScalar();
            return true;
        }
        catch (DbException)
        {
            return false;
        }
    }

    private void InsertIfMissing(string table, JObject row)
    {
        var columns = row.Properties().Select(x => x.Name).ToList();
        // Example: a row with Id, Name and IsActive builds INSERT INTO "T"
        // ("Id","Name","IsActive") SELECT @p0,@p1,@p2 WHERE NOT EXISTS (SELECT 1 FROM "T" WHERE
        // "Id" = @p0). Identifiers are double-quoted and values go in as parameters. The Id
        // parameter is reused for the existence check.
        var sql = $"INSERT INTO \"{table}\" ({string.Join(",", columns.Select(x => $"\"{x}\""))}) " +
                  $"SELECT {string.Join(",", columns.Select((x, i) => "@p" + i))} " +
                  $"WHERE NOT EXISTS (SELECT 1 FROM \"{table}\" WHERE \"Id\" = @p{columns.IndexOf("Id")})";
        using (var command = CreateCommand(sql))
        {
            for (var i = 0; i < columns.Count; i++)
            {
                var parameter = command.CreateParameter();
                parameter.ParameterName = "@p" + i;
                var value = ((JValue)row[columns[i]]).Value;
                // JSON true/false become 1/0 and JSON null becomes DBNull; other values pass
                // through unchanged.
                parameter.Value = value is bool flag ? (flag ? 1 : 0) : value ?? System.DBNull.Value;
                command.Parameters.Add(parameter);
            }
            command.ExecuteNonQuery();
        }
    }
}
