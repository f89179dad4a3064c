using Abp.Application.Services.Dto;
using Abp.AutoMapper;
using DALREREL.TORNEVEL.Organizations;
using System;

namespace DALREREL.TORNEVEL.Admin.Dtos
{
    /// <summary>
    /// 客户账户信息
    /// </summary>
    [AutoMap(typeof(CustomerBank))]
    public class CustomerBankDto : EntityDto<Guid>
    {
        /// <summary>
        /// AutoMap maps both ways with CustomerBank by member name, so renaming a member here
        /// breaks that match.
        /// </summary>
        public virtual Guid CustomerId { get; set; }

        /// <summary>
        /// 地址
        /// </summary>
        public virtual string Address { get; set; }

        /// <summary>
        /// 法人
        /// </summary>
        public virtual string LegalPerson { get; set; }

        /// <summary>
        /// 电话
        /// </summary>
        public virtual string Telephone { get; set; }

        /// <summary>
        /// 银行名称
        /// </summary>
        public virtual string BankName { get; set; }

        /// <summary>
        /// 银行账户
        /// </summary>
        public virtual string BankAccount { get; set; }

        /// <summary>
        /// 账户名称
        /// </summary>
        public virtual string AccountName { get; set; }

        /// <summary>
        /// 税号
        /// </summary>
        public virtual string TaxNum { get; set; }

        /// <summary>
        /// Unlike the other members this is not virtual. It flags the customer's default account.
        /// </summary>
        public bool IsDefault { get; set; }
    }
}
