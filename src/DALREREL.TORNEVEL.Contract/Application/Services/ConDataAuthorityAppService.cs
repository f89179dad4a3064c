/*
 * Manages contract data-authority records, which grant users access to contracts, on top of the
 * generic CRUD service. Save inserts one record per distinct contract, sends its user a
 * notification built by GetNotifyData, then commits the unit of work. Remove deletes the current
 * organisation's non-default records for the given contracts. GetConDataAuthByUserId lists a
 * user's contract ids. The notification and user services are public settable properties, and Save
 * and Remove read them.
 */
using Abp.Application.Services;
using Abp.Authorization;
using Abp.Domain.Repositories;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DALREREL.TORNEVEL.Contract.Application.Dtos;
using DALREREL.TORNEVEL.Contract.Domain.Entities;
using DALREREL.TORNEVEL.Core.Dto;
using DALREREL.TORNEVEL.Notifications;
using Abp.Auditing;
using DALREREL.TORNEVEL.Core.Application;


namespace DALREREL.TORNEVEL.Contract.Application.Services
{
    [AbpAuthorize]
    public class ConDataAuthorityAppService : AsyncCrudAppService<ConDataAuthority, ConDataAuthorityDto, Guid, RequestQueryBaseDto>, IConDataAuthorityAppService
    {
        private IRepository<ContractMain, Guid> _contractMainRespository;
        public ConDataAuthorityAppService(IRepository<ConDataAuthority, Guid> respository, IRepository<ContractMain, Guid> contractMainRespository) : base(respository)
        {
            _contractMainRespository = contractMainRespository;
        }

        public NotificationService _notificationService { get; set; }

        public UserService _userService { get; set; }

        [DisableAuditing]
        public IList<Guid> GetConDataAuthByUserId(long userId)
        {
            // The result has one entry per record, so a contract assigned to the user twice
            // appears twice.
            var datas = Repository.GetAll().Where(x => x.UserId == userId).ToList();
            return datas.Select(x => x.ConId).ToList();
        }

        /// <summary>
        /// 保存cap合同权限
        /// </summary>
        /// <param name="input">ConDataAuthority</param>
        /// <param name="type">类型 1 为购销合同 2为经营合同</param>
        /// <returns></returns>
        public async Task<bool> Save(IList<ConDataAuthority> input,int type)
        {
            try
            {
               // Only the first record for each ConId is kept. For example, two records for
               // contract A with users 5 and 7 leave only user 5 inserted and notified.
               input = input.DistinctBy(x => x.ConId).ToList();
                foreach (var item in input)
                {
                    await Repository.InsertAsync(item);
                    // A type of 1 gives "0101". Any other value, not only 2, gives "0201".
                    string msgCode = type == 1 ? "0101" : "0201";
                    var data = GetNotifyData(msgCode, item.ConId);
                    await _notificationService.SendMessageAsync(data, item.UserId);
                }
                // All inserts are committed together after the loop, so notifications have already
                // been sent by this point.
                await CurrentUnitOfWork.SaveChangesAsync();
                
                return true;
            }
            catch (Exception e)
            {
                // Any exception, from an insert, a notification or the commit, is reported only as
                // false.
                return false;
            }
        }       


        /// <summary>
        /// 移除分配记录
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [HttpPost]
        public async Task<bool> Remove(IList<ConDataAuthority> input)
        {
            try
            {
                // Only ConId is read from the input, so every non-default record for those
                // contracts in the current user's organisation is removed, whatever its user.
                var currentData = Repository.GetAll().Where(x => !x.IsDefault && x.OrgId==_userService.OrgId && input.Select(i => i.ConId).Contains(x.ConId)).ToList();
                foreach (var item in currentData)
                {
                    await Repository.DeleteAsync(item);
                }
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        private NotifyData GetNotifyData(string msgCode, Guid conId)
        {
            // UserId.Value needs a logged-in session.
            NotifyData notifyData = new NotifyData() { MsgCode = msgCode, SendUserId = AbpSession.UserId.Value, UserName = _userService.UserName,Target="" };
            // Codes other than these two leave Title unset and add no flag.
            switch (msgCode)
            {
                case "0101": // 采购合同
                    notifyData.Title = "采购合同分配";
                    notifyData.Properties.Add("flag", 2);
                    break;
                case "0201":// 销售合同
                    notifyData.Title = "销售合同分配";
                    notifyData.Properties.Add("flag", 1);
                    break;
            }

            var contract = _contractMainRespository.GetAll().Where(x => x.Id == conId).FirstOrDefault();
            // If the contract is not found, the notification is still returned, without id or
            // conState.
            if (contract != null)
            {
                notifyData.Properties.Add("id", conId);
                notifyData.Properties.Add("conState", contract.ConState);
            }
            notifyData.Content = "合同分配已更新,请及时查看！";
            return notifyData;
        }
    }
}
