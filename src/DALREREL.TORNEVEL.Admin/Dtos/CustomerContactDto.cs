using Abp.Application.Services.Dto;
using Abp.AutoMapper;
using DALREREL.TORNEVEL.Organizations;
using System;

namespace DALREREL.TORNEVEL.Admin.Dtos
{
    /// <summary>
    /// 账户联系人
    /// </summary>
    [AutoMap(typeof(CustomerContacts))]
    public class CustomerContactDto : EntityDto<Guid>
    {
        /// <summary>
        /// AutoMap maps both ways with CustomerContacts by member name. Keep these names aligned
        /// with that entity, or values stop carrying across.
        /// </summary>
        public Guid CustomerId { get; set; }

        /// <summary>
        /// 联系人姓名
        /// </summary>
        public string LinkManName { get; set; }

        /// <summary>
        /// 电话号码
        /// </summary>
        public string PhoneNum { get; set; }

        /// <summary>
        /// 职位名称
        /// </summary>
        public string PostName { get; set; }

        /// <summary>
        /// 常用邮箱
        /// </summary>
        public string Email { get; set; }

        /// <summary>
        /// Remark
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// 是否默认
        /// </summary>
        public bool IsDefault { get; set; }
    }
}
