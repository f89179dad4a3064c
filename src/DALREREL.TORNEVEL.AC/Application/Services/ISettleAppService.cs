/*
 * Declares the settlement application service: ABP CRUD over SettleDto keyed by Guid, plus
 * building new settlements, fetching by id or contract, auditing, and contract and list lookups.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Abp.Application.Services;
using Abp.Application.Services.Dto;
using DALREREL.TORNEVEL.AC.Application.Dtos;
using DALREREL.TORNEVEL.AC.Domain.Entities;

namespace DALREREL.TORNEVEL.AC.Application.Services
{
    /// <summary>
    /// 结算
    /// </summary>
    public interface ISettleAppService : ICrudAppService<SettleDto, Guid, ACQueryDto>
    {
        /// <summary>
        /// calculationMode defaults to 1, the standard-quantity conversion mode in the Settle
        /// entity's list of modes.
        /// </summary>
        SettleDto GetCreateInfo(EntityDto<Guid> input, int calculationMode = 1);

        Task<SettleDto> GetEntity(EntityDto<Guid> input, string isSee);

        SettleDto GetEntityByConId(EntityDto<Guid> input);

        /// <summary>
        /// Returns the Settle domain entity itself rather than a DTO.
        /// </summary>
        Settle GetSettle(Guid contractId);

        bool AuditSettle(SettleDto input);

        object GetConInfo(Guid contractId);

        object GetSettleList(Guid? contractId, int flag);
    }
}
