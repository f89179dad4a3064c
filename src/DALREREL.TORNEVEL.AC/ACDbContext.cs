/*
 * Defines the Entity Framework Core context for the invoice, payment and settlement tables, built
 * on a shared common context. OnModelCreating adds relationship rules that the entity attributes
 * do not express. References to contracts, products and transport data use ClientSetNull, so the
 * database does not cascade those deletes. Payment-invoice rows are removed together with their
 * payment or payment application. The base configuration runs last, after these relationships are
 * declared.
 */
using Microsoft.EntityFrameworkCore;
using DALREREL.TORNEVEL.AC.Domain.Entities;
using DALREREL.TORNEVEL.Contract.Domain.Entities;
using DALREREL.TORNEVEL.Core;
using DALREREL.TORNEVEL.Pub.Domain.Entities;
using DALREREL.TORNEVEL.TM.Domain.Entities;

namespace DALREREL.TORNEVEL.AC
{
    public class ACDbContext : TORNEVELCommonContext<ACDbContext>
    {
        public virtual DbSet<Invoice> Invoices { get; set; }

        public virtual DbSet<InvoiceSub> InvoiceSubs { get; set; }

        public virtual DbSet<Payment> Payments { get; set; }

        public virtual DbSet<PaymentApply> PaymentApplies { get; set; }

        public virtual DbSet<PaymentInvoice> PaymentInvoices { get; set; }

        public virtual DbSet<PaymentTrans> PaymentTrans { get; set; }

        public virtual DbSet<ACAuditInfo> ACAuditInfos { get; set; }

        public virtual DbSet<Settle> Settles { get; set; }

        public virtual DbSet<SettleSub> SettleSubs { get; set; }
        public virtual DbSet<SettleSubAssay> SettleSubAssays { get; set; }

        public ACDbContext(DbContextOptions<ACDbContext> options)
        : base(options)
        {

        }
        /// <summary>
        /// Each HasOne(...).WithMany() with no inverse collection declares a one-sided link, so the
        /// referenced contract or product needs no navigation back to these rows.
        /// </summary>
        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<Invoice>(b =>
            {
                b.HasOne(c => c.Contract).WithMany().HasForeignKey(c => c.ContractId).OnDelete(DeleteBehavior.ClientSetNull);
            });
            modelBuilder.Entity<InvoiceSub>(b =>
                {
                    b.HasOne(c => c.Product).WithMany().HasForeignKey(c => c.ProductId).OnDelete(DeleteBehavior.ClientSetNull);
                });
            modelBuilder.Entity<Payment>(b =>
            {
                b.HasOne(c => c.Contract).WithMany().HasForeignKey(c => c.ContractId).OnDelete(DeleteBehavior.ClientSetNull);
            });

            modelBuilder.Entity<PaymentInvoice>(b =>
            {
                // Both links cascade, so deleting either a Payment or a PaymentApply deletes its
                // PaymentInvoice rows. These are the collections named PaymentInvoices on those
                // two entities.
                b.HasOne(c => c.Payment).WithMany(x => x.PaymentInvoices).HasForeignKey(c => c.PaymentId).OnDelete(DeleteBehavior.Cascade);
                b.HasOne(c => c.PaymentApply).WithMany(x => x.PaymentInvoices).HasForeignKey(c => c.PaymentApplyId).OnDelete(DeleteBehavior.Cascade);
            });

            modelBuilder.Entity<PaymentTrans>(b =>
                    {
                        b.HasOne(c => c.TransData).WithMany().HasForeignKey(c => c.TransDataId).OnDelete(DeleteBehavior.ClientSetNull);
                    });
            // PlanNodesTransData has no DbSet here and enters the model through
            // PaymentTrans.TransData. Its plan and its sending and receiving node references are
            // set up the same one-sided, non-cascading way.
            modelBuilder.Entity<PlanNodesTransData>(b =>
                    {
                        b.HasOne(c => c.Plan).WithMany().HasForeignKey(c => c.PlanId).OnDelete(DeleteBehavior.ClientSetNull);
                        b.HasOne(c => c.PlanSendNode).WithMany().HasForeignKey(c => c.SendNodeId).OnDelete(DeleteBehavior.ClientSetNull);
                        b.HasOne(c => c.PlanRecNode).WithMany().HasForeignKey(c => c.RecNodeId).OnDelete(DeleteBehavior.ClientSetNull);
                    });
            modelBuilder.Entity<Settle>(b =>
            {
                b.HasOne(c => c.Contract).WithMany().HasForeignKey(c => c.ContractId).OnDelete(DeleteBehavior.ClientSetNull);
            });
            base.OnModelCreating(modelBuilder);
        }
    }
}
