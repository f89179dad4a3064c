using Abp.Application.Services.Dto;
using Abp.AutoMapper;
using System;
using System.ComponentModel.DataAnnotations;
using DALREREL.TORNEVEL.TM.Domain.Entities;

namespace DALREREL.TORNEVEL.TM.Application.Dtos
{
    /// <summary>
    /// 批复运单Dto
    /// </summary>
    [AutoMap(typeof(Plan))]
    public class PlanDto: CreationAuditedEntityDto<Guid>
    {
        /// <summary>
        /// 批复单号
        /// </summary>
        public string PlanCode { get; set; }

        /// <summary>
        /// 合同id
        /// </summary>
        public Guid? ContractId { get; set; }

        /// <summary>
        /// 合同编号
        /// </summary>
        public string ContractNo { get; set; }

        /// <summary>
        /// 商品Id
        /// </summary>
        public Guid ProductId { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary>
        public string ProductName { get; set; }

        /// <summary>
        /// 计划数量
        /// </summary>
        public decimal PlanAmount { get; set; }

        /// <summary>
        /// 实际数量
        /// </summary>
        public decimal? RealAmount { get; set; }

        /// <summary>
        /// 单位
        /// </summary>
        public string Unit { get; set; }

        /// <summary>
        /// 单据状态 
        /// </summary>
        public int PlanState { get; set; }

        /// <summary>
        /// AutoMap fills this only when Plan has a member with the same name. Otherwise it stays
        /// null after mapping, so the caller has to set it, separate from the numeric PlanState.
        /// </summary>
        public string PlanStateStr { get; set; }

        /// <summary>
        /// The same AutoMap name-matching rule applies here. Without a same-named member on Plan,
        /// this stays null unless it is set after mapping.
        /// </summary>
        public string BusinessTypeStr { get; set; }

        /// <summary>
        /// 往来单位名称
        /// </summary>
        public string RelaUnit { get; set; }

        /// <summary>
        /// 发起方为收货方，如果合同为销售合同则是客户
        /// </summary>
        [StringLength(50)]
        public string DemanderOrgName { get; set; }
        /// <summary>
        /// 发起方为发货方 如果合同为销售合同则是业务部门
        /// </summary>
        [StringLength(50)]
        public string SuppOrgtName { get; set; }
    }
}
