/*
 * Maps one organization's bank and tax details to the Sys_OrgUnitsBank table under a Guid key. The
 * record is tied to its organization only by the OrgId value, with no navigation property. Length
 * attributes cap the text columns, while the account and tax numbers use varchar(30) columns
 * stored as non-Unicode text. Through ISoftDelete, deleting a row sets IsDeleted and ABP's data
 * filter hides it from normal queries.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;

namespace DALREREL.TORNEVEL.Organizations
{
    /*
     机构银行开户信息
     */
    [Table("Sys_OrgUnitsBank")]
    public class OrganizationBank : Entity<Guid>, ISoftDelete
    {
        /// <summary>
        /// 机构Id
        /// </summary>
        public virtual Guid OrgId { get; set; }

        /// <summary>
        /// 机构名称
        /// </summary>
        [StringLength(50)]
        public virtual string OrgName { get; set; }



        /// <summary>
        /// 地址
        /// </summary>
        [StringLength(100)]
        public virtual string Address { get; set; }

        /// <summary>
        /// 法人代表
        /// </summary>
        [StringLength(20)]
        public virtual string LegalPerson { get; set; }

        /// <summary>
        /// 电话
        /// </summary>
        [StringLength(100)]
        public virtual string Telephone { get; set; }


        /// <summary>
        /// 开户银行
        /// </summary>
        [StringLength(100)]
        public virtual string BankName { get; set; }

        /// <summary>
        /// 开户账号
        /// </summary>
        [Column(TypeName = "varchar(30)")]
        public virtual string BankAccount { get; set; }

        /// <summary>
        /// 纳税人识别号
        /// </summary>
        [Column(TypeName = "varchar(30)")]
        public virtual string TaxNum { get; set; }      

        /// <summary>
        /// When true, the row remains in the table but is excluded while the soft-delete filter is
        /// on.
        /// </summary>
        public virtual bool IsDeleted { get; set; }
    }
}
