using Abp.Domain.Entities.Auditing;
using DALREREL.TORNEVEL.AC.Domain.Entities;
using DALREREL.TORNEVEL.Entities;
using DALREREL.TORNEVEL.Authorization.Users;
using DALREREL.TORNEVEL.Contract.Domain.Entities;
using DALREREL.TORNEVEL.Pub.Domain.Entities;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace DALREREL.TORNEVEL.AC.Domain.Entities
{
    /// <summary>
    /// FD-02-01发票
    /// </summary>
    [Table("AC_Invoice")]
    public class Invoice : DALRERELFullAuditedEntity<Guid>
    {
        /// <summary>
        /// 合同Id
        /// </summary>
        public virtual Guid ContractId { get; set; }
        /// <summary>
        /// The Contract relationship is configured in ACDbContext with ClientSetNull. Deleting a
        /// contract does not cascade to its invoices in the database.
        /// </summary>
        public virtual ContractMain Contract { get; set; }

        /// <summary>
        /// 合同编号
        /// </summary>
        [Required]
        [Column(TypeName = "varchar(50)")]
        public virtual string ContractNo { get; set; }

        /// <summary>
        /// 发票代码
        /// </summary>
        [Required]
        [Column(TypeName = "varchar(20)")]
        public virtual string InvoiceCode { get; set; }

        /// <summary>
        /// 发票号
        /// </summary>
        [Required]
        [Column(TypeName = "varchar(50)")]
        public virtual string InvoiceNo { get; set; }
        /// <summary>
        /// 发票日期
        /// </summary>
        public virtual DateTime InvoiceDate { get; set; }

        /// <summary>
        /// 发票金额
        /// </summary>
        [Column(TypeName = "decimal(18,4)")]
        public virtual decimal InvoiceMoney { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public virtual string Remark { get; set; }
        /// <summary>
        /// 发票状态： 录入1 确认3 关闭5
        /// </summary>      
        public virtual int InvoiceState { get; set; }
        /// <summary>
        /// 标志 配合InvoiceState连续审批 
        /// </summary>
        public virtual int Flag { get; set; }
        /// <summary>
        /// 销售单位Id
        /// </summary>
        public virtual Guid? SuppDeptId { get; set; }

        /// <summary>
        /// 销售单位
        /// </summary>
        public virtual string SuppDeptName { get; set; }
        /// <summary>
        /// 采购单位Id
        /// </summary>
        public virtual Guid? DemanderDeptId { get; set; }

        /// <summary>
        /// 采购单位
        /// </summary>
        public virtual string DemanderDeptName { get; set; }

        /// <summary>
        /// 采购客户信息
        /// </summary>
        [Required]
        public virtual Guid DemanderCustomerId { get; set; }

        /// <summary>
        /// 销售客户信息
        /// </summary>
        [Required]
        public virtual Guid SuppCustomerId { get; set; }
        /// <summary>
        /// 查看时间
        /// </summary>
        public virtual DateTime? SeeTime { get; set; }

        /// <summary>
        /// 查看人
        /// </summary>
        public virtual long? SeeUserId { get; set; }
        
        /// <summary>
        /// 发票明细
        /// </summary>
        [ForeignKey("InvoiceId")]
        public virtual List<InvoiceSub> InvoiceSubs { get; set; }

        /// <summary>
        /// These are the link rows between this invoice and payments, keyed by InvoiceId. They are
        /// deleted with their Payment or PaymentApply, not with the invoice.
        /// </summary>
        [ForeignKey("InvoiceId")]
        public virtual List<PaymentInvoice> PaymentInvoices { get; set; }


    }
}
