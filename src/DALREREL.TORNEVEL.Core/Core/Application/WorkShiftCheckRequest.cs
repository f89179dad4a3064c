/*
 * Request and result shapes for the shift check. The request holds send and receive time windows
 * plus the users to report on. Each result row gives one user's record count and net-weight total.
 */
using System;
using System.Collections.Generic;

namespace DALREREL.TORNEVEL.Core.Application
{
    /// <summary>
    /// 班次核对查询：发货（Send）或收货（Rec）时间段，1为核对日
    /// </summary>
    public class WorkShiftCheckRequest
    {
        public DateTime? BeginSend { get; set; }
        public DateTime? EndSend { get; set; }
        /// <summary>
        /// GetWorkShiftChecks reads only the pairs ending in 1, choosing the send pair when
        /// BeginSend1 is set.
        /// </summary>
        public DateTime? BeginSend1 { get; set; }
        public DateTime? EndSend1 { get; set; }
        public DateTime? BeginRec { get; set; }
        public DateTime? EndRec { get; set; }
        public DateTime? BeginRec1 { get; set; }
        public DateTime? EndRec1 { get; set; }
        /// <summary>
        /// Also used in receive mode; users not listed here are dropped from the results.
        /// </summary>
        public List<WorkShiftCheckUserRequest> SendUserIds { get; set; }
    }

    /// <summary>
    /// 班次核对人员
    /// </summary>
    public class WorkShiftCheckUserRequest
    {
        public long UserId { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// 班次核对结果：车次数与净重合计
    /// </summary>
    public class WorkShiftCheckItem
    {
        public long UserId { get; set; }
        /// <summary>
        /// Ss is the number of records and Kg their summed net weight, 0 when the sum is null.
        /// </summary>
        public int Ss { get; set; }
        public decimal Kg { get; set; }
    }
}
