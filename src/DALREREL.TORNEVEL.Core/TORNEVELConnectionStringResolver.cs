/*
 * Subclass of ABP's default resolver with no overrides, so connection-string lookups behave as in
 * the base class.
 */
using Abp.Configuration.Startup;
using Abp.Domain.Uow;

namespace DALREREL.TORNEVEL
{
    /// <summary>
    /// 数据库连接：所有模块共用一个库（连接串 "Default"）
    /// </summary>
    public class TORNEVELConnectionStringResolver : DefaultConnectionStringResolver
    {
        public TORNEVELConnectionStringResolver(IAbpStartupConfiguration configuration)
            : base(configuration)
        {
        }
    }
}
