/*
 * Defines the EF Core context for the TM plan and handover tables on top of TORNEVELCommonContext.
 * Each DbSet exposes one entity. OnModelCreating declares the foreign keys that tie each
 * configured plan entity to its Plan, and some also to the route, node or sub-node rows they
 * belong to. It also links handover transit data to its Handover. Every relation uses
 * ClientSetNull, and the constructor defers cascade handling to SaveChanges. As a result, deleting
 * a principal nulls the keys of tracked dependents only when changes are saved.
 */
using Microsoft.EntityFrameworkCore;
using DALREREL.TORNEVEL.Core;
using DALREREL.TORNEVEL.Pub.Domain.Entities;
using DALREREL.TORNEVEL.TM.Domain.Entities;

namespace DALREREL.TORNEVEL.TM
{
    public class TMDbContext : TORNEVELCommonContext<TMDbContext>
    {
        /// <summary>
        /// By EF Core convention a DbSet property name is the default table name, so renaming Paln
        /// can change the mapped table unless Plan sets its own.
        /// </summary>
        public virtual DbSet<Plan> Paln { get; set; }
        public virtual DbSet<PlanRoute> PlanRoute { get; set; } //计划路径       
        public virtual DbSet<PlanNodes> PlanNodes { get; set; } //计划节点信息
        public virtual DbSet<PlanNodesSub> PlanNodesSub { get; set; } //计划节点子信息
        public virtual DbSet<PlanNodesAgent> PlanNodesAgent { get; set; }
        public virtual DbSet<PlanNodesVVInfo> PlanNodesVVInfo { get; set; } //计划节点子节点异常信息
        public virtual DbSet<PlanNodesVVInfoHis> PlanNodesVVInfoHis { get; set; }
        public virtual DbSet<PlanNodesWHAreas> PlanNodesWHAreas { get; set; }
        public virtual DbSet<PlanNodesTransData> PlanNodesTransData { get; set; } //计划运输信息
        public virtual DbSet<PlanNodesTransBill> PlanNodesTransBill { get; set; } //运单明细记录
        public virtual DbSet<PlanLog> PlanLog { get; set; } //计划日志
        public virtual DbSet<MarkingTask> MarkingTasks { get; set; } //标注任务
        public virtual DbSet<Handover> Handovers { get; set; } //交接
        public virtual DbSet<HandoverNodes> HandoverNodes { get; set; } //交接途经点
        public virtual DbSet<HandoverNodesTransData> HandoverNodesTransDatas { get; set; } //交接周转箱（新增或者回收）
        public virtual DbSet<HandoverNodesTransBill> HandoverNodesTransBills { get; set; } //交接订单（新增或者回收）


        /// <summary>
        /// Options come either from the design-time factory or from the module's AddDbContext
        /// setup, and both configure SQL Server.
        /// </summary>
        public TMDbContext(DbContextOptions<TMDbContext> options) : base(options)
        {
            // With OnSaveChanges timing, marking a principal deleted does not touch tracked
            // dependents at once; their keys are cleared only when SaveChanges runs.
            ChangeTracker.CascadeDeleteTiming = Microsoft.EntityFrameworkCore.ChangeTracking.CascadeTiming.OnSaveChanges; //软删除在保存时处理（同 EF Core 2.x）
        }

        #region 重新|新建表映射关系 TMDataRules

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // Ignore keeps PubProduct out of this model, so it is neither mapped nor included in
            // migrations generated from this context.
            modelBuilder.Ignore<PubProduct>(); //库中有表了

            modelBuilder.Entity<PlanRoute>(b =>
            {
                // ClientSetNull gives the database no cascade action; EF nulls PlanId only on
                // PlanRoute rows it has loaded, so deleting a Plan whose routes are not loaded can
                // fail on the foreign-key constraint.
                b.HasOne(c => c.Plan).WithMany().HasForeignKey(c => c.PlanId).OnDelete(DeleteBehavior.ClientSetNull);
            });
            modelBuilder.Entity<PlanNodes>(b =>
            {
                b.HasOne(c => c.Plan).WithMany().HasForeignKey(c => c.PlanId).OnDelete(DeleteBehavior.ClientSetNull);
                b.HasOne(c => c.PlanRoute).WithMany().HasForeignKey(c => c.PlanRouteId).OnDelete(DeleteBehavior.ClientSetNull);
                // This configures the same Plan relation again with Plan.PlanNodes as its inverse
                // collection, so PlanId and that collection describe one relationship.
                b.HasOne(c => c.Plan).WithMany(c => c.PlanNodes).HasForeignKey(c => c.PlanId).OnDelete(DeleteBehavior.ClientSetNull);
            });
            modelBuilder.Entity<PlanNodesSub>(b =>
            {
                b.HasOne(c => c.Plan).WithMany().HasForeignKey(c => c.PlanId).OnDelete(DeleteBehavior.ClientSetNull);
                // NodeId links a sub-node to its parent PlanNodes row, and PlanNodesSubs on the
                // parent is the inverse; most other relations here have no inverse navigation.
                b.HasOne(c => c.PlanNode).WithMany(c=>c.PlanNodesSubs).HasForeignKey(c => c.NodeId).OnDelete(DeleteBehavior.ClientSetNull);
            });
            modelBuilder.Entity<PlanNodesAgent>(b =>
            {
                b.HasOne(c => c.Plan).WithMany().HasForeignKey(c => c.PlanId).OnDelete(DeleteBehavior.ClientSetNull);
                b.HasOne(c => c.PlanNode).WithMany().HasForeignKey(c => c.NodeId).OnDelete(DeleteBehavior.ClientSetNull);
                // An agent row references plan, node and sub-node through three separate keys, and
                // each is set to null on its own when that principal is deleted.
                b.HasOne(c => c.PlanNodesSub).WithMany().HasForeignKey(c => c.NodeSubId).OnDelete(DeleteBehavior.ClientSetNull);
            });
            modelBuilder.Entity<PlanNodesVVInfo>(b =>
            {
                b.HasOne(c => c.Plan).WithMany().HasForeignKey(c => c.PlanId).OnDelete(DeleteBehavior.ClientSetNull);
                b.HasOne(c => c.PlanNodesSub).WithMany().HasForeignKey(c => c.NodeSubId).OnDelete(DeleteBehavior.ClientSetNull);
            });
            modelBuilder.Entity<PlanNodesVVInfoHis>(b =>
            {
                b.HasOne(c => c.Plan).WithMany().HasForeignKey(c => c.PlanId).OnDelete(DeleteBehavior.ClientSetNull);
                // History rows point to PlanNodesTransData through TransDataId, while the
                // PlanNodesVVInfo rows above point to a sub-node.
                b.HasOne(c => c.TransData).WithMany().HasForeignKey(c => c.TransDataId).OnDelete(DeleteBehavior.ClientSetNull);
            });
            modelBuilder.Entity<PlanNodesWHAreas>(b =>
            {
                b.HasOne(c => c.Plan).WithMany().HasForeignKey(c => c.PlanId).OnDelete(DeleteBehavior.ClientSetNull);
                b.HasOne(c => c.PlanNodesSub).WithMany().HasForeignKey(c => c.NodeSubId).OnDelete(DeleteBehavior.ClientSetNull);
            });
            modelBuilder.Entity<PlanNodesTransBill>(b =>
            {
                b.HasOne(c => c.Plan).WithMany().HasForeignKey(c => c.PlanId).OnDelete(DeleteBehavior.ClientSetNull);
                b.HasOne(c => c.PlanNodesSub).WithMany().HasForeignKey(c => c.NodeSubId).OnDelete(DeleteBehavior.ClientSetNull);
            });
            modelBuilder.Entity<PlanNodesTransData>(b =>
            {
                b.HasOne(c => c.Plan).WithMany().HasForeignKey(c => c.PlanId).OnDelete(DeleteBehavior.ClientSetNull);
                // Send, receive and transit nodes each need their own HasOne and key so EF maps
                // three distinct relationships instead of inferring them by convention.
                b.HasOne(c => c.PlanSendNode).WithMany().HasForeignKey(c => c.SendNodeId).OnDelete(DeleteBehavior.ClientSetNull);
                b.HasOne(c => c.PlanRecNode).WithMany().HasForeignKey(c => c.RecNodeId).OnDelete(DeleteBehavior.ClientSetNull);
                b.HasOne(c => c.PlanTransNode).WithMany().HasForeignKey(c => c.TransNodeId).OnDelete(DeleteBehavior.ClientSetNull);
            });
            modelBuilder.Entity<PlanLog>(b =>
            {
                b.HasOne(c => c.Plan).WithMany().HasForeignKey(c => c.PlanId).OnDelete(DeleteBehavior.ClientSetNull);
                b.HasOne(c => c.PlanNode).WithMany().HasForeignKey(c => c.NodeId).OnDelete(DeleteBehavior.ClientSetNull);
                b.HasOne(c => c.PlanNodesSub).WithMany().HasForeignKey(c => c.NodeSubId).OnDelete(DeleteBehavior.ClientSetNull);
            });
            modelBuilder.Entity<HandoverNodesTransData>(b =>
            {
                // Only this handover relation is configured here; HandoverNodes and
                // HandoverNodesTransBill relations are left to EF conventions or the base context.
                b.HasOne(c => c.Handover).WithMany().HasForeignKey(c => c.HandoverId).OnDelete(DeleteBehavior.ClientSetNull);
            });

            // The base configuration runs after these relations, so anything it sets for the same
            // entities takes effect last.
            base.OnModelCreating(modelBuilder);
        }

        #endregion
    }
}
