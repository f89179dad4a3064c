/*
 * Reverts the core schema migration by dropping twenty-two Sys_ tables in a fixed sequence when
 * the database is rolled back past this migration.
 */
using Microsoft.EntityFrameworkCore.Migrations;

namespace DALREREL.TORNEVEL.Core.Migrations
{
    public partial class core : Migration
    {
        /// <summary>
        /// Entity Framework Core runs Down when migrating to an earlier point, executing each
        /// queued DropTable in the order written, so all rows in these tables are lost.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable("Sys_AuditLogs");

            migrationBuilder.DropTable("Sys_BackgroundJobs");

            migrationBuilder.DropTable("Sys_EntityPropertyChanges");

            migrationBuilder.DropTable("Sys_Menus");

            migrationBuilder.DropTable("Sys_Notifications");

            migrationBuilder.DropTable("Sys_NotificationSubscriptions");

            migrationBuilder.DropTable("Sys_OrgUnitsBank");

            migrationBuilder.DropTable("Sys_OrgUnitsContacts");

            migrationBuilder.DropTable("Sys_Permissions");

            migrationBuilder.DropTable("Sys_Settings");

            migrationBuilder.DropTable("Sys_TenantNotifications");

            migrationBuilder.DropTable("Sys_UserNotifications");

            migrationBuilder.DropTable("Sys_UserOrganizationUnits");

            migrationBuilder.DropTable("Sys_UserRoles");

            migrationBuilder.DropTable("Sys_UserTokens");

            // Where a foreign key references a table, that table must be dropped after the tables
            // referencing it, so moving these later drops earlier could make the rollback fail.
            migrationBuilder.DropTable("Sys_EntityChanges");

            migrationBuilder.DropTable("Sys_Functions");

            migrationBuilder.DropTable("Sys_OrgUnits");

            migrationBuilder.DropTable("Sys_Roles");

            migrationBuilder.DropTable("Sys_Users");

            migrationBuilder.DropTable("Sys_EntityChangeSets");

            migrationBuilder.DropTable("Sys_OrgUnitsType");
        }
    }
}
