// Stand-in for Abp.Dapper (not served): raw SQL on the unit of work's connection and transaction, T-SQL rewritten for SQLite.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Abp.Domain.Entities;
using Abp.Domain.Uow;
using Abp.EntityFrameworkCore.SqlServerStandIn;
using Abp.EntityFrameworkCore.Uow;
using Dapper;

namespace Abp.Dapper.Repositories
{
    /// <summary>
    /// This interface has only these four raw-SQL members. Abp.Dapper's IDapperRepository also
    /// offers entity members such as Get, GetAll, Insert, Update and Delete.
    /// </summary>
    public interface IDapperRepository<TEntity, TPrimaryKey> where TEntity : class, IEntity<TPrimaryKey>
    {
        IEnumerable<TAny> Query<TAny>(string query, object parameters = null) where TAny : class;
        Task<IEnumerable<TAny>> QueryAsync<TAny>(string query, object parameters = null) where TAny : class;
        int Execute(string query, object parameters = null);
        Task<int> ExecuteAsync(string query, object parameters = null);
    }

    /// <summary>Runs in the current unit of work (or a new one), so it sees that unit of work's saved but uncommitted EF writes.</summary>
    public class DapperRepository<TEntity, TPrimaryKey> : IDapperRepository<TEntity, TPrimaryKey> where TEntity : class, IEntity<TPrimaryKey>
    {
        private readonly IUnitOfWorkManager _unitOfWorkManager;

        static DapperRepository()
        {
            GuidTextHandler.Register();
        }

        public DapperRepository(IUnitOfWorkManager unitOfWorkManager)
        {
            _unitOfWorkManager = unitOfWorkManager;
        }

        /// <summary>
        /// Before Dapper sees them, each of the four members passes the query text through
        /// TSqlRewriter.Rewrite and the parameters through GuidTextHandler.Convert. Abp.Dapper
        /// hands both to Dapper unchanged.
        /// </summary>
        public virtual IEnumerable<TAny> Query<TAny>(string query, object parameters = null) where TAny : class
            => Run((c, t) => c.Query<TAny>(TSqlRewriter.Rewrite(query), GuidTextHandler.Convert(parameters), t).ToList());

        public virtual Task<IEnumerable<TAny>> QueryAsync<TAny>(string query, object parameters = null) where TAny : class
            => RunAsync(async (c, t) => (IEnumerable<TAny>)(await c.QueryAsync<TAny>(TSqlRewriter.Rewrite(query), GuidTextHandler.Convert(parameters), t)).ToList());

        public virtual int Execute(string query, object parameters = null)
            => Run((c, t) => c.Execute(TSqlRewriter.Rewrite(query), GuidTextHandler.Convert(parameters), t));

        public virtual Task<int> ExecuteAsync(string query, object parameters = null)
            => RunAsync((c, t) => c.ExecuteAsync(TSqlRewriter.Rewrite(query), GuidTextHandler.Convert(parameters), t));

        private T Run<T>(Func<IDbConnection, IDbTransaction, T> work)
        {
            using (var uow = _unitOfWorkManager.Begin())
            {
                var open = Connection();
                var result = work(open.Connection, open.Transaction);
                uow.Complete();
                return result;
            }
        }

        private async Task<T> RunAsync<T>(Func<IDbConnection, IDbTransaction, Task<T>> work)
        {
            using (var uow = _unitOfWorkManager.Begin())
            {
                var open = Connection();
                var result = await work(open.Connection, open.Transaction);
                await uow.CompleteAsync();
                return result;
            }
        }

        private (IDbConnection Connection, IDbTransaction Transaction) Connection()
        {
            var uow = _unitOfWorkManager.Current as EfCoreUnitOfWork
                ?? throw new InvalidOperationException("The Dapper stand-in needs the EF Core unit of work (AbpEntityFrameworkCoreModule).");
            var open = uow.GetConnection(uow.ResolveConnectionString(null));
            return (open.Connection, open.Transaction);
        }
    }

    /// <summary>
    /// Guids as SQLite holds them (upper-case TEXT, as EF Core writes them): parameters are bound as such text,
    /// and TEXT (or BLOB) columns read back into Guid / Guid? members.
    /// </summary>
    public class GuidTextHandler : SqlMapper.TypeHandler<Guid>
    {
        private static bool _registered;

        public static void Register()
        {
            if (_registered) return;
            SqlMapper.AddTypeHandler(new GuidTextHandler());
            _registered = true;
        }

        /// <summary>
        /// By default Dapper binds a Guid parameter as DbType.Guid. Once registered, this handler
        /// binds it as a string holding the upper-case text instead.
        /// </summary>
        public override void SetValue(IDbDataParameter parameter, Guid value)
        {
            parameter.DbType = DbType.String;
            parameter.Value = ToText(value);
        }

        public override Guid Parse(object value) => value is byte[] bytes ? new Guid(bytes) : Guid.Parse(value.ToString());

        public static string ToText(Guid value) => value.ToString().ToUpperInvariant();

        /// <summary>Parameters of an anonymous object (or dictionary), with Guid values (and Guid lists for IN @x) as upper-case text.</summary>
        public static object Convert(object parameters)
        {
            if (parameters == null || parameters is SqlMapper.IDynamicParameters) return parameters;
            var values = parameters is IDictionary<string, object> dict
                ? dict.ToList()
                : parameters.GetType().GetProperties().Where(p => p.CanRead && p.GetIndexParameters().Length == 0)
                    .Select(p => new KeyValuePair<string, object>(p.Name, p.GetValue(parameters))).ToList();
            var result = new DynamicParameters();
            foreach (var pair in values)
            {
                object value = pair.Value;
                if (value is Guid g) value = ToText(g);
                else if (value is IEnumerable<Guid> guids) value = guids.Select(ToText).ToList();
                else if (value is IEnumerable<Guid?> nullableGuids) value = nullableGuids.Select(x => x.HasValue ? ToText(x.Value) : null).ToList();
                result.Add(pair.Key, value);
            }
            return result;
        }
    }
}
