// Stand-in for SQL Server behaviour in SQLite: Guid.ToString() in a query compares without regard to case, as SQL Server's default collation does.
using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Microsoft.EntityFrameworkCore.Query;
using Microsoft.EntityFrameworkCore.Query.SqlExpressions;
using Microsoft.EntityFrameworkCore.Sqlite.Query.Internal;

namespace Abp.EntityFrameworkCore.SqlServerStandIn
{
    /// <summary>
    /// SQLite's translators with one in front: a Guid column's ToString() becomes lower(CAST(x AS TEXT)) COLLATE NOCASE, so that
    /// `x.ProductId.ToString() == productId` matches whether the string is upper case (as stored) or lower case (Guid.ToString()),
    /// and `ids.Contains(x.Id.ToString())` (instr, which ignores the collation) finds the ids as Guid.ToString() and JSON write them.
    /// </summary>
#pragma warning disable EF1001
    public class SqliteGuidMethodCallTranslatorProvider : SqliteMethodCallTranslatorProvider
    {
        public SqliteGuidMethodCallTranslatorProvider(RelationalMethodCallTranslatorProviderDependencies dependencies)
            : base(dependencies)
        {
            AddTranslators(new IMethodCallTranslator[] { new GuidToStringTranslator(dependencies.SqlExpressionFactory) });
        }
    }
#pragma warning restore EF1001

    public class GuidToStringTranslator : IMethodCallTranslator
    {
        private readonly ISqlExpressionFactory _sqlExpressionFactory;

        public GuidToStringTranslator(ISqlExpressionFactory sqlExpressionFactory)
        {
            _sqlExpressionFactory = sqlExpressionFactory;
        }

        public SqlExpression Translate(SqlExpression instance, MethodInfo method, IReadOnlyList<SqlExpression> arguments, IDiagnosticsLogger<DbLoggerCategory.Query> logger)
        {
            if (instance == null || method.Name != nameof(ToString) || arguments.Count != 0
                || (Nullable.GetUnderlyingType(instance.Type) ?? instance.Type) != typeof(Guid))
                return null;
            var text = _sqlExpressionFactory.Function("lower", new[] { _sqlExpressionFactory.Convert(instance, typeof(string)) }, true, new[] { true }, typeof(string));
            return new CollateExpression(text, "NOCASE");
        }
    }
}
