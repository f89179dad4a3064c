/*
 * One lab-report line for an assay sub item: a measured Value with its unit, reference standard,
 * conformity standard and remark, where IsCon marks conformity. The sample query's WithReportInfo
 * filter looks for entity reports whose IsCon is false.
 */
using System;
using Abp.Application.Services.Dto;
using AutoMapper;
using DALREREL.TORNEVEL.SI.Domain.Entities;

namespace DALREREL.TORNEVEL.SI.Application.Dtos
{
    /// <summary>
    /// 自动增加的Dto类，用于测试AssayLabReport自动增加类
    /// </summary>
    public class AssayLabReportDto : EntityDto<Guid>
    {
        public virtual Guid AssaySubId { get; set; }
        public virtual Guid StandardId { get; set; }
        public virtual string Name { get; set; }
        public virtual string Unit { get; set; }
        public virtual double? Value { get; set; }
        public virtual string RefStandard { get; set; }
        public virtual string ConStandardVal { get; set; }
        public virtual string Remark { get; set; }
        /// <summary>
        /// 是否符合
        /// </summary>
        public virtual bool IsCon { get; set; }
    }
}
