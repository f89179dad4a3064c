/*
 * Seeds the host admin role (RoleCode "10001"), grants it every non-deleted function, and creates
 * an "Admin" login linked to that role. Each step first checks for existing data, so a run against
 * a seeded database adds nothing. The role is saved before the permission and user-role rows that
 * use its Id. The user is saved before the SysUserRole row built from its Id. The grants read the
 * Functions table, so they cover whatever functions were seeded before this runs.
 */
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Options;
using System.Linq;
using DALREREL.TORNEVEL.Authorization.Roles;
using DALREREL.TORNEVEL.Authorization.Users;

namespace DALREREL.TORNEVEL.Core.Seed.Host;
public class HostRoleAndUserCreator
{
    private readonly TORNEVELDbContext _context;

    public HostRoleAndUserCreator(TORNEVELDbContext context)
    {
        _context = context;
    }

    public void Create()
    {
        CreateHostRoleAndUsers();
    }

    private void CreateHostRoleAndUsers()
    {
        // Admin role for host

        var adminRoleForHost = _context.Roles.IgnoreQueryFilters().FirstOrDefault(r => r.RoleCode == "10001");
        if (adminRoleForHost == null)
        {
            adminRoleForHost = _context.Roles.Add(new SysRole(){
                RoleCode = "10001",
                RoleName = "管理员",
                IsStatic =true,
                IsDefault = false
                 }).Entity;
            // Saving here stores the role before any rows that refer to adminRoleForHost.Id are
            // added below.
            _context.SaveChanges();
        }

        // Permissions for admin role

        var grantedPermissions = _context.Permissions.IgnoreQueryFilters()
            .OfType<RolePermissionSetting>()
            .Where(p => p.RoleId == adminRoleForHost.Id)
            .Select(p => p.FuncId)
            .ToList();

        // Unlike the lookups above, this query keeps the query filters and also excludes rows
        // whose IsDeleted is set. For example, with the three functions seeded earlier and no
        // existing grants, three granted RolePermissionSetting rows are added.
        var permits = _context.Functions.Where(x => x.IsDeleted == false).ToList();
        /* Grant all  permissions to default */
        if (grantedPermissions.Count == 0 && permits.Any())
        {
            _context.Permissions.AddRange(
                     permits.Select(permit => new RolePermissionSetting
                     {
                         FuncId = permit.Id,
                         IsGranted = true,
                         RoleId = adminRoleForHost.Id
                     })
                );
            _context.SaveChanges();
        }

        // Admin user for host

        var adminUserForHost = _context.Users.IgnoreQueryFilters().FirstOrDefault(u => u.LoginName == "Admin");
        if (adminUserForHost == null)
        {
            SysUser adminsys = new SysUser()
            {
                LoginName = "Admin",
                UserName = "admin",
                AliasName = "admin",
                EmailAddress = "admin@mail.example",
                IsEmailConfirmed = true,
                IsAdmin = true,
                IsActive = true
            };
            // Hashes with default PasswordHasherOptions and stores the hash in LoginPassword, so
            // the seeded user can sign in through the standard Identity hash check.
            adminsys.LoginPassword = new PasswordHasher<SysUser>(new OptionsWrapper<PasswordHasherOptions>(new PasswordHasherOptions())).HashPassword(adminsys, "123qwe");
            adminUserForHost = _context.Users.Add(adminsys).Entity;
            // The user must be saved first so that adminUserForHost.Id is available to the
            // SysUserRole constructor on the next line.
            _context.SaveChanges();
            _context.UserRoles.Add(new SysUserRole(adminUserForHost.Id, adminRoleForHost.Id));
            _context.SaveChanges();
            _context.SaveChanges();
        }
    }

}
