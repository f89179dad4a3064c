/*
 * Registers AutoMapper maps in both directions between warehouse, dictionary, product, stock,
 * feedback and sign entities and their DTOs. Most DTO-to-entity maps have a condition on every
 * member that skips null source values, so mapping onto a loaded entity changes only the fields
 * the DTO supplies. Some also skip values whose string form equals Guid.Empty's. The entity-to-DTO
 * maps fill display fields from related entities, and a private helper turns a deduction-type code
 * into a label.
 */
using System;
using AutoMapper;
using DALREREL.TORNEVEL.Core;
using DALREREL.TORNEVEL.Organizations;
using DALREREL.TORNEVEL.Pub.Application.Dtos;
using DALREREL.TORNEVEL.Pub.Domain.Entities;

namespace DALREREL.TORNEVEL.Pub.Application
{
    public class PubMapProfile: Profile
    {
        public PubMapProfile()
        {
            // The null-skip condition covers every destination member, including Spell, which is
            // computed from WHName with GetSimpleSpell. Attachments and OrgName are excluded from
            // configuration validation, so they need no matching Warehouse member.
            CreateMap<WarehouseDto, Warehouse>()
               .ForSourceMember(src => src.Attachments, opt => opt.DoNotValidate())
               .ForSourceMember(src => src.OrgName, opt => opt.DoNotValidate())
               .ForMember(x => x.Spell, m => m.MapFrom(src => src.WHName.GetSimpleSpell()))
               .ForAllMembers(o => o.Condition((src, dest, value) => value != null));//需要控制，当内存中存在时，保留不变;
            CreateMap<WarehouseInputDto, Warehouse>()
               .ForSourceMember(src => src.Attachments, opt => opt.DoNotValidate())
               .ForMember(x => x.Spell, m => m.MapFrom(src => src.WHName.GetSimpleSpell()))
               .ForAllMembers(o => o.Condition((src, dest, value) => value != null));
            // OrgName falls back to "" when OrgInfo is null. Attachments is ignored here and must
            // be filled separately.
            CreateMap<Warehouse, WarehouseDto>()
                .ForMember(x => x.Attachments, m => m.Ignore())
                .ForMember(x => x.OrgName, m => m.MapFrom(b => b.OrgInfo != null ? b.OrgInfo.OrgName : "")); 
            // FunctionName and FunctionId are ignored, so a mapped-onto Attachments keeps its
            // existing values for them.
            CreateMap<AttachmentsDto, Attachments>()
                .ForMember(x => x.FunctionName, m => m.Ignore())  
                .ForMember(x => x.FunctionId, m => m.Ignore());

            CreateMap<Attachments, AttachmentsDto>();

            // TreeDto carries no dictionary code, name, system flag or remark, so these are
            // ignored and kept on an existing Dict.
            CreateMap<TreeDto, Dict>()
                .ForMember(x => x.DictCode, m => m.Ignore())
                .ForMember(x => x.DictName, m => m.Ignore())
                .ForMember(x => x.IsSys, m => m.Ignore())
                .ForMember(x => x.Remark, m => m.Ignore());
            // This feeds a tree-style view: Title comes from DictName and Key from Id.
            CreateMap<Dict, TreeDto>()
                .ForMember(x => x.Title, m => m.MapFrom(src => src.DictName))
                .ForMember(x => x.Key, m => m.MapFrom(src => src.Id));
            CreateMap<DictData, DictDataDto>();
            CreateMap<Dict, DictDto>();

            // A member is skipped if it is null or if its ToString() matches Guid.Empty's. The
            // test is on text, so it applies to any member type, not just Guid ones. Spell is
            // derived from DataName and passes through the same condition.
            CreateMap<DictDataDto, DictData>()
                .ForMember(x => x.Spell, m => m.MapFrom(src => src.DataName.GetSimpleSpell()))
                .ForAllMembers(o => o.Condition((src, dest, value) => value != null && value.ToString() != Guid.Empty.ToString()));

            CreateMap<DictDto, Dict>()
                .ForMember(x => x.Remark, m => m.Ignore());

            CreateMap<PubProduct, PubProductDto>()
                .ForMember(x => x.ProductUnitName, m => m.MapFrom(src => src.ProductUnit.DataName));
            // ProductStandards is filled by a CollectionResolver. The resolver is built with a
            // predicate that pairs source and destination items by equal Id and a selector for the
            // source list. Spell comes from ProductName. The null and Guid.Empty condition applies
            // to every member.
            CreateMap<PubProductDto, PubProduct>()
                .ForMember(x => x.Spell, m => m.MapFrom(src => src.ProductName.GetSimpleSpell()))
                .ForMember(dst => dst.ProductStandards, opts => opts.MapFrom(new CollectionResolver<PubProductDto,PubProduct,ProductStandardDto,ProductStandard>((src,dst) => src.Id == dst.Id,src=>src.ProductStandards)))
                .ForAllMembers(o => o.Condition((src, dest, value) => value != null && value.ToString() != Guid.Empty.ToString()));

            // StandardNum becomes text with format "0.##", and null gives "". For example, 12.5
            // gives "12.5", 3.456 gives "3.46" and 5 gives "5". StandardText joins Symbol with
            // that number plus "%", so Symbol "≤" and 12.5 give "≤12.5%". A null number leaves
            // only the Symbol.
            CreateMap<ProductStandard, ProductStandardDto>()
                .ForMember(x => x.StandardName, m => m.MapFrom(src => src.Standard.DataName))
                .ForMember(x => x.StandardNum, m => m.MapFrom(src => src.StandardNum == null ? "" : src.StandardNum.Value.ToString("0.##")))
                .ForMember(x => x.StandardText, m => m.MapFrom(src => $"{src.Symbol}{(src.StandardNum == null ? "" : src.StandardNum.Value.ToString("0.##") + "%")}"));  

            // StandardDeductions is resolved the same way as ProductStandards: items are paired by
            // equal Id and the list is taken from the DTO's StandardDeductions.
            CreateMap<ProductStandardDto, ProductStandard>()
                .ForMember(dst => dst.StandardDeductions, opts => opts.MapFrom(new CollectionResolver<ProductStandardDto, ProductStandard, StandardDeductionDto, StandardDeduction>((src, dst) => src.Id == dst.Id, src => src.StandardDeductions)))
                .ForAllMembers(o => o.Condition((src, dest, value) => value != null && value.ToString() != Guid.Empty.ToString()));

            // ProductStandard is ignored, so mapping a deduction DTO never replaces the
            // deduction's parent reference.
            CreateMap<StandardDeductionDto, StandardDeduction>()
                .ForMember(x => x.ProductStandard, m => m.Ignore());

            // The label fields are computed here. DeductionObject 1 gives one fixed label and any
            // other value gives the other. NumType works the same way with 1 against everything
            // else. DeductionType goes through GetDeductionTypeHTML.
            CreateMap<StandardDeduction, StandardDeductionDto>()
                .ForMember(x => x.DeductionObjectHTML, m => m.MapFrom(src => src.DeductionObject == 1 ? "全部商品" : "不合格商品"))
                .ForMember(x => x.DeductionTypeHTML, m => m.MapFrom(src => GetDeductionTypeHTML(src.DeductionType)))
                .ForMember(x => x.NumTypeHTML, m => m.MapFrom(src => src.NumType == 1 ? "数值" : "百分比"));
            #region Area
            CreateMap<Area, AreaDto>();
            CreateMap<AreaDto, Area>();
            #endregion
            #region Warehouse
            // WarehouseName is read from the related Warehouse's WHName.
            CreateMap<WarehouseArea, WarehouseAreaDto>()
                .ForMember(x => x.WarehouseName, m => m.MapFrom(src => src.Warehouse.WHName));

            #endregion
            #region StockFlow
            // The stock maps from here down follow one pattern. DTO-to-entity mapping skips null
            // members so a partial DTO can update an existing record. Entity-to-DTO mapping copies
            // members by name.
            CreateMap<StockFlowDto, StockFlow>()                 
                .ForAllMembers(o => o.Condition((src, dest,value) => value != null));
            CreateMap<StockFlow, StockFlowDto>();
            #endregion
            #region StockFlowSub
            CreateMap<StockFlowSubDto, StockFlowSub>()               
                .ForAllMembers(o => o.Condition((src, dest, value) => value != null));
            CreateMap<StockFlowSub, StockFlowSubDto>(); 
            #endregion
            #region StockExisting 实时库存
            CreateMap<StockExistingDto, StockExisting>()
                .ForAllMembers(o => o.Condition((src, dest, value) => value != null));
            CreateMap<StockExisting, StockExistingDto>();
            #endregion

            #region StockInit 期初库存
            CreateMap<StockInitDto, StockInit>()
                .ForAllMembers(o => o.Condition((src, dest, value) => value != null));
            CreateMap<StockInit, StockInitDto>();
            #endregion

            #region StockTransfer 调拨单
            // SubList and the product fields (ProductId, ProductName, ProductModel, Amount, Unit)
            // are excluded from source validation. They are not expected on StockTransfer and are
            // handled apart from this map.
            CreateMap<StockTransferDto, StockTransfer>()
                .ForSourceMember(src => src.SubList, opt => opt.DoNotValidate())
                .ForSourceMember(src => src.ProductId, opt => opt.DoNotValidate())
                .ForSourceMember(src => src.ProductName, opt => opt.DoNotValidate())
                .ForSourceMember(src => src.ProductModel, opt => opt.DoNotValidate())
                .ForSourceMember(src => src.Amount, opt => opt.DoNotValidate())
                .ForSourceMember(src => src.Unit, opt => opt.DoNotValidate())
                .ForAllMembers(o => o.Condition((src, dest, value) => value != null));
            CreateMap<StockTransfer, StockTransferDto>();
            #endregion
            #region StockTransferSub 调拨单明细
            CreateMap<StockTransferSubDto, StockTransferSub>()
                .ForAllMembers(o => o.Condition((src, dest, value) => value != null));
            CreateMap<StockTransferSub, StockTransferSubDto>();
            #endregion
            #region StockTaking 库存盘点
            CreateMap<StockTakingDto, StockTaking>()
                .ForSourceMember(src => src.SubList, opt => opt.DoNotValidate())
                .ForAllMembers(o => o.Condition((src, dest, value) => value != null));
            CreateMap<StockTaking, StockTakingDto>();
            #endregion
            #region StockTakingSub 库存盘点明细
            CreateMap<StockTakingSubDto, StockTakingSub>()
                .ForAllMembers(o => o.Condition((src, dest, value) => value != null));
            CreateMap<StockTakingSub, StockTakingSubDto>();
            #endregion
            #region StockTakingAgent 委托盘点
            // SubList, TakingId, DataState and CheckState are excluded from source validation in
            // the same way. Every remaining member with a null value is skipped.
            CreateMap<StockTakingAgentDto, StockTakingAgent>()
                .ForSourceMember(src => src.SubList, opt => opt.DoNotValidate())
                .ForSourceMember(src => src.TakingId, opt => opt.DoNotValidate())
                .ForSourceMember(src => src.DataState, opt => opt.DoNotValidate())
                .ForSourceMember(src => src.CheckState, opt => opt.DoNotValidate())
                .ForAllMembers(o => o.Condition((src, dest, value) => value != null));
            CreateMap<StockTakingAgent, StockTakingAgentDto>();
            #endregion
            #region StockTakingAgentSub 委派盘点明细
            CreateMap<StockTakingAgentSubDto, StockTakingAgentSub>()
                .ForAllMembers(o => o.Condition((src, dest, value) => value != null));
            CreateMap<StockTakingAgentSub, StockTakingAgentSubDto>();
            #endregion
            #region FeedBack
            CreateMap<FeedBack, FeedBackDto>();
            CreateMap<FeedBackDto, FeedBack>();
            #endregion

            #region Stign


            // AttFiles is ignored, so it must be set after mapping. OrgId on Sign is excluded from
            // source validation.
            CreateMap<Sign, SignDto>()
                .ForSourceMember(src => src.OrgId, opt => opt.DoNotValidate())
                .ForMember(o=>o.AttFiles,m=>m.Ignore())
               ;

            // OrgId is ignored here, so a mapped SignDto never overwrites the organisation of an
            // existing Sign.
            CreateMap<SignDto, Sign>()
                .ForMember(o => o.OrgId, m => m.Ignore());
            #endregion

        }
        /// <summary>
        /// 扣减方式描述
        /// </summary>
        /// <param name="deductionType"></param>
        /// <returns></returns>
        private string GetDeductionTypeHTML(int deductionType)
        {
            // Codes 1 to 4 each give a fixed label. For example, 3 gives the third label.
            switch (deductionType)
            {
                case 1:
                    return "减合同单价";
                case 2:
                    return "减重量";
                case 3:
                    return "减结算单价";
                case 4:
                    return "减总价";
                // Any code outside 1 to 4, such as 0 or 7, gives an empty label instead of an
                // error.
                default:
                    return "";
            }
        }
    }
}
