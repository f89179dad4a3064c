/*
 * Declares a transient application service that returns a new bill number for an id and an update
 * flag.
 */
using Abp.Application.Services;
using Abp.Dependency;

namespace DALREREL.TORNEVEL.Pub.Application
{
    /// <summary>
    /// 单据编号
    /// </summary>
    public interface IBillNumberService : IApplicationService, ITransientDependency
    {
        string GetNewBillNumber(string id, bool isUpdate);
    }
}
