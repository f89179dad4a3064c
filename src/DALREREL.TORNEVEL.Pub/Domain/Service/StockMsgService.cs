/*
 * Composes stock-count notifications and hands them to the notification service. The type argument
 * selects the title, text and message code. whName, dataState, flag and remark only fill in the
 * text, and the sender is taken from the current user.
 */
using Abp.Domain.Services;
using System.Collections.Generic;
using DALREREL.TORNEVEL.Core.Application;
using DALREREL.TORNEVEL.Notifications;

namespace DALREREL.TORNEVEL.Pub.Domain.Service
{
    /// <summary>
    /// 库存消息服务
    /// </summary>
    public class StockMsgService: DomainService
    {
        /// <summary>
        /// 用户信息
        /// </summary>
        public UserService UserService { get; set; }
        /// <summary>
        /// 消息服务
        /// </summary>
        public DALREREL.TORNEVEL.Notifications.NotificationService NotificationService { get; set; }

        /// <summary>
        /// 发送消息
        /// </summary>
        /// <param name="type">消息类型 0-盘点委托 1-数据维护（实测数据录入、撤销）2-盘点数据发布 3-盘点数据审核</param>
        /// <param name="whName">仓库名称</param>
        /// <param name="dataState">数据审核状态使用 true 提交|通过 false 撤销|驳回</param>
        /// <param name="userIds"></param>
        /// <param name="flag">盘点委托取消-终止使用 1-取消|-1-终止</param>
        public void SendMessage(int type,string whName, bool dataState=false, long[] userIds = null,int flag=0, string remark="")
        {
            Dictionary<string, object> properties = new Dictionary<string, object>();
            string title = "";
            string content = "";
            string msgCode = "";
            string target = "_self";
            // Types 0 to 3 are handled. Any other value leaves title, content and message code
            // empty, yet a message is still sent when recipients are given.
            if (type == 0)
            {
                title = "盘点委托";
                // flag 1 appends 已取消, -1 appends 已被终止, and any other value leaves the ending
                // blank.
                content = string.Format("【{0}】库存盘点业务委托{1}！", whName, flag == 1 ? "已取消" : flag == -1 ? "已被终止" : "");
                properties = new Dictionary<string, object>();
                msgCode = "0601";
            }
            else if (type == 1)
            {
                title = string.Format("盘点数据{0}", dataState ? "提交" : "撤销");
                content = string.Format("【{0}】库存盘点数据{1}！", whName, dataState ? "已提交，请尽快审核" : "已撤销");
                properties = new Dictionary<string, object>();
                msgCode = "0602";
            }
            else if (type == 2)
            {
                title = "盘点数据发布";
                content = string.Format("【{0}】库存盘点数据已发布！", whName);
                properties = new Dictionary<string, object>();
                msgCode = "0604";
            }
            else if (type == 3)
            {
                title = "盘点数据审核";
                // dataState true puts remark before 审核通过, while false shows it in brackets after
                // 已被驳回.
                content = string.Format("【{0}】库存盘点数据{1}！", whName, dataState ? string.Format("{0}审核通过", remark) : string.Format("已被驳回({0})", remark));
                properties = new Dictionary<string, object>();
                msgCode = "0603";
            }
            // Nothing is sent when userIds is null or empty, and no error is raised. properties is
            // always an empty dictionary and target is always _self.
            if (userIds != null && userIds.Length != 0)
            {
                var message = new NotifyData() { Title = title, Content = content, SendUserId = UserService.UserId, UserName = UserService.UserName, MsgCode = msgCode, Properties = properties, Target = target };
                NotificationService.SendMessage(message, userIds);
            }
        }
    }
}
