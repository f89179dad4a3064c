using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Domain.Entities.Auditing;

namespace DALREREL.TORNEVEL.AC.Domain.Entities
{
    /// <summary>
    /// 结算子表
    /// </summary>
    [Table("AC_SettleSub")]
    public class SettleSub : CreationAuditedEntity<Guid>
    {
        /// <summary>
        /// 结算主表Id
        /// </summary>
        public virtual Guid SettleId { get; set; }

        /// <summary>
        /// 结算主表
        /// </summary>
        public virtual Settle Settle { get; set; }
        /// <summary>
        /// 采制样编号Id
        /// </summary>
        public virtual Guid AssayID { set; get; }
        /// <summary>
        /// 报检时间
        /// </summary>
        public virtual DateTime SubInspDatetime { get; set; }
        /// <summary>
        /// 车数
        /// </summary>
        public virtual int CarCount { get; set; }
        /// <summary>
        /// 发货量
        /// </summary>
        [Required]
        [Column(TypeName = "decimal(18,4)")]
        public virtual decimal SendSuttle { get; set; }
        /// <summary>
        /// 收货量
        /// </summary>
        [Required]
        [Column(TypeName = "decimal(18,4)")]
        public virtual decimal RecSuttle { get; set; }
        /// <summary>
        /// 折价
        /// </summary>
        [Column(TypeName = "decimal(18,4)")]
        public virtual decimal DiscountPrice { get; set; }
        /// <summary>
        /// 折量
        /// </summary>
        [Column(TypeName = "decimal(18,4)")]
        public virtual decimal DiscountQuantity { get; set; }
        /// <summary>
        /// 标准生煤灰分
        /// </summary>
        public virtual decimal DustQuantity { get; set; }
        /// <summary>
        /// 标准煤调灰
        /// </summary>
        public virtual decimal CokeQuantity { get; set; }
        /// <summary>
        /// 结算量
        /// </summary>
        [Column(TypeName = "decimal(18,4)")]
        public virtual decimal SettleQuantity { get; set; }
        /// <summary>
        /// 合同单价
        /// </summary>
        [Column(TypeName = "decimal(18,4)")]
        public virtual decimal ContractPrice { get; set; }
        /// <summary>
        /// 标准煤调灰单价
        /// </summary>
        public virtual decimal CokePrice { get; set; }
        /// <summary>
        /// 生煤灰分单价
        /// </summary>
        public virtual decimal DustPrice { get; set; }
        /// <summary>
        /// 标准煤调灰合价
        /// </summary>
        [Column(TypeName = "decimal(18,4)")]
        public virtual decimal CokeMoney { get; set; }
        /// <summary>
        /// 生煤灰分合价
        /// </summary>
        [Column(TypeName = "decimal(18,4)")]
        public virtual decimal DustMoney { get; set; }
        /// <summary>
        /// 结算款
        /// </summary>
        [Column(TypeName = "decimal(18,4)")]
        public virtual decimal SettleMoney { get; set; }

        /// <summary>
        /// 是否按照地磅单价变更
        /// </summary>
        [NotMapped]
        public virtual bool SpotChangeMode { get; set; } = false;

        /// <summary>
        ///（若执行）地磅按照价格变更时填
        /// </summary>
        [NotMapped]
        public virtual decimal SpotChangePrice { get; set; }

        /// <summary>
        /// 是否按照验收确认单价变更
        /// </summary>
        [NotMapped]
        public virtual bool AcceptanceChangeMode { get; set; } = false;

        /// <summary>
        ///（若执行）验收确认单按照价格变更时填
        /// </summary>
        [NotMapped]
        public virtual decimal AcceptanceChangePrice { get; set; }

        /// <summary>
        /// 生效日期
        /// </summary>
        public virtual DateTime? EffectiveDate { get; set; }
        /// <summary>
        /// 失效日期
        /// </summary>
        public virtual DateTime? ExpiryDate { get; set; }


        /// <summary>
        /// 验收确认子表
        /// </summary>
        [ForeignKey("SettleSubId")]
        public virtual List<SettleSubAssay> SettleSubAssays { set; get; }

        /// <summary>
        /// 转运数据
        /// </summary>
        [NotMapped]
        public virtual List<DALREREL.TORNEVEL.TM.Domain.Entities.HandoverNodesTransData> TransDatas { get; set; }
    }
}
