/*
 * Builds the signed-in user's session view for the admin client. It provides a permission-filtered
 * menu tree cached per user, a login profile with permits, organization and notification links,
 * lookups of main and platform users, and device registration. GetMenus loads enabled, visible
 * menus once and hands the flat list to FillMenus, which walks it recursively by ParentId. A
 * user's menu cache entry stays until DeleteCache removes it together with the shared permit cache
 * entry, so menu or permission changes only appear after that call.
 */
using Abp.Auditing;
using Abp.Authorization;
using Abp.Collections.Extensions;
using Abp.Dependency;
using Abp.Domain.Repositories;
using Abp.Runtime.Caching;
using Abp.Threading;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using DALREREL.TORNEVEL.Authorization;
using DALREREL.TORNEVEL.Authorization.Roles;
using DALREREL.TORNEVEL.Authorization.Users;
using DALREREL.TORNEVEL.Core.Application;
using DALREREL.TORNEVEL.Navigation;
using DALREREL.TORNEVEL.Notifications;
using DALREREL.TORNEVEL.Organizations;
using DALREREL.TORNEVEL.Admin.Dtos;

namespace DALREREL.TORNEVEL.Admin.Application.Services
{
    /// <summary>
    /// Every method requires an authenticated caller, and several rely on AbpSession.UserId having
    /// a value; calling .Value on a null UserId throws InvalidOperationException.
    /// </summary>
    [AbpAuthorize]
    public class SessionAppService : Abp.Application.Services.ApplicationService, ITransientDependency, ISessionAppService
    {
        public UserService userService { get; set; }

        public IPermissionChecker permissionChecker { get; set; }

        private readonly IRepository<SysMenus, string> _repository;

        public ICacheManager cacheManager { get; set; }

        private readonly IRepository<SysFunction, string> _funRepository;
        private readonly IRepository<NotificationLink, string> _nlRepository;
        private readonly IRepository<NotificationType> _typeRepository;

        public SessionAppService(IRepository<SysMenus, string> repository
            , IRepository<SysFunction, string> funRepository
            , IRepository<RolePermissionSetting, Guid> rolePermit
            , IRepository<NotificationLink, string> nlRepository
            , IRepository<NotificationType> typeRepository)
        {
            _repository = repository;
            _funRepository = funRepository;
            _nlRepository = nlRepository;
            _typeRepository = typeRepository;
        }

        /// <summary>
        /// The cache factory runs only when the key "MenuCache@&lt;userId&gt;" is missing, so each
        /// user gets a separate entry. The entry is built from menus that are both enabled and
        /// visible, with Children loaded so FillMenus can tell which nodes have sub-menus.
        /// </summary>
        [DisableAuditing]
        public async Task<List<ViewMenus>> GetMenus()
        {
            //当前用户菜单缓存（DeleteCache 清除）
            return (List<ViewMenus>)await cacheManager.GetCache("MenuCache").GetAsync("MenuCache@" + AbpSession.UserId, async _ =>
            {
            //菜单
            var all = _repository.GetAllIncluding(x => x.Children)
                .Where(x => x.IsEnabled == true && x.IsVisible == true)
                .OrderBy(x => x.Name).ToList();

            var viewMenus = new List<ViewMenus>();
            // Starts at the roots, the menus whose ParentId is null.
            await FillMenus(null, all, viewMenus);
            return viewMenus;
            });
        }

        /// <summary>
        /// Recursively appends the granted menus under parentId to viewMenus. Each level searches
        /// the whole flat list, and Children is used only as a has-children test. A menu whose
        /// FuncId is not granted is dropped along with its whole subtree. Example: root A has
        /// children B and C, and only A and B are granted; the result is A with Child [B]. If A is
        /// not granted, neither B nor C appears.
        /// </summary>
        private async Task FillMenus(string parentId, ICollection<SysMenus> sysMenus, IList<ViewMenus> viewMenus)
        {
            // Sorting by Name at each level keeps siblings in alphabetical order.
            foreach (var item in sysMenus.Where(x => x.ParentId == parentId).OrderBy(x => x.Name))
            {
                bool flag = await permissionChecker.IsGrantedAsync(item.FuncId);
                if (flag)
                {
                    var showMenus = new ViewMenus
                    {
                        Id = item.Id,
                        Name = item.DisplayName,
                        Target = item.Target,
                        Icon = item.Icon,
                        Link = item.Url,
                        IsVisible = item.IsVisible,
                        Path = item.Path,
                        Param = item.Param,
                        Child = new List<ViewMenus>(),
                    };
                    viewMenus.Add(showMenus);
                    // Children may include disabled or hidden menus; these are not in sysMenus, so
                    // the recursive call finds no match for them.
                    if (item.Children != null && item.Children.Count > 0)
                    {
                        await FillMenus(item.Id, sysMenus, showMenus.Child);
                    }
                }
            }
        }

        [DisableAuditing]
        public async Task<LoginUserDto> GetLoginUser()
        {
            var userDto = new LoginUserDto();

            // Permits are loaded first because the notification link filter below checks each
            // link's FunctionId against them.
            userDto.Permits = await userService.GetUserPermits();

            var sysUser = userService.CurrentUser;
            userDto.UserName = sysUser.UserName;
            userDto.LoginName = sysUser.LoginName;
            userDto.UserId = sysUser.Id;
            userDto.HeadPortrait = sysUser.HeadPortrait;
            // Admins are reported as main accounts even when IsMainAccount is false.
            userDto.IsMainAccount = sysUser.IsAdmin || sysUser.IsMainAccount;

            //用户组织信息
            var orgInfo = userService.OrgInfo;
            // The "D" format writes the Guid as 32 hex digits separated by hyphens.
            userDto.OrgId = orgInfo.Id.ToString("D");
            userDto.CustomerId = userService.CustomerId;
            userDto.OrgName = orgInfo.OrgName;

            // All links are read untracked and filtered in memory. Only links whose FunctionId is
            // among the user's permits are returned, as (Id, Url, TypeCode) tuples.
            var links = _nlRepository.GetAll().AsNoTracking().ToList();
            var val = from a in links
                      where userDto.Permits.Contains(a.FunctionId)
                      select a;

            userDto.NotificationsLinks =
                val.Select(x => (x.Id, x.Url, x.TypeCode)).ToList();

            // Notification types are returned in full, without any permit filter.
            userDto.NotificationTypes = _typeRepository.GetAll().AsNoTracking().ToList();

            return userDto;
        }

        [DisableAuditing]
        public SysUser GetMainUser(Guid orgId)
        {
            return userService.GetOrgMainUser(orgId);
        }

        /// <summary>
        /// 获取平台管理员
        /// </summary>
        /// <returns></returns>
        [DisableAuditing]
        public SysUser GetPlatFormUser()
        {
            return userService.GetPlatFormForwarder();
        }

        /// <summary>
        /// The literal "empty" clears the stored device id by saving an empty string. Any other
        /// value is stored as given and echoed back.
        /// </summary>
        public string PostRegisterDeviceId(string deviceId)
        {
            if(deviceId == "empty")
            {
                deviceId = "";
            }
            var user = userService.GetUserByIdAsync(AbpSession.UserId.Value);
            user.DeviceId = deviceId;
            // The update runs synchronously, and SaveChanges then flushes it within the current
            // unit of work before the method returns.
            AsyncHelper.RunSync(() => userService.sysUserManager.UpdateAsync(user));
            CurrentUnitOfWork.SaveChanges();
            return deviceId;
        }

        /// <summary>
        /// 删除option，模版用 实际没用
        /// </summary>
        /// <returns></returns>
        public Guid Delete(Guid Id)
        {
            return Id;
        }

        /// <summary>
        /// Removes only the current user's menu entry, so their next GetMenus rebuilds it, plus the
        /// shared "PermitCache@ALL" entry. Other users' menu entries stay cached.
        /// </summary>
        public void DeleteCache()
        {
            cacheManager.GetCache("PermitCache").Remove("PermitCache@ALL");
            cacheManager.GetCache("MenuCache").Remove("MenuCache@" + AbpSession.UserId);
        }
    }
}
