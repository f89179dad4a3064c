/*
 * Builds the SQL Server schema for six assay tables and can remove it again. Up creates
 * SI_AssayMain as the root, then SI_AssayRange and SI_AssaySub, which point at it, then
 * SI_AssayLabReport, SI_AssayReject and SI_AssaySampleRange, which point at SI_AssaySub, and last
 * adds one index per foreign key column. Down drops the same tables children first, so no drop
 * hits a table that a foreign key still references. Every foreign key cascades: deleting one
 * SI_AssayMain row removes its range and sub rows and, through the sub rows, their lab report,
 * reject and sample range rows.
 */
using System;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;

namespace DALREREL.TORNEVEL.SI.Migrations
{
    public partial class InitialCreate : Migration
    {
        /// <summary>
        /// Tables are created in foreign key order because a referenced table must exist before a
        /// constraint can name it. Moving a child table above its parent would make the migration
        /// fail when it is applied.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // This root table has no foreign keys of its own. Id has no database default, so each
            // insert must carry the Guid, and the model marks Id as generated on add, which lets
            // EF Core fill it in before saving. Codes use varchar while names and remarks use
            // nvarchar, so Unicode text is kept only in the nvarchar columns.
            migrationBuilder.CreateTable(
                name: "SI_AssayMain",
                columns: table => new
                {
                    Id = table.Column<Guid>(nullable: false),
                    CreationTime = table.Column<DateTime>(nullable: false),
                    CreatorUserId = table.Column<long>(nullable: true),
                    LastModificationTime = table.Column<DateTime>(nullable: true),
                    LastModifierUserId = table.Column<long>(nullable: true),
                    ConId = table.Column<Guid>(nullable: false),
                    ConSubId = table.Column<Guid>(nullable: false),
                    PlanId = table.Column<Guid>(nullable: false),
                    PlanCode = table.Column<string>(type: "varchar(20)", nullable: true),
                    PlanNodeId = table.Column<Guid>(nullable: false),
                    PlanNodeName = table.Column<string>(type: "nvarchar(20)", nullable: true),
                    Remark = table.Column<string>(type: "nvarchar(2000)", nullable: true),
                    CreationOrgName = table.Column<string>(type: "nvarchar(128)", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_SI_AssayMain", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "SI_AssayRange",
                columns: table => new
                {
                    Id = table.Column<Guid>(nullable: false),
                    AssayMainId = table.Column<Guid>(nullable: false),
                    VVCode = table.Column<string>(nullable: false),
                    TransDataId = table.Column<Guid>(nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_SI_AssayRange", x => x.Id);
                    // On delete of an SI_AssayMain row, the database removes that row's
                    // SI_AssayRange rows as part of the same delete.
                    table.ForeignKey(
                        name: "FK_SI_AssayRange_SI_AssayMain_AssayMainId",
                        column: x => x.AssayMainId,
                        principalTable: "SI_AssayMain",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // This table is created after SI_AssayMain because of the AssayMainId foreign key, and
            // before the three tables that reference it. AssayMode, State and TransmitType are
            // short, so they become smallint, and SampleCount becomes float. Every column ending
            // in 2 is nullable while its counterpart without the suffix is required, so only the
            // first set of entrust columns must be filled in.
            migrationBuilder.CreateTable(
                name: "SI_AssaySub",
                columns: table => new
                {
                    Id = table.Column<Guid>(nullable: false),
                    CreationTime = table.Column<DateTime>(nullable: false),
                    CreatorUserId = table.Column<long>(nullable: true),
                    LastModificationTime = table.Column<DateTime>(nullable: true),
                    LastModifierUserId = table.Column<long>(nullable: true),
                    AssayMainId = table.Column<Guid>(nullable: false),
                    AssayNo = table.Column<string>(type: "varchar(20)", nullable: false),
                    AssayMode = table.Column<short>(nullable: false),
                    State = table.Column<short>(nullable: false),
                    BatchNo = table.Column<int>(nullable: false),
                    EntrustDatetime = table.Column<DateTime>(nullable: false),
                    AssayOrgId = table.Column<Guid>(nullable: false),
                    AssayCustomerId = table.Column<Guid>(nullable: false),
                    AssayCustomerName = table.Column<string>(type: "nvarchar(50)", nullable: false),
                    AssayOrgContactId = table.Column<Guid>(nullable: false),
                    AssayOrgContactName = table.Column<string>(type: "nvarchar(10)", nullable: false),
                    AssayOrgContactTel = table.Column<string>(type: "varchar(20)", nullable: false),
                    EntrustOrgId = table.Column<Guid>(nullable: false),
                    EntrustCustomerId = table.Column<Guid>(nullable: false),
                    EntrustCustomerName = table.Column<string>(type: "nvarchar(50)", nullable: false),
                    EntrustOrgContactId = table.Column<Guid>(nullable: false),
                    EntrustOrgContactName = table.Column<string>(type: "nvarchar(10)", nullable: false),
                    EntrustOrgContactTel = table.Column<string>(type: "varchar(20)", nullable: false),
                    EntrustOrgId2 = table.Column<Guid>(nullable: true),
                    EntrustCustomerId2 = table.Column<Guid>(nullable: true),
                    EntrustCustomerName2 = table.Column<string>(type: "nvarchar(50)", nullable: true),
                    EntrustOrgContactId2 = table.Column<Guid>(nullable: true),
                    EntrustOrgContactName2 = table.Column<string>(type: "nvarchar(10)", nullable: true),
                    EntrustOrgContactTel2 = table.Column<string>(type: "varchar(20)", nullable: true),
                    SampleNo = table.Column<string>(type: "varchar(20)", nullable: false),
                    SampleName = table.Column<string>(type: "nvarchar(50)", nullable: false),
                    SampleCount = table.Column<double>(nullable: false),
                    TakeSampleDatetime = table.Column<DateTime>(nullable: false),
                    TakeSampleHeadName = table.Column<string>(type: "nvarchar(10)", nullable: true),
                    TakeSampleHeadTel = table.Column<string>(type: "varchar(20)", nullable: true),
                    TestDatetime = table.Column<DateTime>(nullable: false),
                    SubInspDatetime = table.Column<DateTime>(nullable: false),
                    SubInspHeadName = table.Column<string>(type: "nvarchar(10)", nullable: true),
                    SubInspHeadTel = table.Column<string>(type: "varchar(20)", nullable: true),
                    TransmitType = table.Column<short>(nullable: false),
                    ConfirmOrgId = table.Column<Guid>(nullable: true),
                    Remark = table.Column<string>(type: "nvarchar(2000)", nullable: true),
                    CreationOrgName = table.Column<string>(type: "nvarchar(128)", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_SI_AssaySub", x => x.Id);
                    // This cascade is the first step of a two-step chain, since the three child
                    // tables below cascade from SI_AssaySub. Each dependent table reaches
                    // SI_AssayMain by exactly one cascade path, and SQL Server rejects a table
                    // that has more than one such path.
                    table.ForeignKey(
                        name: "FK_SI_AssaySub_SI_AssayMain_AssayMainId",
                        column: x => x.AssayMainId,
                        principalTable: "SI_AssayMain",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Value is nullable, so a report line may hold no numeric result, while IsCon is
            // required. StandardId is a required Guid with no foreign key in this migration, so
            // the database does not check it against any table.
            migrationBuilder.CreateTable(
                name: "SI_AssayLabReport",
                columns: table => new
                {
                    Id = table.Column<Guid>(nullable: false),
                    AssaySubId = table.Column<Guid>(nullable: false),
                    StandardId = table.Column<Guid>(nullable: false),
                    Name = table.Column<string>(type: "nvarchar(50)", nullable: false),
                    RefStandard = table.Column<string>(type: "nvarchar(50)", nullable: true),
                    Value = table.Column<double>(nullable: true),
                    ConStandardVal = table.Column<string>(type: "nvarchar(50)", nullable: true),
                    Unit = table.Column<string>(type: "nvarchar(50)", nullable: true),
                    Remark = table.Column<string>(type: "nvarchar(500)", nullable: true),
                    IsCon = table.Column<bool>(nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_SI_AssayLabReport", x => x.Id);
                    // Deleting an SI_AssaySub row, directly or through the SI_AssayMain cascade,
                    // removes its lab report rows.
                    table.ForeignKey(
                        name: "FK_SI_AssayLabReport_SI_AssaySub_AssaySubId",
                        column: x => x.AssaySubId,
                        principalTable: "SI_AssaySub",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // RejectCon has no explicit column type, so the SQL Server provider maps it to
            // nvarchar(max). This table records only the creation time and the creator, with no
            // modification columns.
            migrationBuilder.CreateTable(
                name: "SI_AssayReject",
                columns: table => new
                {
                    Id = table.Column<Guid>(nullable: false),
                    CreationTime = table.Column<DateTime>(nullable: false),
                    CreatorUserId = table.Column<long>(nullable: true),
                    AssaySubId = table.Column<Guid>(nullable: false),
                    RejectCon = table.Column<string>(nullable: false),
                    RejectMode = table.Column<short>(nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_SI_AssayReject", x => x.Id);
                    table.ForeignKey(
                        name: "FK_SI_AssayReject_SI_AssaySub_AssaySubId",
                        column: x => x.AssaySubId,
                        principalTable: "SI_AssaySub",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // This table has the same shape as SI_AssayRange but hangs off SI_AssaySub instead of
            // SI_AssayMain. VVCode again falls back to nvarchar(max), and TransDataId has no
            // foreign key here.
            migrationBuilder.CreateTable(
                name: "SI_AssaySampleRange",
                columns: table => new
                {
                    Id = table.Column<Guid>(nullable: false),
                    AssaySubId = table.Column<Guid>(nullable: false),
                    VVCode = table.Column<string>(nullable: false),
                    TransDataId = table.Column<Guid>(nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_SI_AssaySampleRange", x => x.Id);
                    table.ForeignKey(
                        name: "FK_SI_AssaySampleRange_SI_AssaySub_AssaySubId",
                        column: x => x.AssaySubId,
                        principalTable: "SI_AssaySub",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // SQL Server does not index foreign key columns on its own. These indexes serve
            // lookups of children by their parent and let cascade deletes find child rows without
            // scanning the whole child table. They run after all tables exist, although each one
            // depends only on its own table.
            migrationBuilder.CreateIndex(
                name: "IX_SI_AssayLabReport_AssaySubId",
                table: "SI_AssayLabReport",
                column: "AssaySubId");

            migrationBuilder.CreateIndex(
                name: "IX_SI_AssayRange_AssayMainId",
                table: "SI_AssayRange",
                column: "AssayMainId");

            migrationBuilder.CreateIndex(
                name: "IX_SI_AssayReject_AssaySubId",
                table: "SI_AssayReject",
                column: "AssaySubId");

            migrationBuilder.CreateIndex(
                name: "IX_SI_AssaySampleRange_AssaySubId",
                table: "SI_AssaySampleRange",
                column: "AssaySubId");

            // SI_AssaySub gets the same kind of index on AssayMainId, which supports listing the
            // subs of one main row and the cascade from SI_AssayMain.
            migrationBuilder.CreateIndex(
                name: "IX_SI_AssaySub_AssayMainId",
                table: "SI_AssaySub",
                column: "AssayMainId");
        }

        /// <summary>
        /// Down reverses Up by dropping tables only. Dropping a table also drops its indexes and
        /// constraints, so the indexes need no separate removal.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // SI_AssayLabReport, SI_AssayRange, SI_AssayReject and SI_AssaySampleRange are dropped
            // first because their foreign keys would otherwise block dropping their parent tables.
            migrationBuilder.DropTable(
                name: "SI_AssayLabReport");

            migrationBuilder.DropTable(
                name: "SI_AssayRange");

            migrationBuilder.DropTable(
                name: "SI_AssayReject");

            migrationBuilder.DropTable(
                name: "SI_AssaySampleRange");

            // SI_AssaySub can be dropped once no table references it. It still references
            // SI_AssayMain at that point.
            migrationBuilder.DropTable(
                name: "SI_AssaySub");

            // SI_AssayMain is dropped last because SI_AssayRange and SI_AssaySub referenced it
            // until they were dropped.
            migrationBuilder.DropTable(
                name: "SI_AssayMain");
        }
    }
}
