using System;
using Abp.Runtime.Validation;

namespace DALREREL.TORNEVEL.TM.Application.Services
{
    /// <summary>
    /// ABP skips its automatic input validation for this type when passed to an application
    /// service, so no check applies to these fields.
    /// </summary>
    [DisableValidation]
    public class NodeSubTemp
    {
        /// <summary>
        /// Unlike the other ids, this is not nullable.
        /// </summary>
        public System.Guid Id { get; set; }
        /// <summary>
        /// 计划
        /// </summary>
        public Nullable<System.Guid> PlanId { get; set; }
        /// <summary>
        /// 批次信息
        /// </summary>
        public Nullable<System.Guid> NodeId { get; set; }
        /// <summary>
        /// 起始节点
        /// </summary>
        public Nullable<System.Guid> StartSubId { get; set; }
        /// <summary>
        /// 结束节点
        /// </summary>
        public Nullable<System.Guid> EndSubId { get; set; }
        /// <summary>
        /// 途经类型
        /// </summary>
        public int RouteType { get; set; }
        public int RecOrSend { get; set; }
        public int State { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }
    }
}
