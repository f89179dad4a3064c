/*
 * Builds today's transfer summary for the current user's organisation. It loads the transfers
 * whose plan was created by that organisation and whose send or receive time falls today, then
 * totals the sent and received suttle. It also groups the rows per sender name and per receiver
 * name. Work-shift check records fetched through UserService are matched to each group by user id
 * and appended to the group's display name as red HTML. The totals and both groupings are returned
 * in a dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Abp.Auditing;
using Abp.Application.Services;
using Abp.Application.Services.Dto;
using Abp.AutoMapper;
using DALREREL.TORNEVEL.TM.Domain;
using DALREREL.TORNEVEL.TM.Domain.Entities;

using Abp.Linq.Extensions;
using Abp.Domain.Repositories;
using Microsoft.EntityFrameworkCore;
using System.Linq.Dynamic.Core;
using Abp.Authorization;
using DALREREL.TORNEVEL.Core.Application;
using DALREREL.TORNEVEL.TM.Application;

namespace DALREREL.TORNEVEL.TM.Application.Services
{
    [AbpAuthorize()]
    public partial class TransDataAppService : ApplicationService
    {

        [DisableAuditing]
        public Dictionary<string, object> GetTodayTransData()
        {
            // The date is formatted and reparsed with fixed times, so the window runs from
            // 00:00:00 to 23:59:59 whole seconds. A time such as 23:59:59.5 lies after end and is
            // excluded.
            var today = DateTime.Now.ToString("yyyy-MM-dd");
            DateTime begin = DateTime.Parse(string.Format("{0} 00:00:00", today));
            DateTime end = DateTime.Parse(string.Format("{0} 23:59:59", today));
            // A row qualifies if either its send or its receive time is today, so a transfer sent
            // yesterday and received today is loaded. Each later filter re-applies its own window.
            // ToList runs the join once, and everything below works in memory.
            var q = (from trans in _repository.GetAll()
                     join plan in _planRepository.GetAll() on trans.PlanId equals plan.Id
                     where
                      plan.CreateOrgId == this.UserService.OrgId
                     && ((trans.SendTime >= begin && trans.SendTime <= end) || (trans.RecTime >= begin && trans.RecTime <= end))
                     select
                     new
                     {
                         Id = trans.Id,
                         SendTime = trans.SendTime,
                         SendSuttle = trans.SendSuttle,
                         SendUserId = trans.SendUserId,
                         SendUserName = trans.SendUserName,
                         RecTime = trans.RecTime,
                         RecSuttle = trans.RecSuttle,
                         ReceiveUserId = trans.ReceiveUserId,
                         ReceiveUserName = trans.ReceiveUserName
                     }).ToList();
            // Sum over no matching rows yields 0, so both totals are present even on a day without
            // transfers.
            decimal daySendSuttle= q.Where(x => x.SendTime >= begin && x.SendTime <= end).Sum(x=>x.SendSuttle);
            decimal dayRecSuttle = q.Where(x => x.RecTime >= begin && x.RecTime <= end).Sum(x=>x.RecSuttle);

            // This window covers the whole day two days before today. For example, on the 10th it
            // runs from the 8th 00:00:00 to the 8th 23:59:59.
            var checkDate = DateTime.Now.AddDays(-2).ToString("yyyy-MM-dd");
            DateTime checkBegin = DateTime.Parse(string.Format("{0} 00:00:00", checkDate));
            DateTime checkEnd = DateTime.Parse(string.Format("{0} 23:59:59", checkDate));

            // Rows without a SendUserId are skipped. Distinct works on the id and name pair, so
            // one id stored under two names is sent twice.
            var checkItems = this.UserService.GetWorkShiftChecks(new WorkShiftCheckRequest() {
                BeginSend = begin,
                EndSend = end,
                BeginSend1 = checkBegin,
                EndSend1 = checkEnd,
                SendUserIds = q.Where(t => t.SendUserId.HasValue).Select(t => new { t.SendUserId, t.SendUserName }).Distinct().Select(t => new WorkShiftCheckUserRequest() {
                    UserId = t.SendUserId.Value,
                    Name = t.SendUserName
                }).ToList()
            });

            // Receiver ids go into the same SendUserIds list, but this request fills the Rec
            // window fields instead of the Send ones.
            var checkItemsRec = this.UserService.GetWorkShiftChecks(new WorkShiftCheckRequest()
            {
                BeginRec = begin,
                EndRec = end,
                BeginRec1 = checkBegin,
                EndRec1 = checkEnd,
                SendUserIds = q.Where(t => t.ReceiveUserId.HasValue).Select(t => new { t.ReceiveUserId, t.ReceiveUserName }).Distinct().Select(t => new WorkShiftCheckUserRequest()
                {
                    UserId = t.ReceiveUserId.Value,
                    Name = t.ReceiveUserName
                }).ToList()
            });

            // Groups are keyed by name, not id. If several ids share a name, UserId is the
            // largest, and only that id can match a check record.
            var groupSend = q.Where(x => x.SendTime >= begin && x.SendTime <= end).Select(x => new { x.SendUserId, x.SendUserName, x.SendSuttle })
                 .GroupBy(x => x.SendUserName).Select(g => new
                 {
                     UserName = g.Key,
                     Suttle = g.Sum(x => x.SendSuttle),
                     UserId = g.Max(x => x.SendUserId)
                 }).AsEnumerable();

            // The name is HTML-encoded before markup is appended, so only the stored name is
            // escaped. Every matching check adds its own paragraph. Ids are compared as strings.
            // This Select is deferred and runs again each time the result is enumerated.
            groupSend = groupSend.Select(g => { var userName = System.Net.WebUtility.HtmlEncode(g.UserName); checkItems.ForEach(check => {
                if (check.UserId.ToString() == g.UserId.ToString())
                {
                    userName += $"<p style='color:red'>昨日累计：{check.Ss} {check.Kg}kg</p>";
                }
            });
                return new { UserName = userName, g.Suttle, g.UserId }; });
            var groupRec = q.Where(x => x.RecTime >= begin && x.RecTime <= end).Select(x => new { x.ReceiveUserId, x.ReceiveUserName, x.RecSuttle })
                .GroupBy(x => x.ReceiveUserName).Select(g => new
                {
                    UserName = g.Key,
                    Suttle = g.Sum(x => x.RecSuttle),
                    UserId = g.Max(x => x.ReceiveUserId)
                }).AsEnumerable();
            // Same decoration as for senders, matched against the receiver check records.
            groupRec = groupRec.Select(g => { var userName = System.Net.WebUtility.HtmlEncode(g.UserName); checkItemsRec.ForEach(check => {
                if (check.UserId.ToString() == g.UserId.ToString())
                {
                    userName += $"<p style='color:red'>昨日累计：{check.Ss} {check.Kg}kg</p>";
                }
            });
                return new { UserName = userName, g.Suttle, g.UserId };});
            // The keys are SendSuttle and RecSuttle, holding the day totals, plus GroupSend and
            // GroupRec, holding the per-user sequences.
            Dictionary<string, object> rlt = new Dictionary<string, object>();
            rlt.Add("SendSuttle", daySendSuttle);
            rlt.Add("RecSuttle", dayRecSuttle);
            rlt.Add("GroupSend", groupSend);
            rlt.Add("GroupRec", groupRec);
            return rlt;
        }
    }
}
