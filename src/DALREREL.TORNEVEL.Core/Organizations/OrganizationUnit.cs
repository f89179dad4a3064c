/*
 * Persisted master data for organizations and their customers. OrganizationUnit refers to itself
 * through ParentId. OrganizationType is keyed by a string. Customer owns bank and contact rows
 * that are joined by CustomerId and are both soft-deletable. CustomerAssociated ties an
 * organization id to a customer id.
 */
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace DALREREL.TORNEVEL.Organizations
{
    /// <summary>
    /// 机构（平台上的企业）
    /// </summary>
    [Table("Sys_OrgUnits")]
    public class OrganizationUnit : FullAuditedEntity<Guid>
    {
        [MaxLength(50)]
        public virtual string OrgCode { get; set; }

        [MaxLength(100)]
        public virtual string OrgName { get; set; }

        [MaxLength(50)]
        public virtual string ShortName { get; set; }

        [MaxLength(100)]
        public virtual string Spell { get; set; }

        [MaxLength(50)]
        public virtual string Abbreviation { get; set; }

        public virtual int AllowType { get; set; }

        /// <summary>
        /// TypeIds and TypeNames are two separate unbounded strings, and this entity does not
        /// derive one from the other.
        /// </summary>
        public virtual string TypeIds { get; set; }

        public virtual string TypeNames { get; set; }

        public virtual Guid? ParentId { get; set; }

        /// <summary>
        /// ForeignKey on a collection names the column on the child rows. Children is therefore
        /// every unit whose ParentId equals this unit's Id, which makes the units a
        /// self-referencing tree.
        /// </summary>
        [ForeignKey("ParentId")]
        public virtual IList<OrganizationUnit> Children { get; set; }

        public virtual string ProvinceId { get; set; }

        public virtual string CityId { get; set; }

        public virtual string CountyId { get; set; }

        public virtual string Address { get; set; }

        public virtual string CompanyTel { get; set; }

        public virtual string PostCode { get; set; }

        public virtual string SiteUrl { get; set; }

        public virtual string Coordinate { get; set; }

        public virtual string Remark { get; set; }

        public virtual string LoginName { get; set; }

        /// <summary>
        /// Defaults to true, so a unit created without setting Enabled is stored as enabled.
        /// </summary>
        public virtual bool Enabled { get; set; } = true;

        public virtual bool Identification { get; set; }
    }

    /// <summary>
    /// 机构类型
    /// </summary>
    [Table("Sys_OrgUnitsType")]
    public class OrganizationType : Entity<string>
    {
        [MaxLength(50)]
        public virtual string TypeName { get; set; }

        public virtual string RoleId { get; set; }

        public virtual string Remark { get; set; }
    }

    /// <summary>
    /// 客户
    /// </summary>
    [Table("Sys_Customer")]
    public class Customer : FullAuditedEntity<Guid>
    {
        /// <summary>
        /// 平台机构Id（客户也是平台上的机构时）
        /// </summary>
        public virtual Guid? OrgId { get; set; }

        [MaxLength(100)]
        public virtual string CustomerName { get; set; }

        [MaxLength(50)]
        public virtual string ShortName { get; set; }

        [MaxLength(100)]
        public virtual string Spell { get; set; }

        [MaxLength(50)]
        public virtual string Abbreviation { get; set; }

        public virtual string TypeIds { get; set; }

        public virtual string TypeNames { get; set; }

        public virtual string Address { get; set; }

        public virtual string CompanyTel { get; set; }

        public virtual string PostCode { get; set; }

        public virtual string SiteUrl { get; set; }

        public virtual string Remark { get; set; }

        /// <summary>
        /// Like the organization flag, this starts true when the object is constructed.
        /// </summary>
        public virtual bool Enabled { get; set; } = true;

        /// <summary>
        /// Here the attribute names CustomerBank.CustomerId, so Banks holds the bank rows whose
        /// CustomerId equals this customer's Id.
        /// </summary>
        [ForeignKey("CustomerId")]
        public virtual List<CustomerBank> Banks { get; set; }

        /// <summary>
        /// Works the same way as Banks: contact rows are matched on CustomerContacts.CustomerId.
        /// </summary>
        [ForeignKey("CustomerId")]
        public virtual List<CustomerContacts> Contacts { get; set; }
    }

    /// <summary>
    /// 机构与客户的关联（IsSelf：机构自身的客户记录）
    /// </summary>
    [Table("Sys_CustomerAssociated")]
    public class CustomerAssociated : CreationAuditedEntity<Guid>
    {
        /// <summary>
        /// Both ids are non-nullable Guids, so every association row names exactly one organization
        /// and one customer.
        /// </summary>
        public virtual Guid OrgId { get; set; }

        public virtual Guid CustomerId { get; set; }

        public virtual bool IsSelf { get; set; }

        /// <summary>
        /// New association rows start enabled.
        /// </summary>
        public virtual bool Enabled { get; set; } = true;
    }

    /// <summary>
    /// 客户银行开户信息
    /// </summary>
    [Table("Sys_CustomerBank")]
    public class CustomerBank : Entity<Guid>, ISoftDelete
    {
        /// <summary>
        /// Required link back to the owning Customer, matching the Banks navigation.
        /// </summary>
        public virtual Guid CustomerId { get; set; }

        [StringLength(100)]
        public virtual string Address { get; set; }

        [StringLength(20)]
        public virtual string LegalPerson { get; set; }

        [StringLength(100)]
        public virtual string Telephone { get; set; }

        [StringLength(100)]
        public virtual string BankName { get; set; }

        [StringLength(30)]
        public virtual string BankAccount { get; set; }

        [StringLength(100)]
        public virtual string AccountName { get; set; }

        [StringLength(30)]
        public virtual string TaxNum { get; set; }

        /// <summary>
        /// A plain flag for choosing the preferred bank row.
        /// </summary>
        public virtual bool IsDefault { get; set; }

        /// <summary>
        /// Implementing ISoftDelete makes ABP turn a delete into setting this flag, and by default
        /// queries leave flagged rows out.
        /// </summary>
        public virtual bool IsDeleted { get; set; }
    }

    /// <summary>
    /// 客户联系人
    /// </summary>
    [Table("Sys_CustomerContacts")]
    public class CustomerContacts : Entity<Guid>, ISoftDelete
    {
        /// <summary>
        /// Required link back to the owning Customer, matching the Contacts navigation.
        /// </summary>
        public virtual Guid CustomerId { get; set; }

        [StringLength(50)]
        public virtual string LinkManName { get; set; }

        [StringLength(50)]
        public virtual string PhoneNum { get; set; }

        [StringLength(50)]
        public virtual string PostName { get; set; }

        [StringLength(100)]
        public virtual string Email { get; set; }

        public virtual string Remark { get; set; }

        public virtual bool IsDefault { get; set; }

        /// <summary>
        /// Soft delete works as for bank rows.
        /// </summary>
        public virtual bool IsDeleted { get; set; }
    }
}
