/*
 * Records audit opinions for accounting bills and sends notifications about their status changes.
 * Add and GetChekOpinion write and read ACAuditInfo rows keyed by table name and row id. Both
 * SendNotification overloads build the message through GetNotifyData, which needs "msgCode" and
 * "title" keys in the dictionary. One overload sends to the main user of the other party's
 * organisation, and the other sends to the users that GetSendUsersId returns.
 */
using Abp.Domain.Repositories;
using Abp.Domain.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using DALREREL.TORNEVEL.AC.Domain.Entities;
using DALREREL.TORNEVEL.Notifications;
using DALREREL.TORNEVEL.Authorization.Users;
using DALREREL.TORNEVEL.Core.Application;

namespace DALREREL.TORNEVEL.AC.Domain.Service
{
    public class ACManage : DomainService
    {
        private readonly IRepository<ACAuditInfo, Guid> _repository;
        /// <summary>
        /// This and userService are public settable properties, so the container fills them after
        /// construction rather than through the constructor.
        /// </summary>
        public NotificationService _notificationService { get; set; }
        public UserService userService { get; set; }


        public ACManage(IRepository<ACAuditInfo, Guid> repository) {
            _repository = repository;
        }

        public void Add(string tableName,string billState,Guid id,string checkOpinion) {
            ACAuditInfo aCAudit = new ACAuditInfo();
            aCAudit.CheckOpinion = checkOpinion;
            aCAudit.TableId = id;
            // billState must be an integer string such as "3". Otherwise int.Parse throws and
            // nothing is inserted.
            aCAudit.BillState = int.Parse(billState);
            aCAudit.TableName = tableName;
            _repository.Insert(aCAudit);
        }

        public String GetChekOpinion(string tableName,Guid id) {
            // Returns the newest opinion when a bill has been audited more than once, and an empty
            // string when it has none.
            ACAuditInfo aCAudit = _repository.GetAll().Where(x => x.TableId == id && x.TableName == tableName).OrderByDescending(x => x.CreationTime).FirstOrDefault();
            if (aCAudit != null)
                return aCAudit.CheckOpinion;
            else return "";
        }


        /// <summary>
        /// Picks the organisation on the other side from the current user's. If the user's
        /// organisation is the supplier, the demander is returned, and the reverse. If it is
        /// neither, the user's own organisation is returned.
        /// </summary>
        private Guid GetConfirmedDeptId(Guid demanderDeptId, Guid suppDeptId)
        {
            Guid confirmedDeptId = new Guid();
            if (suppDeptId == userService.OrgId)
                confirmedDeptId = demanderDeptId;
            else if (demanderDeptId == userService.OrgId)
                confirmedDeptId = suppDeptId;
            else
                confirmedDeptId = userService.OrgId.Value;
            return confirmedDeptId;

        }

        private NotifyData GetNotifyData(Dictionary<string, object> dict, int state)
        {
            string msgCode = dict["msgCode"].ToString();
            var notifyData = new NotifyData()
            {
                MsgCode = msgCode,
                Target = state == 0 ? "" : "_self",
                SendUserId = userService.UserId,
                UserName = userService.UserName,
                Title = dict["title"].ToString(),
            };

            // A withdrawal (state 0) carries no properties and an empty target. For example, title
            // "X" with state 3 and code "0509" gives content "X被拒绝！" and title "X提醒". A state
            // outside 0 to 3 leaves Content unset.
            if (state != 0) notifyData.Properties = dict;
            switch (state)
            {
                case 0:
                    notifyData.Content = notifyData.Title + "已撤回！";
                    break;

                case 1:
                    notifyData.Content = notifyData.Title + "待处理！";
                    break;
                case 2:
                    notifyData.Content = notifyData.Title + ((msgCode == "0510" || msgCode == "0511") ? "已接受！" : "已确认！");
                    break;

                case 3:
                    notifyData.Content = notifyData.Title + (msgCode == "0509" ? "被拒绝！" : "被退回！");
                    break;
                default:
                    break;
            }
            notifyData.Title += "提醒";
            return notifyData;
        }

        public void SendNotification(Guid id, Dictionary<string, object> dict, int state, Guid? demanderDeptId, Guid? suppDeptId)
        {
            // Nothing is sent when either department is unknown, or when the chosen organisation
            // has no main user.
            if (demanderDeptId == null || suppDeptId == null) return;
            Guid confirmedDeptId = GetConfirmedDeptId(demanderDeptId.Value, suppDeptId.Value);
            SysUser orgMainUser = userService.GetOrgMainUser(confirmedDeptId);
            if (orgMainUser != null)
            {
                var notifyData = GetNotifyData(dict, state);
                _notificationService.SendMessage(notifyData, orgMainUser.Id);
            }
        }

        public void SendNotification(Dictionary<string, object> dict, int state)
        {

            var notifyData = GetNotifyData(dict, state);

            _notificationService.SendMessage(notifyData, userService.GetSendUsersId());
        }
    }
}
