/*
 * Declares the admin service contracts: CRUD services for users keyed by long and for
 * organizations, customers and departments keyed by Guid, an async CRUD service for roles, and an
 * empty session service.
 */
using System;
using Abp.Application.Services;
using DALREREL.TORNEVEL.Admin.Application.Dtos;
using DALREREL.TORNEVEL.Admin.Dtos;

namespace DALREREL.TORNEVEL.Admin.Application.Services
{
    public interface IUserAppService : ICrudAppService<CreateUserDto, long, AdminQueryDto>
    {
    }

    /// <summary>
    /// Roles use the async variant and a string key, matching SysRole's string Id.
    /// </summary>
    public interface IRoleAppService : IAsyncCrudAppService<RoleDto, string, AdminQueryDto>
    {
    }

    public interface IOrgAppService : ICrudAppService<OrgInfoDto, Guid, AdminQueryDto>
    {
    }

    public interface ICustomerAppService : ICrudAppService<CustomerDto, Guid, AdminQueryDto>
    {
    }

    public interface IDepartmentAppService : ICrudAppService<DepartmentDto, Guid, AdminQueryDto>
    {
    }

    public interface ISessionAppService : IApplicationService
    {
    }
}
