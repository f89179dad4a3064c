/*
 * Carries one contract header with its parties, bank details, dates and state, and holds the
 * contract's child records as nested lists: data-authority rows, sub lines, attachments and a
 * payment-tip entry. Each ContractSubDto in ContractSubs in turn holds its own
 * ConProductStandardDto list, each with ConStandardDeductionDto rows, plus ConChangeDto records.
 * ConDataAuthorityDto has a ContractMainInfo property of this same type, so an object graph built
 * from these classes can point back to its own header. DisplayHtml sets a display name, and on
 * most fields also center alignment and an 80px width. DisplayFormat attaches a yyyy-MM-dd pattern
 * to every date field.
 */
using Abp.Application.Services.Dto;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using DALREREL.TORNEVEL.DataAnnotations;
using DALREREL.TORNEVEL.Pub.Application.Dtos;

namespace DALREREL.TORNEVEL.Contract.Application.Dtos
{
    /// <summary>
    /// EntityDto&lt;Guid&gt; supplies the Guid Id key. Party ids are Guid? here, but SuppDeptId and
    /// DemanderDeptId are strings in ConChangeDto and ContractInputDto, so copying between those
    /// types needs a conversion. The signing, effective and expiry dates are nullable here but not
    /// in ConChangeDto, which needs a value for each. Each amount has a separate upper-case string
    /// field, and nothing in this class keeps the two in step. SuppDeptConfirmed carries only a
    /// display name, and DemanderConfirmed carries no DisplayHtml at all.
    /// </summary>
    public class ContractMainDto : EntityDto<Guid>
    {
        /// <summary>
        ///合同编号.
        /// </summary>
        [DisplayHtml(Name = "合同编号", Align = "center", Width = "80px")]
        public virtual string ConNo { get; set; }

        /// <summary>
        ///合同名称.
        /// </summary>
        [DisplayHtml(Name = "合同名称", Align = "center", Width = "80px")]
        public virtual string ConName { get; set; }

        /// <summary>
        ///承兑金额.
        /// </summary>
        [DisplayHtml(Name = "承兑金额", Align = "center", Width = "80px")]
        public virtual decimal? AcceptanceAmt { get; set; }

        /// <summary>
        ///承兑金额大写.
        /// </summary>
        [DisplayHtml(Name = "承兑金额大写", Align = "center", Width = "80px")]
        public virtual string AcceptanceAmtUpper { get; set; }

        /// <summary>
        ///现汇金额.
        /// </summary>
        [DisplayHtml(Name = "现汇金额", Align = "center", Width = "80px")]
        public virtual decimal? SpotAmt { get; set; }

        /// <summary>
        ///现汇金额大写.
        /// </summary>
        [DisplayHtml(Name = "现汇金额大写", Align = "center", Width = "80px")]
        public virtual string SpotAmtUpper { get; set; }

        /// <summary>
        ///截止交货时间.
        /// </summary>
        [DisplayHtml(Name = "截止交货时间", Align = "center", Width = "80px")]
        [DisplayFormat(DataFormatString = "yyyy-MM-dd")]
        public virtual DateTime? DeliveryTime { get; set; }

        /// <summary>
        ///供方单位Id.
        /// </summary>
        [DisplayHtml(Name = "供方单位Id", Align = "center", Width = "80px")]
        public virtual Guid? SuppDeptId { get; set; }

        /// <summary>
        /// 供方单位客户Id
        /// </summary>
        [DisplayHtml(Name = "供方单位客户Id", Align = "center", Width = "80px")]
        public virtual Guid? SuppCustomerId { get; set; }

        /// <summary>
        ///供方单位名称.
        /// </summary>
        [DisplayHtml(Name = "供方单位名称", Align = "center", Width = "80px")]
        public virtual string SuppDeptName { get; set; }

        /// <summary>
        ///供方负责人Id.
        /// </summary>
        [DisplayHtml(Name = "供方负责人Id", Align = "center", Width = "80px")]
        public virtual Guid? SuppHeadId { get; set; }

        /// <summary>
        ///供方负责人姓名.
        /// </summary>
        [DisplayHtml(Name = "供方负责人姓名", Align = "center", Width = "80px")]
        public virtual string SuppHeadName { get; set; }

        /// <summary>
        ///供方电话.
        /// </summary>
        [DisplayHtml(Name = "供方电话", Align = "center", Width = "80px")]
        public virtual string SuppTelphone { get; set; }

        /// <summary>
        ///供方单位确认状态.
        /// </summary>
        [DisplayHtml(Name = "供方确认内容")]
        public virtual string SuppDeptConfirmed { get; set; }

        /// <summary>
        ///需方单位Id.
        /// </summary>
        [DisplayHtml(Name = "需方单位Id", Align = "center", Width = "80px")]
        public virtual Guid? DemanderDeptId { get; set; }

        /// <summary>
        /// 需方单位客户Id
        /// </summary>
        [DisplayHtml(Name = "需方单位客户Id", Align = "center", Width = "80px")]
        public virtual Guid? DemanderCustomerId { get; set; }

        /// <summary>
        ///需方单位名称.
        /// </summary>
        [DisplayHtml(Name = "需方单位名称", Align = "center", Width = "80px")]
        public virtual string DemanderDeptName { get; set; }

        /// <summary>
        ///需方负责人Id.
        /// </summary>
        [DisplayHtml(Name = "需方负责人Id", Align = "center", Width = "80px")]
        public virtual Guid? DemanderHeadId { get; set; }

        /// <summary>
        ///需方负责人姓名.
        /// </summary>
        [DisplayHtml(Name = "需方负责人姓名", Align = "center", Width = "80px")]
        public virtual string DemanderHeadName { get; set; }

        /// <summary>
        ///需方电话.
        /// </summary>
        [DisplayHtml(Name = "需方电话", Align = "center", Width = "80px")]
        public virtual string DemanderTelphone { get; set; }

        /// <summary>
        ///需方单位确认状态.
        /// </summary>
        public virtual string DemanderConfirmed { get; set; }

        /// <summary>
        ///交货类型Id.
        /// </summary>
        [DisplayHtml(Name = "交货类型Id", Align = "center", Width = "80px")]
        public virtual string WAODTypeId { get; set; }
        /// <summary>
        ///数据来源方.
        /// </summary>
        public virtual Guid? DataProviderId { get; set; }
        /// <summary>
        ///船港Id.
        /// </summary>
        public virtual Guid? WAODStationId { get; set; }


        /// <summary>
        ///交货地点.
        /// </summary>
        [DisplayHtml(Name = "交货地点", Align = "center", Width = "80px")]
        public virtual string WAODStationAddr { get; set; }

        /// <summary>
        ///付款条件描述.
        /// </summary>
        [DisplayHtml(Name = "付款条件描述", Align = "center", Width = "80px")]
        public virtual string PayConDesc { get; set; }

        /// <summary>
        ///付款开户名.
        /// </summary>
        [DisplayHtml(Name = "付款开户名", Align = "center", Width = "80px")]
        public virtual string PayName { get; set; }

        /// <summary>
        ///付款开户行.
        /// </summary>
        [DisplayHtml(Name = "付款开户行", Align = "center", Width = "80px")]
        public virtual string PayBankName { get; set; }

        /// <summary>
        ///付款银行账号.
        /// </summary>
        [DisplayHtml(Name = "付款银行账号", Align = "center", Width = "80px")]
        public virtual string PayBankAccount { get; set; }

        /// <summary>
        ///付款单位税号.
        /// </summary>
        [DisplayHtml(Name = "付款单位税号", Align = "center", Width = "80px")]
        public virtual string PayTaxNum { get; set; }

        /// <summary>
        ///收款开户名.
        /// </summary>
        [DisplayHtml(Name = "收款开户名", Align = "center", Width = "80px")]
        public virtual string ReceiptName { get; set; }

        /// <summary>
        ///收款开户行.
        /// </summary>
        [DisplayHtml(Name = "收款开户行", Align = "center", Width = "80px")]
        public virtual string ReceiptBankName { get; set; }

        /// <summary>
        ///收款银行账号.
        /// </summary>
        [DisplayHtml(Name = "收款银行账号", Align = "center", Width = "80px")]
        public virtual string ReceiptBankAccount { get; set; }

        /// <summary>
        ///收款单位税号.
        /// </summary>
        [DisplayHtml(Name = "收款单位税号", Align = "center", Width = "80px")]
        public virtual string ReceiptTaxNum { get; set; }

        /// <summary>
        ///签订日期.
        /// </summary>
        [DisplayHtml(Name = "签订日期", Align = "center", Width = "80px")]
        [DisplayFormat(DataFormatString = "yyyy-MM-dd")]
        public virtual DateTime? SigningDate { get; set; }

        /// <summary>
        ///签订地点.
        /// </summary>
        [DisplayHtml(Name = "签订地点", Align = "center", Width = "80px")]
        public virtual string SigningStation { get; set; }

        /// <summary>
        ///生效日期.
        /// </summary>
        [DisplayHtml(Name = "生效日期", Align = "center", Width = "80px")]
        [DisplayFormat(DataFormatString = "yyyy-MM-dd")]
        public virtual DateTime? EffectiveDate { get; set; }

        /// <summary>
        ///失效日期.
        /// </summary>
        [DisplayHtml(Name = "失效日期", Align = "center", Width = "80px")]
        [DisplayFormat(DataFormatString = "yyyy-MM-dd")]
        public virtual DateTime? ExpiryDate { get; set; }

        /// <summary>
        ///合同状态.
        /// </summary>
        [DisplayHtml(Name = "合同状态", Align = "center", Width = "80px")]
        public virtual short ConState { get; set; }
        /// <summary>
        /// 待确认单位Guid.
        /// </summary>
        [DisplayHtml(Name = "待确认单位Id", Align = "center", Width = "80px")]
        public virtual Guid? ConfirmedDeptId { get; set; }
        /// <summary>
        /// 是否确认合同
        /// </summary>
        public virtual bool IsConfirm { get; set; }
        /// <summary>
        /// 备注.
        /// </summary>
        public virtual string Remarks { get; set; }

        /// <summary>
        /// 创建合同人员所属单位ID.
        /// </summary>
        public virtual Guid? CreateOrgId { get; set; }

        /// <summary>
        /// 创建合同人员所属部门ID.
        /// </summary>
        public virtual Guid? CreateDeptId { get; set; }

        /// <summary>
        /// 数据权限.
        /// </summary>
        public virtual IList<ConDataAuthorityDto> ConDataAuthorities { get; set; }

        /// <summary>
        /// 合同从表.
        /// </summary>
        public virtual IList<ContractSubDto> ContractSubs { get; set; }

        /// <summary>
        /// 合同附件.
        /// </summary>
        public virtual IList<AttachmentsDto> AttFiles { get; set; }
        /// <summary>
        /// 付款条件tip
        /// </summary>
        public virtual ConPaymentTipDto ConPaymentTip{ get; set; }

        /// <summary>
        /// 操作类型
        /// </summary>
        public virtual string OptType { get; set; }

        /// <summary>
        /// 选择框
        /// </summary>
        public virtual bool Selection{ get; set; }

        /// <summary>
        /// 是否变更发起人
        /// </summary>
        public virtual bool? IsCreator { get; set; }

        /// <summary>
        /// 发起人ID
        /// </summary>
        public virtual long? CreatorUserId { get; set; }

    }
}
