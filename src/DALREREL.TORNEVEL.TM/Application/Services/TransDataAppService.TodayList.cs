/*
 * Builds today's per-person transfer summary for the caller's organization. It starts from the
 * organization's members and adds anyone outside it who sent or received a transfer today on a
 * plan the organization created. For each person it returns their head portrait, their name,
 * whether they created a sign record today, and their summed sent and received suttle. Sent and
 * received totals are grouped by user name and then matched back to people by user id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Abp.Application.Services;
using Abp.Auditing;
using Abp.Authorization;
using Abp.Domain.Repositories;
using Microsoft.EntityFrameworkCore;
using DALREREL.TORNEVEL.Authorization.Users;
using AutoMapper.QueryableExtensions;
using DALREREL.TORNEVEL.Pub.Domain.Entities;
using DALREREL.TORNEVEL.TM.Domain.Entities;
using Microsoft.AspNetCore.Mvc;

namespace DALREREL.TORNEVEL.TM.Application.Services
{
    public partial class TransDataAppService : ApplicationService
    {

        [DisableAuditing]
        public List<Object> GetTodayTransDataList()
        {
            var today = DateTime.Now.ToString("yyyy-MM-dd");

            // The window runs from 00:00:00 to 23:59:59.000 local time, and both ends are
            // inclusive.
            DateTime begin = DateTime.Parse(string.Format("{0} 00:00:00", today));
            DateTime end = DateTime.Parse(string.Format("{0} 23:59:59", today));

            // The result is materialized as a list so that people outside the organization can be
            // appended to it later.
            var agents = _userRepository.GetAll().AsNoTracking()
               .Join(_userOrgRepoistory.GetAll().AsNoTracking(), user => user.Id, org => org.UserId, (user, org) => new { user, org })
               .Where(h => h.org.OrgId == UserService.OrgId)
               .Select(h => new { AgentUserId=h.user.Id,AgentUserName=h.user.UserName}).ToList();

            // A transfer qualifies if either its send time or its receive time is today, so a row
            // may count toward sending, receiving or both.
            var list = _repository.GetAll().Join(_planRepository.GetAll(), trans => trans.PlanId, plan => plan.Id, (trans, plan) => new { trans, plan })
                .Where(h => h.plan.CreateOrgId == UserService.OrgId && ((h.trans.SendTime >= begin && h.trans.SendTime <= end) || (h.trans.RecTime >= begin && h.trans.RecTime <= end)))
                .Select(h => new {h.trans.Id,h.trans.SendTime,h.trans.SendSuttle,h.trans.SendUserId,h.trans.SendUserName,h.trans.RecTime,h.trans.RecSuttle,h.trans.ReceiveUserId,h.trans.ReceiveUserName }).ToList();//里面有当天发送和当天接收的物料

            // The ID list is copied before outsiders are appended, so it holds only organization
            // members.
            var personIds = agents.Select(x => x.AgentUserId).ToList();
            var sendUserList = list.Where(x => x.SendUserId != null).Select(x => new { x.SendUserId, x.SendUserName }).Distinct().ToList();
            var recUserList = list.Where(x => x.ReceiveUserId != null).Select(x => new { x.ReceiveUserId, x.ReceiveUserName }).Distinct().ToList();

            // An outsider who both sent and received today appears in both lists and is appended
            // twice.
            var notInList = sendUserList.Where(x => x.SendUserId != null && !personIds.Contains(x.SendUserId.Value)).ToList();
            var notInList1 = recUserList.Where(x => x.ReceiveUserId != null && !personIds.Contains(x.ReceiveUserId.Value)).ToList();
            foreach (var item in notInList)
            {
                agents.Add(new { AgentUserId=item.SendUserId.Value,AgentUserName=item.SendUserName});
            }
            foreach (var item in notInList1)
            {
                agents.Add(new { AgentUserId = item.ReceiveUserId.Value, AgentUserName = item.ReceiveUserName });
            }
            // Totals are grouped by name rather than ID. For example, senders with IDs 3 and 7 who
            // share a name are summed together under ID 7, so ID 3 then finds no match.
            var sendList = list.Where(x => x.SendTime >= begin && x.SendTime <= end).Select(x => new {x.SendUserId,x.SendUserName,x.SendSuttle }).GroupBy(x => x.SendUserName).Select(g => new { Name = g.Key, Suttle = g.Sum(x => x.SendSuttle), UserId = g.Max(x => x.SendUserId) });
            var rectList = list.Where(x => x.RecTime >= begin && x.RecTime <= end).Select(x => new { x.ReceiveUserId, x.ReceiveUserName, x.RecSuttle }).GroupBy(x => x.ReceiveUserName).Select(g => new { Name = g.Key, Suttle = g.Sum(x => x.RecSuttle), UserId = g.Max(x => x.ReceiveUserId) });
            var userNames = sendList.Select(x => x.Name).Concat(rectList.Select(x => x.Name)).Distinct().ToList();

            var result = new List<Object>();
            var users = _userRepository.GetAll().ToList();
            // Only organization members are checked, so appended outsiders always get Received
            // false.
            var signUserIds = _signRespository.GetAll()
                .Where(x => personIds.Contains(x.CreatorUserId.Value) && x.CreationTime >= begin&& x.CreationTime<=end)
                .Select(x => x.CreatorUserId).ToList();
            foreach (var item in agents)
            {
                // When nothing matches, send and rec are null and the totals fall back to 0.
                var send = sendList.Where(x => x.UserId == item.AgentUserId).FirstOrDefault();
                var rec = rectList.Where(x => x.UserId == item.AgentUserId).FirstOrDefault();
                result.Add(new
                {
                    HeadPortrait= users.Where(x=>x.Id== item.AgentUserId).FirstOrDefault()?.HeadPortrait,
                    AgentUserName=item.AgentUserName,
                    Received = signUserIds.Where(x => x == item.AgentUserId).Count() > 0,
                    SentSuttle = send != null ? send.Suttle : 0,
                    ReceivedSuttle = rec != null ? rec.Suttle : 0,
                });
            }
            // The result holds one entry per agents row, in the same order.
            return result;
        }
    }
}
