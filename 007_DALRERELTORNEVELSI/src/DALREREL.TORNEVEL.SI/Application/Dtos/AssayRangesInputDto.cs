using System;
using DALREREL.TORNEVEL.Core.Dto;

namespace DALREREL.TORNEVEL.SI.Application.Dtos
{
    /// <summary>
    /// AssayRangeDto的DTO
    /// </summary>
    public class AssayRangesInputDto : RequestQueryBaseDto
    {
        public Guid Id { get; set; }
    }
}
