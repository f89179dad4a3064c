/*
 * Maps each notification message code, the string Id matched against NotifyData.MsgCode, to a
 * notification type, target links and an optional function id, stored in table
 * Sys_NotificationLink. NotificationService reads it to decide which type to publish and which
 * users may receive it.
 */
using Abp.Domain.Entities;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace DALREREL.TORNEVEL.Notifications
{
    [Table("Sys_NotificationLink")]
    public class NotificationLink : Entity<string>
    {
        [Column(TypeName = "nvarchar(50)")]
        public virtual string LinkName { get; set; }
        /// <summary>
        /// Points at a NotificationType row by its Id; NotificationService uses it both to find the
        /// notification name and to match the user's notification setting.
        /// </summary>
        public virtual int TypeCode { get; set; }
        [MaxLength(200)]
        public virtual string Url { get; set; }
        [MaxLength(200)]
        public virtual string PhoneLink { get; set; }
        [MaxLength(36)]
        public virtual string FunctionId { get; set; }
        [Column(TypeName = "nvarchar(100)")]
        public virtual string Remark { get; set; }
    }
}
