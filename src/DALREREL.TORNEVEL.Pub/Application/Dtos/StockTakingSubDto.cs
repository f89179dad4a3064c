using Abp.Application.Services.Dto;
using Abp.AutoMapper;
using System;
using DALREREL.TORNEVEL.Pub.Domain.Entities;

namespace DALREREL.TORNEVEL.Pub.Application.Dtos
{
    /// <summary>
    /// 物料信息
    /// </summary>
    [AutoMap(typeof(StockTakingSub))]
    public class StockTakingSubDto : CreationAuditedEntityDto<Guid>
    {
        /// <summary>
        /// 主表Id
        /// </summary>
        public virtual Guid MainId { get; set; }
        #region 库区
        /// <summary>
        /// 库区Id
        /// </summary>
        public virtual Guid? WHAreaId { get; set; }
        /// <summary>
        /// 库区名称
        /// </summary>
        public virtual string WHAreaName { get; set; }
        #endregion
        #region 物料
        /// <summary>
        /// 物料Id
        /// </summary>
        public virtual Guid ProductId { get; set; }
        /// <summary>
        /// 物料名称
        /// </summary>
        public virtual string ProductName { get; set; }
        /// <summary>
        /// 规格型号
        /// </summary>
        public virtual string ProductModel { get; set; }
        /// <summary>
        /// 单位
        /// </summary>
        public virtual string Unit { get; set; }
        #endregion
        /// <summary>
        /// 原库存量(账面总数)
        /// </summary>
        public virtual decimal ExistingAmount { get; set; }
        /// <summary>
        /// 实盘数量
        /// </summary>
        public virtual decimal TakingAmount { get; set; }
        /// <summary>
        /// 盘点库存（实际与账面的盈亏数，即实际数量减去账面数量，正数为入库数量，负数为出库数量）
        /// </summary>
        public virtual decimal ProfitAmount { get; set; }
        /// <summary>
        /// 盈亏记录（1：有交易；2：盘盈为0；3：无交易）
        /// </summary>
        public virtual int ProfitFlag { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public virtual string Remark { get; set; }
    }
}
