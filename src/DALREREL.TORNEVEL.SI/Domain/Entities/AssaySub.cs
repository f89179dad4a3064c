using System;
using System.Collections.Generic;
using Abp.Application.Services.Dto;
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace DALREREL.TORNEVEL.SI.Domain.Entities
{
    /// <summary>
    /// 检测流水表
    /// </summary>
    [Table("SI_AssaySub")]
    public class AssaySub : AuditedEntity<Guid>
    {
        /// <summary>
        /// 检测主表id
        /// </summary>
        [Required]
        public virtual Guid AssayMainId { get; set; }
        /// <summary>
        /// 检测编号
        /// </summary>
        [Column(TypeName = "varchar(20)")]
        public virtual string AssayNo { get; set; }
        /// <summary>
        /// 批次号
        /// </summary>
        [Required]
        public virtual int BatchNo { get; set; }
        /// <summary>
        /// 委托日期
        /// </summary>
        public virtual DateTime? EntrustDatetime { get; set; }
        /// <summary>
        /// 检测机构id
        /// </summary>
        public virtual Guid? AssayOrgId { get; set; }
        /// <summary>
        /// 检测机构客户端id
        /// </summary>
        public virtual Guid? AssayCustomerId { get; set; }
        /// <summary>
        /// 检测机构客户名称
        /// </summary>
        [Column(TypeName = "nvarchar(50)")]
        public virtual string AssayCustomerName { get; set; }
        /// <summary>
        /// 检测机构联系人id
        /// </summary>
        public virtual Guid? AssayOrgContactId { get; set; }
        /// <summary>
        /// 检测机构联系人名称
        /// </summary>
        [Column(TypeName = "nvarchar(10)")]
        public virtual string AssayOrgContactName { get; set; }
        /// <summary>
        /// 检测机构联系人电话
        /// </summary>
        [Column(TypeName = "varchar(20)")]
        public virtual string AssayOrgContactTel { get; set; }
        /// <summary>
        /// 送样单位(乙方集团)
        /// </summary>
        public virtual Guid? EntrustOrgId { get; set; }
        /// <summary>
        /// 送样单位(乙方客户端Id)
        /// </summary>
        public virtual Guid? EntrustCustomerId { get; set; }
        /// <summary>
        /// 送样单位(乙方)
        /// </summary>
        [Column(TypeName = "nvarchar(50)")]
        public virtual string EntrustCustomerName { get; set; }
        /// <summary>
        /// 送样单位联系人(乙方)
        /// </summary>
        public virtual Guid? EntrustOrgContactId { get; set; }
        /// <summary>
        /// 送样单位联系人姓名(乙方)
        /// </summary>
        [Column(TypeName = "nvarchar(10)")]
        public virtual string EntrustOrgContactName { get; set; }
        /// <summary>
        /// 送样单位联系人电话(乙方)
        /// </summary>
        [Column(TypeName = "varchar(20)")]
        public virtual string EntrustOrgContactTel { get; set; }
        /// <summary>
        /// 送样单位(丙方集团)
        /// </summary>
        public virtual Guid? EntrustOrgId2 { get; set; }
        /// <summary>
        /// 送样单位(丙方客户端Id)
        /// </summary>
        public virtual Guid? EntrustCustomerId2 { get; set; }
        /// <summary>
        /// 送样单位(丙方)
        /// </summary>
        [Column(TypeName = "nvarchar(50)")]
        public virtual string EntrustCustomerName2 { get; set; }
        /// <summary>
        /// 送样单位联系人(丙方)
        /// </summary>
        public virtual Guid? EntrustOrgContactId2 { get; set; }
        /// <summary>
        /// 送样单位联系人姓名(丙方)
        /// </summary>
        [Column(TypeName = "nvarchar(10)")]
        public virtual string EntrustOrgContactName2 { get; set; }
        /// <summary>
        /// 送样单位联系人电话(丙方)
        /// </summary>
        [Column(TypeName = "varchar(20)")]
        public virtual string EntrustOrgContactTel2 { get; set; }
        /// <summary>
        /// 检测时间
        /// </summary>
        public virtual DateTime? TestDatetime { get; set; }
        /// <summary>
        /// 试件编号
        /// </summary>
        [Column(TypeName = "varchar(20)")]
        public virtual string SampleNo { get; set; }
        /// <summary>
        /// 试件名称
        /// </summary>
        [Column(TypeName = "nvarchar(50)")]
        public virtual string SampleName { get; set; }
        /// <summary>
        /// 试件数量
        /// </summary>
        public virtual double? SampleCount { get; set; }
        /// <summary>
        /// 取样时间
        /// </summary>
        public virtual DateTime? TakeSampleDatetime { get; set; }
        /// <summary>
        /// 取样人姓名
        /// </summary>
        [Column(TypeName = "nvarchar(10)")]
        public virtual string TakeSampleHeadName { get; set; }
        /// <summary>
        /// 取样人电话
        /// </summary>
        [Column(TypeName = "varchar(20)")]
        public virtual string TakeSampleHeadTel { get; set; }
        /// <summary>
        /// 送样时间
        /// </summary>
        public virtual DateTime? SubInspDatetime { get; set; }
        /// <summary>
        /// 送样人姓名
        /// </summary>
        [Column(TypeName = "nvarchar(10)")]
        public virtual string SubInspHeadName { get; set; }
        /// <summary>
        /// 送样人电话
        /// </summary>
        [Column(TypeName = "varchar(20)")]
        public virtual string SubInspHeadTel { get; set; }
        /// <summary>
        /// 状态(0.草稿，1.停用，2.启用，4待确认，8已确认，16已报审，32已驳回)
        /// </summary>
        [Required]
        public virtual short State { get; set; }
        /// <summary>
        /// 实验室id
        /// </summary>
        public virtual Guid? ConfirmOrgId { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        [Column(TypeName = "nvarchar(2000)")]
        public virtual string Remark { get; set; }

        /// <summary>
        /// 创建集团名称
        /// </summary>
        [Column(TypeName = "nvarchar(128)")]
        public virtual string CreationOrgName { get; set; }
        /// <summary>
        /// 是否包含二次检测
        /// </summary>
        public virtual bool IsSecTest { get; set; }
        #region 注入

        /// <summary>
        /// 检测主表
        /// </summary>
        public virtual AssayMain AssayMain { get; set; }
        /// <summary>
        /// 检测报告
        /// </summary>
        public virtual IList<AssayLabReport> AssayLabReports { get; set; }
        /// <summary>
        /// 抽检拒收表
        /// </summary>
        public virtual IList<AssayReject> AssayRejects { get; set; }
        /// <summary>
        /// 检测的试件范围
        /// </summary>
        public virtual IList<AssaySampleRange> AssaySampleRanges { get; set; }
        /// <summary>
        /// 检测报告附件列表
        /// </summary>
        [NotMapped]
        public virtual IList<DALREREL.TORNEVEL.Pub.Domain.Entities.Attachments> AttFiles { get; set; }
        #endregion
    }
}
