/*
 * Sets up AutoMapper conversions in both directions between the contract DTOs and their domain
 * entities, with every map declared in the profile constructor. The DTO-to-entity maps skip parent
 * navigation properties such as ContractMainInfo, so the mapper leaves those references unset. The
 * entity-to-DTO maps copy fields from related product and main-contract entities into flat DTO
 * properties. They also turn numeric codes into display text, with GetDeductionTypeHTML handling
 * the deduction type.
 */
using AutoMapper;
using DALREREL.TORNEVEL.Contract.Application.Dtos;
using DALREREL.TORNEVEL.Contract.Domain.Entities;
using DALREREL.TORNEVEL.Pub.Domain.Entities;
using DALREREL.TORNEVEL.Pub.Application.Dtos;
using DALREREL.TORNEVEL.Core;

namespace DALREREL.TORNEVEL.Contract.Application
{
    public class ContractMapProfile : Profile
    {
        public ContractMapProfile()
        {
            CreateMap<ContractMainDto, ContractMain>()
             .ForMember(x => x.WAODTypeId, m => m.MapFrom(src => string.IsNullOrEmpty(src.WAODTypeId) ? (System.Guid?)null : System.Guid.Parse(src.WAODTypeId)))
             .ForMember(x => x.ConPaymentTip, m => m.MapFrom(src => src.ConPaymentTip))
             .ForMember(x => x.ContractSubs, m => m.MapFrom(src => src.ContractSubs));

            // The back reference to the main contract is ignored, so mapping a tip DTO never
            // creates or overwrites a ContractMain.
            CreateMap<ConPaymentTipDto,ConPaymentTip>()
            .ForMember(x => x.ContractMainInfo, m => m.Ignore());

            CreateMap<ContractSubDto, ContractSub>()
             .ForMember(x => x.ContractMainInfo, m => m.Ignore())
             .ForMember(x => x.ConChanges, m => m.MapFrom(src => src.ConChanges));

            CreateMap<ContractSub, ContractSubDto>()
            .ForMember(x => x.ProductName, m => m.MapFrom(src => src.ProductInfo.ProductName))
            .ForMember(x => x.ProductCode, m => m.MapFrom(src => src.ProductInfo.ProductCode));

            CreateMap<ConChangeDto, ConChange>()
            .ForMember(x => x.ContractSubInfo, m => m.Ignore());

            CreateMap<ConChange, ConChangeDto>()
                .ForMember(x => x.IsCreator, m => m.Ignore())
                .ForMember(x => x.MainConNo, m => m.MapFrom(src => src.ContractSubInfo.ContractMainInfo.ConNo))
                .ForMember(x => x.SuppDeptName, m => m.MapFrom(src => src.ContractSubInfo.ContractMainInfo.SuppDeptName))
                .ForMember(x => x.DemanderDeptName, m => m.MapFrom(src => src.ContractSubInfo.ContractMainInfo.DemanderDeptName))
                .ForMember(x => x.SuppDeptId, m => m.MapFrom(src => src.ContractSubInfo.ContractMainInfo.SuppDeptId))
                .ForMember(x => x.DemanderDeptId, m => m.MapFrom(src => src.ContractSubInfo.ContractMainInfo.DemanderDeptId));

            CreateMap<ContractMain, ContractMainDto>()
                .ForMember(x => x.OptType, m => m.Ignore())
                .ForMember(x => x.Selection, m => m.Ignore())
                .ForMember(x => x.IsCreator, m => m.Ignore())
                .ForMember(x => x.AttFiles, m => m.Ignore());

            CreateMap<ConProductStandardDto, Con_ProductStandard>()
                .ForMember(x => x.ContractSubInfo, m => m.Ignore())
                .ForMember(x => x.Product, m => m.Ignore())
                .ForMember(x => x.Standard, m => m.Ignore());

            CreateMap<ConStandardDeductionDto, Con_StandardDeduction>()
                .ForMember(x => x.ProductStandard, m => m.Ignore());

            CreateMap<Con_StandardDeduction, ConStandardDeductionDto>()
                .ForMember(x => x.DeductionObjectHTML, m => m.MapFrom(src => src.DeductionObject == 1 ? "全部商品" : "不合格商品"))
                .ForMember(x => x.DeductionTypeHTML, m => m.MapFrom(src => GetDeductionTypeHTML(src.DeductionType)))
                .ForMember(x => x.NumTypeHTML, m => m.MapFrom(src => src.NumType == 1 ? "数值" : "百分比"));

            CreateMap<Con_ProductStandard, ConProductStandardDto>()
                .ForMember(x => x.StandardNum, m => m.MapFrom(src => src.StandardNum == null ? (decimal?)null : decimal.Parse(src.StandardNum.Value.ToString("0.##"))))
                .ForMember(x => x.StandardText, m => m.MapFrom(src => string.Format("{0}{1}", src.Symbol, src.StandardNum == null ? "" : (src.StandardNum.Value.ToString("0.##") + "%"))));

            CreateMap<ConDataAuthority, ConDataAuthorityDto>()
                .ForMember(x => x.ContractMainInfo, m => m.Ignore());
            CreateMap<ConDataAuthorityDto, ConDataAuthority>()
                .ForMember(x => x.ContractMainInfo, m => m.Ignore());
            CreateMap<ConPaymentTip, ConPaymentTipDto>();

        }
        /// <summary>
		/// 返回扣减方式的显示文本
		/// </summary>
		private string GetDeductionTypeHTML(int deductionType)
        {
            // Code 1 reduces the unit price, 2 reduces the weight and 3 reduces the total price;
            // any other code returns an empty string.
            switch (deductionType)
            {
                case 1:
                    return "减单价";
                case 2:
                    return "减重量";
                case 3:
                    return "减总价";
                default:
                    return "";
            }
        }

    }

}
