/*
 * Manages roles on top of ABP's async CRUD base. It lists roles for a user or for an organization
 * scope, creates and updates roles through the role manager, and replaces a role's granted
 * functions. It also builds the function tree and deletes a role together with its links. The
 * current organization comes from the property-injected userService, which both the list filters
 * and new roles depend on. Permission rows are keyed by role id and function id, and both the
 * permission and delete operations work on every row of a role at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Abp.Application.Services;
using Abp.Application.Services.Dto;
using Abp.AutoMapper;
using Abp.Auditing;
using Abp.Domain.Repositories;
using DALREREL.TORNEVEL.Admin.Application.Dtos;
using DALREREL.TORNEVEL.Authorization;
using DALREREL.TORNEVEL.Authorization.Roles;
using DALREREL.TORNEVEL.Authorization.Users;
using DALREREL.TORNEVEL.Core.Application;
using DALREREL.TORNEVEL.Admin.Dtos;
using DALREREL.TORNEVEL.Organizations;
using DALREREL.TORNEVEL.Pub.Application.Dtos;
using DALREREL.TORNEVEL.Pub.Domain.Service;


namespace DALREREL.TORNEVEL.Admin.Application.Services
{
    public class RoleAppService : AsyncCrudAppService<SysRole, RoleDto, string, AdminQueryDto>, IRoleAppService
    {
        private readonly SysRoleManager _roleManager;
        private readonly SysUserManager _userManager;
        private readonly IRepository<SysUserRole, Guid> _userRoleRepository;
        public UserService userService { get; set; }
        public BillNumberManage billNumberManage { get; set; }

        private readonly IRepository<RolePermissionSetting, Guid> _rolePermissionSettingRepository;
        private readonly IRepository<SysFunction, string> _funRepository;
        private readonly IRepository<OrganizationType, string> _orgTypeRepository;
        public RoleAppService(IRepository<SysRole, string> repository, SysRoleManager roleManager, SysUserManager userManager,
            IRepository<RolePermissionSetting, Guid> rolePermissionSettingRepository,
            IRepository<SysFunction, string> funRepository, IRepository<OrganizationType, string> orgTypeRepository,
             IRepository<SysUserRole, Guid> userRoleRepository)
           : base(repository)
        {
            _roleManager = roleManager;
            _userManager = userManager;
            _userRoleRepository = userRoleRepository;
            _rolePermissionSettingRepository = rolePermissionSettingRepository;
            _funRepository = funRepository;
            _orgTypeRepository = orgTypeRepository;
        }

        /// <summary>
        /// 获取角色
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="isSys"></param>
        /// <returns></returns>
        [DisableAuditing]
        public ListResultDto<RoleDto> GetList(string userId, int isSys)
        {
            var items = new List<SysRole>();
            // When a userId is given, isSys is ignored and the roles come from joining user-role
            // rows on RoleId. The id is compared as a long, so it must be a numeric user id.
            if (!string.IsNullOrEmpty(userId))
                items = Repository.GetAll()
                    .Join(_userRoleRepository.GetAll().Where(x=>x.UserId==long.Parse(userId)),
                        x => x.Id, b => b.RoleId, (x, b) => x)
                    .ToList();
            else
            {
                // None of the scope filters below is paged, and each is sorted by OrderNo. Case 1
                // gives the current organization's roles plus static ones, and case 3 gives roles
                // with no organization or marked default. Any other value, including 0, gives only
                // the organization's roles.
                switch (isSys)
                {
                    case 1:
                        items = Repository.GetAll().Where(x => x.OrgId == userService.OrgId || x.IsStatic)
                            .OrderBy(x => x.OrderNo).ToList();
                        break;
                    // Because && binds tighter than ||, this keeps every role of the current
                    // organization, even default ones, and adds only those static roles that are
                    // not default.
                    case 2:
                        items = Repository.GetAll()
                            .Where(x => x.OrgId == userService.OrgId || x.IsStatic && !x.IsDefault).OrderBy(x => x.OrderNo)
                            .ToList();
                        break;
                    case 3:
                        items = Repository.GetAll().Where(x => x.OrgId == null || x.IsDefault).OrderBy(x => x.OrderNo)
                            .ToList();
                        break;
                    default:
                        items = Repository.GetAll().Where(x => x.OrgId == userService.OrgId).OrderBy(x => x.OrderNo)
                            .ToList();
                        break;
                }
            }

            return new ListResultDto<RoleDto>(ObjectMapper.Map<List<RoleDto>>(items));
        }


        public override async Task<RoleDto> CreateAsync(RoleDto input)
        {
            var role = ObjectMapper.Map<SysRole>(input);
            // The code comes from the bill number generator under the key "RoleCode". The flags
            // and OrgId are overwritten here, so any values sent in the input are discarded and
            // the role always belongs to the caller's organization.
            role.RoleCode = billNumberManage.GetNewBillNumber(nameof(role.RoleCode), true);
            role.IsDefault = false;
            role.IsStatic = false;
            role.OrgId = userService.OrgId;
            await _roleManager.CreateAsync(role);
            return MapToEntityDto(role);
        }

        public override async Task<RoleDto> UpdateAsync(RoleDto input)
        {
            // The stored role is loaded and the input is mapped onto it, so the role manager
            // updates the existing entity instead of a fresh one built from the DTO.
            var role = Repository.FirstOrDefaultAsync(x => x.Id == input.Id).Result;
            ObjectMapper.Map(input, role);
            await _roleManager.UpdateAsync(role);
            return MapToEntityDto(role);
        }

        public override async Task<RoleDto> GetAsync(EntityDto<string> input)
        {
            var role = await Repository.FirstOrDefaultAsync(x => x.Id == input.Id);
            return MapToEntityDto(role);
        }

        public async Task SetPermissionAsync(RoleDto input)
        {

            // This is replace semantics: every existing row for the role is removed first, so any
            // function not listed in FuncIds loses access. An empty list leaves the role with no
            // permissions, and a repeated id inserts a repeated row.
            await _rolePermissionSettingRepository.DeleteAsync(x => x.RoleId == input.Id);
            foreach (var x in input.FuncIds)
            {
                await _rolePermissionSettingRepository.InsertAsync(new RolePermissionSetting()
                {
                    RoleId = input.Id,
                    FuncId = x,
                    IsGranted = true
                });
            }
        }


        [DisableAuditing]
        public List<string> GetPermissionAsync(string roleId)
        {
            // Rows with IsGranted false are skipped, although SetPermissionAsync only ever writes
            // true.
            return _rolePermissionSettingRepository.GetAll().Where(x => x.RoleId == roleId && x.IsGranted).Select(x => x.FuncId).ToList();
        }

        [DisableAuditing]
        public ListResultDto<TreeDto> GetFunTree(bool isSys)
        {
            var items = _funRepository.GetAll().Where(x => !x.IsDeleted);
            // For non-system callers, the tree is limited to functions granted to the roles that
            // are linked to the current organization's type ids.
            if (!isSys)
            {
                var roleIds = _orgTypeRepository.GetAll().Where(x => userService.OrgInfo.TypeIds.Contains(x.Id))
                    .Select(x => x.RoleId).ToList();
                items = items.Where(x => _rolePermissionSettingRepository.GetAll().Where(b => roleIds.Contains(b.RoleId))
                    .Select(c => c.FuncId).Contains(x.Id));
            }
            // The query runs ordered by FuncCode, and only the root functions (ParentId null) are
            // then kept in memory and mapped.
            var list = items.OrderBy(x => x.FuncCode).ToList().Where(x => x.ParentId == null).ToList();
            return new ListResultDto<TreeDto>(ObjectMapper.Map<List<TreeDto>>(list));
        }

        /// <summary>
        /// Returns false and deletes nothing while any non-deleted user still holds the role.
        /// Otherwise it removes the remaining user links, then the permission rows, and then the
        /// role itself.
        /// </summary>
        public bool DeleteRole(EntityDto<string> input)
        {
            //角色是否存在用户准备删除吧
            if (_userRoleRepository.GetAllIncluding(x => x.User).Where(x => x.RoleId == input.Id && !x.User.IsDeleted).Count() > 0)
                return false;
            _userRoleRepository.Delete(x => x.RoleId == input.Id);
            _rolePermissionSettingRepository.Delete(x => x.RoleId == input.Id);
            Repository.Delete(input.Id);
            return true;
        }
    }
}
