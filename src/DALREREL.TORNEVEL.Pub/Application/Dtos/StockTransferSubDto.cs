using Abp.Application.Services.Dto;
using Abp.AutoMapper;
using System;
using DALREREL.TORNEVEL.Pub.Domain.Entities;

namespace DALREREL.TORNEVEL.Pub.Application.Dtos
{
    /// <summary>
    /// 物料信息
    /// </summary>
    [AutoMap(typeof(StockTransferSub))]
    public class StockTransferSubDto : CreationAuditedEntityDto<Guid>
    {
        /// <summary>
        /// 主表Id
        /// </summary>
        public virtual Guid MainId { get; set; }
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
        /// 数量
        /// </summary>
        public virtual decimal Amount { get; set; }
        /// <summary>
        /// 单位
        /// </summary>
        public virtual string Unit { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public virtual string Remark { get; set; }
    }
}
