using Abp.Domain.Entities;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace DALREREL.TORNEVEL.Pub.Domain.Entities
{
	/// <summary>
	/// 及时提醒推送日志
	/// </summary>
	[Table("Pub_TimelyReminderLog")]
	public class TimelyReminderLog : Entity<System.Guid>
	{
        /// <summary>
        /// 来源ID
        /// </summary>
		public virtual System.Guid SourceId { get; set; }

        /// <summary>
        /// 推送类型ID
        /// </summary>
		public virtual int PushType { get; set; }

        /// <summary>
        /// 推送时间
        /// </summary>
		public virtual System.DateTime PushTime { get; set; }

        /// <summary>
        /// 发送车数
        /// </summary>
		public virtual decimal SendCount { get; set; }

        /// <summary>
        /// 推送内容
        /// </summary>
		public virtual string PushContent { get; set; }

        /// <summary>
        /// 需求单内容
        /// </summary>
		public virtual string DemanderContent { get; set; }

        /// <summary>
        /// 是否移动推送
        /// </summary>
		public virtual bool IsMobilePush { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
		public virtual string Remark { get; set; }
    }
}
