/*
 * EF Core context for the system tables: users, roles, functions, menus, permission settings,
 * organizations, customers, departments, settings and ABP notification data. It inherits
 * organization and department stamping on insert from TORNEVELCommonContext. OnModelCreating
 * builds the self-referencing trees for functions and menus and the user-to-role link. It also
 * maps ABP's notification entities to Sys_ tables.
 */
using Abp.Notifications;
using DALREREL.TORNEVEL.Authorization;
using DALREREL.TORNEVEL.Authorization.Roles;
using DALREREL.TORNEVEL.Authorization.Users;
using DALREREL.TORNEVEL.Configuration;
using DALREREL.TORNEVEL.Departments;
using DALREREL.TORNEVEL.Notifications;
using DALREREL.TORNEVEL.Organizations;
using Microsoft.EntityFrameworkCore;

namespace DALREREL.TORNEVEL.Core
{
    /// <summary>
    /// 系统库（Sys_ 表）
    /// </summary>
    public class TORNEVELDbContext : TORNEVELCommonContext<TORNEVELDbContext>
    {
        /// <summary>
        /// Users, roles and their link rows are what SysUserManager queries for roles, sub-admins
        /// and permissions.
        /// </summary>
        public virtual DbSet<SysUser> Users { get; set; }
        public virtual DbSet<SysRole> Roles { get; set; }
        public virtual DbSet<SysUserRole> UserRoles { get; set; }
        public virtual DbSet<SysFunction> Functions { get; set; }
        public virtual DbSet<PermissionSetting> Permissions { get; set; }
        /// <summary>
        /// Role grants and per-user grants; SysUserManager merges the granted entries of both into
        /// one function list.
        /// </summary>
        public virtual DbSet<RolePermissionSetting> RolePermissions { get; set; }
        public virtual DbSet<UserPermissionSetting> UserPermissions { get; set; }
        public virtual DbSet<SysMenus> Menus { get; set; }
        public virtual DbSet<UserOrganizationUnit> UserOrganizationUnits { get; set; }
        public virtual DbSet<Setting> Settings { get; set; }
        public virtual DbSet<OrganizationUnit> OrganizationUnits { get; set; }
        public virtual DbSet<OrganizationType> OrganizationTypes { get; set; }
        public virtual DbSet<OrganizationBank> OrganizationBanks { get; set; }
        public virtual DbSet<OrganizationContacts> OrganizationContacts { get; set; }
        public virtual DbSet<Customer> Customers { get; set; }
        public virtual DbSet<CustomerAssociated> CustomerAssociateds { get; set; }
        public virtual DbSet<CustomerBank> CustomerBanks { get; set; }
        public virtual DbSet<CustomerContacts> CustomerContacts { get; set; }
        public virtual DbSet<Department> Departments { get; set; }
        public virtual DbSet<UserDepartment> UserDepartments { get; set; }
        public virtual DbSet<NotificationLink> NotificationLinks { get; set; }
        public virtual DbSet<NotificationType> NotificationTypes { get; set; }
        /// <summary>
        /// ABP's notification entity types, renamed below to Sys_ tables.
        /// </summary>
        public virtual DbSet<NotificationInfo> Notifications { get; set; }
        public virtual DbSet<TenantNotificationInfo> TenantNotifications { get; set; }
        public virtual DbSet<UserNotificationInfo> UserNotifications { get; set; }
        public virtual DbSet<NotificationSubscriptionInfo> NotificationSubscriptions { get; set; }

        public TORNEVELDbContext(DbContextOptions<TORNEVELDbContext> options)
            : base(options)
        {
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // Base configuration runs first, so the mappings below are applied on top of it.
            base.OnModelCreating(modelBuilder);
            // Function tree: Children and Parent are the two ends of one relation on ParentId.
            modelBuilder.Entity<SysFunction>().HasMany(x => x.Children).WithOne(x => x.Parent).HasForeignKey(x => x.ParentId);
            // Menu tree: WithOne() with no argument means a child menu has no Parent navigation.
            modelBuilder.Entity<SysMenus>().HasMany(x => x.Children).WithOne().HasForeignKey(x => x.ParentId);
            // Each user-role row points to its user through UserId, and the user lists them as
            // Roles.
            modelBuilder.Entity<SysUserRole>().HasOne(x => x.User).WithMany(x => x.Roles).HasForeignKey(x => x.UserId);
            // Gives ABP's notification tables the Sys_ prefix used by the rest of this context.
            modelBuilder.Entity<NotificationInfo>().ToTable("Sys_Notifications");
            modelBuilder.Entity<TenantNotificationInfo>().ToTable("Sys_TenantNotifications");
            modelBuilder.Entity<UserNotificationInfo>().ToTable("Sys_UserNotifications");
            modelBuilder.Entity<NotificationSubscriptionInfo>().ToTable("Sys_NotificationSubscriptions");
        }
    }
}
