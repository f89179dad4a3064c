/*
 * Filter input for the reject-list queries of IAssayAppService; all six ids are nullable, so each
 * filter can be left unset.
 */
using System;
using DALREREL.TORNEVEL.Core.Dto;

namespace DALREREL.TORNEVEL.SI.Application.Dtos
{
    /// <summary>
    /// AssayRejectDto的DTO
    /// </summary>
    public class AssayRejectInputDto : RequestQueryBaseDto
    {
        public Guid? AssayId { get; set; }
        public Guid? ContractId { get; set; }
        public Guid? PlanId { get; set; }
        public Guid? HandoverId { get; set; }
        public Guid? NodeId { get; set; }
        public Guid? NodeSubId { get; set; }
    }
}
