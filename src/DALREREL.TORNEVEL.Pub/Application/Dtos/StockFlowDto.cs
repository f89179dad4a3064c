using Abp.Application.Services.Dto;
using Abp.AutoMapper;
using System;
using DALREREL.TORNEVEL.Pub.Domain.Entities;

namespace DALREREL.TORNEVEL.Pub.Application.Dtos
{
    /// <summary>
    /// PubMapProfile also maps StockFlowDto to StockFlow and copies only non-null members, so a
    /// nullable field left null keeps the entity's value.
    /// </summary>
    [AutoMap(typeof(StockFlow))]
    public class StockFlowDto : CreationAuditedEntityDto<Guid>
    {
        /// <summary>
        /// 企业：企业机构，企业
        /// </summary>
        public virtual Guid OrgId { get; set; }

        /// <summary>
        /// 仓库：仓库
        /// </summary>
        public virtual Guid WHId { get; set; }

        /// <summary>
        /// Flag, SourceType, InOutTime and DataState are value types and never null, so that
        /// condition always copies them, defaults included.
        /// </summary>
        public virtual string WHName { get; set; }

        #region 出入库
        /// <summary>
        /// 计量单位
        /// </summary>
        public virtual string Unit { get; set; }
        /// <summary>
        /// 货物流转方向
        /// </summary>
        public virtual int Flag { get; set; }
        /// <summary>
        /// 源数据类型：过磅单 1，修正单 2,系统初始化 99
        /// </summary>
        public virtual int SourceType { get; set; }
        /// <summary>
        /// 合同
        /// </summary>
        public virtual Guid? ContractId { get; set; }
        /// <summary>
        /// 关联单据：过磅单 1，修正单 2
        /// </summary>
        public virtual Guid? SourceId { get; set; }
        /// <summary>
        /// 关联单据编号：过磅单编
        /// </summary>
        public virtual string SourceNo { get; set; }
        /// <summary>
        /// 出入库时间
        /// </summary>
        public virtual DateTime InOutTime { get; set; }

        /// <summary>
        /// 数据状态
        /// </summary>
        public virtual int DataState { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public virtual string Remark { get; set; }

        #endregion
    }
}
