/*
 * Links the current user's organization and a given customer in both directions by storing two
 * association rows, and each row is inserted only if it is absent. The organization id comes from
 * the property-injected user service. Any exception, including a missing organization id, is
 * swallowed and reported as false.
 */
using Abp.Dependency;
using Abp.Domain.Entities;
using Abp.Domain.Repositories;
using Abp.Runtime.Session;
using System;
using System.Linq;
using DALREREL.TORNEVEL.Core.Application;
using DALREREL.TORNEVEL.Notifications;
using DALREREL.TORNEVEL.Organizations;

namespace DALREREL.TORNEVEL.Core
{
    /// <summary>
    /// 客户服务
    /// </summary>
    public class CustomerService : ICustomerService, ITransientDependency
    {
        /// <summary>
        /// Association rows, each pairing an OrgId with a CustomerId.
        /// </summary>
        private readonly IRepository<CustomerAssociated, Guid> _associated;
        public NotificationService _notificationService { get; set; }
        public UserService userService { get; set; }
        public CustomerService(IRepository<CustomerAssociated, Guid> associated)
        {
            _associated = associated;
        }
        /// <summary>
        /// 添加相关联的客户
        /// </summary>
        /// <param name="customerId"></param>
        /// <returns></returns>
        public bool AddAssociated(Guid customerId)
        {
            try
            {
                // Forward link, with the current organization as OrgId and the customer as
                // CustomerId.
                if (_associated.GetAll().Where(x => x.OrgId == userService.OrgId.Value && x.CustomerId == customerId).Count() == 0)
                {
                    CustomerAssociated customerAssociated = new CustomerAssociated();
                    customerAssociated.CustomerId = customerId;
                    customerAssociated.IsSelf = false;
                    customerAssociated.OrgId = userService.OrgId.Value;
                    _associated.Insert(customerAssociated);
                }

                // Reverse link with the roles swapped; the existence checks mean a repeated call
                // adds no duplicate rows.
                if (_associated.GetAll().Where(x => x.CustomerId == userService.OrgId.Value && x.OrgId == customerId).Count() == 0)
                {
                    CustomerAssociated customerAssociated = new CustomerAssociated();
                    customerAssociated.CustomerId = userService.OrgId.Value;
                    customerAssociated.IsSelf = false;
                    customerAssociated.OrgId = customerId;
                    _associated.Insert(customerAssociated);
                }
                return true;
            }
            catch (Exception)
            {

                // Reached when OrgId has no value or a query or insert throws.
                return false;
            }
        }
    }
}
