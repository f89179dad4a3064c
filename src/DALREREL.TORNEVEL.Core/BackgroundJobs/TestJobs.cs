/*
 * ABP background job that logs its string argument at debug level.
 */
using Abp.BackgroundJobs;
using Abp.Dependency;

namespace DALREREL.TORNEVEL.BackgroundJobs
{
    public class TestJobs : BackgroundJob<string>, ITransientDependency
    {
        public override void Execute(string number)
        {
            // A null argument throws here, before anything is logged.
            Logger.Debug(number.ToString());
        }
    }
}
