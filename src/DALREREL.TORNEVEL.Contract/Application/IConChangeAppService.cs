/*
 * Declares the contract change service: CRUD, plus building the display model, moving changes
 * between states, and checking whether a change number is already used.
 */
using Abp.Application.Services;
using Abp.Application.Services.Dto;
using DALREREL.TORNEVEL.Contract.Application.Dtos;
using System;
using System.Threading.Tasks;

namespace DALREREL.TORNEVEL.Contract.Application
{
    public interface IConChangeAppService : IAsyncCrudAppService<ConChangeDto, Guid, ContractInputDto>
    {
        Task<object> GetModel(EntityDto<Guid> input, string changeId);

        Task<object> ChangeConState(EntityDto<Guid> input,string optType);

        bool GetConNoIsExit(string conNo);
    }
}
