using Abp.Application.Services.Dto;
using System;

namespace DALREREL.TORNEVEL.AC.Application.Dtos
{
    /// <summary>
    /// 结算单化验项明细
    /// </summary>
    /// <returns>DTO</returns>
    public class SettleSubAssayDto : EntityDto<Guid>
    {
        /// <summary>
        /// 结算单Id
        /// </summary>
        /// <returns></returns>
        public virtual Guid SettleSubId { get; set; }

        /// <summary>
        /// 标准化验项ID
        /// </summary>
        /// <returns></returns>
        public virtual Guid StandardId { get; set; }

        /// <summary>
        /// 标准化验项名称
        /// </summary>
        /// <returns></returns>
        public virtual string StandardName { get; set; }

        /// <summary>
        /// 化验项名称
        /// </summary>
        /// <returns></returns>
        public virtual string RefStandard { get; set; }

        /// <summary>
        /// 折价单价
        /// </summary>
        /// <returns></returns>
        public virtual decimal? DiscountPrice { get; set; }

        /// <summary>
        /// 折价数量
        /// </summary>
        /// <returns></returns>
        public virtual decimal? DiscountQuantity { get; set; }

        /// <summary>
        /// 化验值
        /// </summary>
        /// <returns></returns>
        public virtual decimal AssayValue { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        /// <returns></returns>
        public virtual DateTime? CreationTime { get; set; }

        /// <summary>
        /// 创建人
        /// </summary>
        /// <returns></returns>
        public virtual string CreatorUserId { get; set; }
    }
}
