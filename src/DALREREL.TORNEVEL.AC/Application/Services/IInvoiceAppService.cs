/*
 * Declares the invoice application service: standard ABP CRUD over InvoiceDto keyed by Guid with
 * ACQueryDto filtering, plus fetching one invoice, auditing it, keyword and contract listing, and
 * audit opinion lookup.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Abp.Application.Services;
using Abp.Application.Services.Dto;
using DALREREL.TORNEVEL.AC.Application.Dtos;

namespace DALREREL.TORNEVEL.AC.Application.Services
{
    /// <summary>
    /// 发票
    /// </summary>
    public interface IInvoiceAppService : ICrudAppService<InvoiceDto, Guid, ACQueryDto>
    {
        Task<InvoiceDto> GetEntity(EntityDto<Guid> input, string isSee);

        Task AuditInvoice(InvoiceDto input);

        ListResultDto<InvoiceDto> GetInvoiceList(string keyWord, Guid? contractId);

        ListResultDto<ACAuditInfoDto> GetOpinionAll(Guid? tableId, string tableName);
    }
}
