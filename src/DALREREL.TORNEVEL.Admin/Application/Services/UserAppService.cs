/*
 * Provides ABP CRUD operations for SysUser, keyed by long, with CreateUserDto as both input and
 * output and AdminQueryDto as the list query. Create, Update and Delete run the async
 * SysUserManager calls synchronously through AsyncHelper. Create and Update also keep role rows
 * and one main UserDepartment row per user, both tied to the caller's organization from
 * userService. Password changes and resets hash through PasswordOperator, and default passwords
 * come from SettingService. userService and settingService are injected as properties and must be
 * set before these methods run.
 */
using System;
using System.Collections.Generic;
using Abp.Domain.Repositories;
using Abp.Application.Services;
using DALREREL.TORNEVEL.Authorization.Users;
using DALREREL.TORNEVEL.Admin.Dtos;
using Microsoft.AspNetCore.Identity;
using DALREREL.TORNEVEL.Authorization;
using System.Linq;
using Abp.Application.Services.Dto;
using DALREREL.TORNEVEL.Pub.Domain.Service;
using Abp.Threading;
using DALREREL.TORNEVEL.Authorization.Roles;
using DALREREL.TORNEVEL.Core.Application;
using Abp.Notifications;
using DALREREL.TORNEVEL.Admin.Application.Dtos;
using DALREREL.TORNEVEL.Departments;
using Abp.Auditing;
using DALREREL.TORNEVEL.Organizations;
using DALREREL.TORNEVEL.Core;
using Microsoft.EntityFrameworkCore;

namespace DALREREL.TORNEVEL.Admin.Application.Services
{
    [DisableAuditing]
    public class UserAppService : CrudAppService<SysUser, CreateUserDto, long, AdminQueryDto>, IUserAppService
    {
        private readonly SysUserManager _userManager;
        private readonly SysRoleManager _roleManager;
        private readonly IRepository<SysUserRole, Guid> _userRoleRepository;
        private readonly IRepository<UserOrganizationUnit, Guid> _userOrgRepository;
        /// <summary>
        /// Not readonly, unlike the other repositories, but it is assigned only in the constructor.
        /// </summary>
        private IRepository<UserDepartment, Guid> _userDepartmentRepository;
        /// <summary>
        /// 当前用户服务
        /// </summary>
        public UserService userService { get; set; }

        /// <summary>
        /// A public field set by the constructor. Create uses it to produce UserCode.
        /// </summary>
        public BillNumberManage _billNumberManage;

        /// <summary>
        /// 系统参数服务
        /// </summary>
        public SettingService settingService { get; set; }

        /// <summary>
        /// Only the repositories and managers come in here. userService and settingService are
        /// filled by property injection.
        /// </summary>
        public UserAppService(
            IRepository<SysUser, long> repository,
            SysUserManager userManager,
            SysRoleManager roleManager,
            BillNumberManage billNumberManage,
            IRepository<SysUserRole, Guid> userRoleRepository,
            IRepository<UserDepartment, Guid> userDepartmentRepository,
            IRepository<UserOrganizationUnit, Guid> userOrgRepository)
            : base(repository)
        {
            _userManager = userManager;
            _roleManager = roleManager;
            _billNumberManage = billNumberManage;
            _userRoleRepository = userRoleRepository;
            _userOrgRepository = userOrgRepository;
            _userDepartmentRepository = userDepartmentRepository;
        }

        public override CreateUserDto Create(CreateUserDto input)
        {
            var user = ObjectMapper.Map<SysUser>(input);
            user.UserCode = _billNumberManage.GetNewBillNumber("userCode", true);
            string init_pwd = settingService.GetSettingValueForApplication("Sys.DefaultPassword");
            // The fallback applies only when the setting is exactly "". For example, with an empty
            // setting and LoginName "lee", the stored password is "lee".
            user.LoginPassword = (init_pwd == "" ? user.LoginName : init_pwd);
            user.AliasName = user.UserName;
            user.IsEmailConfirmed = true;
            user.IsPhoneConfirmed = false;
            user.AccessFailedCount = 0;
            user.IsActive = true;
            user.IsAdmin = false;
            user.IsLockoutEnabled = false;
            user.IsMainAccount = false;
            //创建人所在组织信息
            if (userService.OrgId.HasValue)
            {
                // The new user is linked to the creator's organization. If the caller has no
                // OrgId, Orgs stays as it was mapped from the input.
                user.Orgs = new List<UserOrganizationUnit> { new UserOrganizationUnit { OrgId = userService.OrgId.Value } };
            }
            //处理角色
            var roles = new List<SysUserRole>();
            // RoleIds must not be null here, because it is enumerated without a check. Each
            // SysUserRole gets only a RoleId and is attached through user.Roles.
            foreach (var roleId in input.RoleIds)
            {
                roles.Add(new SysUserRole { RoleId = roleId });
            }
            user.Roles = roles;
            // CreateAsync returns the created user, whose Id is used for the department row.
            var userObj = AsyncHelper.RunSync(async () =>
            {
                return await _userManager.CreateAsync(user);
            });
            // A department row needs both a DeptId and a caller organization. DeptId must parse as
            // a Guid, or Guid.Parse throws.
            if (!string.IsNullOrEmpty(input.DeptId) && userService.OrgId.HasValue)
                _userDepartmentRepository.Insert(new UserDepartment { UserId = userObj.Id, OrgId = userService.OrgId.Value, DepartmentId = Guid.Parse(input.DeptId), IsMain = true });
            // Flushes the pending inserts in the current unit of work before the DTO is built.
            CurrentUnitOfWork.SaveChanges();

            return MapToEntityDto(userObj);
        }

        /// <summary>
        /// Returns false only when a different user already has this login name. A match with the
        /// same Id counts as the user's own record, so edits pass.
        /// </summary>
        public bool CheckLoginName(CreateUserDto input)
        {
            var user = Repository.FirstOrDefault(x => x.LoginName == input.LoginName);
            if (user != null && user.Id != input.Id)
                return false;
            return true;
        }

        /// <summary>
        /// Follows the same rule as CheckLoginName, applied to the email address.
        /// </summary>
        public bool CheckEmailAddress(CreateUserDto input)
        {
            var user = Repository.FirstOrDefault(x => x.EmailAddress == input.EmailAddress);
            if (user != null && user.Id != input.Id)
                return false;
            return true;
        }

        /// <summary>
        /// Follows the same rule as CheckLoginName, applied to the phone number.
        /// </summary>
        public bool CheckPhoneNumber(CreateUserDto input)
        {
            var user = Repository.FirstOrDefault(x => x.PhoneNumber == input.PhoneNumber);
            if (user != null && user.Id != input.Id)
                return false;
            return true;

        }

        public override CreateUserDto Update(CreateUserDto input)
        {
            var entity = Repository.GetAll().Where(x => x.Id == input.Id).FirstOrDefault();

            //修改部门
            if (!string.IsNullOrEmpty(input.DeptId) && userService.OrgId.HasValue)
            {
                var tempDeptId = Guid.Parse(input.DeptId);
                // Finds the user's current main department row.
                var userDept = _userDepartmentRepository.GetAll().Where(x => x.UserId == input.Id && x.IsMain).FirstOrDefault();
                //新部门与原部门不相同时，添加一个新的
                if (userDept == null || userDept.DepartmentId != tempDeptId)
                {
                    if (userDept != null)
                    {
                        userDept.IsMain = false;
                        _userDepartmentRepository.Update(userDept);
                    }
                    _userDepartmentRepository.Insert(new UserDepartment { UserId = input.Id, OrgId = userService.OrgId.Value, DepartmentId = tempDeptId, IsMain = true });
                }
                else
                {
                    userDept.IsMain = true;
                    _userDepartmentRepository.Update(userDept);
                }
            }
            // Copies the input onto the loaded entity before the manager saves it.
            ObjectMapper.Map(input, entity);
            var result = AsyncHelper.RunSync(async () =>
            {
                return await _userManager.UpdateAsync(entity);
            });

            // A null RoleIds leaves the roles unchanged, while an empty list removes them all
            // through SetRole.
            if (input.RoleIds != null)
            {
                SetRole(entity.Id, input.RoleIds);
            }
            return ObjectMapper.Map<CreateUserDto>(entity);
        }

        public bool UpdatePwd(UpdatePwdDto input)
        {
            var entity = Repository.GetAll().Where(x => x.Id == input.Id).FirstOrDefault();
            // On a mismatch it returns false and changes nothing.
            if (PasswordOperator.VerifyHashedPassword(entity.LoginPassword, input.OldPassword))
            {
                entity.LoginPassword = PasswordOperator.HashPassword(input.NewPassword);
                Repository.Update(entity);
                return true;
            }
            return false;
        }

        //获取
        [DisableAuditing]
        public override CreateUserDto Get(EntityDto<long> input)
        {
            // An Id of 0 means the current user.
            var userId = input.Id == 0 ? userService.UserId : input.Id;
            // Loads the roles and the organization links with their Org, untracked, because the
            // result is only read.
            var entity = Repository.GetAll().Include(x => x.Roles).Include(x => x.Orgs).ThenInclude(o => o.Org).Where(x => x.Id == userId).AsNoTracking().FirstOrDefault();
            var dto = ObjectMapper.Map<CreateUserDto>(entity);
            List<string> roleIds = new List<string>();
            foreach (var role in entity.Roles)
            {
                roleIds.Add(role.RoleId);
            }
            dto.RoleIds = roleIds;
            // DeptId comes from the main department row and is null when there is none.
            var depart = _userDepartmentRepository.GetAll().Where(x => x.UserId == userId && x.IsMain == true).FirstOrDefault();
            dto.DeptId = depart == null ? null : depart.DepartmentId.ToString();
            return dto;
        }

        public void UpdateRole(CreateUserDto input)
        {
            SetRole(input.Id, input.RoleIds);
        }

        /// <summary>
        /// Id must be a decimal string that long.Parse accepts.
        /// </summary>
        [DisableAuditing]
        public List<string> GetUserRoles(string Id)
        {
            List<String> result = new List<String>();
            foreach (var role in _userRoleRepository.GetAll().Where(x => x.UserId == long.Parse(Id)).ToList())
            {
                result.Add(role.RoleId);
            }
            return result;
        }

        /// <summary>
        /// Replaces the user's roles by deleting every existing role row, then inserting one row
        /// per id. A duplicate id in roleIds gives a duplicate row.
        /// </summary>
        private void SetRole(long userId, List<string> roleIds)
        {
            _userRoleRepository.DeleteAsync(x => x.UserId == userId);

            foreach (var roleId in roleIds)
            {
                _userRoleRepository.InsertAsync(new SysUserRole { UserId = userId, RoleId = roleId });
            }
        }

        public override void Delete(EntityDto<long> input)
        {
            // Loads the user first, because the manager deletes by entity.
            var user = _userManager.FindByIdAsync(input.Id).Result;
            AsyncHelper.RunSync(async () =>
            {
                return await _userManager.DeleteAsync(user);
            });
        }

        public async System.Threading.Tasks.Task ResetPwd(EntityDto<long> input)
        {
            var sysUser = Repository.Get(input.Id);
            // Uses the reset setting, hashes the value and falls back to the login name when the
            // setting is "".
            string init_pwd = settingService.GetSettingValueForApplication("Sys.ResetPassword");
            sysUser.LoginPassword = PasswordOperator.HashPassword(init_pwd == "" ? sysUser.LoginName : init_pwd);
            await Repository.UpdateAsync(sysUser);
        }

        /// <summary>
        /// 通过组织ID获取组组织员工列表
        /// </summary>
        [DisableAuditing]
        public ListResultDto<CreateUserDto> GetOrgUserList(Guid orgId, bool containMain, string keyWord)
        {
            // Joins enabled users to the organization's membership rows. A default Guid selects
            // the caller's organization. A user linked to the organization by more than one row
            // appears once per row.
            var query = Repository.GetAll().Where(x => x.IsEnabled)
                .Join(_userOrgRepository.GetAll().Where(x => x.OrgId == (orgId == new Guid() ? userService.OrgId : orgId)),
                a => a.Id,
                b => b.UserId,
                (a, b) => a);
            // Unless containMain is true, main accounts are left out.
            if (!containMain)
                query = query.Where(x => !x.IsMainAccount);
            // The keyword matches as a substring of either UserCode or UserName.
            if (!string.IsNullOrEmpty(keyWord))
                query = query.Where(x => x.UserCode.Contains(keyWord) || x.UserName.Contains(keyWord));
            // Ordering by Id gives a stable order to the list.
            query = query.OrderBy(x => x.Id);
            return new ListResultDto<CreateUserDto>(ObjectMapper.Map<List<CreateUserDto>>(query.ToList()));
        }

    }

}
