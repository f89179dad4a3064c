/*
 * Maps one organization contact person to the Sys_OrgUnitsContacts table under a Guid key. It is
 * tied to its organization only through the OrgId value, so one organization can hold many
 * contacts. MaxLength caps each text field, and the name at just 10 characters. ISoftDelete makes
 * deletes set IsDeleted instead of removing the row.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;

namespace DALREREL.TORNEVEL.Organizations
{
    /*
    机构联系人信息
    */
    [Table("Sys_OrgUnitsContacts")]
    public class OrganizationContacts : Entity<Guid>, ISoftDelete
    {
        /// <summary>
        /// 机构Id
        /// </summary>
        public virtual Guid OrgId { get; set; }

        /// <summary>
        /// 联系人
        /// </summary>
        [MaxLength(10)]
        public virtual string LinkManName { get; set; }

        /// <summary>
        /// 电话
        /// </summary>
        [MaxLength(30)]
        public virtual string PhoneNum { get; set; }


        /// <summary>
        /// 职务
        /// </summary>
        [MaxLength(30)]
        public virtual string PostName { get; set; }

        /// <summary>
        /// 联系人邮件
        /// </summary>
        [MaxLength(100)]
        public virtual string Email { get; set; }


        /// <summary>
        /// 备注
        /// </summary>
        [MaxLength(200)]
        public virtual string Remark { get; set; }

        /// <summary>
        /// When true, ABP's default queries skip this contact.
        /// </summary>
        public virtual bool IsDeleted { get; set; }
    }
}
