/*
 * Links one assay sub item to a sampled item by trace code, through nullable ids of a
 * delivery-node data record and a handover data record, with those records as TM DTOs.
 * AssayRangeDto has the same shape but hangs off AssayMainId instead of AssaySubId.
 */
using System;
using Abp.Application.Services.Dto;
using AutoMapper;
using DALREREL.TORNEVEL.SI.Domain.Entities;

namespace DALREREL.TORNEVEL.SI.Application.Dtos
{
    /// <summary>
    /// 自动增加的Dto类，用于测试AssaySampleRange自动增加类
    /// </summary>
    public class AssaySampleRangeDto : EntityDto<Guid>
    {
        public virtual Guid AssaySubId { get; set; }
        public virtual string VVCode { get; set; }
        /// <summary>
        /// 递送节点数据ID
        /// </summary>
        public virtual Guid? TransDataId { get; set; }
        /// <summary>
        /// 交接ID
        /// </summary>
        public virtual Guid? HandoverTransDataId { get; set; }
        /// <summary>
        /// 递送
        /// </summary>
        public virtual TM.Application.Dtos.PlanNodesTransDataDto PlanNodesTransData { get; set; }
        /// <summary>
        /// 交接
        /// </summary>
        public virtual TM.Application.Dtos.HandoverNodesTransDataDto HandoverNodesTransData { get; set; }
    }
}
