/*
 * Holds one stock quantity row: how much of a product sits in a warehouse, and optionally in an
 * area, for an organization. It is keyed by Guid and carries creation audit fields. AutoMap
 * configures AutoMapper in both directions with the StockExisting entity. The name, model and unit
 * strings sit alongside the ids for display.
 */
using Abp.Application.Services.Dto;
using Abp.AutoMapper;
using DALREREL.TORNEVEL.Entities;
using System;
using DALREREL.TORNEVEL.Pub.Domain.Entities;

namespace DALREREL.TORNEVEL.Pub.Application.Dtos
{
    [AutoMap(typeof(StockExisting))]
    public class StockExistingDto : CreationAuditedEntityDto<Guid>
    {
        /// <summary>
        /// 企业
        /// </summary>
        public virtual Guid OrgId { get; set; }

        /// <summary>
        /// 仓库
        /// </summary>
        public virtual Guid WHId { get; set; }

        public virtual string WHName { get; set; }
        /// <summary>
        ///库位
        /// </summary>
        public virtual Guid? WHAreaId { get; set; }

        public virtual string WHAreaName { get; set; }
        /// <summary>
        /// 品种
        /// </summary>
        public virtual Guid ProductId { get; set; }

        public virtual string ProductName { get; set; }

        public virtual string ProductModel { get; set; }

        public virtual decimal Amount { get; set; }

        public virtual string Unit { get; set; }
    }
}
