using System;
using System.ComponentModel.DataAnnotations;
using DALREREL.TORNEVEL.Core.Dto;

namespace DALREREL.TORNEVEL.AC.Application.Dtos
{
    /// <summary>
    /// 进销存模块查询
    /// </summary>
    public class ACQueryDto : RequestQueryBaseDto
    {
        /// <summary>
        /// 合同号
        /// </summary>
        public string ContractNo { get; set; }

        /// <summary>
        /// 合同ID
        /// </summary>
        public Guid? ContractId { get; set; }

        /// <summary>
        /// 单据状态。[单据状态禁用]（0:新建 1:待审批 2:审批通过 3:审批不通过）
        /// </summary>
        /// <returns></returns>
        public int? BillState { get; set; }

        /// <summary>
        /// 付款类型。[付款类型禁用]（1:空车 2:重车）
        /// </summary>
        /// <returns></returns>
        public int? PaymentType { get; set; }

        /// <summary>
        /// 跟踪标记。[通用删除标记禁用]（0、正常，8删除，2、作废）
        /// </summary>
        public int Flag { get; set; }

        /// <summary>
        /// 付款方式。[付款方式禁用]（1：分批付款 2：定量付款）
        /// </summary>
        /// <returns></returns>
        public int? PaymentMode { get; set; }

        /// <summary>
        /// 结算日期开始时间
        /// </summary>
        [DisplayFormat(DataFormatString = "yyyy-MM-dd")]
        public DateTime? StartDate { get; set; }

        /// <summary>
        /// 结算日期结束时间
        /// </summary>
        [DisplayFormat(DataFormatString = "yyyy-MM-dd")]
        public DateTime? EndDate { get; set; }

        /// <summary>
        /// 供方单位
        /// </summary>
        /// <returns></returns>
        public Guid? SuppDeptId { get; set; }

        /// <summary>
        /// 需求方单位
        /// </summary>
        /// <returns></returns>
        public Guid? DemanderDeptId { get; set; }
    }
}
