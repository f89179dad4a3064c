using Abp.Application.Services.Dto;
using Abp.AutoMapper;
using System;
using DALREREL.TORNEVEL.Pub.Domain.Entities;

namespace DALREREL.TORNEVEL.Pub.Application.Dtos
{
    /// <summary>
    /// AutoMap maps both ways with StockFlowSub. Flag documents only 1 and 2, while an unset int
    /// defaults to 0.
    /// </summary>
    [AutoMap(typeof(StockFlowSub))]
    public class StockFlowSubDto : EntityDto<Guid>
    {
        /// <summary>
        /// StockFlow
        /// </summary>
        public Guid StockFlowId { get; set; }

        /// <summary>
        /// 原数据id（区分出入库）
        /// </summary>
        public Guid? SourceDataId { get; set; }

        /// <summary>
        /// 仓库区域
        /// </summary>
        public Guid? WHAreaId { get; set; }

        /// <summary>
        /// WHAreaName is a plain string beside the nullable WHAreaId, so neither is required.
        /// </summary>
        public string WHAreaName { get; set; }

        /// <summary>
        /// 品种
        /// </summary>
        public Guid ProductId { get; set; }

        public string ProductName { get; set; }

        public string ProductModel { get; set; }

        /// <summary>
        /// 计量单位
        /// </summary>
        public string Unit { get; set; }

        /// <summary>
        /// 1：虚拟流水 2：实际流水
        /// </summary>
        public int Flag { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public decimal Amount { get; set; }

        /// <summary>
        /// 虚拟单号
        /// </summary>
        public string VVCode { get; set; }

        /// <summary>
        /// 创建时间 datetime
        /// </summary>
        public DateTime CreationTime { get; set; }
    }
}
