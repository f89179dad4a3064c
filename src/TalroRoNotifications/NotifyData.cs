/*
 * Holds a notification's title, content, codes, sender and target as plain settable properties on
 * an ABP notification data payload.
 */
using Abp.Notifications;

namespace DALREREL.TORNEVEL.Notifications
{
    public class NotifyData:NotificationData
    {
        public string Title { get; set; }
        public string Content { get; set; }
        public string TypeCode { get; set; }
        /// <summary>
        /// A long property, so it reads 0 when no sender is assigned.
        /// </summary>
        public long SendUserId { get; set; }
        public string MsgCode { get; set; }
        public string Target { get; set; }
        public string UserName { get; set; }
    }
}
