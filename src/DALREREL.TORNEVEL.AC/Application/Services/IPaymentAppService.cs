/*
 * Declares the payment application service: ABP CRUD over PaymentDto keyed by Guid with ACQueryDto
 * filtering, plus fetching and auditing one payment, per-contract lists, and today's payments and
 * totals returned as string-keyed dictionaries.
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
    /// 收付款
    /// </summary>
    public interface IPaymentAppService : ICrudAppService<PaymentDto, Guid, ACQueryDto>
    {
        Task<PaymentDto> GetEntity(EntityDto<Guid> input, string isSee);

        Task AuditPayment(PaymentDto input);

        ListResultDto<PaymentDto> GetPaymentList(string keyWord, Guid? contractId);

        object GetPaymentViewList(Guid? contractId, int flag);

        Dictionary<string, object> GetTodayPaymentList(int flag);

        Dictionary<string, object> GetTodayMoney();
    }
}
