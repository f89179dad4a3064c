using System;
using Abp.Application.Services.Dto;


namespace DALREREL.TORNEVEL.TM.Application.Dtos
{
    /// <summary>
    /// 计划查询实体模型
    /// </summary>
    public class PlanSearchDto: PagedAndSortedResultRequestDto
    {
        /// <summary>
        /// 合同ID
        /// </summary>
        public Guid ConId { get; set; }
        /// <summary>
        /// 计划ID
        /// </summary>
        public Guid PlanId { get; set; }
        /// <summary>
        /// 计划编号
        /// </summary>
        public string PlanCode { get; set; }
        /// <summary>
        /// 起始结点ID
        /// </summary>
        public Guid NodeId { get; set; }
        /// <summary>
        /// 计划类型
        /// </summary>
        public int BusinessType { get; set; }
        /// <summary>
        /// 组织机构ID
        /// </summary>
        public Guid OrgId { get; set; }
        /// <summary>
        /// 关键字
        /// </summary>
        public string Keyword { get; set; }
    }
}
