/*
 * Records the entity model that EF Core diffs against when a new migration is added for
 * TMDbContext: eight SQL Server tables prefixed TM_, with their columns, keys, indexes and foreign
 * keys. TM_Plan is the root. PlanNodes rows hang off a plan and PlanNodesSub rows off a node.
 * Agent, TransBill, TransData, VVInfo and WHAreas rows point at a PlanNodesSub, and every child
 * table also carries its own PlanId back to the plan. BuildModel declares all entity properties
 * first, then adds the relationships in a second pass. Nothing here touches the database; editing
 * it changes only what the next generated migration contains.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using DALREREL.TORNEVEL.TM;

namespace DALREREL.TORNEVEL.TM.Migrations
{
    /// <summary>
    /// Binds this snapshot to TMDbContext, so the migrations tooling uses it only for that context.
    /// </summary>
    [DbContext(typeof(TMDbContext))]
    class TMDbContextModelSnapshot : ModelSnapshot
    {
        protected override void BuildModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            // Model-wide settings. Identifiers are limited to SQL Server's 128 characters, and
            // integer keys generated on add would become IDENTITY columns. Every key in this model
            // is a Guid, so that strategy does not apply to any table here.
            modelBuilder
                .HasAnnotation("ProductVersion", "2.2.3-servicing-35854")
                .HasAnnotation("Relational:MaxIdentifierLength", 128)
                .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

            // TM_Plan is the root table. Its Id is the target of the PlanId foreign key on every
            // other table in this model.
            modelBuilder.Entity("DALREREL.TORNEVEL.TM.Domain.Entities.Plan", b =>
                {
                    // Because the key is a Guid generated on add, EF Core supplies a new value on
                    // insert when none is set, instead of the database generating one.
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<Guid>("ContractId");

                    // IsRequired without a length or column type gives a NOT NULL nvarchar(max)
                    // column. ProductName below gets the same mapping.
                    b.Property<string>("ContractNo")
                        .IsRequired();

                    b.Property<Guid>("CreateOrgId");

                    // The same audit and soft-delete columns appear in every entity here.
                    // CreationTime is non-null, while the deletion and modification fields are
                    // nullable and stay empty until those events occur.
                    b.Property<DateTime>("CreationTime");

                    b.Property<long?>("CreatorUserId");

                    b.Property<long?>("DeleterUserId");

                    b.Property<DateTime?>("DeletionTime");

                    b.Property<Guid>("DemanderOrgId");

                    // An explicit nvarchar type keeps Unicode text with a 50-character limit. The
                    // varchar columns elsewhere are non-Unicode.
                    b.Property<string>("DemanderOrgName")
                        .IsRequired()
                        .HasColumnType("nvarchar(50)");

                    // Stored as free non-Unicode text up to 200 characters, and nullable. The
                    // model enforces no format on coordinate values.
                    b.Property<string>("DesinationCoordinate")
                        .HasColumnType("varchar(200)");

                    // HasMaxLength without a column type maps to nvarchar(500) on SQL Server, NOT
                    // NULL because of IsRequired.
                    b.Property<string>("Destination")
                        .IsRequired()
                        .HasMaxLength(500);

                    b.Property<bool>("IsDeleted");

                    b.Property<DateTime?>("LastModificationTime");

                    b.Property<long?>("LastModifierUserId");

                    b.Property<string>("OrginCoordinate")
                        .HasColumnType("varchar(200)");

                    b.Property<string>("Origin")
                        .IsRequired()
                        .HasMaxLength(500);

                    // A decimal with no precision or column type gets SQL Server's default mapping
                    // of decimal(18,2) in EF Core, so values keep at most two decimal places. This
                    // applies to every unconfigured decimal in this model.
                    b.Property<decimal>("PlanAmount");

                    b.Property<string>("PlanCode")
                        .IsRequired()
                        .HasColumnType("varchar(20)");

                    // A plain non-null int column. Whatever values it holds are not constrained
                    // here.
                    b.Property<int>("PlanState");

                    b.Property<Guid>("ProductId");

                    b.Property<string>("ProductName")
                        .IsRequired();

                    // Nullable, so a plan can exist before any value is recorded, unlike the
                    // required PlanAmount.
                    b.Property<decimal?>("RealAmount");

                    b.Property<string>("Remark")
                        .HasColumnType("varchar(100)");

                    b.Property<Guid>("SuppOrgId");

                    b.Property<string>("SuppOrgtName")
                        .IsRequired()
                        .HasColumnType("nvarchar(50)");

                    b.Property<string>("Unit")
                        .IsRequired()
                        .HasMaxLength(10);

                    b.HasKey("Id");

                    b.ToTable("TM_Plan");
                });

            // TM_PlanNodes holds the nodes of a plan. Its PlanId is wired to Plan in the
            // relationship pass below, where Plan exposes them as the PlanNodes collection.
            modelBuilder.Entity("DALREREL.TORNEVEL.TM.Domain.Entities.PlanNodes", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<DateTime>("CreationTime");

                    b.Property<long?>("CreatorUserId");

                    b.Property<long?>("DeleterUserId");

                    b.Property<DateTime?>("DeletionTime");

                    b.Property<bool>("IsDeleted");

                    b.Property<DateTime?>("LastModificationTime");

                    b.Property<long?>("LastModifierUserId");

                    b.Property<int>("NodeIndex");

                    b.Property<string>("NodeName")
                        .HasMaxLength(20);

                    b.Property<int>("NodeState");

                    b.Property<int>("NodeType");

                    b.Property<Guid>("PlanId");

                    b.Property<string>("Remark")
                        .HasColumnType("varchar(100)");

                    b.HasKey("Id");

                    // Indexes the foreign key column, as this model does for every FK column it
                    // configures, so lookups of children by plan avoid a table scan.
                    b.HasIndex("PlanId");

                    b.ToTable("TM_PlanNodes");
                });

            // TM_PlanNodesAgent links a PlanNodesSub (via NodeSubId) and its Plan to agent
            // organisation and user identifiers.
            modelBuilder.Entity("DALREREL.TORNEVEL.TM.Domain.Entities.PlanNodesAgent", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    // Unlike the Guid identifiers elsewhere, AgentOrgId and AgentUserId are
                    // nullable nvarchar(max) strings with no foreign key.
                    b.Property<string>("AgentOrgId");

                    b.Property<int>("AgentState");

                    b.Property<int>("AgentType");

                    b.Property<string>("AgentUserId");

                    b.Property<DateTime>("CreationTime");

                    b.Property<long?>("CreatorUserId");

                    b.Property<long?>("DeleterUserId");

                    b.Property<DateTime?>("DeletionTime");

                    b.Property<bool>("IsDeleted");

                    b.Property<bool>("IsOfficial");

                    b.Property<DateTime?>("LastModificationTime");

                    b.Property<long?>("LastModifierUserId");

                    b.Property<Guid>("NodeSubId");

                    b.Property<Guid>("PlanId");

                    b.Property<string>("Remark")
                        .HasColumnType("varchar(100)");

                    b.HasKey("Id");

                    b.HasIndex("NodeSubId");

                    b.HasIndex("PlanId");

                    b.ToTable("TM_PlanNodesAgent");
                });

            // TM_PlanNodesSub belongs to a PlanNodes row through NodeId and to a Plan through
            // PlanId. Most of its other columns are nullable, so a row can be created with only
            // SubCode, SubName, NodeState, IsApply and the keys set.
            modelBuilder.Entity("DALREREL.TORNEVEL.TM.Domain.Entities.PlanNodesSub", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("Carrier")
                        .HasMaxLength(10);

                    // CarrierOrgId, ConsignorOrgId, TContractId and WHId are nullable Guid columns
                    // with no relationship configured, so the database holds no foreign key or
                    // index for them.
                    b.Property<Guid?>("CarrierOrgId");

                    b.Property<string>("Consignor")
                        .HasMaxLength(10);

                    b.Property<Guid?>("ConsignorOrgId");

                    b.Property<DateTime>("CreationTime");

                    b.Property<long?>("CreatorUserId");

                    b.Property<long?>("DeleterUserId");

                    b.Property<DateTime?>("DeletionTime");

                    b.Property<bool>("IsApply");

                    b.Property<bool>("IsDeleted");

                    b.Property<DateTime?>("LastModificationTime");

                    b.Property<long?>("LastModifierUserId");

                    b.Property<decimal?>("LossRate");

                    b.Property<Guid>("NodeId");

                    b.Property<int>("NodeState");

                    b.Property<Guid>("PlanId");

                    b.Property<decimal?>("PlanSendAmount");

                    b.Property<decimal?>("RealRecAmount");

                    b.Property<decimal?>("RealSendAmount");

                    b.Property<string>("RecAddress")
                        .HasMaxLength(200);

                    b.Property<string>("RecCoordinate")
                        .HasColumnType("varchar(200)");

                    b.Property<string>("RecPerson")
                        .HasMaxLength(10);

                    b.Property<string>("RecPersonTel")
                        .HasColumnType("varchar(20)");

                    b.Property<DateTime?>("RecTime");

                    b.Property<string>("Remark")
                        .HasColumnType("varchar(100)");

                    b.Property<string>("SendAddress")
                        .HasMaxLength(200);

                    b.Property<string>("SendCoordinate")
                        .HasColumnType("varchar(200)");

                    b.Property<string>("SendPerson")
                        .HasMaxLength(10);

                    b.Property<string>("SendPersonTel")
                        .HasColumnType("varchar(20)");

                    b.Property<DateTime?>("SendTime");

                    // SubCode and SubName are the only required strings in this entity. SubCode is
                    // non-Unicode varchar(20); SubName is nvarchar(20).
                    b.Property<string>("SubCode")
                        .IsRequired()
                        .HasColumnType("varchar(20)");

                    b.Property<string>("SubName")
                        .IsRequired()
                        .HasMaxLength(20);

                    b.Property<Guid?>("TContractId");

                    b.Property<int?>("TrainCarriageCount");

                    b.Property<decimal?>("TrainLoadWeight");

                    b.Property<int?>("TransType");

                    b.Property<string>("Unit")
                        .HasMaxLength(10);

                    b.Property<Guid?>("WHId");

                    b.Property<int?>("WHType");

                    b.HasKey("Id");

                    b.HasIndex("NodeId");

                    b.HasIndex("PlanId");

                    b.ToTable("TM_PlanNodesSub");
                });

            // TM_PlanNodesTransBill attaches a bill to a PlanNodesSub and a Plan. BillUrl is a
            // nullable nvarchar(max).
            modelBuilder.Entity("DALREREL.TORNEVEL.TM.Domain.Entities.PlanNodesTransBill", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<int>("BillType");

                    b.Property<string>("BillUrl");

                    b.Property<DateTime>("CreationTime");

                    b.Property<long?>("CreatorUserId");

                    b.Property<long?>("DeleterUserId");

                    b.Property<DateTime?>("DeletionTime");

                    b.Property<bool>("IsDeleted");

                    b.Property<DateTime?>("LastModificationTime");

                    b.Property<long?>("LastModifierUserId");

                    b.Property<Guid>("NodeSubId");

                    b.Property<Guid>("PlanId");

                    b.Property<string>("Remark")
                        .HasColumnType("varchar(100)");

                    // TransDataId is a non-null Guid, but no relationship is configured for it, so
                    // there is no foreign key to TM_PlanNodesTransData and no index.
                    b.Property<Guid>("TransDataId");

                    b.HasKey("Id");

                    b.HasIndex("NodeSubId");

                    b.HasIndex("PlanId");

                    b.ToTable("TM_PlanNodesTransBill");
                });

            // TM_PlanNodesTransData refers to PlanNodesSub twice, through SendNodeId and
            // RecNodeId. It has three indexes, one for each of those keys and one for PlanId.
            modelBuilder.Entity("DALREREL.TORNEVEL.TM.Domain.Entities.PlanNodesTransData", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<DateTime>("CreationTime");

                    b.Property<long?>("CreatorUserId");

                    b.Property<int>("DataState");

                    b.Property<long?>("DeleterUserId");

                    b.Property<DateTime?>("DeletionTime");

                    b.Property<string>("Driver")
                        .HasMaxLength(10);

                    b.Property<string>("DriverTel")
                        .HasColumnType("varchar(20)");

                    b.Property<bool>("IsDeleted");

                    b.Property<DateTime?>("LastModificationTime");

                    b.Property<long?>("LastModifierUserId");

                    b.Property<decimal>("LoadWeight");

                    b.Property<Guid>("PlanId");

                    b.Property<decimal>("Profit");

                    // The Gross, Tare and Suttle weights on both the send and receive sides are
                    // non-null decimal columns with the default two-decimal scale.
                    b.Property<decimal>("RecGross");

                    b.Property<Guid?>("RecNodeId");

                    b.Property<decimal>("RecSuttle");

                    b.Property<decimal>("RecTare");

                    b.Property<DateTime?>("RecTime");

                    b.Property<string>("Remark")
                        .HasColumnType("varchar(100)");

                    b.Property<decimal>("SendGross");

                    b.Property<Guid>("SendNodeId");

                    b.Property<decimal>("SendSuttle");

                    b.Property<decimal>("SendTare");

                    b.Property<DateTime?>("SendTime");

                    // Both conversion lambdas return null, so this converter records only that a
                    // conversion exists and its size hint of 36. The explicit varchar(30) sets the
                    // actual column type. VVInfo's UnitId has the same setup.
                    b.Property<string>("UnitId")
                        .HasColumnType("varchar(30)")
                        .HasConversion(new ValueConverter<string, string>(v => default(string), v => default(string), new ConverterMappingHints(size: 36)));

                    b.Property<string>("UnitName")
                        .IsRequired()
                        .HasMaxLength(30);

                    b.Property<string>("VVCode")
                        .IsRequired()
                        .HasColumnType("varchar(20)");

                    b.Property<string>("VVModel");

                    b.Property<int>("VVType");

                    // WHAreaPlan and WHAreaReal are nullable Guid columns with no relationship or
                    // index configured.
                    b.Property<Guid?>("WHAreaPlan");

                    b.Property<Guid?>("WHAreaReal");

                    b.HasKey("Id");

                    b.HasIndex("PlanId");

                    b.HasIndex("RecNodeId");

                    b.HasIndex("SendNodeId");

                    b.ToTable("TM_PlanNodesTransData");
                });

            // TM_PlanNodesVVInfo belongs to a PlanNodesSub and a Plan. It repeats several column
            // names from PlanNodesTransData with different nullability.
            modelBuilder.Entity("DALREREL.TORNEVEL.TM.Domain.Entities.PlanNodesVVInfo", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<DateTime>("CreationTime");

                    b.Property<long?>("CreatorUserId");

                    b.Property<long?>("DeleterUserId");

                    b.Property<DateTime?>("DeletionTime");

                    // Driver and DriverTel are required here, whereas the columns of the same
                    // names in TM_PlanNodesTransData are nullable.
                    b.Property<string>("Driver")
                        .IsRequired()
                        .HasMaxLength(10);

                    b.Property<string>("DriverTel")
                        .IsRequired()
                        .HasColumnType("varchar(20)");

                    b.Property<bool>("IsDeleted");

                    b.Property<DateTime?>("LastModificationTime");

                    b.Property<long?>("LastModifierUserId");

                    b.Property<decimal>("LoadWeight");

                    b.Property<Guid>("NodeSubId");

                    b.Property<Guid>("PlanId");

                    b.Property<string>("Remark")
                        .HasColumnType("varchar(100)");

                    b.Property<string>("UnitId")
                        .HasColumnType("varchar(30)")
                        .HasConversion(new ValueConverter<string, string>(v => default(string), v => default(string), new ConverterMappingHints(size: 36)));

                    b.Property<string>("UnitName")
                        .IsRequired()
                        .HasMaxLength(30);

                    b.Property<string>("VVCode")
                        .IsRequired()
                        .HasColumnType("varchar(20)");

                    b.Property<int>("VVState");

                    b.Property<int>("VVType");

                    b.HasKey("Id");

                    b.HasIndex("NodeSubId");

                    b.HasIndex("PlanId");

                    b.ToTable("TM_PlanNodesVVInfo");
                });

            // TM_PlanNodesWHAreas belongs to a PlanNodesSub and a Plan. WHAreaCode is required and
            // WHAreaName is optional.
            modelBuilder.Entity("DALREREL.TORNEVEL.TM.Domain.Entities.PlanNodesWHAreas", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd();

                    // BeginTime and EndTime are both non-null, so every row needs a full time
                    // range. Nothing here checks their order.
                    b.Property<DateTime>("BeginTime");

                    b.Property<DateTime>("CreationTime");

                    b.Property<long?>("CreatorUserId");

                    b.Property<long?>("DeleterUserId");

                    b.Property<DateTime?>("DeletionTime");

                    b.Property<DateTime>("EndTime");

                    b.Property<bool>("IsDeleted");

                    b.Property<DateTime?>("LastModificationTime");

                    b.Property<long?>("LastModifierUserId");

                    b.Property<Guid>("NodeSubId");

                    b.Property<Guid>("PlanId");

                    b.Property<string>("Remark")
                        .HasColumnType("varchar(100)");

                    b.Property<decimal>("StoreAmount");

                    b.Property<string>("WHAreaCode")
                        .IsRequired()
                        .HasColumnType("varchar(20)");

                    b.Property<string>("WHAreaName")
                        .HasMaxLength(30);

                    b.HasKey("Id");

                    b.HasIndex("NodeSubId");

                    b.HasIndex("PlanId");

                    b.ToTable("TM_PlanNodesWHAreas");
                });

            // The second pass declares only relationships, using the entities above. This one
            // makes PlanId the foreign key to Plan, with Plan's PlanNodes collection as the
            // inverse side.
            modelBuilder.Entity("DALREREL.TORNEVEL.TM.Domain.Entities.PlanNodes", b =>
                {
                    b.HasOne("DALREREL.TORNEVEL.TM.Domain.Entities.Plan", "Plan")
                        .WithMany("PlanNodes")
                        .HasForeignKey("PlanId");
                });

            modelBuilder.Entity("DALREREL.TORNEVEL.TM.Domain.Entities.PlanNodesAgent", b =>
                {
                    // WithMany() with no name means PlanNodesSub has no collection navigation back
                    // to agents. Only the agent side can navigate.
                    b.HasOne("DALREREL.TORNEVEL.TM.Domain.Entities.PlanNodesSub", "PlanNodesSub")
                        .WithMany()
                        .HasForeignKey("NodeSubId");

                    b.HasOne("DALREREL.TORNEVEL.TM.Domain.Entities.Plan", "Plan")
                        .WithMany()
                        .HasForeignKey("PlanId");
                });

            modelBuilder.Entity("DALREREL.TORNEVEL.TM.Domain.Entities.PlanNodesSub", b =>
                {
                    // NodeId points at PlanNodes, which reaches its sub-nodes through the
                    // PlanNodesSubs collection. The sub-node's own PlanId separately points
                    // straight at Plan.
                    b.HasOne("DALREREL.TORNEVEL.TM.Domain.Entities.PlanNodes", "PlanNode")
                        .WithMany("PlanNodesSubs")
                        .HasForeignKey("NodeId");

                    b.HasOne("DALREREL.TORNEVEL.TM.Domain.Entities.Plan", "Plan")
                        .WithMany()
                        .HasForeignKey("PlanId");
                });

            modelBuilder.Entity("DALREREL.TORNEVEL.TM.Domain.Entities.PlanNodesTransBill", b =>
                {
                    b.HasOne("DALREREL.TORNEVEL.TM.Domain.Entities.PlanNodesSub", "PlanNodesSub")
                        .WithMany()
                        .HasForeignKey("NodeSubId");

                    b.HasOne("DALREREL.TORNEVEL.TM.Domain.Entities.Plan", "Plan")
                        .WithMany()
                        .HasForeignKey("PlanId");
                });

            modelBuilder.Entity("DALREREL.TORNEVEL.TM.Domain.Entities.PlanNodesTransData", b =>
                {
                    b.HasOne("DALREREL.TORNEVEL.TM.Domain.Entities.Plan", "Plan")
                        .WithMany()
                        .HasForeignKey("PlanId");

                    // RecNodeId is a nullable Guid, so this relationship is optional and a
                    // TransData row may have no receiving node. SendNodeId below is non-null and
                    // therefore required.
                    b.HasOne("DALREREL.TORNEVEL.TM.Domain.Entities.PlanNodesSub", "PlanRecNode")
                        .WithMany()
                        .HasForeignKey("RecNodeId");

                    // This is a second, independent relationship to the same PlanNodesSub table.
                    // The two navigations are told apart by their foreign key columns.
                    b.HasOne("DALREREL.TORNEVEL.TM.Domain.Entities.PlanNodesSub", "PlanSendNode")
                        .WithMany()
                        .HasForeignKey("SendNodeId");
                });

            modelBuilder.Entity("DALREREL.TORNEVEL.TM.Domain.Entities.PlanNodesVVInfo", b =>
                {
                    b.HasOne("DALREREL.TORNEVEL.TM.Domain.Entities.PlanNodesSub", "PlanNodesSub")
                        .WithMany()
                        .HasForeignKey("NodeSubId");

                    b.HasOne("DALREREL.TORNEVEL.TM.Domain.Entities.Plan", "Plan")
                        .WithMany()
                        .HasForeignKey("PlanId");
                });

            // WHAreas follows the same pattern as VVInfo, TransBill and Agent: a required link to
            // a PlanNodesSub and to a Plan, with no inverse collection on either side.
            modelBuilder.Entity("DALREREL.TORNEVEL.TM.Domain.Entities.PlanNodesWHAreas", b =>
                {
                    b.HasOne("DALREREL.TORNEVEL.TM.Domain.Entities.PlanNodesSub", "PlanNodesSub")
                        .WithMany()
                        .HasForeignKey("NodeSubId");

                    b.HasOne("DALREREL.TORNEVEL.TM.Domain.Entities.Plan", "Plan")
                        .WithMany()
                        .HasForeignKey("PlanId");
                });
#pragma warning restore 612, 618
        }
    }
}
