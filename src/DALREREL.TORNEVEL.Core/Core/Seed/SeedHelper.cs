/*
 * Entry points for host seeding. The IIocResolver overload resolves a unit-of-work manager and
 * begins a unit of work that suppresses any ambient transaction. It takes the host-side context
 * from that unit of work, runs the seed action and completes it. The context overload turns off
 * automatic tenant-id assignment before running the builder.
 */
using Abp.Dependency;
using Abp.Domain.Uow;
using Abp.EntityFrameworkCore.Uow;
using Abp.MultiTenancy;
using Microsoft.EntityFrameworkCore;
using System;
using System.Transactions;
using DALREREL.TORNEVEL.Core.Seed.Host;

namespace DALREREL.TORNEVEL.Core.Seed;
public static class SeedHelper
{
    public static void SeedHostDb(IIocResolver iocResolver)
    {
        WithDbContext<TORNEVELDbContext>(iocResolver, SeedHostDb);
    }

    public static void SeedHostDb(TORNEVELDbContext context)
    {
        // With this flag set, seeded rows are not stamped with a tenant id, so they stay host
        // data.
        context.SuppressAutoSetTenantId = true;
        new InitialHostDbBuilder(context).Create();
    }

    private static void WithDbContext<TDbContext>(IIocResolver iocResolver, Action<TDbContext> contextAction)
        where TDbContext : DbContext
    {
        using (var uowManager = iocResolver.ResolveAsDisposable<IUnitOfWorkManager>())
        {
            // TransactionScopeOption.Suppress keeps the seeding out of any surrounding ambient
            // transaction.
            using (var uow = uowManager.Object.Begin(TransactionScopeOption.Suppress))
            {
                var context = uowManager.Object.Current.GetDbContext<TDbContext>(MultiTenancySides.Host);
                contextAction(context);
                // Complete must be called before the using block disposes the unit of work for the
                // work to finish normally.
                uow.Complete();
            }
        }
    }
}
