/*
 * Describes, for Entity Framework Core, the SIDbContext model as recorded by the latest migration;
 * when a new migration is added the tools compare the current entity classes with this
 * description, emit only the differences, then rewrite this class. BuildModel first declares the
 * columns, primary key, indexes and table name of each of the six SI entities, then adds the five
 * one-to-many relationships between them. Entities and properties are named by strings with
 * explicit types, so this can describe columns the classes no longer declare.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using DALREREL.TORNEVEL.SI;

namespace DALREREL.TORNEVEL.SI.Migrations
{
    [DbContextAttribute(typeof(SIDbContext))]
    partial class SIDbContextModelSnapshot : ModelSnapshot
    {
        /// <summary>
        /// Called by EF Core to rebuild the recorded model; nothing here touches the database, it
        /// only fills modelBuilder.
        /// </summary>
        protected override void BuildModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            // MaxIdentifierLength 128 matches SQL Server's limit for table, column and index
            // names; the IdentityColumn strategy applies to integer keys only, so it has no effect
            // on the Guid keys below.
            modelBuilder
                .HasAnnotation("ProductVersion", "2.2.4-servicing-10062")
                .HasAnnotation("Relational:MaxIdentifierLength", 128)
                .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

            // A string without IsRequired becomes a nullable column, while non-nullable value
            // types such as AssaySubId and IsCon become NOT NULL.
            modelBuilder.Entity("DALREREL.TORNEVEL.SI.Domain.Entities.AssayLabReport", b =>
                {
                    // ValueGeneratedOnAdd on a Guid key lets EF Core create the Id when an entity
                    // is inserted with Guid.Empty, so callers need not assign one.
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<Guid>("AssaySubId");

                    b.Property<string>("ConStandardVal")
                        .HasColumnType("nvarchar(50)");

                    b.Property<bool>("IsCon");

                    // IsRequired plus nvarchar(50) mirrors the Required and Column attributes on
                    // Name; a null Name is rejected as NOT NULL.
                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("nvarchar(50)");

                    b.Property<string>("RefStandard")
                        .HasColumnType("nvarchar(50)");

                    b.Property<string>("Remark")
                        .HasColumnType("nvarchar(500)");

                    b.Property<Guid>("StandardId");

                    b.Property<string>("Unit")
                        .HasColumnType("nvarchar(50)");

                    // double? maps to a nullable float column, so a lab report may be stored
                    // without a numeric result.
                    b.Property<double?>("Value");

                    b.HasKey("Id");

                    // Index on the foreign key used by the AssaySub relationship further down,
                    // speeding lookups of all reports for one AssaySub.
                    b.HasIndex("AssaySubId");

                    b.ToTable("SI_AssayLabReport");
                });

            // CreationTime, CreatorUserId, LastModificationTime and LastModifierUserId come from
            // the AuditedEntity base class rather than from properties written in AssayMain.
            modelBuilder.Entity("DALREREL.TORNEVEL.SI.Domain.Entities.AssayMain", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<Guid>("ConId");

                    b.Property<Guid>("ConSubId");

                    // No column type is given, so on SQL Server this string maps to nvarchar(max).
                    b.Property<string>("CreationOrgName");

                    b.Property<DateTime>("CreationTime");

                    b.Property<long?>("CreatorUserId");

                    b.Property<DateTime?>("LastModificationTime");

                    b.Property<long?>("LastModifierUserId");

                    b.Property<string>("PlanCode")
                        .HasColumnType("varchar(20)");

                    // PlanId and PlanNodeId are recorded here as non-nullable Guid columns; the
                    // next migration is computed against exactly these entries.
                    b.Property<Guid>("PlanId");

                    b.Property<Guid>("PlanNodeId");

                    b.Property<string>("PlanNodeName")
                        .HasColumnType("nvarchar(20)");

                    b.Property<string>("Remark")
                        .HasColumnType("nvarchar(2000)");

                    b.HasKey("Id");

                    b.ToTable("SI_AssayMain");
                });

            // AssayRange rows belong to an AssayMain; the index on AssayMainId backs that
            // relationship.
            modelBuilder.Entity("DALREREL.TORNEVEL.SI.Domain.Entities.AssayRange", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<Guid>("AssayMainId");

                    // TransDataId is stored NOT NULL in this description, and VVCode below is
                    // required with no length, giving nvarchar(max).
                    b.Property<Guid>("TransDataId");

                    b.Property<string>("VVCode")
                        .IsRequired();

                    b.HasKey("Id");

                    b.HasIndex("AssayMainId");

                    b.ToTable("SI_AssayRange");
                });

            // AssayReject has only the creation audit columns, CreationTime and CreatorUserId,
            // because its class derives from CreationAuditedEntity.
            modelBuilder.Entity("DALREREL.TORNEVEL.SI.Domain.Entities.AssayReject", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<Guid>("AssaySubId");

                    b.Property<DateTime>("CreationTime");

                    b.Property<long?>("CreatorUserId");

                    b.Property<string>("RejectCon")
                        .IsRequired();

                    b.Property<short>("RejectMode");

                    b.HasKey("Id");

                    b.HasIndex("AssaySubId");

                    b.ToTable("SI_AssayReject");
                });

            modelBuilder.Entity("DALREREL.TORNEVEL.SI.Domain.Entities.AssaySampleRange", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<Guid>("AssaySubId");

                    b.Property<Guid>("TransDataId");

                    b.Property<string>("VVCode")
                        .IsRequired();

                    b.HasKey("Id");

                    b.HasIndex("AssaySubId");

                    b.ToTable("SI_AssaySampleRange");
                });

            // Guid? and DateTime? entries such as ConfirmOrgId and LastModificationTime become
            // nullable columns, while plain Guid, DateTime, double and short entries become NOT
            // NULL.
            modelBuilder.Entity("DALREREL.TORNEVEL.SI.Domain.Entities.AssaySub", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<Guid>("AssayCustomerId");

                    b.Property<string>("AssayCustomerName")
                        .IsRequired()
                        .HasColumnType("nvarchar(50)");

                    b.Property<Guid>("AssayMainId");

                    b.Property<short>("AssayMode");

                    b.Property<string>("AssayNo")
                        .IsRequired()
                        .HasColumnType("varchar(20)");

                    b.Property<Guid>("AssayOrgContactId");

                    b.Property<string>("AssayOrgContactName")
                        .IsRequired()
                        .HasColumnType("nvarchar(10)");

                    b.Property<string>("AssayOrgContactTel")
                        .IsRequired()
                        .HasColumnType("varchar(20)");

                    b.Property<Guid>("AssayOrgId");

                    b.Property<int>("BatchNo");

                    b.Property<Guid?>("ConfirmOrgId");

                    b.Property<string>("CreationOrgName");

                    b.Property<DateTime>("CreationTime");

                    b.Property<long?>("CreatorUserId");

                    b.Property<Guid?>("EntrustCustomerId2");

                    b.Property<string>("EntrustCustomerName")
                        .IsRequired()
                        .HasColumnType("nvarchar(50)");

                    b.Property<string>("EntrustCustomerName2")
                        .HasColumnType("nvarchar(50)");

                    b.Property<DateTime>("EntrustDatetime");

                    b.Property<Guid>("EntrustOrgContactId");

                    b.Property<Guid?>("EntrustOrgContactId2");

                    b.Property<string>("EntrustOrgContactName")
                        .IsRequired()
                        .HasColumnType("nvarchar(10)");

                    b.Property<string>("EntrustOrgContactName2")
                        .HasColumnType("nvarchar(10)");

                    b.Property<string>("EntrustOrgContactTel")
                        .IsRequired()
                        .HasColumnType("varchar(20)");

                    b.Property<string>("EntrustOrgContactTel2")
                        .HasColumnType("varchar(20)");

                    b.Property<Guid>("EntrustOrgId");

                    b.Property<Guid?>("EntrustOrgId2");

                    b.Property<Guid>("EntrustCustomerId");

                    b.Property<DateTime?>("LastModificationTime");

                    b.Property<long?>("LastModifierUserId");

                    b.Property<string>("Remark")
                        .HasColumnType("nvarchar(2000)");

                    b.Property<double>("SampleCount");

                    b.Property<string>("SampleName")
                        .IsRequired()
                        .HasColumnType("nvarchar(50)");

                    b.Property<string>("SampleNo")
                        .IsRequired()
                        .HasColumnType("varchar(20)");

                    // State is a smallint whose values are read by application code;
                    // SINotifiyValidation, for instance, checks 0, 1, 2 and 4.
                    b.Property<short>("State");

                    b.Property<DateTime>("SubInspDatetime");

                    b.Property<string>("SubInspHeadName")
                        .HasColumnType("nvarchar(10)");

                    b.Property<string>("SubInspHeadTel")
                        .HasColumnType("varchar(20)");

                    b.Property<DateTime>("TakeSampleDatetime");

                    b.Property<string>("TakeSampleHeadName")
                        .HasColumnType("nvarchar(10)");

                    b.Property<string>("TakeSampleHeadTel")
                        .HasColumnType("varchar(20)");

                    b.Property<DateTime>("TestDatetime");

                    b.Property<short>("TransmitType");

                    b.HasKey("Id");

                    b.HasIndex("AssayMainId");

                    b.ToTable("SI_AssaySub");
                });

            // Each block below makes one one-to-many link: HasOne names the navigation on the
            // dependent, WithMany the collection on the principal, and HasForeignKey the column
            // holding the principal's Id.
            modelBuilder.Entity("DALREREL.TORNEVEL.SI.Domain.Entities.AssayLabReport", b =>
                {
                    // Cascade means deleting an AssaySub makes the database delete its
                    // AssayLabReport rows too.
                    b.HasOne("DALREREL.TORNEVEL.SI.Domain.Entities.AssaySub", "AssaySub")
                        .WithMany("AssayLabReports")
                        .HasForeignKey("AssaySubId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            // Deleting an AssayMain also removes its AssayRange rows.
            modelBuilder.Entity("DALREREL.TORNEVEL.SI.Domain.Entities.AssayRange", b =>
                {
                    b.HasOne("DALREREL.TORNEVEL.SI.Domain.Entities.AssayMain", "AssayMain")
                        .WithMany("AssayRanges")
                        .HasForeignKey("AssayMainId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            // Rejections follow their AssaySub on delete in the same way.
            modelBuilder.Entity("DALREREL.TORNEVEL.SI.Domain.Entities.AssayReject", b =>
                {
                    b.HasOne("DALREREL.TORNEVEL.SI.Domain.Entities.AssaySub", "AssaySub")
                        .WithMany("AssayRejects")
                        .HasForeignKey("AssaySubId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            // Sample ranges are likewise removed with their AssaySub.
            modelBuilder.Entity("DALREREL.TORNEVEL.SI.Domain.Entities.AssaySampleRange", b =>
                {
                    b.HasOne("DALREREL.TORNEVEL.SI.Domain.Entities.AssaySub", "AssaySub")
                        .WithMany("AssaySampleRanges")
                        .HasForeignKey("AssaySubId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            // This link closes the cascade chain: deleting one AssayMain with 2 AssaySub rows,
            // each holding 3 lab reports, removes those 2 subs and all 6 reports, plus their
            // rejects and sample ranges and the main's ranges.
            modelBuilder.Entity("DALREREL.TORNEVEL.SI.Domain.Entities.AssaySub", b =>
                {
                    b.HasOne("DALREREL.TORNEVEL.SI.Domain.Entities.AssayMain", "AssayMain")
                        .WithMany("AssaySubs")
                        .HasForeignKey("AssayMainId")
                        .OnDelete(DeleteBehavior.Cascade);
                });
#pragma warning restore 612, 618
        }
    }
}
