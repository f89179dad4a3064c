// Stand-in for SQL Server behaviour in SQLite: model conventions applied to every AbpDbContext model.
using System;
using System.Linq;
using System.Linq.Expressions;
using Abp.Domain.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore.Metadata.Conventions;

namespace Abp.EntityFrameworkCore.SqlServerStandIn
{
    /// <summary>
    /// After the model is built: ISoftDelete root entities get the filter !IsDeleted (as ABP's data filter);
    /// Guid columns compare case-insensitively (COLLATE NOCASE: EF writes upper case, Guid.ToString() is lower case);
    /// decimal columns without an explicit type get NUMERIC affinity so raw SQL sums and compares them as numbers.
    /// </summary>
    public class SqliteModelConventions : IModelFinalizingConvention
    {
        public void ProcessModelFinalizing(IConventionModelBuilder modelBuilder, IConventionContext<IConventionModelBuilder> context)
        {
            foreach (var entityType in modelBuilder.Metadata.GetEntityTypes().ToList())
            {
                var clrType = entityType.ClrType;
                if (entityType.BaseType == null && !entityType.IsOwned() && typeof(ISoftDelete).IsAssignableFrom(clrType)
                    && entityType.GetDeclaredQueryFilters().Count == 0)
                {
                    var e = Expression.Parameter(clrType, "e");
                    var isDeleted = Expression.Property(Expression.Convert(e, typeof(ISoftDelete)), nameof(ISoftDelete.IsDeleted));
                    entityType.Builder.HasQueryFilter(Expression.Lambda(Expression.Not(isDeleted), e));
                }

                foreach (var property in entityType.GetDeclaredProperties())
                {
                    var type = Nullable.GetUnderlyingType(property.ClrType) ?? property.ClrType;
                    if (type == typeof(Guid) && property.GetCollation() == null)
                        property.Builder.UseCollation("NOCASE");
                    if (type == typeof(decimal) && property.GetColumnType() == null)
                        property.Builder.HasColumnType("NUMERIC");
                }
            }
        }
    }
}
