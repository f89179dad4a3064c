// Stand-in for Abp.Dapper (not served): module registering the Dapper repository.
using Abp.Dapper.Repositories;
using Abp.Dependency;
using Abp.EntityFrameworkCore;
using Abp.Modules;

namespace Abp.Dapper
{
    [DependsOn(typeof(AbpEntityFrameworkCoreModule))]
    public class AbpDapperModule : AbpModule
    {
        public override void Initialize()
        {
            IocManager.Register(typeof(IDapperRepository<,>), typeof(DapperRepository<,>), DependencyLifeStyle.Transient);
        }
    }
}
