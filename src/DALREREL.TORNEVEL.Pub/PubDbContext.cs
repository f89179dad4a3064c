/*
 * EF Core context for the shared module's tables, built on the project's common context base. It
 * exposes one set per entity. OnModelCreating ties navigation properties to explicitly named key
 * columns, each as a many-to-one link with no collection on the principal side. Sign's AttFiles
 * property is left out of the model.
 */
using Microsoft.EntityFrameworkCore;
using DALREREL.TORNEVEL.Core;
using DALREREL.TORNEVEL.Pub.Domain.Entities;

namespace DALREREL.TORNEVEL.Pub
{
    /// <summary>
    /// 公共库（Pub_ 表）
    /// </summary>
    public class PubDbContext : TORNEVELCommonContext<PubDbContext>
    {
        public virtual DbSet<Area> Areas { get; set; }
        public virtual DbSet<Attachments> Attachments { get; set; }
        public virtual DbSet<BillNumber> BillNumbers { get; set; }
        public virtual DbSet<Dict> Dicts { get; set; }
        public virtual DbSet<DictData> DictDatas { get; set; }
        public virtual DbSet<FeedBack> FeedBacks { get; set; }
        public virtual DbSet<ProductStandard> ProductStandards { get; set; }
        public virtual DbSet<PubProduct> PubProducts { get; set; }
        public virtual DbSet<Sign> Signs { get; set; }
        public virtual DbSet<StandardDeduction> StandardDeductions { get; set; }
        public virtual DbSet<StockExisting> StockExistings { get; set; }
        public virtual DbSet<StockFlow> StockFlows { get; set; }
        public virtual DbSet<StockFlowSub> StockFlowSubs { get; set; }
        public virtual DbSet<StockInit> StockInits { get; set; }
        public virtual DbSet<StockTaking> StockTakings { get; set; }
        public virtual DbSet<StockTakingSub> StockTakingSubs { get; set; }
        public virtual DbSet<StockTakingAgent> StockTakingAgents { get; set; }
        public virtual DbSet<StockTakingAgentSub> StockTakingAgentSubs { get; set; }
        public virtual DbSet<StockTransfer> StockTransfers { get; set; }
        public virtual DbSet<StockTransferSub> StockTransferSubs { get; set; }
        public virtual DbSet<TimelyReminderLog> TimelyReminderLogs { get; set; }
        public virtual DbSet<Warehouse> Warehouses { get; set; }
        public virtual DbSet<WarehouseArea> WarehouseAreas { get; set; }

        public PubDbContext(DbContextOptions<PubDbContext> options)
            : base(options)
        {
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // Base configuration runs first, so the mappings below are applied after it.
            base.OnModelCreating(modelBuilder);
            //导航属性使用的外键名与约定不同
            modelBuilder.Entity<Sign>().Ignore(x => x.AttFiles);
            // A parameterless WithMany gives the organization no collection of warehouses.
            // HasForeignKey reuses OrgId instead of letting convention add a shadow key named
            // after the navigation.
            modelBuilder.Entity<Warehouse>().HasOne(x => x.OrgInfo).WithMany().HasForeignKey(x => x.OrgId);
            // Stock on hand links to organization, warehouse and warehouse area through OrgId,
            // WHId and WHAreaId. Names like WHId do not match the navigation names, so convention
            // would otherwise create extra shadow key columns.
            modelBuilder.Entity<StockExisting>(b =>
            {
                b.HasOne(x => x.OrgInfo).WithMany().HasForeignKey(x => x.OrgId);
                b.HasOne(x => x.Warehouse).WithMany().HasForeignKey(x => x.WHId);
                b.HasOne(x => x.WarehouseArea).WithMany().HasForeignKey(x => x.WHAreaId);
            });
            // Initial stock uses the same three links and columns as stock on hand.
            modelBuilder.Entity<StockInit>(b =>
            {
                b.HasOne(x => x.OrgInfo).WithMany().HasForeignKey(x => x.OrgId);
                b.HasOne(x => x.Warehouse).WithMany().HasForeignKey(x => x.WHId);
                b.HasOne(x => x.WarehouseArea).WithMany().HasForeignKey(x => x.WHAreaId);
            });
            // Stock flow maps only the organization and warehouse links.
            modelBuilder.Entity<StockFlow>(b =>
            {
                b.HasOne(x => x.OrgInfo).WithMany().HasForeignKey(x => x.OrgId);
                b.HasOne(x => x.Warehouse).WithMany().HasForeignKey(x => x.WHId);
            });
            // Stock taking maps only the organization and warehouse links, on the same columns as
            // stock flow.
            modelBuilder.Entity<StockTaking>(b =>
            {
                b.HasOne(x => x.OrgInfo).WithMany().HasForeignKey(x => x.OrgId);
                b.HasOne(x => x.Warehouse).WithMany().HasForeignKey(x => x.WHId);
            });
            // The agent variant of stock taking mirrors stock taking's two links.
            modelBuilder.Entity<StockTakingAgent>(b =>
            {
                b.HasOne(x => x.OrgInfo).WithMany().HasForeignKey(x => x.OrgId);
                b.HasOne(x => x.Warehouse).WithMany().HasForeignKey(x => x.WHId);
            });
            // A transfer refers to warehouses and warehouse areas twice each. Each In and Out
            // navigation is bound to its own column, so EF Core does not have to pair them by
            // convention.
            modelBuilder.Entity<StockTransfer>(b =>
            {
                b.HasOne(x => x.OrgInfo).WithMany().HasForeignKey(x => x.OrgId);
                b.HasOne(x => x.InWarehouse).WithMany().HasForeignKey(x => x.InWHId);
                b.HasOne(x => x.OutWarehouse).WithMany().HasForeignKey(x => x.OutWHId);
                b.HasOne(x => x.InWarehouseArea).WithMany().HasForeignKey(x => x.InWHAreaId);
                b.HasOne(x => x.OutWarehouseArea).WithMany().HasForeignKey(x => x.OutWHAreaId);
            });
            // Stock taking lines point to their header through MainId and to an area through
            // WHAreaId. The header gets no collection of lines from this mapping.
            modelBuilder.Entity<StockTakingSub>(b =>
            {
                b.HasOne(x => x.StockTaking).WithMany().HasForeignKey(x => x.MainId);
                b.HasOne(x => x.WarehouseArea).WithMany().HasForeignKey(x => x.WHAreaId);
            });
            // Agent stock taking lines also use MainId as the key to their header.
            modelBuilder.Entity<StockTakingAgentSub>().HasOne(x => x.StockTakingAgent).WithMany().HasForeignKey(x => x.MainId);
            // Transfer lines reach their header through MainId, following the same pattern as the
            // other line tables.
            modelBuilder.Entity<StockTransferSub>().HasOne(x => x.Transfer).WithMany().HasForeignKey(x => x.MainId);
        }
    }
}
