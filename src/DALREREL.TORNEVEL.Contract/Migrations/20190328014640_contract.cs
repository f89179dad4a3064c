/*
 * Creates and removes the SQL Server schema for a contract model of five tables: a main contract,
 * its line rows, per-line change and product-standard rows, and deduction rows under each
 * standard. Up builds the tables parent first, so every foreign key names a table that already
 * exists, then adds an index on each foreign key column. Down drops them child first, in reverse
 * dependency order, so no drop hits a table that is still referenced. Deletes cascade from a
 * contract to its lines and from a line to its change and standard rows, while deductions use a
 * restricting key.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;

namespace DALREREL.TORNEVEL.Contract.Migrations
{
    public partial class contract : Migration
    {
        /// <summary>
        /// Applies the migration. Every Id column is a non-null Guid with no database default, so
        /// the application has to supply each key value on insert.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Created first because it has no foreign keys and is the principal for
            // Con_ContractSub. Amounts use decimal(18,6), which keeps six fractional and twelve
            // integer digits, so 123456789012.123456 fits but 1000000000000 does not. The Upper
            // columns are separate nvarchar(20) strings stored beside the numeric amounts. The
            // trailing columns hold a soft-delete flag and nullable audit user ids and times; of
            // these, only CreationTime and IsDeleted are required.
            migrationBuilder.CreateTable(
                name: "Con_ContractMain",
                columns: table => new
                {
                    Id = table.Column<Guid>(nullable: false),
                    ConNo = table.Column<string>(type: "varchar(20)", nullable: false),
                    ConName = table.Column<string>(type: "nvarchar(50)", nullable: false),
                    WAODTypeId = table.Column<Guid>(nullable: false),
                    WAODStationAddr = table.Column<string>(type: "nvarchar(100)", nullable: false),
                    DemanderDeptId = table.Column<Guid>(nullable: false),
                    DemanderDeptName = table.Column<string>(type: "nvarchar(50)", nullable: false),
                    DemanderHeadId = table.Column<Guid>(nullable: false),
                    DemanderTelphone = table.Column<string>(type: "varchar(20)", nullable: false),
                    SuppDeptId = table.Column<Guid>(nullable: false),
                    SuppDeptName = table.Column<string>(type: "nvarchar(50)", nullable: false),
                    SuppHeadId = table.Column<Guid>(nullable: false),
                    SuppTelphone = table.Column<string>(type: "varchar(20)", nullable: false),
                    PayName = table.Column<string>(type: "nvarchar(100)", nullable: false),
                    PayBankAccount = table.Column<string>(type: "varchar(50)", nullable: false),
                    PayBankName = table.Column<string>(type: "nvarchar(100)", nullable: false),
                    PayTaxNum = table.Column<string>(type: "varchar(50)", nullable: false),
                    ReceiptName = table.Column<string>(type: "nvarchar(100)", nullable: false),
                    ReceiptBankAccount = table.Column<string>(type: "varchar(50)", nullable: false),
                    ReceiptBankName = table.Column<string>(type: "nvarchar(100)", nullable: false),
                    ReceiptTaxNum = table.Column<string>(type: "varchar(50)", nullable: false),
                    SigningDate = table.Column<DateTime>(nullable: false),
                    SigningStation = table.Column<string>(type: "nvarchar(100)", nullable: false),
                    DeliveryTime = table.Column<DateTime>(nullable: false),
                    EffectiveDate = table.Column<DateTime>(nullable: false),
                    ExpiryDate = table.Column<DateTime>(nullable: false),
                    SpotAmtUpper = table.Column<string>(type: "nvarchar(20)", nullable: false),
                    SpotAmt = table.Column<decimal>(type: "decimal(18,6)", nullable: false),
                    AcceptanceAmtUpper = table.Column<string>(type: "nvarchar(20)", nullable: false),
                    AcceptanceAmt = table.Column<decimal>(type: "decimal(18,6)", nullable: false),
                    PayConDesc = table.Column<string>(type: "nvarchar(200)", nullable: true),
                    ConState = table.Column<short>(nullable: false),
                    ConfirmedDeptId = table.Column<Guid>(nullable: true),
                    IsDeleted = table.Column<bool>(nullable: false),
                    CreatorUserId = table.Column<long>(nullable: true),
                    CreationTime = table.Column<DateTime>(nullable: false),
                    LastModifierUserId = table.Column<long>(nullable: true),
                    LastModificationTime = table.Column<DateTime>(nullable: true),
                    DeleterUserId = table.Column<long>(nullable: true),
                    DeletionTime = table.Column<DateTime>(nullable: true)
                },
                constraints: table =>
                {
                    // The primary key on the Guid Id becomes the clustered index, which is SQL
                    // Server's default when none is specified.
                    table.PrimaryKey("PK_Con_ContractMain", x => x.Id);
                });

            // Line rows of a contract, linked by ConId. Count, CountExt, TaxRate, SendCount and
            // RecipientCount are C# float, which maps to single-precision real, so they keep about
            // seven significant digits and are not exact like the decimal price columns.
            migrationBuilder.CreateTable(
                name: "Con_ContractSub",
                columns: table => new
                {
                    Id = table.Column<Guid>(nullable: false),
                    ConId = table.Column<Guid>(nullable: false),
                    ProductId = table.Column<Guid>(nullable: false),
                    OriginPlace = table.Column<string>(type: "nvarchar(200)", nullable: true),
                    Count = table.Column<float>(nullable: false),
                    CountExt = table.Column<float>(nullable: false),
                    SpotPrice = table.Column<decimal>(type: "decimal(18,6)", nullable: false),
                    AcceptancePrice = table.Column<decimal>(type: "decimal(18,6)", nullable: false),
                    TaxRate = table.Column<float>(nullable: false),
                    SendCount = table.Column<float>(nullable: false),
                    RecipientCount = table.Column<float>(nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Con_ContractSub", x => x.Id);
                    // Cascade means deleting a Con_ContractMain row deletes every line row whose
                    // ConId points at it, and through the keys below, also those lines' change and
                    // product-standard rows.
                    table.ForeignKey(
                        name: "FK_Con_ContractSub_Con_ContractMain_ConId",
                        column: x => x.ConId,
                        principalTable: "Con_ContractMain",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Change rows per contract line, repeating the contract number, signing and validity
            // fields and the same state and audit columns as the main table. Must be created after
            // Con_ContractSub because its key refers to that table.
            migrationBuilder.CreateTable(
                name: "Con_ConChange",
                columns: table => new
                {
                    Id = table.Column<Guid>(nullable: false),
                    SpotChangeMode = table.Column<bool>(nullable: false),
                    SpotChangePrice = table.Column<decimal>(type: "decimal(18,6)", nullable: false),
                    AcceptanceChangeMode = table.Column<bool>(nullable: false),
                    AcceptanceChangePrice = table.Column<decimal>(type: "decimal(18,6)", nullable: false),
                    ConNo = table.Column<string>(type: "varchar(20)", nullable: false),
                    SigningDate = table.Column<DateTime>(nullable: false),
                    SigningStation = table.Column<string>(type: "nvarchar(100)", nullable: false),
                    EffectiveDate = table.Column<DateTime>(nullable: false),
                    ExpiryDate = table.Column<DateTime>(nullable: false),
                    ConSubId = table.Column<Guid>(nullable: false),
                    ConState = table.Column<short>(nullable: false),
                    ConfirmedDeptId = table.Column<Guid>(nullable: true),
                    IsDeleted = table.Column<bool>(nullable: false),
                    CreatorUserId = table.Column<long>(nullable: true),
                    CreationTime = table.Column<DateTime>(nullable: false),
                    LastModifierUserId = table.Column<long>(nullable: true),
                    LastModificationTime = table.Column<DateTime>(nullable: true),
                    DeleterUserId = table.Column<long>(nullable: true),
                    DeletionTime = table.Column<DateTime>(nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Con_ConChange", x => x.Id);
                    // Deleting a line row removes its change rows too.
                    table.ForeignKey(
                        name: "FK_Con_ConChange_Con_ContractSub_ConSubId",
                        column: x => x.ConSubId,
                        principalTable: "Con_ContractSub",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Product standards per contract line. DeductionText has a length but no explicit
            // type, so the SQL Server provider makes it nvarchar(300). StandardNum and Symbol may
            // be null.
            migrationBuilder.CreateTable(
                name: "Con_ProductStandard",
                columns: table => new
                {
                    Id = table.Column<Guid>(nullable: false),
                    ConSubId = table.Column<Guid>(nullable: false),
                    Symbol = table.Column<string>(type: "varchar(2)", nullable: true),
                    ProductId = table.Column<Guid>(nullable: false),
                    StandardNum = table.Column<decimal>(type: "decimal(18,6)", nullable: true),
                    DeductionText = table.Column<string>(maxLength: 300, nullable: true),
                    RowNum = table.Column<int>(nullable: false),
                    StandardId = table.Column<Guid>(nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Con_ProductStandard", x => x.Id);
                    // Cascades from the line row like the change rows; both tables hang off
                    // Con_ContractSub independently of each other.
                    table.ForeignKey(
                        name: "FK_Con_ProductStandard_Con_ContractSub_ConSubId",
                        column: x => x.ConSubId,
                        principalTable: "Con_ContractSub",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Deduction rows under a product standard. Only the nullable Con_ProductStandardId
            // carries the foreign key and index; ProductStandardId is a required Guid with no
            // constraint in this schema, so the database does not check it against any table.
            migrationBuilder.CreateTable(
                name: "Con_StandardDeduction",
                columns: table => new
                {
                    Id = table.Column<Guid>(nullable: false),
                    Symbol = table.Column<string>(type: "varchar(2)", nullable: true),
                    DeductionType = table.Column<int>(nullable: false),
                    Coefficient = table.Column<decimal>(type: "decimal(18,6)", nullable: false),
                    StandardNum1 = table.Column<decimal>(type: "decimal(18,6)", nullable: false),
                    StandardNum2 = table.Column<decimal>(type: "decimal(18,6)", nullable: false),
                    NumType = table.Column<int>(nullable: false),
                    DeductionNum = table.Column<decimal>(type: "decimal(18,6)", nullable: false),
                    DeductionObject = table.Column<int>(nullable: false),
                    RowNum = table.Column<int>(nullable: false),
                    ProductStandardId = table.Column<Guid>(nullable: false),
                    Con_ProductStandardId = table.Column<Guid>(nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Con_StandardDeduction", x => x.Id);
                    // Restrict makes the database reject deleting a Con_ProductStandard row that
                    // still has deduction rows pointing at it, and the same holds when that delete
                    // arrives by cascade from a line or a contract. Those deductions must be
                    // removed first, or detached by setting this nullable column to null.
                    table.ForeignKey(
                        name: "FK_Con_StandardDeduction_Con_ProductStandard_Con_ProductStandardId",
                        column: x => x.Con_ProductStandardId,
                        principalTable: "Con_ProductStandard",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                });

            // Each foreign key column gets its own index, because SQL Server does not create one
            // for a foreign key. The indexes serve lookups of children by parent and the row
            // checks that cascading and restricted deletes perform.
            migrationBuilder.CreateIndex(
                name: "IX_Con_ConChange_ConSubId",
                table: "Con_ConChange",
                column: "ConSubId");

            migrationBuilder.CreateIndex(
                name: "IX_Con_ContractSub_ConId",
                table: "Con_ContractSub",
                column: "ConId");

            migrationBuilder.CreateIndex(
                name: "IX_Con_ProductStandard_ConSubId",
                table: "Con_ProductStandard",
                column: "ConSubId");

            // Indexes Con_ProductStandardId, the constrained column, rather than
            // ProductStandardId.
            migrationBuilder.CreateIndex(
                name: "IX_Con_StandardDeduction_Con_ProductStandardId",
                table: "Con_StandardDeduction",
                column: "Con_ProductStandardId");
        }

        /// <summary>
        /// Reverts the migration. Dropping a table also drops its indexes and keys, so no separate
        /// DropIndex calls are needed.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // A table still referenced by a foreign key cannot be dropped, so each child goes
            // before its parent; the two leaf tables go first.
            migrationBuilder.DropTable(
                name: "Con_ConChange");

            // Con_StandardDeduction has to be gone before Con_ProductStandard, which it
            // references.
            migrationBuilder.DropTable(
                name: "Con_StandardDeduction");

            migrationBuilder.DropTable(
                name: "Con_ProductStandard");

            // Dropped only after both tables that referenced it, Con_ConChange and
            // Con_ProductStandard.
            migrationBuilder.DropTable(
                name: "Con_ContractSub");

            // Dropped last, since Con_ContractSub referenced it.
            migrationBuilder.DropTable(
                name: "Con_ContractMain");
        }
    }
}
