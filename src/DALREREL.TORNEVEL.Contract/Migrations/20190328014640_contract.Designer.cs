using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using DALREREL.TORNEVEL.Contract;

namespace DALREREL.TORNEVEL.Contract.Migrations
{
    [DbContext(typeof(ContractDbContext))]
    [Migration("20190328014640_contract")]
    partial class contract
    {
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            modelBuilder
                .HasAnnotation("ProductVersion", "2.2.3-servicing-35854")
                .HasAnnotation("Relational:MaxIdentifierLength", 128)
                .HasAnnotation("SqlServer:ValueGenerationStrategy", SqlServerValueGenerationStrategy.IdentityColumn);

            modelBuilder.Entity("DALREREL.TORNEVEL.Contract.Domain.Entities.ConChange", b =>
                {
                    b.Property<System.Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<bool>("AcceptanceChangeMode");

                    b.Property<decimal>("AcceptanceChangePrice")
                        .HasColumnType("decimal(18,6)");

                    b.Property<string>("ConNo")
                        .IsRequired()
                        .HasColumnType("varchar(20)");

                    b.Property<short>("ConState");

                    b.Property<System.Guid>("ConSubId");

                    b.Property<System.Guid?>("ConfirmedDeptId");

                    b.Property<System.DateTime>("CreationTime");

                    b.Property<long?>("CreatorUserId");

                    b.Property<long?>("DeleterUserId");

                    b.Property<System.DateTime?>("DeletionTime");

                    b.Property<System.DateTime>("EffectiveDate");

                    b.Property<System.DateTime>("ExpiryDate");

                    b.Property<bool>("IsDeleted");

                    b.Property<System.DateTime?>("LastModificationTime");

                    b.Property<long?>("LastModifierUserId");

                    b.Property<System.DateTime>("SigningDate");

                    b.Property<string>("SigningStation")
                        .IsRequired()
                        .HasColumnType("nvarchar(100)");

                    b.Property<bool>("SpotChangeMode");

                    b.Property<decimal>("SpotChangePrice")
                        .HasColumnType("decimal(18,6)");

                    b.HasKey("Id");

                    b.HasIndex("ConSubId");

                    b.ToTable("Con_ConChange");
                });

            modelBuilder.Entity("DALREREL.TORNEVEL.Contract.Domain.Entities.Con_ProductStandard", b =>
                {
                    b.Property<System.Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<System.Guid>("ConSubId");

                    b.Property<string>("DeductionText")
                        .HasMaxLength(300);

                    b.Property<System.Guid>("ProductId");

                    b.Property<int>("RowNum");

                    b.Property<System.Guid>("StandardId");

                    b.Property<decimal?>("StandardNum")
                        .HasColumnType("decimal(18,6)");

                    b.Property<string>("Symbol")
                        .HasColumnType("varchar(2)");

                    b.HasKey("Id");

                    b.HasIndex("ConSubId");

                    b.ToTable("Con_ProductStandard");
                });

            modelBuilder.Entity("DALREREL.TORNEVEL.Contract.Domain.Entities.Con_StandardDeduction", b =>
                {
                    b.Property<System.Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<decimal>("Coefficient")
                        .HasColumnType("decimal(18,6)");

                    b.Property<System.Guid?>("Con_ProductStandardId");

                    b.Property<decimal>("DeductionNum")
                        .HasColumnType("decimal(18,6)");

                    b.Property<int>("DeductionObject");

                    b.Property<int>("DeductionType");

                    b.Property<int>("NumType");

                    b.Property<System.Guid>("ProductStandardId");

                    b.Property<int>("RowNum");

                    b.Property<decimal>("StandardNum1")
                        .HasColumnType("decimal(18,6)");

                    b.Property<decimal>("StandardNum2")
                        .HasColumnType("decimal(18,6)");

                    b.Property<string>("Symbol")
                        .HasColumnType("varchar(2)");

                    b.HasKey("Id");

                    b.HasIndex("Con_ProductStandardId");

                    b.ToTable("Con_StandardDeduction");
                });

            modelBuilder.Entity("DALREREL.TORNEVEL.Contract.Domain.Entities.ContractMain", b =>
                {
                    b.Property<System.Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<decimal>("AcceptanceAmt")
                        .HasColumnType("decimal(18,6)");

                    b.Property<string>("AcceptanceAmtUpper")
                        .IsRequired()
                        .HasColumnType("nvarchar(20)");

                    b.Property<string>("ConName")
                        .IsRequired()
                        .HasColumnType("nvarchar(50)");

                    b.Property<string>("ConNo")
                        .IsRequired()
                        .HasColumnType("varchar(20)");

                    b.Property<short>("ConState");

                    b.Property<System.Guid?>("ConfirmedDeptId");

                    b.Property<System.DateTime>("CreationTime");

                    b.Property<long?>("CreatorUserId");

                    b.Property<long?>("DeleterUserId");

                    b.Property<System.DateTime?>("DeletionTime");

                    b.Property<System.DateTime>("DeliveryTime");

                    b.Property<System.Guid>("DemanderDeptId");

                    b.Property<string>("DemanderDeptName")
                        .IsRequired()
                        .HasColumnType("nvarchar(50)");

                    b.Property<System.Guid>("DemanderHeadId");

                    b.Property<string>("DemanderTelphone")
                        .IsRequired()
                        .HasColumnType("varchar(20)");

                    b.Property<System.DateTime>("EffectiveDate");

                    b.Property<System.DateTime>("ExpiryDate");

                    b.Property<bool>("IsDeleted");

                    b.Property<System.DateTime?>("LastModificationTime");

                    b.Property<long?>("LastModifierUserId");

                    b.Property<string>("PayBankAccount")
                        .IsRequired()
                        .HasColumnType("varchar(50)");

                    b.Property<string>("PayBankName")
                        .IsRequired()
                        .HasColumnType("nvarchar(100)");

                    b.Property<string>("PayConDesc")
                        .HasColumnType("nvarchar(200)");

                    b.Property<string>("PayName")
                        .IsRequired()
                        .HasColumnType("nvarchar(100)");

                    b.Property<string>("PayTaxNum")
                        .IsRequired()
                        .HasColumnType("varchar(50)");

                    b.Property<string>("ReceiptBankAccount")
                        .IsRequired()
                        .HasColumnType("varchar(50)");

                    b.Property<string>("ReceiptBankName")
                        .IsRequired()
                        .HasColumnType("nvarchar(100)");

                    b.Property<string>("ReceiptName")
                        .IsRequired()
                        .HasColumnType("nvarchar(100)");

                    b.Property<string>("ReceiptTaxNum")
                        .IsRequired()
                        .HasColumnType("varchar(50)");

                    b.Property<System.DateTime>("SigningDate");

                    b.Property<string>("SigningStation")
                        .IsRequired()
                        .HasColumnType("nvarchar(100)");

                    b.Property<decimal>("SpotAmt")
                        .HasColumnType("decimal(18,6)");

                    b.Property<string>("SpotAmtUpper")
                        .IsRequired()
                        .HasColumnType("nvarchar(20)");

                    b.Property<System.Guid>("SuppDeptId");

                    b.Property<string>("SuppDeptName")
                        .IsRequired()
                        .HasColumnType("nvarchar(50)");

                    b.Property<System.Guid>("SuppHeadId");

                    b.Property<string>("SuppTelphone")
                        .IsRequired()
                        .HasColumnType("varchar(20)");

                    b.Property<string>("WAODStationAddr")
                        .IsRequired()
                        .HasColumnType("nvarchar(100)");

                    b.Property<System.Guid>("WAODTypeId");

                    b.HasKey("Id");

                    b.ToTable("Con_ContractMain");
                });

            modelBuilder.Entity("DALREREL.TORNEVEL.Contract.Domain.Entities.ContractSub", b =>
                {
                    b.Property<System.Guid>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<decimal>("AcceptancePrice")
                        .HasColumnType("decimal(18,6)");

                    b.Property<System.Guid>("ConId");

                    b.Property<float>("Count");

                    b.Property<float>("CountExt");

                    b.Property<string>("OriginPlace")
                        .HasColumnType("nvarchar(200)");

                    b.Property<System.Guid>("ProductId");

                    b.Property<float>("RecipientCount");

                    b.Property<float>("SendCount");

                    b.Property<decimal>("SpotPrice")
                        .HasColumnType("decimal(18,6)");

                    b.Property<float>("TaxRate");

                    b.HasKey("Id");

                    b.HasIndex("ConId");

                    b.ToTable("Con_ContractSub");
                });

            modelBuilder.Entity("DALREREL.TORNEVEL.Contract.Domain.Entities.ConChange", b =>
                {
                    b.HasOne("DALREREL.TORNEVEL.Contract.Domain.Entities.ContractSub", "ContractSubInfo")
                        .WithMany("ConChanges")
                        .HasForeignKey("ConSubId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("DALREREL.TORNEVEL.Contract.Domain.Entities.Con_ProductStandard", b =>
                {
                    b.HasOne("DALREREL.TORNEVEL.Contract.Domain.Entities.ContractSub", "ContractSubInfo")
                        .WithMany("ProductStandards")
                        .HasForeignKey("ConSubId")
                        .OnDelete(DeleteBehavior.Cascade);
                });

            modelBuilder.Entity("DALREREL.TORNEVEL.Contract.Domain.Entities.Con_StandardDeduction", b =>
                {
                    b.HasOne("DALREREL.TORNEVEL.Contract.Domain.Entities.Con_ProductStandard")
                        .WithMany("StandardDeductions")
                        .HasForeignKey("Con_ProductStandardId");
                });

            modelBuilder.Entity("DALREREL.TORNEVEL.Contract.Domain.Entities.ContractSub", b =>
                {
                    b.HasOne("DALREREL.TORNEVEL.Contract.Domain.Entities.ContractMain", "ContractMainInfo")
                        .WithMany("ContractSubs")
                        .HasForeignKey("ConId")
                        .OnDelete(DeleteBehavior.Cascade);
                });
#pragma warning restore 612, 618
        }
    }
}
