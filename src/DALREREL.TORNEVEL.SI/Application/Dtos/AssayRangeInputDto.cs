using System;
using DALREREL.TORNEVEL.Core.Dto;

namespace DALREREL.TORNEVEL.SI.Application.Dtos
{
    /// <summary>
    /// AssayRangeDto的DTO
    /// </summary>
    public class AssayRangeInputDto : RequestQueryBaseDto
    {
        /// <summary>
        /// Both IDs are non-nullable Guids, so an omitted value binds as Guid.Empty rather than
        /// null, and callers cannot tell the two apart.
        /// </summary>
        public virtual Guid AssayMainId { get; set; }
        public virtual Guid AssaySubId { get; set; }

        /// <summary>
        /// 指标录入方式
        /// </summary>
        public virtual short? AssayMode { get; set; }
        /// <summary>
        /// 递送接收  委托等 类型
        /// </summary>
        public virtual short? TransmitType { get; set; }

        /// <summary>
        /// 查询关键字
        /// </summary>
        public string Keyword { get; set; }
        /// <summary>
        /// 样品开始时间
        /// </summary>
        public DateTime? StartDatetime { get; set; }
        /// <summary>
        /// 样品结束时间
        /// </summary>
        public DateTime? EndDatetime { get; set; }
    }
}
