/*
 * Declares the contract service contract, which extends the ABP async CRUD service over
 * ContractMainDto keyed by Guid with ContractInputDto as input and adds operations for product
 * counts, attachments, state changes, contract-number checks and keyword listing.
 */
using Abp.Application.Services;
using DALREREL.TORNEVEL.Contract.Application.Dtos;
using DALREREL.TORNEVEL.Pub.Domain.Entities;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Abp.Application.Services.Dto;

namespace DALREREL.TORNEVEL.Contract.Application
{
    /// <summary>
    /// 合同应用程序接口
    /// </summary>
    public interface IContractAppService : IAsyncCrudAppService<ContractMainDto, Guid, ContractInputDto>
    {

        /// <summary>
        /// The count methods identify the contract and product by string ids, not the Guid key used
        /// by the CRUD methods.
        /// </summary>
        Task<bool> ChangeRecipientCount(string conId, string productId, decimal count);
        Task<bool> ChangeSendCount(string conId, string productId, decimal count);

        /// <summary>
        /// Synchronous, and returns Attachments domain entities rather than DTOs.
        /// </summary>
        IList<Attachments> GetAttList(string conId);

        /// <summary>
        /// 获取模型
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        Task<object> GetModel(EntityDto<Guid> input);
        /// <summary>
        /// 合同状态变更
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        Task<object> ChangeConState(EntityDto<Guid> input, string optType);

        /// <summary>
        /// 判断合同编号是否存在过
        /// </summary>
        /// <param name="conNo"></param>
        /// <returns></returns>
        bool GetConNoIsExit(string conNo);

        /// <summary>
        /// Synchronous, with an untyped object result filtered by a keyword string.
        /// </summary>
        object GetConListDto(string keyWord);
    }
}
