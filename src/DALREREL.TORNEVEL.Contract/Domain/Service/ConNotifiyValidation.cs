/*
 * Decides, from a message code and a record id, whether a notification about a contract or
 * contract change should still go out. Codes "0101" and "0201" look up a ContractMain, "0102" and
 * "0202" look up a ConChange, and "0000" always passes without touching the database. The answer
 * is true only when the record exists and its ConState is not zero.
 */
using Abp.Dependency;
using System;
using DALREREL.TORNEVEL.Notifications;
using DALREREL.TORNEVEL.Contract.Domain.Entities;
using Abp.Domain.Repositories;
using DALREREL.TORNEVEL.Core.Application;
using UserService = DALREREL.TORNEVEL.Core.Application.UserService;

namespace DALREREL.TORNEVEL.Contract.Domain.Service
{
    public class ConNotifiyValidation : INotifiyValidation 
    {
        private readonly IRepository<ContractMain, Guid> _contractMainRepository;
        private readonly IRepository<ConChange, Guid> _conChangeRepository;

        /// <summary>
        /// 机构服务
        /// </summary>
        public UserService UserService { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="contractMainRepository"></param>
        /// <param name="conChangeRepository"></param>
        public ConNotifiyValidation(IRepository<ContractMain, Guid> contractMainRepository, IRepository<ConChange, Guid> conChangeRepository)
        {
            _contractMainRepository = contractMainRepository;
            _conChangeRepository = conChangeRepository;
        }

        public bool ValidationData(Guid  id, string msgCode, string param = null)
        {
           
            // Stays 0 for any code the switch does not list, so such codes return false without a
            // lookup. For example, "0301" gives false.
            int state = 0;

            switch(msgCode)
            {
                case "0101":
                case "0201":
                    // ABP's FirstOrDefault returns null for a missing id, which is treated as "do
                    // not send".
                    var entity = _contractMainRepository.FirstOrDefault(id);
                    if (entity == null) return false;
                    state = entity.ConState;
                    break;
                case "0102":
                case "0202":
                    var changeentity = _conChangeRepository.FirstOrDefault(id);
                    if (changeentity == null) return false;
                    state = changeentity.ConState;
                    break;
                case "0000":
                    //所有合同：用于站内信定时提醒
                    return true;

            }
            
            // For example, msgCode "0102" with a ConChange whose ConState is 2 gives true, while
            // ConState 0 gives false.
            return state != 0;
        }
    }
}
