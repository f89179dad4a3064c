using Abp.Application.Services.Dto;
using DALREREL.TORNEVEL.TM.Application.Dtos;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace DALREREL.TORNEVEL.AC.Application.Dtos
{
    /// <summary>
    /// 结算单明细
    /// </summary>
    /// <returns>DTO</returns>
    public class SettleSubDto : EntityDto<Guid>
    {
        /// <summary>
        /// 主表Id
        /// </summary>
        public virtual Guid SettleId { get; set; }

        /// <summary>
        /// 化验单Id
        /// </summary>
        /// <returns></returns>
        public virtual Guid AssayID { get; set; }

        /// <summary>
        /// 检验日期
        /// </summary>
        /// <returns></returns>
        [DisplayFormat(DataFormatString = "yyyy-MM-dd")]
        public virtual DateTime SubInspDatetime { get; set; }

        /// <summary>
        /// 车数
        /// </summary>
        /// <returns></returns>
        public virtual int CarCount { get; set; }

        /// <summary>
        /// 送方量
        /// </summary>
        /// <returns></returns>
        public virtual decimal SendSuttle { get; set; }


        /// <summary>
        /// 验收量(结算数量)
        /// </summary>
        /// <returns></returns>
        public virtual decimal RecSuttle { get; set; }

        /// <summary>
        /// 折价单价
        /// </summary>
        /// <returns></returns>
        public virtual decimal DiscountPrice { get; set; }

        /// <summary>
        /// 折价数量
        /// </summary>
        /// <returns></returns>
        public virtual decimal DiscountQuantity { get; set; }

        /// <summary>
        /// 粉尘折标量
        /// </summary>
        /// <returns></returns>
        public virtual decimal DustQuantity { get; set; }

        /// <summary>
        /// 焦量折标量
        /// </summary>
        /// <returns></returns>
        public virtual decimal CokeQuantity { get; set; }

        /// <summary>
        /// 结算数量
        /// </summary>
        /// <returns></returns>
        public virtual decimal SettleQuantity { get; set; }

        /// <summary>
        /// 合同价
        /// </summary>
        /// <returns></returns>
        public virtual decimal ContractPrice { get; set; }

        /// <summary>
        /// 焦价(结算单价)
        /// </summary>
        /// <returns></returns>
        public virtual decimal CokePrice { get; set; }

        /// <summary>
        /// 粉价
        /// </summary>
        /// <returns></returns>
        public virtual decimal DustPrice { get; set; }

        /// <summary>
        /// 焦款(焦量折标量 * 焦价)
        /// </summary>
        /// <returns></returns>
        public virtual decimal CokeMoney { get; set; }

        /// <summary>
        /// 粉款(粉尘折标量 * 粉价)
        /// </summary>
        /// <returns></returns>
        public virtual decimal DustMoney { get; set; }

        /// <summary>
        /// 结算款(焦款 + 粉款)
        /// </summary>
        /// <returns></returns>
        public virtual decimal SettleMoney { get; set; }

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

        /// <summary>
        /// 变更方式(false：变更为净重价格，true：变更为出厂价格)
        /// </summary>
        /// <returns></returns>
        public virtual bool SpotChangeMode { get; set; }

        /// <summary>
        /// 出厂变更价
        /// </summary>
        /// <returns></returns>
        public virtual decimal SpotChangePrice { get; set; }

        /// <summary>
        /// 净重变更方式(false：变更为出厂价格，true：变更为净重价格)
        /// </summary>
        /// <returns></returns>
        public virtual bool AcceptanceChangeMode { get; set; }

        /// <summary>
        /// 净重变更价
        /// </summary>
        /// <returns></returns>
        public virtual decimal AcceptanceChangePrice { get; set; }

        /// <summary>
        /// 有效期开始时间
        /// </summary>
        /// <returns></returns>
        [DisplayFormat(DataFormatString = "yyyy-MM-dd")]
        public virtual DateTime? EffectiveDate { get; set; }

        /// <summary>
        /// 有效期结束时间
        /// </summary>
        /// <returns></returns>
        [DisplayFormat(DataFormatString = "yyyy-MM-dd")]
        public virtual DateTime? ExpiryDate { get; set; }

        /// <summary>
        /// 结算单子实体结算项明细(SettleSubAssay)
        /// </summary>
        /// <returns></returns>
        public virtual List<SettleSubAssayDto> SettleSubAssays { get; set; }

        /// <summary>
        /// 交易数据列表
        /// </summary>
        /// <returns></returns>
        public virtual List<HandoverNodesTransDataDto> TransDatas { get; set; }
    }

}
