/*
 * Answers, for a message code and record id, whether a pending notice still needs handling. Only
 * code "0401" is checked: the AssaySub with that id is loaded and the method returns false when
 * its State is 0, 1, 2 or 4 and EntrustOrgId2 equals the current user's OrgId; any other code
 * returns true.
 */
using Abp.Domain.Repositories;
using System;
using DALREREL.TORNEVEL.Core.Application;
using DALREREL.TORNEVEL.Notifications;
using DALREREL.TORNEVEL.SI.Domain.Entities;

namespace DALREREL.TORNEVEL.SI.Domain.Service
{
    /// <summary>
    /// 待办提示应用层
    /// </summary>
    public class SINotifiyValidation : INotifiyValidation
    {
        private readonly IRepository<AssayMain, Guid> _assayMainRepository;
        private readonly IRepository<AssaySub, Guid> _assaySubRepository;

        /// <summary>
        /// 用户上下文
        /// </summary>
        public UserService UserService { get; set; }

        public SINotifiyValidation(IRepository<AssayMain, Guid> assayMainRepository,
            IRepository<AssaySub, Guid> assaySubRepository)
        {
            _assayMainRepository = assayMainRepository;
            _assaySubRepository = assaySubRepository;
        }

        public bool ValidationData(Guid id, string msgCode, string param = null)
        {
            bool needDealType = true;
            switch (msgCode)
            {
                case "0401":
                    AssaySub assaySub = _assaySubRepository.Get(id);
                    // Example: State 4 with EntrustOrgId2 matching OrgId gives false; State 8 with
                    // the same org gives true.
                    if ((assaySub.State == 0 || assaySub.State == 1 || assaySub.State == 2 || assaySub.State == 4) && assaySub.EntrustOrgId2 == UserService.OrgId)
                    {
                        needDealType = false;
                    }
                    break;
            }
            return needDealType;
        }
    }
}
