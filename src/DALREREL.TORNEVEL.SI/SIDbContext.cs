/*
 * Defines the Entity Framework Core model for assay data. It exposes six assay sets and removes
 * contract, dictionary, plan, product and transfer-data types from this context's model. It then
 * maps a tree of one-to-many links: AssayMain owns AssaySub and AssayRange rows, and AssaySub owns
 * lab reports, rejects and sample ranges. Ranges and sample ranges also point at plan and handover
 * transfer-data rows through separate keys. Shared configuration from TORNEVELCommonContext is
 * applied last.
 */
using Microsoft.EntityFrameworkCore;
using DALREREL.TORNEVEL.Authorization.Roles;
using DALREREL.TORNEVEL.Authorization.Users;
using DALREREL.TORNEVEL.SI.Domain.Entities;
using DALREREL.TORNEVEL.Core;
using DALREREL.TORNEVEL.Contract.Domain.Entities;
using DALREREL.TORNEVEL.Pub.Domain.Entities;
using DALREREL.TORNEVEL.TM.Domain.Entities;

namespace DALREREL.TORNEVEL.SI
{
    public class SIDbContext : TORNEVELCommonContext<SIDbContext>
    {
        /* Define a DbSet for each entity of the application */
        public virtual  DbSet<AssayMain> AssayMain { get; set; }
        public virtual DbSet<AssaySub> AssaySub { get; set; }
        public virtual DbSet<AssayLabReport> AssayLabReport { get; set; }
        public virtual DbSet<AssayRange> AssayRange { get; set; }
        public virtual DbSet<AssaySampleRange> AssaySampleRange { get; set; }
        public virtual DbSet<AssayReject> AssayReject { get; set; }

        /// <summary>
        /// Options come either from ABP, through the module's AddDbContext setup, or from the
        /// design-time factory.
        /// </summary>
        public SIDbContext(DbContextOptions<SIDbContext> options)
            : base(options)
        {
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {

            //保存数据的时候对某些实体不做任何操作
            modelBuilder.Ignore<ContractMain>();
            modelBuilder.Ignore<ContractSub>();
            modelBuilder.Ignore<ProductStandard>();
            modelBuilder.Ignore<ConChange>();
            modelBuilder.Ignore<ProductStandard>();
            modelBuilder.Ignore<StandardDeduction>();
            modelBuilder.Ignore<StandardDeduction>();
            modelBuilder.Ignore<Dict>();
            modelBuilder.Ignore<Plan>();
            modelBuilder.Ignore<DictData>();
            modelBuilder.Ignore<PlanNodes>();
            modelBuilder.Ignore<PubProduct>();
            modelBuilder.Ignore<PlanNodesSub>();
            modelBuilder.Ignore<ConDataAuthority>();
            modelBuilder.Ignore<PlanNodesTransData>();
            modelBuilder.Ignore<HandoverNodesTransData>();
            modelBuilder.Ignore<Con_StandardDeduction>();
            modelBuilder.Ignore<Con_ProductStandard>();

            // Each child's AssayMainId is the foreign key, and the child keeps a back-reference
            // named AssayMain.
            modelBuilder.Entity<AssayMain>(x =>
        {
            x.HasMany(p => p.AssaySubs). // 一对多
          WithOne(p => p.AssayMain)
                .HasForeignKey(p => p.AssayMainId);

            x.HasMany(p => p.AssayRanges). // 一对多
    WithOne(p => p.AssayMain)
          .HasForeignKey(p => p.AssayMainId);

            // WithMany() without an argument declares no collection on ContractMain, so this link
            // can be navigated only from AssayMain, through ConId.
            x.HasOne(p => p.ContractMain).
         WithMany().
         HasForeignKey(p => p.ConId);
        });

            // AssaySubId is the foreign key in all three child tables, so each lab report, reject
            // or sample range belongs to exactly one AssaySub.
            modelBuilder.Entity<AssaySub>(x =>
            {
                x.HasMany(p => p.AssayLabReports). // 一对多
             WithOne(p => p.AssaySub)
                   .HasForeignKey(p => p.AssaySubId);

                x.HasMany(p => p.AssayRejects). // 一对多
            WithOne(p => p.AssaySub)
                  .HasForeignKey(p => p.AssaySubId);

                x.HasMany(p => p.AssaySampleRanges). // 一对多
WithOne(p => p.AssaySub)
      .HasForeignKey(p => p.AssaySubId);




            });

            modelBuilder.Entity<AssayRange>(x =>
            {
                // Two independent references to the same kind of source: TransDataId points at
                // plan transfer data, and HandoverTransDataId points at handover transfer data.
                x.HasOne(p => p.PlanNodesTransData).
           WithMany().
           HasForeignKey(p => p.TransDataId);

                x.HasOne(p => p.HandoverNodesTransData).
          WithMany().
          HasForeignKey(p => p.HandoverTransDataId);

            });

            // Mirrors the AssayRange mapping, using the same two key properties.
            modelBuilder.Entity<AssaySampleRange>(x =>
            {

                x.HasOne(p => p.PlanNodesTransData).
          WithMany().
          HasForeignKey(p => p.TransDataId);


                x.HasOne(p => p.HandoverNodesTransData).
        WithMany().
        HasForeignKey(p => p.HandoverTransDataId);

            });

           
            // The base call comes after the local mappings, so configuration from
            // TORNEVELCommonContext runs last.
            base.OnModelCreating(modelBuilder);
            

        }

    }
}
