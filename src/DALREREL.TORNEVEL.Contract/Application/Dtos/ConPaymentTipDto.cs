using Abp.Application.Services.Dto;
using System;

namespace DALREREL.TORNEVEL.Contract.Application.Dtos
{
    /// <summary>
    /// 付款条件数据字典
    /// </summary>
    public class ConPaymentTipDto: EntityDto<Guid>
    {
        /// <summary>
        /// /付款方式单位.
        /// </summary>
        public virtual Guid OrgId { get; set; }
        /// <summary>
        /// 付款条件tip文本
        /// </summary>
        public string Value { get; set; }
    }
}
