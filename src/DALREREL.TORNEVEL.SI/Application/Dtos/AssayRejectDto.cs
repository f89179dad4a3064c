/*
 * Reject record for one assay sub item, holding the reject reason text and mode, with creation
 * audit fields from CreationAuditedEntityDto.
 */
using System;
using Abp.Application.Services.Dto;
using AutoMapper;
using DALREREL.TORNEVEL.SI.Domain.Entities;

namespace DALREREL.TORNEVEL.SI.Application.Dtos
{
    /// <summary>
    /// 自动增加的Dto类，用于测试AssayReject自动增加类
    /// </summary>
    public class AssayRejectDto : CreationAuditedEntityDto<Guid>
    {
        public virtual Guid AssaySubId { get; set; }
        public virtual string RejectCon { get; set; }
        public virtual short RejectMode { get; set; }
    }
}
