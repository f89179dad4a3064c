/*
 * Exposes bill-number generation as a service, passing the id and update flag straight to the
 * property-injected billNumberManage, with auditing off.
 */
using Abp.Application.Services;
using Abp.Auditing;
using DALREREL.TORNEVEL.Pub.Domain.Service;

namespace DALREREL.TORNEVEL.Pub.Application.Services
{
    public class BillNumberAppService : ApplicationService, IBillNumberService
    {
        public BillNumberManage billNumberManage { get; set; }

        [DisableAuditing]
        public string GetNewBillNumber(string id, bool isUpdate)
        {
            return billNumberManage.GetNewBillNumber(id, isUpdate);
        }
    }
}
