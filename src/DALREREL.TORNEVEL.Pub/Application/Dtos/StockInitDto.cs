using Abp.Application.Services.Dto;
using Abp.AutoMapper;
using System;
using DALREREL.TORNEVEL.Pub.Domain.Entities;

namespace DALREREL.TORNEVEL.Pub.Application.Dtos
{
    /// <summary>
    /// 系统对象：期初库存
    /// </summary>
    [AutoMap(typeof(StockInit))]
    public class StockInitDto : CreationAuditedEntityDto<Guid>
    {
        /// <summary>
        /// 组织编号
        /// </summary>
        public virtual Guid OrgId { get; set; }

        /// <summary>
        /// 仓库Id
        /// </summary>
        public virtual Guid WHId { get; set; }
        /// <summary>
        /// 仓库名称
        /// </summary>
        public virtual string WHName { get; set; }

        /// <summary>
        /// 库区Id
        /// </summary>
        public virtual Guid? WHAreaId { get; set; }
        /// <summary>
        /// 库区名称
        /// </summary>
        public virtual string WHAreaName { get; set; }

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
    }
}
