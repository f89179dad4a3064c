/*
 * Defines a notification type entity whose integer Id is supplied by the application instead of
 * being generated by the database. It also defines an interface that checks a record id against a
 * message code and an optional parameter.
 */
using Abp.Domain.Entities;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace DALREREL.TORNEVEL.Notifications
{
    /// <summary>
    /// 消息类型（NotificationLink.TypeCode）
    /// </summary>
    [Table("Sys_NotificationType")]
    public class NotificationType : Entity<int>
    {
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public override int Id { get; set; }

        [MaxLength(100)]
        public virtual string NotificationName { get; set; }
    }

    /// <summary>
    /// 提醒消息对应的业务数据是否仍需处理
    /// </summary>
    public interface INotifiyValidation
    {
        bool ValidationData(Guid id, string msgCode, string param = null);
    }
}
