/*
 * Runs the three host seeders on one shared context in a fixed order: functions, then the role and
 * user (whose permission grants read those functions), then the remaining seed data. A final
 * SaveChanges flushes anything still pending.
 */
using Abp.Configuration;
using Abp.Timing;
using Microsoft.Extensions.Options;

namespace DALREREL.TORNEVEL.Core.Seed.Host;
public class InitialHostDbBuilder
{
    private readonly TORNEVELDbContext _context;

    public InitialHostDbBuilder(TORNEVELDbContext context)
    {
        _context = context;
    }

    public void Create()
    {
        new HostMenuAndFunctionsCreator(_context).Create();
        new HostRoleAndUserCreator(_context).Create();
        new HostSeedDataCreator(_context).Create();

        _context.SaveChanges();
    }
}
