using System;
using Abp.Application.Services.Dto;

namespace DALREREL.TORNEVEL.TM.Application.Dtos
{
    /// <summary>
    /// 计划补/ 计划明细 查询实体模型
    /// </summary>
    public class PlanSubSearchDto : PagedAndSortedResultRequestDto
    {
        /// <summary>
        /// 计划ID
        /// </summary>
        public Guid PlanId { get; set; }
        /// <summary>
        ///计划选择时 查询的计划ID
        /// </summary>
        public Guid? DefaultPlanId { get; set; }
        /// <summary>
        /// 交接ID
        /// </summary>
        public Guid HandoverId { get; set; }
        /// <summary>
        /// 交接类型
        /// </summary>
        public virtual int VVType { get; set; }
        /// <summary>
        /// 结点Id
        /// </summary>
        public Guid NodeId { get; set; }
        /// <summary>
        /// 价格执行结点子类型
        /// </summary>
        public int? NodesSubType { get; set; }
        /// <summary>
        /// 价格执行结点子Id
        /// </summary>
        public Guid NodesSubId { get; set; }
        /// <summary>
        /// 数据状态
        /// </summary>
        public int? DataState { get; set; }
        /// <summary>
        /// 审核状态
        /// </summary>
        public int? ConfirmState { get; set; }
        /// <summary>
        /// 交货日期
        /// </summary>
        public string TransDate { get; set; }
        /// <summary>
        /// 计划执行状态
        /// </summary>
        public int? VVState { get; set; }

        /// <summary>
        /// 关键字
        /// </summary>
        public string Keyword { get; set; }
    }
}
