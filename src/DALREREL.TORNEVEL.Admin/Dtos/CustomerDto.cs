using Abp.Application.Services.Dto;
using Abp.AutoMapper;
using DALREREL.TORNEVEL.Organizations;
using System;
using System.Collections.Generic;

namespace DALREREL.TORNEVEL.Admin.Dtos
{
    /// <summary>
    /// AutoMap maps to and from Customer by member name. A member that Customer lacks keeps its
    /// default value after mapping. TypeIds and TypeNames are comma-separated lists that the client
    /// splits, so the two lists should stay in the same order.
    /// </summary>
    [AutoMap(typeof(Customer))]
    public class CustomerDto : FullAuditedEntityDto<Guid>
    {
        /// <summary>
        /// Nullable, so null means no organization is set.
        /// </summary>
        public virtual Guid? OrgId { get; set; }
        public virtual string OrgName { get; set; }
        public virtual string LoginName { get; set; }


        /// <summary>
        /// 客户名称
        /// </summary>
        public virtual string CustomerName { get; set; }
        /// <summary>
        /// 单位类型（都用逗号相隔，客户端分割操作)
        /// </summary>
        public string TypeIds { get; set; }
        /// <summary>
        /// 单位类型名称（都用逗号相隔，客户端分割操作)
        /// </summary>
        public string TypeNames { get; set; }

        /// <summary>
        /// 客户简称
        /// </summary>
        public virtual string ShortName { get; set; }

        /// <summary>
        /// 简拼
        /// </summary>
        public virtual string Spell { get; set; }

        /// <summary>
        /// 缩写
        /// </summary>
        public virtual string Abbreviation { get; set; }

        /// <summary>
        /// 通讯地址
        /// </summary>
        public virtual string Address { get; set; }

        /// <summary>
        /// 企业电话
        /// </summary>
        public virtual string CompanyTel { get; set; }

        /// <summary>
        /// 邮政编码
        /// </summary>
        public virtual string PostCode { get; set; }

        /// <summary>
        /// 公司网址
        /// </summary>
        public virtual string SiteUrl { get; set; }

        /// <summary>
        /// 是否启用
        /// </summary>
        public virtual bool Enabled { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public virtual string Remark { get; set; }
        /// <summary>
        /// 账户信息
        /// </summary>
        public virtual List<CustomerBankDto> Banks { set; get; }
        /// <summary>
        /// 联系人
        /// </summary>
        public virtual List<CustomerContactDto> Contacts { set; get; }
    }
}
