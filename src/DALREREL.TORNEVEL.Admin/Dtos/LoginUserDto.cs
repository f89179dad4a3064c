using System;
using System.Collections;
using System.Collections.Generic;

namespace DALREREL.TORNEVEL.Admin.Dtos
{
    /// <summary>
    /// NotificationsLinks and NotificationTypes are non-generic IList, so their items are untyped
    /// objects. CustomerId is nullable, where null means there is no client-side customer.
    /// </summary>
    public class LoginUserDto
    {
        /// <summary>
        /// Numeric user key, the same long type as UserDto's Id.
        /// </summary>
        public long UserId { get; set; }

        public string UserName { get; set; }

        /// <summary>
        /// 登录名
        /// </summary>
        public string LoginName { get; set; }

        /// <summary>
        /// 交易平台组织Id
        /// </summary>
        public string OrgId { get; set; }
        /// <summary>
        /// 客户端客户Id
        /// </summary>
        public Guid? CustomerId { get; set; }
        /// <summary>
        /// 交易平台组织名称
        /// </summary>
        public string OrgName { get; set; }

        public bool IsMainAccount { set; get; }
        public string HeadPortrait { set; get; }
        /// <summary>
        /// 通知链接,用逗号拼接(1.链接，2.类型)
        /// </summary>
        public IList NotificationsLinks { get; set; }
        /// <summary>
        /// 通知链接,用,拼接
        /// </summary>
        public IList NotificationTypes { get; set; }
        /// <summary>
        /// 功能权限
        /// </summary>
        public List<string> Permits { get; set; }
    }
}
