// Stand-in for Abp.EntityFrameworkCore (not served): unit of work with one connection + transaction per connection string.
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;
using Abp.Domain.Uow;
using Abp.EntityFrameworkCore.Configuration;
using Abp.EntityFrameworkCore.SqlServerStandIn;
using Abp.Events.Bus.Entities;
using Abp.MultiTenancy;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;

namespace Abp.EntityFrameworkCore.Uow
{
    /// <summary>
    /// Opens one SQLite connection (and, when transactional, one transaction) per connection string and hands them to
    /// every DbContext it creates; contexts are cached per type. Completing saves all contexts and commits.
    /// </summary>
    public class EfCoreUnitOfWork : UnitOfWorkBase
    {
        private readonly Dictionary<string, (SqliteConnection Connection, SqliteTransaction Transaction)> _connections =
            new Dictionary<string, (SqliteConnection, SqliteTransaction)>();
        private readonly Dictionary<string, DbContext> _contexts = new Dictionary<string, DbContext>();
        private readonly AbpEfCoreConfiguration _efConfiguration;

        /// <summary>Property-injected; raised after each save of a context of this unit of work.</summary>
        public IEntityChangeEventHelper EntityChangeEventHelper { get; set; } = NullEntityChangeEventHelper.Instance;

        public EfCoreUnitOfWork(IConnectionStringResolver connectionStringResolver, IUnitOfWorkDefaultOptions defaultOptions,
            IUnitOfWorkFilterExecuter filterExecuter, IAbpEfCoreConfiguration efConfiguration)
            : base(connectionStringResolver, defaultOptions, filterExecuter)
        {
            _efConfiguration = (AbpEfCoreConfiguration)efConfiguration;
        }

        /// <summary>The context of the given type in this unit of work (created on first use, on this uow's connection and transaction).</summary>
        public virtual TDbContext GetOrCreateDbContext<TDbContext>(MultiTenancySides? multiTenancySide = null, string name = null) where TDbContext : DbContext
        {
            var connectionString = ResolveConnectionString(typeof(TDbContext), multiTenancySide);
            var key = typeof(TDbContext).FullName + "#" + connectionString + "#" + name;
            if (_contexts.TryGetValue(key, out var existing)) return (TDbContext)existing;

            var (connection, transaction) = GetConnection(connectionString);
            var context = (TDbContext)CreateContext(typeof(TDbContext), connectionString, connection);
            if (transaction != null) context.Database.UseTransaction(transaction);
            if (!SqliteSchema.IsEnsured((SqliteConnection)connection, typeof(TDbContext))) // a context no module registered
                SqliteSchema.Ensure((SqliteConnection)connection, (SqliteTransaction)transaction, new[] { typeof(TDbContext) }, t => CreateContext(t, connectionString, connection, transaction));
            _contexts[key] = context;
            return context;
        }

        /// <summary>The open connection and transaction (null when not transactional) of this unit of work for a connection string;
        /// on first open, the tables of every registered DbContext are created if missing.</summary>
        public virtual (DbConnection Connection, DbTransaction Transaction) GetConnection(string connectionString)
        {
            connectionString = SqliteStandIn.ResolveNameOrConnectionString(connectionString);
            if (_connections.TryGetValue(connectionString, out var open)) return (open.Connection, open.Transaction);

            var connection = SqliteStandIn.Open(connectionString);
            SqliteSchema.Ensure(connection, null, _efConfiguration.Actions.Keys, t => CreateContext(t, connectionString, connection));
            // BEGIN IMMEDIATE: concurrent units of work wait (busy timeout) instead of failing when a reader later writes.
            // Inside an outer unit of work that holds a transaction on the same database (RequiresNew), a deferred one
            // instead, so the inner one can at least read rather than wait for its outer.
            var transaction = Options.IsTransactional != false
                ? connection.BeginTransaction(deferred: OuterHoldsTransaction(connectionString))
                : null;
            _connections[connectionString] = (connection, transaction);
            return (connection, transaction);
        }

        private bool OuterHoldsTransaction(string connectionString)
        {
            for (var outer = Outer; outer != null; outer = outer.Outer)
                if (outer is EfCoreUnitOfWork ef && ef._connections.TryGetValue(connectionString, out var open) && open.Transaction != null)
                    return true;
            return false;
        }

        /// <summary>The connection string of this unit of work for a DbContext type (ABP's resolver; a name is looked up).</summary>
        public virtual string ResolveConnectionString(Type dbContextType, MultiTenancySides? multiTenancySide = null)
        {
            var args = new ConnectionStringResolveArgs(multiTenancySide);
            if (dbContextType != null)
            {
                args["DbContextType"] = dbContextType;
                args["DbContextConcreteType"] = dbContextType;
            }
            return SqliteStandIn.ResolveNameOrConnectionString(ResolveConnectionString(args));
        }

        // Builds the options through the module's AddDbContext action (ExistingConnection set) and creates the context.
        private DbContext CreateContext(Type dbContextType, string connectionString, DbConnection connection, DbTransaction transaction = null)
        {
            var context = AbpEfCoreConfiguration.CreateDbContext(_efConfiguration, dbContextType, connectionString, connection);
            if (transaction != null) context.Database.UseTransaction(transaction);
            if (context is AbpDbContext abpContext)
            {
                abpContext.AbpSession = AbpSession;
                abpContext.EntityChangeEventHelper = EntityChangeEventHelper;
                abpContext.UnitOfWork = this;
            }
            return context;
        }

        public override void SaveChanges()
        {
            foreach (var context in _contexts.Values.ToList()) context.SaveChanges();
        }

        public override async Task SaveChangesAsync()
        {
            foreach (var context in _contexts.Values.ToList()) await context.SaveChangesAsync();
        }

        protected override void CompleteUow()
        {
            SaveChanges();
            foreach (var open in _connections.Values) open.Transaction?.Commit();
        }

        protected override async Task CompleteUowAsync()
        {
            await SaveChangesAsync();
            foreach (var open in _connections.Values)
                if (open.Transaction != null) await open.Transaction.CommitAsync();
        }

        protected override void DisposeUow()
        {
            foreach (var context in _contexts.Values) context.Dispose();
            foreach (var open in _connections.Values)
            {
                open.Transaction?.Dispose(); // rolls back when not committed
                open.Connection.Dispose();
            }
            _contexts.Clear();
            _connections.Clear();
        }
    }

    public static class UnitOfWorkExtensions
    {
        /// <summary>The DbContext of the given type in this unit of work.</summary>
        public static TDbContext GetDbContext<TDbContext>(this IActiveUnitOfWork unitOfWork, MultiTenancySides? multiTenancySide = null, string name = null)
            where TDbContext : DbContext
        {
            if (unitOfWork == null) throw new ArgumentNullException(nameof(unitOfWork), "There is no active unit of work.");
            if (!(unitOfWork is EfCoreUnitOfWork efUow)) throw new ArgumentException("unitOfWork is not an EfCoreUnitOfWork", nameof(unitOfWork));
            return efUow.GetOrCreateDbContext<TDbContext>(multiTenancySide, name);
        }
    }
}
