/*
 * Adds a shift check to UserService. For one time window it uses Dapper to count records in
 * TM_PlanNodesTransData per user and sum their net weight, then keeps only the requested users.
 * Whether the send or the receive columns are used depends on whether BeginSend1 is set.
 */
using Abp.Dapper.Repositories;
using DALREREL.TORNEVEL.Authorization.Users;
using System.Collections.Generic;
using System.Linq;

namespace DALREREL.TORNEVEL.Core.Application
{
    public partial class UserService
    {
        /// <summary>
        /// Public and settable so the container can inject it as a property.
        /// </summary>
        public IDapperRepository<SysUser, long> DapperRepository { get; set; }

        /// <summary>
        /// 班次核对：核对日内各人员的过磅车次数与净重合计（发货或收货）
        /// </summary>
        public List<WorkShiftCheckItem> GetWorkShiftChecks(WorkShiftCheckRequest input)
        {
            // Send mode when BeginSend1 has a value; otherwise receive mode with the
            // BeginRec1/EndRec1 window.
            var send = input.BeginSend1.HasValue;
            var sql = send
                ? "select SendUserId as UserId, count(1) as Ss, ISNULL(sum(SendSuttle),0) as Kg from TM_PlanNodesTransData where IsDeleted = 0 and SendUserId is not null and SendTime >= @Begin and SendTime <= @End group by SendUserId"
                : "select ReceiveUserId as UserId, count(1) as Ss, ISNULL(sum(RecSuttle),0) as Kg from TM_PlanNodesTransData where IsDeleted = 0 and ReceiveUserId is not null and RecTime >= @Begin and RecTime <= @End group by ReceiveUserId";
            // A null user list gives an empty filter and so an empty result.
            var userIds = (input.SendUserIds ?? new List<WorkShiftCheckUserRequest>()).Select(x => x.UserId).ToList();
            // Bounds are inclusive. Example: in send mode, user 5 has two records of 1000 and
            // 1500, giving Ss 2 and Kg 2500. Users with no records in the window are absent from
            // the result, not returned with zero.
            return DapperRepository.Query<WorkShiftCheckItem>(sql, new { Begin = send ? input.BeginSend1 : input.BeginRec1, End = send ? input.EndSend1 : input.EndRec1 })
                .Where(x => userIds.Contains(x.UserId)).ToList();
        }
    }
}
