/*
 * Sets up AutoMapper maps in both directions between the accounts DTOs and entities: invoices,
 * payments, payment applications with their invoice and transaction links, settlements, settlement
 * lines and assays, and audit info. The maps from entity to DTO flatten values that live on the
 * related Contract, Payment, Invoice or TransData onto the DTO. The maps from DTO to entity leave
 * navigation properties alone and route child collections through CollectionResolver. Most of them
 * also carry a condition on every member that keeps null values, and values whose string form
 * equals default(Guid), from overwriting the entity.
 */
using System;
using AutoMapper;
using DALREREL.TORNEVEL.AC.Application.Dtos;
using DALREREL.TORNEVEL.AC.Domain.Entities;
using DALREREL.TORNEVEL.Core;
namespace DALREREL.TORNEVEL.AC.Application
{
    /// <summary>
    /// The profile is found by AutoMapper configuration. All maps are declared once in the
    /// constructor and are fixed after configuration is built.
    /// </summary>
    public class ACMapProfile : Profile
    {
        /// <summary>
        /// Each DTO-to-entity map for a parent type hands its child collection to a
        /// CollectionResolver. The resolver gets two things: a predicate pairing a DTO item with an
        /// entity item by equal Id, and a selector for the DTO-side collection. Their ForAllMembers
        /// condition compares value.ToString() with the string of default(Guid). A DTO arriving
        /// with an unset Id therefore leaves the entity's Id as it was, and a null property never
        /// clears an existing value.
        /// </summary>
        public ACMapProfile()
        {
            //发票
            CreateMap<InvoiceDto, Invoice>()
                 .ForMember(dst => dst.PaymentInvoices, opts => opts.MapFrom(new CollectionResolver<InvoiceDto, Invoice, PaymentInvoiceDto, PaymentInvoice>((src, dst) => src.Id == dst.Id, src => src.PaymentInvoices)))
                .ForMember(dst => dst.InvoiceSubs, opts => opts.MapFrom(new CollectionResolver<InvoiceDto, Invoice, InvoiceSubDto, InvoiceSub>((src, dst) => src.Id == dst.Id, src => src.InvoiceSubs)))
                  .ForAllMembers(o => o.Condition((src, dest, value) => { return value != null && value.ToString() != (default(Guid)).ToString(); }));

            // Copies parties, phone numbers, bank accounts and tax numbers from the invoice's
            // Contract instead of from the invoice. AutoMapper's MapFrom expressions return null
            // rather than throw when Contract is null. Attachmentss is skipped, so that DTO
            // property is left unset here.
            CreateMap<Invoice, InvoiceDto>()
              .ForMember(x => x.SuppTelphone, opt => opt.MapFrom(src => src.Contract.SuppTelphone))
                .ForMember(x => x.DemanderTelphone, opt => opt.MapFrom(src => src.Contract.DemanderTelphone))
                .ForMember(x => x.PayBankName, opt => opt.MapFrom(src => src.Contract.PayBankName))
                .ForMember(x => x.PayName, opt => opt.MapFrom(src => src.Contract.PayName))
                .ForMember(x => x.PayBankAccount, opt => opt.MapFrom(src => src.Contract.PayBankAccount))
                .ForMember(x => x.PayTaxNum, opt => opt.MapFrom(src => src.Contract.PayTaxNum))
                .ForMember(x => x.ReceiptName, opt => opt.MapFrom(src => src.Contract.ReceiptName))
                .ForMember(x => x.ReceiptBankName, opt => opt.MapFrom(src => src.Contract.ReceiptBankName))
                .ForMember(x => x.ReceiptBankAccount, opt => opt.MapFrom(src => src.Contract.ReceiptBankAccount))
                .ForMember(x => x.ReceiptTaxNum, opt => opt.MapFrom(src => src.Contract.ReceiptTaxNum))
                .ForMember(x => x.Attachmentss, m => m.Ignore());

            // Invoice and Product are ignored, so mapping a DTO onto a tracked InvoiceSub keeps
            // its existing references. Only the scalar and foreign-key members are copied.
            CreateMap<InvoiceSubDto, InvoiceSub>()
              .ForMember(x => x.Invoice, m => m.Ignore())
              .ForMember(x => x.Product, m => m.Ignore());

            // PaymentModeText is derived from PaymentMode. A value of 1 yields the first label,
            // and any other value, 0 included, yields the second.
            CreateMap<InvoiceSub, InvoiceSubDto>()
               .ForMember(x => x.PaymentModeText, opt => opt.MapFrom(x => x.PaymentMode == 1 ? "承兑" : "现汇"));


            //付款
            CreateMap<PaymentDto, Payment>()
                .ForMember(x => x.PaymentApply, m => m.Ignore())
                .ForMember(dst => dst.PaymentInvoices, opts => opts.MapFrom(new CollectionResolver<PaymentDto, Payment, PaymentInvoiceDto, PaymentInvoice>((src, dst) => src.Id == dst.Id, src => src.PaymentInvoices)))
                  .ForAllMembers(o => o.Condition((src, dest, value) => { return value != null && value.ToString() != (default(Guid)).ToString(); }));

            CreateMap<Payment, PaymentDto>()
                .ForMember(x => x.DemanderDeptName, opt => opt.MapFrom(src => src.Contract.DemanderDeptName))
                .ForMember(x => x.SuppDeptName, opt => opt.MapFrom(src => src.Contract.SuppDeptName))
                .ForMember(x => x.PayBankName, opt => opt.MapFrom(src => src.Contract.PayBankName))
                .ForMember(x => x.PayName, opt => opt.MapFrom(src => src.Contract.PayName))
                .ForMember(x => x.PayBankAccount, opt => opt.MapFrom(src => src.Contract.PayBankAccount))
                .ForMember(x => x.PayTaxNum, opt => opt.MapFrom(src => src.Contract.PayTaxNum))
                .ForMember(x => x.ReceiptName, opt => opt.MapFrom(src => src.Contract.ReceiptName))
                .ForMember(x => x.ReceiptBankName, opt => opt.MapFrom(src => src.Contract.ReceiptBankName))
                .ForMember(x => x.ReceiptBankAccount, opt => opt.MapFrom(src => src.Contract.ReceiptBankAccount))
                .ForMember(x => x.ReceiptTaxNum, opt => opt.MapFrom(src => src.Contract.ReceiptTaxNum))
                .ForMember(x => x.AcceptanceAmt, opt => opt.MapFrom(src => src.Contract.AcceptanceAmt))
                .ForMember(x => x.SpotAmt, opt => opt.MapFrom(src => src.Contract.SpotAmt))
                .ForMember(x => x.AcceptancePrice, opt => opt.MapFrom(src => src.Contract.ContractSubs.Count > 0 ? src.Contract.ContractSubs[0].AcceptancePrice : (decimal?)0))
                .ForMember(x => x.SpotPrice, opt => opt.MapFrom(src => src.Contract.ContractSubs.Count > 0 ? src.Contract.ContractSubs[0].SpotPrice : (decimal?)0))
                 .ForMember(x => x.Attachmentss, m => m.Ignore());


            //付款申请单
            CreateMap<PaymentApplyDto, PaymentApply>()
                .ForMember(dst => dst.PaymentInvoices, opts => opts.MapFrom(new CollectionResolver<PaymentApplyDto, PaymentApply, PaymentInvoiceDto, PaymentInvoice>((src, dst) => src.Id == dst.Id, src => src.PaymentInvoices)))
                .ForMember(dst => dst.PaymentTrans, opts => opts.MapFrom(new CollectionResolver<PaymentApplyDto, PaymentApply, PaymentTransDto, PaymentTrans>((src, dst) => src.Id == dst.Id, src => src.PaymentTrans)))
                 .ForAllMembers(o => o.Condition((src, dest, value) => { return value != null && value.ToString() != (default(Guid)).ToString(); }));

            // Mirrors the Payment-to-DTO map for payment applications. Contract fields and the
            // first contract line's prices are flattened the same way, with 0 when there are no
            // lines.
            CreateMap<PaymentApply, PaymentApplyDto>()
                .ForMember(x => x.DemanderDeptName, opt => opt.MapFrom(src => src.Contract.DemanderDeptName))
                .ForMember(x => x.SuppDeptName, opt => opt.MapFrom(src => src.Contract.SuppDeptName))
                .ForMember(x => x.PayBankName, opt => opt.MapFrom(src => src.Contract.PayBankName))
                .ForMember(x => x.PayName, opt => opt.MapFrom(src => src.Contract.PayName))
                .ForMember(x => x.PayBankAccount, opt => opt.MapFrom(src => src.Contract.PayBankAccount))
                .ForMember(x => x.PayTaxNum, opt => opt.MapFrom(src => src.Contract.PayTaxNum))
                .ForMember(x => x.ReceiptName, opt => opt.MapFrom(src => src.Contract.ReceiptName))
                .ForMember(x => x.ReceiptBankName, opt => opt.MapFrom(src => src.Contract.ReceiptBankName))
                .ForMember(x => x.ReceiptBankAccount, opt => opt.MapFrom(src => src.Contract.ReceiptBankAccount))
                .ForMember(x => x.ReceiptTaxNum, opt => opt.MapFrom(src => src.Contract.ReceiptTaxNum))
                .ForMember(x => x.AcceptanceAmt, opt => opt.MapFrom(src => src.Contract.AcceptanceAmt))
                .ForMember(x => x.SpotAmt, opt => opt.MapFrom(src => src.Contract.SpotAmt))
                .ForMember(x => x.AcceptancePrice, opt => opt.MapFrom(src => src.Contract.ContractSubs.Count > 0 ? src.Contract.ContractSubs[0].AcceptancePrice : (decimal?)0))
                .ForMember(x => x.SpotPrice, opt => opt.MapFrom(src => src.Contract.ContractSubs.Count > 0 ? src.Contract.ContractSubs[0].SpotPrice : (decimal?)0))
                 .ForMember(x => x.Attachmentss, m => m.Ignore());

            //付款申请单-发票
            CreateMap<PaymentInvoice, PaymentInvoiceDto>()
                .ForMember(x => x.PaymentCode, m => m.MapFrom(src => src.Payment.PaymentCode))
                .ForMember(x => x.PaymentDate, m => m.MapFrom(src => src.Payment.PaymentDate))
                .ForMember(x => x.PaymentMode, m => m.MapFrom(src => src.Payment.PaymentMode))
                .ForMember(x => x.PaymentType, m => m.MapFrom(src => src.Payment.PaymentType))
                .ForMember(x => x.PaymentMoney, m => m.MapFrom(src => src.Payment.PaymentMoney))
                 .ForMember(x => x.InvoiceCode, m => m.MapFrom(src => src.Invoice.InvoiceCode))
                .ForMember(x => x.InvoiceNo, m => m.MapFrom(src => src.Invoice.InvoiceNo))
                .ForMember(x => x.InvoiceDate, m => m.MapFrom(src => src.Invoice.InvoiceDate))
                .ForMember(x=>x.InvoiceMoney,m=>m.MapFrom(src=>src.Invoice.InvoiceMoney));

            // All three navigations are ignored, so only the link's own Ids and scalars are
            // written. The Guid/null condition keeps an unset Id on an incoming DTO from
            // overwriting the entity's foreign keys. In the other direction, the payment and
            // invoice details for this link are read through the Payment and Invoice navigations,
            // so those must be loaded.
            CreateMap<PaymentInvoiceDto, PaymentInvoice>()
                .ForMember(x => x.PaymentApply, m => m.Ignore())
                .ForMember(x => x.Invoice, m => m.Ignore())
                .ForMember(x => x.Payment, m => m.Ignore())
                 .ForAllMembers(o => o.Condition((src, dest, value) => { return value != null && value.ToString() != (default(Guid)).ToString(); }));

            //付款申请单-交易
            CreateMap<PaymentTrans, PaymentTransDto>()
                .ForMember(x => x.RecSuttle, m => m.MapFrom(src => src.TransData.SendSuttle))
                .ForMember(x => x.RecTime, m => m.MapFrom(src => src.TransData.SendTime))
                .ForMember(x => x.VVCode, m => m.MapFrom(src => src.TransData.VVCode));

            // PaymentApply and TransData are not touched when mapping back. In the forward map,
            // RecSuttle and RecTime are filled from TransData's send-side values, SendSuttle and
            // SendTime.
            CreateMap<PaymentTransDto, PaymentTrans>()
                .ForMember(x => x.PaymentApply, m => m.Ignore())
                .ForMember(x => x.TransData, m => m.Ignore())
                 .ForAllMembers(o => o.Condition((src, dest, value) => { return value != null && value.ToString() != (default(Guid)).ToString(); }));

            //结算
            CreateMap<SettleDto, Settle>()
                .ForMember(x => x.Contract, m => m.Ignore())
                .ForMember(dst => dst.SettleSubs, opts => opts.MapFrom(new CollectionResolver<SettleDto, Settle, SettleSubDto, SettleSub>((src, dst) => src.Id == dst.Id, src => src.SettleSubs)))
                  .ForAllMembers(o => o.Condition((src, dest, value) => { return value != null && value.ToString() != (default(Guid)).ToString(); }));

            // TaxRate is the first contract line's TaxRate divided by 100, and 0 when ContractSubs
            // is empty. PayTaxNum and ReceiptTaxNum are not flattened here, unlike in the invoice
            // and payment maps, so they come only from same-named members on Settle, if any.
            CreateMap<Settle, SettleDto>()
                .ForMember(x => x.DemanderTelphone, opt => opt.MapFrom(src => src.Contract.DemanderTelphone))
                .ForMember(x => x.SuppTelphone, opt => opt.MapFrom(src => src.Contract.SuppTelphone))
                .ForMember(x => x.PayBankName, opt => opt.MapFrom(src => src.Contract.PayBankName))
                .ForMember(x => x.PayName, opt => opt.MapFrom(src => src.Contract.PayName))
                .ForMember(x => x.PayBankAccount, opt => opt.MapFrom(src => src.Contract.PayBankAccount))
                .ForMember(x => x.ReceiptName, opt => opt.MapFrom(src => src.Contract.ReceiptName))
                .ForMember(x => x.ReceiptBankName, opt => opt.MapFrom(src => src.Contract.ReceiptBankName))
                .ForMember(x => x.ReceiptBankAccount, opt => opt.MapFrom(src => src.Contract.ReceiptBankAccount))
               .ForMember(x => x.AcceptanceAmt, opt => opt.MapFrom(src => src.Contract.AcceptanceAmt))
               .ForMember(x => x.SpotAmt, opt => opt.MapFrom(src => src.Contract.SpotAmt))
                .ForMember(x => x.TaxRate, opt => opt.MapFrom(src => src.Contract.ContractSubs.Count > 0 ? src.Contract.ContractSubs[0].TaxRate / 100 : 0))
                 .ForMember(x => x.Attachmentss, m => m.Ignore());


            // Settle is ignored, so the line keeps its parent reference. Assays are routed through
            // CollectionResolver, matched by Id.
            CreateMap<SettleSubDto, SettleSub>()
              .ForMember(x => x.Settle, m => m.Ignore())
              .ForMember(dst => dst.SettleSubAssays, opts => opts.MapFrom(new CollectionResolver<SettleSubDto, SettleSub, SettleSubAssayDto, SettleSubAssay>((src, dst) => src.Id == dst.Id, src => src.SettleSubAssays)))
              .ForAllMembers(o => o.Condition((src, dest, value) => { return value != null && value.ToString() != (default(Guid)).ToString(); }));

            // Plain convention maps with no member condition, so null source values are copied
            // onto the target as they are.
            CreateMap<ACAuditInfoDto,ACAuditInfo>();
            CreateMap<ACAuditInfo, ACAuditInfoDto>();

            // The reverse of the SettleSubDto map. Convention copies every same-named member,
            // including SettleSubAssays through the assay map below.
            CreateMap<SettleSub, SettleSubDto>();
            CreateMap<SettleSubAssay, SettleSubAssayDto>() ;
            // Unlike the other DTO-to-entity maps, this one has no null/Guid condition. Every
            // matching member of the assay entity is overwritten, including with null or a default
            // Id.
            CreateMap< SettleSubAssayDto, SettleSubAssay>();

        }
    }
}
