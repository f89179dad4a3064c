using Abp.Application.Services.Dto;
using System;

namespace DALREREL.TORNEVEL.AC.Application.Dtos
{
    /// <summary>
    /// 付款交易（调运单出厂数据）
    /// </summary>
    /// <returns>DTO</returns>
    public class PaymentTransDto : EntityDto<Guid>
    {
        /// <summary>
        /// 主表Id
        /// </summary>
        public virtual Guid PaymentApplyId { get; set; }

        /// <summary>
        /// 交易数据Id
        /// </summary>
        /// <returns></returns>
        public virtual Guid TransDataId { get; set; }

        /// <summary>
        /// 调运单号
        /// </summary>
        /// <returns></returns>
        public virtual string VVCode { get; set; }


        /// <summary>
        /// 出厂数量
        /// </summary>
        /// <returns></returns>
        public virtual decimal RecSuttle { get; set; }


        /// <summary>
        /// 出厂时间
        /// </summary>
        /// <returns></returns>
        public virtual DateTime RecTime { get; set; }
    }
}
