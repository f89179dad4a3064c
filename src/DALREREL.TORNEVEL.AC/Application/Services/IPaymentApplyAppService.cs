/*
 * Declares the collection request service: ABP CRUD over PaymentApplyDto keyed by Guid with
 * ACQueryDto filtering, plus fetching one request and auditing it.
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
    /// 收款申请
    /// </summary>
    public interface IPaymentApplyAppService : ICrudAppService<PaymentApplyDto, Guid, ACQueryDto>
    {
        Task<PaymentApplyDto> GetEntity(EntityDto<Guid> input, string isSee);

        Task AuditPaymentApply(PaymentApplyDto input);
    }
}
