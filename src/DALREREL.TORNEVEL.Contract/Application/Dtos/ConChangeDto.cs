using Abp.Application.Services.Dto;
using System;
using System.ComponentModel.DataAnnotations;
using DALREREL.TORNEVEL.DataAnnotations;

namespace DALREREL.TORNEVEL.Contract.Application.Dtos
{
    /// <summary>
    /// A change request for one contract line: ConSubId points at the ContractSubDto whose
    /// ConChanges list holds it. The party ids here are strings, while ContractMainDto holds them
    /// as Guid?, so copying between the two needs a conversion. The three dates are not nullable,
    /// so an unset one is DateTime.MinValue rather than null. Each bool mode sits beside its price,
    /// and a price left unset reads as 0.
    /// </summary>
    public class ConChangeDto: EntityDto<Guid>
    {
        /// <summary>
        ///产品Guid
        /// </summary>
        public virtual Guid ConSubId { get; set; }

        /// <summary>
        ///主合同编号.
        /// </summary>
        public virtual string MainConNo { get; set; }

        /// <summary>
        ///供方单位名称.
        /// </summary>
        [DisplayHtml(Name = "供方单位名称", Align = "center", Width = "80px")]
        public virtual string SuppDeptName { get; set; }

        /// <summary>
        ///供方单位Id.
        /// </summary>
        [DisplayHtml(Name = "供方单位名称", Align = "center", Width = "80px")]
        public virtual string SuppDeptId { get; set; }


        /// <summary>
        ///需方单位名称.
        /// </summary>
        [DisplayHtml(Name = "需方单位名称", Align = "center", Width = "80px")]
        public virtual string DemanderDeptName { get; set; }
        /// <summary>
        ///需方单位Id.
        /// </summary>
        [DisplayHtml(Name = "需方单位名称", Align = "center", Width = "80px")]
        public virtual string DemanderDeptId { get; set; }


        /// <summary>
        /// 合同编号
        /// </summary>
        public virtual string ConNo { get; set; }

        /// <summary>
        ///现汇方式.
        /// </summary>
        public virtual bool SpotChangeMode { get; set; }

        /// <summary>
        ///现汇价.
        /// </summary>
        public virtual decimal SpotChangePrice { get; set; }

        /// <summary>
        ///承兑方式.
        /// </summary>
        public virtual bool AcceptanceChangeMode { get; set; }

        /// <summary>
        ///承兑价.
        /// </summary>
        public virtual decimal AcceptanceChangePrice { get; set; }

        /// <summary>
        ///签订日期.
        /// </summary>
        [DisplayFormat(DataFormatString = "yyyy-MM-dd")]
        public virtual DateTime SigningDate { get; set; }

        /// <summary>
        ///签订地点.
        /// </summary>
        public virtual string SigningStation { get; set; }

        /// <summary>
        ///生效日期.
        /// </summary>
        [DisplayFormat(DataFormatString = "yyyy-MM-dd")]
        public virtual DateTime EffectiveDate { get; set; }

        /// <summary>
        ///失效日期.
        /// </summary>
        [DisplayFormat(DataFormatString = "yyyy-MM-dd")]
        public virtual DateTime ExpiryDate { get; set; }

        /// <summary>
        ///合同状态.
        /// </summary>
        public virtual short ConState { get; set; }

        /// <summary>
        /// 是否变更发起人
        /// </summary>
        public virtual bool? IsCreator { get; set; }
        /// <summary>
        /// 待确认单位Guid.
        /// </summary>
        [DisplayHtml(Name = "待确认单位Id", Align = "center", Width = "80px")]
        public virtual Guid? ConfirmedDeptId { get; set; }

        /// <summary>
        /// 操作类型
        /// </summary>
        public virtual string OptType { get; set; }

        /// <summary>
        /// 发起人ID
        /// </summary>
        public virtual long? CreatorUserId { get; set; }

    }
}
