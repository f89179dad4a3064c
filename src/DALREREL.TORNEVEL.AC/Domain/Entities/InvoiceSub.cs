/*
 * Holds one line of an invoice: the product, quantity, pricing mode, unit prices, and the amounts
 * for money, tax and invoiced value. Rows are stored in AC_InvoiceSub with creation auditing. Each
 * line belongs to one Invoice through InvoiceId, the key that Invoice.InvoiceSubs names in its
 * ForeignKey attribute. Prices and most amounts keep six decimal places and quantity keeps seven.
 * InvoiceMoney keeps four, the same scale as Invoice.InvoiceMoney.
 */
using Abp.Domain.Entities.Auditing;
using DALREREL.TORNEVEL.Pub.Domain.Entities;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace DALREREL.TORNEVEL.AC.Domain.Entities
{
    /// <summary>
    /// FD-02-02发票
    /// </summary>
    [Table("AC_InvoiceSub")]
    public class InvoiceSub : CreationAuditedEntity<Guid>
    {
        /// <summary>
        /// 发票Id
        /// </summary>
        public virtual Guid InvoiceId { get; set; }
        /// <summary>
        /// Navigation to the parent invoice. EF fills it through the InvoiceId key, and it pairs
        /// with the InvoiceSubs collection on Invoice.
        /// </summary>
        public virtual Invoice Invoice { get; set; }

        /// <summary>
        /// 商品Id
        /// </summary>
        public virtual Guid ProductId { get; set; }
        /// <summary>
        /// ACDbContext maps this reference with ClientSetNull, so the database does not cascade a
        /// product delete to these lines.
        /// </summary>
        public virtual PubProduct Product { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary>
        [Required]
        [MaxLength(20)]
        public virtual string ProductName { get; set; }

        /// <summary>
        /// 采购数量
        /// </summary>
        [Column(TypeName = "decimal(18,7)")]
        public virtual decimal Quantity { get; set; }

        /// <summary>
        /// 计价方式
        /// </summary>
        public virtual int PaymentMode { get; set; }

        /// <summary>
        /// 合同单价/以一般纳税人结算，含税单价
        /// </summary>
        [Column(TypeName = "decimal(18,6)")]
        public virtual decimal Price { get; set; }

        /// <summary>
        /// 含税价格：合同单价￥
        /// 执行价：提货单结算单价￥
        /// </summary>
        [Column(TypeName = "decimal(18,6)")]
        public virtual decimal? SpotPrice { get; set; }

        /// <summary>
        /// 验收单价:验收通知/计量交接结算单价￥
        /// </summary>
        [Column(TypeName = "decimal(18,6)")]
        public virtual decimal? AcceptancePrice { get; set; }

        /// <summary>
        /// 合同金额/提货单真实结算金额/验收单价￥
        /// </summary>
        [Column(TypeName = "decimal(18,6)")]
        public virtual decimal Money { get; set; }

        /// <summary>
        /// 税率/一般纳小规模纳
        /// </summary>
        [Column(TypeName = "decimal(18,6)")]
        public virtual decimal TaxRate { get; set; }

        /// <summary>
        /// 税额/开票的收款金额
        /// </summary>
        [Column(TypeName = "decimal(18,6)")]
        public virtual decimal TaxMoney { get; set; }

        /// <summary>
        /// 开票金额
        /// </summary>
        [Column(TypeName = "decimal(18,4)")]
        public virtual decimal InvoiceMoney { get; set; }

    }
}
