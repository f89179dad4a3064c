/*
 * Defines the AutoMapper maps that convert between admin-side DTOs and domain entities for
 * organizations, customers, users, roles, permissions, functions, departments and tenant
 * notifications. Most DTO-to-entity maps share a condition that copies a member only when its
 * source value is non-null and not the empty Guid, so mapping a DTO onto an existing entity
 * changes only the supplied values. Entity-to-DTO maps mostly flatten related entities or rename
 * members. Listed Ignore calls keep the named destination members unchanged by these maps.
 */
using System;
using System.Linq.Expressions;
using AutoMapper;
using Abp.Domain.Entities;
using Abp.Notifications;
using DALREREL.TORNEVEL.Departments;
using DALREREL.TORNEVEL.Admin.Dtos;
using DALREREL.TORNEVEL.Organizations;
using DALREREL.TORNEVEL.Pub.Application.Dtos;
using DALREREL.TORNEVEL.Core;
using DALREREL.TORNEVEL.Configuration;
using DALREREL.TORNEVEL.Authorization;
using DALREREL.TORNEVEL.Authorization.Users;
using DALREREL.TORNEVEL.Authorization.Roles;
using DALREREL.TORNEVEL.Admin.Application.Dtos;
using DALREREL.TORNEVEL.Pub;

namespace DALREREL.TORNEVEL.Admin.Application
{
    /// <summary>
    /// An AutoMapper Profile whose maps are all declared in its constructor, so they take effect
    /// only once the profile is added to a mapper configuration.
    /// </summary>
    public class AdminMapProfile : Profile
    {

        public AdminMapProfile()
        {
            #region 组织机构映射

            // The condition runs for each destination member with its resolved source value. It
            // copies the value only when the value is non-null and its string form differs from
            // Guid.Empty's. For example, a Guid member holding Guid.Empty leaves the entity's
            // current value in place. Values such as 0 or false are still copied, because only
            // null and the empty-Guid text are filtered.
            CreateMap<OrgInfoDto, OrganizationUnit>().ForAllMembers(
                  o => o.Condition(
                      (src, dest, value) =>
                      {
                          // Comparing string forms means a string member that holds exactly the
                          // empty-Guid text is skipped as well, not only Guid members.
                          if (value != null && value.ToString() != Guid.Empty.ToString())
                              return true;
                          return false;
                      }));

            CreateMap<CustomerBankDto, CustomerBank>().ForAllMembers(
                  o => o.Condition(
                      (src, dest, value) =>
                      {
                          if (value != null && value.ToString() != Guid.Empty.ToString())
                              return true;
                          return false;
                      }));

            CreateMap<CustomerContactDto, CustomerContacts>().ForAllMembers(
                  o => o.Condition(
                      (src, dest, value) =>
                      {
                          if (value != null && value.ToString() != Guid.Empty.ToString())
                              return true;
                          return false;
                      }));

            // Spell is not copied from the DTO; it is computed from CustomerName by
            // GetSimpleSpell. Banks and Contacts use a CollectionResolver. It is given a predicate
            // that pairs a DTO item with an entity item when their Ids are equal, and it is given
            // the source collection to read. The shared condition also applies to these members,
            // so a null Banks or Contacts list on the DTO leaves the entity's collection as it is.
            CreateMap<CustomerDto, Customer>()
                .ForMember(x => x.Spell, m => m.MapFrom(src => SpellExtensions.GetSimpleSpell(src.CustomerName)))
                .ForMember(dst => dst.Banks, opts => opts.MapFrom(new CollectionResolver<CustomerDto, Customer, CustomerBankDto, CustomerBank>((src, dst) => src.Id == dst.Id, src => src.Banks)))
                .ForMember(dst => dst.Contacts, opts => opts.MapFrom(new CollectionResolver<CustomerDto, Customer, CustomerContactDto, CustomerContacts>((src, dst) => src.Id == dst.Id, src => src.Contacts)))
                .ForAllMembers(
                  o => o.Condition(
                      (src, dest, value) =>
                      {
                          if (value != null && value.ToString() != Guid.Empty.ToString())
                              return true;
                          return false;
                      }));

            CreateMap<CustomerBankDto, CustomerBank>().ForAllMembers(
                  o => o.Condition(
                      (src, dest, value) =>
                      {
                          if (value != null && value.ToString() != Guid.Empty.ToString())
                              return true;
                          return false;
                      }));

            CreateMap<CustomerContactDto, CustomerContacts>().ForAllMembers(
                  o => o.Condition(
                      (src, dest, value) =>
                      {
                          if (value != null && value.ToString() != Guid.Empty.ToString())
                              return true;
                          return false;
                      }));

            // Builds or updates a Customer from organization info. CustomerName comes from
            // OrgName, and OrgId is left untouched. This map has no null/empty-Guid condition, so
            // null source values are copied over.
            CreateMap<OrgInfoDto, Customer>()
                .ForMember(x => x.OrgId, m => m.Ignore())
                .ForMember(x => x.CustomerName, m => m.MapFrom(src => src.OrgName));

            #endregion

            #region 用户角色菜单及权限映射

            // The organization fields come only from the first entry in Orgs. For a user with no
            // orgs, OrgName becomes "" and OrgId becomes null. With two orgs, only Orgs[0]'s OrgId
            // and name appear. RoleIds, UserId and DeptId stay at their DTO defaults and are not
            // filled by this map.
            CreateMap<SysUser, CreateUserDto>()
                .ForMember(x => x.RoleIds, m => m.Ignore())
                .ForMember(x => x.UserId, m => m.Ignore())
                .ForMember(x => x.DeptId, m => m.Ignore())
                .ForMember(x => x.OrgName, m => m.MapFrom(src => src.Orgs.Count > 0 ? src.Orgs[0].Org.OrgName : ""))
                .ForMember(x => x.OrgId, m => m.MapFrom(src => src.Orgs.Count > 0 ? src.Orgs[0].OrgId.ToString() : null));

            // The ignored members cover credentials, confirmation and reset codes, lockout state,
            // tokens, permissions, settings, role and org links, and admin/active flags. Mapping a
            // CreateUserDto therefore never changes them, and they must be set elsewhere. SexStr
            // is excluded from source-member validation, so it is not reported as an unmapped
            // source member. All other members use the shared null/empty-Guid condition.
            CreateMap<CreateUserDto, SysUser>()
                .ForMember(x => x.Roles, m => m.Ignore())
                .ForMember(x => x.Orgs, m => m.Ignore())
                .ForMember(x => x.EmailConfirmationCode, m => m.Ignore())
                .ForMember(x => x.IsEmailConfirmed, m => m.Ignore())
                .ForMember(x => x.AuthenticationSource, m => m.Ignore())
                .ForMember(x => x.PhoneConfirmationCode, m => m.Ignore())
                .ForMember(x => x.IsPhoneConfirmed, m => m.Ignore())
                .ForMember(x => x.PasswordResetCode, m => m.Ignore())
                .ForMember(x => x.AccessFailedCount, m => m.Ignore())
                .ForMember(x => x.DeviceId, m => m.Ignore())
                .ForMember(x => x.LockoutEndDateUtc, m => m.Ignore())
                .ForMember(x => x.LastLoginTime, m => m.Ignore())
                .ForMember(x => x.IsLockoutEnabled, m => m.Ignore())
                .ForMember(x => x.Tokens, m => m.Ignore())
                .ForMember(x => x.Permissions, m => m.Ignore())
                .ForMember(x => x.Settings, m => m.Ignore())
                .ForMember(x => x.AliasName, m => m.Ignore())
                .ForMember(x => x.LoginPassword, m => m.Ignore())
                .ForMember(x => x.IsAdmin, m => m.Ignore())
                .ForMember(x => x.Remark, m => m.Ignore())
                .ForMember(x => x.IsActive, m => m.Ignore())
                .ForMember(x => x.LastLoginTime, m => m.Ignore())
                .ForMember(x => x.IsMainAccount, m => m.Ignore())
                .ForSourceMember(x => x.SexStr, m => m.DoNotValidate())
                .ForAllMembers(
                    o => o.Condition(
                        (src, dest, value) =>
                        {
                            if (value != null && value.ToString() != Guid.Empty.ToString())
                                return true;
                            return false;
                        }));

            // Flattens the linked role: RoleCode, RoleName and Remark are read through the Role
            // navigation rather than from the SysUserRole row itself.
            CreateMap<SysUserRole, UserRoleDto>()
                .ForMember(x => x.RoleCode, m => m.MapFrom(src => src.Role.RoleCode))
                .ForMember(x => x.RoleName, m => m.MapFrom(src => src.Role.RoleName))
                .ForMember(x => x.Remark, m => m.MapFrom(src => src.Role.Remark));

            // IsDefault, OrderNo and Permissions are left unchanged on the role. FuncIds is exempt
            // from source validation, so it must be handled outside this map.
            CreateMap<RoleDto, SysRole>()
                .ForMember(x => x.IsDefault, m => m.Ignore())
                .ForMember(x => x.OrderNo, m => m.Ignore())
                .ForMember(x => x.Permissions, m => m.Ignore())
                .ForSourceMember(x => x.FuncIds, m => m.DoNotValidate())
                .ForAllMembers(
                    o => o.Condition(
                        (src, dest, value) =>
                        {
                            if (value != null && value.ToString() != Guid.Empty.ToString())
                                return true;
                            return false;
                        }));

            // Uses the same null/empty-Guid filter, so an unset Guid on the DTO does not overwrite
            // the permission setting's current value.
            CreateMap<RolePermissionDto, RolePermissionSetting>().ForAllMembers(
                    o => o.Condition(
                        (src, dest, value) =>
                        {
                            if (value != null && value.ToString() != Guid.Empty.ToString())
                                return true;
                            return false;
                        }));


            // Only the members not ignored here flow from a tree node into a SysFunction. The
            // code, description, flags and parent link are kept as they are.
            CreateMap<TreeDto, SysFunction>()
                 .ForMember(x => x.Description, m => m.Ignore())
                 .ForMember(x => x.FuncCode, m => m.Ignore())
                 .ForMember(x => x.HasMenu, m => m.Ignore())
                  .ForMember(x => x.IsLeaf, m => m.Ignore())
                 .ForMember(x => x.Parent, m => m.Ignore())
                 .ForMember(x => x.ParentId, m => m.Ignore());

            // Produces tree nodes: Title takes FuncName and Key takes the function's Id.
            CreateMap<SysFunction, TreeDto>()
                .ForMember(x => x.Title, m => m.MapFrom(src => src.FuncName))
                .ForMember(x => x.Key, m => m.MapFrom(src => src.Id));

            // Department and user-department updates use the shared null/empty-Guid filter, so
            // absent values in the DTO do not clear entity data.
            CreateMap<DepartmentDto, Department>().ForAllMembers(
                    o => o.Condition(
                        (src, dest, value) =>
                        {
                            if (value != null && value.ToString() != Guid.Empty.ToString())
                                return true;
                            return false;
                        }));

            CreateMap<UserDepartmentDto, UserDepartment>().ForAllMembers(
                    o => o.Condition(
                        (src, dest, value) =>
                        {
                            if (value != null && value.ToString() != Guid.Empty.ToString())
                                return true;
                            return false;
                        }));

            // UserIds is not filled from the entity and stays at its DTO default after mapping.
            CreateMap<Department, DepartmentDto>()
                .ForMember(x => x.UserIds, opts => opts.Ignore());
            CreateMap<UserDepartment, UserDepartmentDto>();

            // Notification info and its DTO map both ways by matching member names, without any
            // condition or ignored members.
            CreateMap<TenantNotificationInfo, TenantNotificationDto>();
            CreateMap<TenantNotificationDto, TenantNotificationInfo>();
            #endregion
        }

    }
}
