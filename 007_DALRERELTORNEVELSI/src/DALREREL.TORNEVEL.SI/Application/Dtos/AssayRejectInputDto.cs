using System;
using DALREREL.TORNEVEL.Core.Dto;

namespace DALREREL.TORNEVEL.SI.Application.Dtos
{
    /// <summary>
    /// AssayRejectDto的DTO
    /// </summary>
    public class AssayRejectInputDto : RequestQueryBaseDto
    {
        public Guid AssayId { get; set; }
    }
}
