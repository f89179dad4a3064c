/*
 * Registers AutoMapper conversions between assay DTOs and domain entities, mostly in both
 * directions. Parent and navigation links are ignored when building entities, so the mapping only
 * fills scalar fields and owned child collections.
 */
using AutoMapper;
using DALREREL.TORNEVEL.SI.Application.Dtos;
using DALREREL.TORNEVEL.SI.Domain.Entities;

namespace DALREREL.TORNEVEL.SI.Application
{
    public class SIMapProfile : Profile
    {
        public SIMapProfile()
        {



            // The AssaySubs and AssayRanges collections are converted with the AssaySubDto and
            // AssayRangeDto maps registered below; ContractMain stays unset.
            CreateMap<AssayMainDto, AssayMain>()
                .ForMember(x => x.ContractMain, m => m.Ignore())
                .ForMember(x => x.AssaySubs, m => m.MapFrom(src => src.AssaySubs))
                .ForMember(x => x.AssayRanges, m => m.MapFrom(src => src.AssayRanges));



            // Reverse maps rely on same-name member matching only.
            CreateMap<AssayMain, AssayMainDto>();

            // The ignored DTO members keep their default values and must be filled elsewhere.
            CreateMap<AssaySub, AssaySubDto>()
            .ForMember(x => x.OptType, m => m.Ignore())
            .ForMember(x => x.StateName, m => m.Ignore())
            .ForMember(x => x.CanEdit, m => m.Ignore())
            .ForMember(x => x.AssayMain, m => m.Ignore())
            .ForMember(x => x.AttFiles, m => m.Ignore());

            // With an existing entity as target, the ignored members, including
            // LastModifierUserId, keep their current values.
            CreateMap<AssaySubDto, AssaySub>()
            .ForMember(x => x.AssayMain, m => m.Ignore())
            .ForMember(x => x.AssayRejects, m => m.Ignore())
            .ForMember(x => x.LastModifierUserId, m => m.Ignore());

            CreateMap<AssayLabReportDto, AssayLabReport>()
            .ForMember(x => x.AssaySub, m => m.Ignore());

            CreateMap<AssayLabReport, AssayLabReportDto>();

            CreateMap<AssaySampleRangeDto, AssaySampleRange>()
            .ForMember(x => x.PlanNodesTransData, m => m.Ignore())
            .ForMember(x => x.HandoverNodesTransData, m => m.Ignore())
            .ForMember(x => x.AssaySub, m => m.Ignore());

            CreateMap<AssaySampleRange, AssaySampleRangeDto>();

            CreateMap<AssayRangeDto, AssayRange>()
           .ForMember(x => x.PlanNodesTransData, m => m.Ignore())
           .ForMember(x => x.HandoverNodesTransData, m => m.Ignore())
           .ForMember(x => x.AssayMain, m => m.Ignore()); ;

            CreateMap<AssayRange, AssayRangeDto>();
           

            // One-way only, which matches AssaySub ignoring AssayRejects inbound.
            CreateMap<AssayReject, AssayRejectDto>();

           



        }
    }
}
