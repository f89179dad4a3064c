using Abp.Application.Services.Dto;
using System;

namespace DALREREL.TORNEVEL.AC.Application.Dtos
{
    /// <summary>
    /// 发票明细
    /// </summary>
    /// <returns>DTO</returns>
    public class InvoiceSubDto : EntityDto<Guid>
    {
        /// <summary>
        /// 主表Id
        /// </summary>
        public virtual Guid InvoiceId { get; set; }

        /// <summary>
        /// 产品id
        /// </summary>
        /// <returns></returns>
        public virtual Guid ProductId { get; set; }

        /// <summary>
        /// 产品名称
        /// </summary>
        /// <returns></returns>
        public virtual string ProductName { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        /// <returns></returns>
        public virtual decimal Quantity { get; set; }

        /// <summary>
        /// 定价方式(规则暂为空1：基差 2：固价 3：外品)
        /// </summary>
        /// <returns></returns>
        public virtual string PaymentMode { get; set; }

        /// <summary>
        /// 定价方式转换
        /// </summary>
        /// <returns></returns>
        public virtual string PaymentModeText { get; set; }

        /// <summary>
        /// 基差价
        /// </summary>
        /// <returns></returns>
        public virtual decimal Price { get; set; }

        /// <summary>
        /// 现货价。基差*现货指数=现货价
        /// </summary>
        /// <returns></returns>
        public virtual decimal? SpotPrice { get; set; }

        /// <summary>
        /// 基差价
        /// </summary>
        /// <returns></returns>
        public virtual decimal? AcceptancePrice { get; set; }

        /// <summary>
        /// 结算款
        /// </summary>
        /// <returns></returns>
        public virtual decimal Money { get; set; }

        /// <summary>
        /// 税率(1:1% 2: 2% 3: 3% 4: 4% 5: 5% 6: 6% 7: 7% 8: 8% 9: 9% 10: 10% 11: 11% 12: 12% 13: 13% 14: 14% 15: 15% 16: 16% 17: 17% 18: 18% 19: 19% 20: 20% 21: 21% 22: 22% 23: 23% 24: 24% 25: 25% 26: 26% 27: 27% 28: 28% 29: 29% 30: 30%)
        /// </summary>
        /// <returns></returns>
        public virtual decimal TaxRate { get; set; }

        /// <summary>
        /// 税额
        /// </summary>
        /// <returns></returns>
        public virtual decimal TaxMoney { get; set; }

        /// <summary>
        /// 发票金额
        /// </summary>
        /// <returns></returns>
        public virtual decimal InvoiceMoney { get; set; }
    }
}
