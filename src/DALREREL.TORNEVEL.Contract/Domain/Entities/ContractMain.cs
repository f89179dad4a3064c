/*
 * Holds one contract header mapped to table Con_ContractMain. It covers the number and name, the
 * acceptance and spot prices (each with a separate written-out text column), matching supplier and
 * demander blocks (department, customer, representative, phone, confirmation text), both sides'
 * bank and tax details, dates from signing to expiry, and a state code. Related rows attach
 * through navigations: ContractSub rows point back by ConId, an optional DictData entry is reached
 * through WAODTypeId, and data-authority rows and a payment tip hang off the same record.
 * Properties marked [Audited] are the ones ABP entity history is asked to record changes for.
 */
using Abp.Auditing;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace DALREREL.TORNEVEL.Contract.Domain.Entities
{
    /// <summary>
    /// Column TypeName fixes the SQL types. decimal(18,6) keeps six fractional digits and up to
    /// twelve digits before the point, so 1234.5 is stored as 1234.500000. The varchar columns
    /// (contract number, phones, bank accounts, tax numbers, confirmation text) are non-Unicode,
    /// while the nvarchar ones hold names and addresses in Unicode and cap their length in
    /// characters. Strings with no TypeName, such as SuppHeadName and DemanderHeadName, use the
    /// provider's default string mapping. ConState and IsConfirm are non-nullable, so a new
    /// instance starts at 0 and false, while the nullable Guid and date fields start null. Nothing
    /// here links a price to its written-out text, so each is set on its own.
    /// </summary>
    [Table("Con_ContractMain")]
    public class ContractMain : DALREREL.TORNEVEL.Entities.DALRERELFullAuditedEntity<Guid>
    {
        /// <summary>
        /// 合同编号
        /// </summary>
        [Column(TypeName = "varchar(50)")]
        public virtual string ConNo { get; set; }

        /// <summary>
        /// 合同名称
        /// </summary>
        [Column(TypeName = "nvarchar(50)")]
        [Audited]
        public virtual string ConName { get; set; }

        /// <summary>
        /// 认质价格
        /// </summary>
        [Column(TypeName = "decimal(18,6)")]
        [Audited]
        public virtual decimal? AcceptanceAmt { get; set; }

        /// <summary>
        /// 认质价格(大写)
        /// </summary>
        [Column(TypeName = "nvarchar(20)")]
        public virtual string AcceptanceAmtUpper { get; set; }

        /// <summary>
        /// 现货价格
        /// </summary>
        [Column(TypeName = "decimal(18,6)")]
        [Audited]
        public virtual decimal? SpotAmt { get; set; }

        /// <summary>
        /// 现货价格(大写)
        /// </summary>
        [Column(TypeName = "nvarchar(20)")]
        public virtual string SpotAmtUpper { get; set; }

        /// <summary>
        /// 交货日期
        /// </summary>
        [Audited]
        public virtual DateTime? DeliveryTime { get; set; }

        /// <summary>
        /// LIMS用
        /// 供方部门ID
        /// </summary>
        [Audited]
        public virtual Guid? SuppDeptId { get; set; }

        /// <summary>
        /// 供方客户ID
        /// </summary>
        [Audited]
        public virtual Guid? SuppCustomerId { get; set; }

        /// <summary>
        /// 供方名称
        /// </summary>
        [Column(TypeName = "nvarchar(50)")]
        [Audited]
        public virtual string SuppDeptName { get; set; }

        /// <summary>
        /// 供方代表ID
        /// </summary>
        [Audited]
        public virtual Guid? SuppHeadId { get; set; }

        /// <summary>
        /// 供方代表
        /// </summary>
        [Audited]
        public virtual string SuppHeadName { get; set; }

        /// <summary>
        /// 供方代表电话
        /// </summary>
        [Column(TypeName = "varchar(20)")]
        [Audited]
        public virtual string SuppTelphone { get; set; }

        /// <summary>
        /// 供方用户确认
        /// </summary>
        [Column(TypeName = "varchar(50)")]
        public virtual string SuppDeptConfirmed { get; set; }

        /// <summary>
        /// LIMS用
        /// 需方部门ID
        /// </summary>
        [Audited]
        public virtual Guid? DemanderDeptId { get; set; }

        /// <summary>
        /// 需方客户ID
        /// </summary>
        [Audited]
        public virtual Guid? DemanderCustomerId { get; set; }

        /// <summary>
        /// 需方名称
        /// </summary>
        [Column(TypeName = "nvarchar(50)")]
        [Audited]
        public virtual string DemanderDeptName { get; set; }

        /// <summary>
        /// 需方代表ID
        /// </summary>
        [Audited]
        public virtual Guid? DemanderHeadId { get; set; }

        /// <summary>
        /// 需方代表
        /// </summary>
        [Audited]
        public virtual string DemanderHeadName { get; set; }

        /// <summary>
        /// 需方代表电话
        /// </summary>
        [Column(TypeName = "varchar(20)")]
        [Audited]
        public virtual string DemanderTelphone { get; set; }

        /// <summary>
        /// 需方用户确认
        /// </summary>
        [Column(TypeName = "varchar(50)")]
        public virtual string DemanderConfirmed { get; set; }

        /// <summary>
        /// 执行标准/依据类型ID
        /// </summary>
        [Audited]
        public virtual Guid? WAODTypeId { get; set; }

        /// <summary>
        /// WAODTypeId is a nullable Guid, so this link to a DictData row is optional and
        /// WAODTypeInfo may be null. The attribute makes EF use WAODTypeId as the key column rather
        /// than inferring one by convention.
        /// </summary>
        [ForeignKey("WAODTypeId")]
        public virtual Pub.Domain.Entities.DictData WAODTypeInfo { get; set; }

        /// <summary>
        /// 接收体主键ID
        /// </summary>
        public virtual Guid? DataProviderId { get; set; }

        /// <summary>
        /// 大站ID
        /// </summary>
        [Audited]
        public virtual Guid? WAODStationId { get; set; }

        /// <summary>
        /// 大站地点
        /// </summary>
        [Audited]
        [Column(TypeName = "nvarchar(100)")]
        public virtual string WAODStationAddr { get; set; }

        /// <summary>
        /// 付款条件描述
        /// </summary>
        [Column(TypeName = "nvarchar(200)")]
        public virtual string PayConDesc { get; set; }

        /// <summary>
        /// 我方财务联接信息
        /// </summary>
        [Column(TypeName = "nvarchar(100)")]
        [Audited]
        public virtual string PayName { get; set; }

        /// <summary>
        /// 我方财务联接信息(开户行)
        /// </summary>
        [Column(TypeName = "nvarchar(100)")]
        [Audited]
        public virtual string PayBankName { get; set; }

        /// <summary>
        /// 我方财务联接信息(账号)
        /// </summary>
        [Column(TypeName = "varchar(50)")]
        [Audited]
        public virtual string PayBankAccount { get; set; }

        /// <summary>
        /// 我方财务联接信息(纳税人识别号)
        /// </summary>
        [Column(TypeName = "varchar(50)")]
        [Audited]
        public virtual string PayTaxNum { get; set; }

        /// <summary>
        /// 收方财务联接信息
        /// </summary>
        [Column(TypeName = "nvarchar(100)")]
        [Audited]
        public virtual string ReceiptName { get; set; }

        /// <summary>
        /// 收方财务联接信息(开户行)
        /// </summary>
        [Column(TypeName = "nvarchar(100)")]
        [Audited]
        public virtual string ReceiptBankName { get; set; }

        /// <summary>
        /// 收方财务联接信息(账号)
        /// </summary>
        [Column(TypeName = "varchar(50)")]
        [Audited]
        public virtual string ReceiptBankAccount { get; set; }

        /// <summary>
        /// 收方财务联接信息(纳税人识别号)
        /// </summary>
        [Column(TypeName = "varchar(50)")]
        [Audited]
        public virtual string ReceiptTaxNum { get; set; }

        /// <summary>
        /// 签订日期
        /// </summary>
        [Audited]
        public virtual DateTime? SigningDate { get; set; }

        /// <summary>
        /// 签订地点
        /// </summary>
        [Column(TypeName = "nvarchar(100)")]
        [Audited]
        public virtual string SigningStation { get; set; }

        /// <summary>
        /// 生效日期
        /// </summary>
        [Audited]
        public virtual DateTime? EffectiveDate { get; set; }

        /// <summary>
        /// 失效日期
        /// </summary>
        [Audited]
        public virtual DateTime? ExpiryDate { get; set; }

        /// <summary>
        /// 合同状态
        /// </summary>
        [Audited]
        public virtual short ConState { get; set; }

        /// <summary>
        /// 确认部门
        /// </summary>
        public virtual Guid? ConfirmedDeptId { get; set; }

        /// <summary>
        /// 是否确认
        /// </summary>
        public virtual bool IsConfirm { get; set; }

        /// <summary>
        /// 子项
        /// </summary>
        public virtual IList<ContractSub> ContractSubs { get; set; }

        /// <summary>
        /// 合同业务数据权限
        /// </summary>
        public virtual IList<ConDataAuthority> ConDataAuthorities { get; set; }

        /// <summary>
        /// 合同付款单
        /// </summary>
        public virtual ConPaymentTip ConPaymentTip { get; set; }
    }
}
