/*
 * Answers two questions about a contract: whether the other party has confirmed a named module,
 * and which user acts for one side of it. The Guid overload of IsValidConfirmed loads the contract
 * without tracking and hands it to the entity overload, which picks the other party's confirmation
 * list. GetContractUserId first looks for a ConDataAuthority row for the contract and
 * organization. If there is none, it falls back to UserService, which is a settable property
 * rather than a constructor argument, so it must be set before that path runs.
 */
using Abp.Dependency;
using Abp.Domain.Repositories;
using System;
using DALREREL.TORNEVEL.Contract.Domain.Entities;
using DALREREL.TORNEVEL.Core.Application;
using UserService = DALREREL.TORNEVEL.Core.Application.UserService;
using System.Linq;
using Abp.Application.Services.Dto;
using Castle.Core.Internal;
using Microsoft.EntityFrameworkCore;

namespace DALREREL.TORNEVEL.Contract.Domain.Service
{
    /// <summary>
    /// ITransientDependency makes ABP's container create a fresh instance on each resolve, so no
    /// state is shared between callers.
    /// </summary>
    public class ConConfirmedValidation : ITransientDependency
    {
        private readonly IRepository<ContractMain, Guid> _ContractRepository;
        private readonly IRepository<ConDataAuthority, Guid> _ConAuthorityREpository;
        /// <summary>
        /// 机构服务
        /// </summary>
        public UserService UserService { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="ContractRepository"></param>
        public ConConfirmedValidation(IRepository<ContractMain, Guid> ContractRepository, IRepository<ConDataAuthority, Guid> ConAuthorityREpository)
        {
            _ContractRepository = ContractRepository;
            _ConAuthorityREpository = ConAuthorityREpository;
        }

        /// <summary>
        /// 判断该合同指定模块是否审核
        /// </summary>
        /// <param name="contractId"></param>
        /// <param name="modelName"></param>
        /// <returns></returns>
        public bool IsValidConfirmed(Guid contractId,Guid currentOrgId, string modelName)
        {
            // AsNoTracking returns a read-only copy: edits made to it are not saved by the unit of
            // work. If no contract has this id, the result is null, and the entity overload then
            // returns false.
            var contract = _ContractRepository.GetAll().AsNoTracking().Where(x => x.Id == contractId).FirstOrDefault();
            return IsValidConfirmed(contract, currentOrgId, modelName);
        }

        /// <summary>
        /// 判断该合同指定模块是否审核
        /// </summary>
        /// <param name="contract"></param>
        /// <param name="modelName"></param>
        /// <returns></returns>
        public bool IsValidConfirmed(ContractMain contract, Guid currentOrgId, string modelName)
        {
            // A supplier's check reads DemanderConfirmed, because it is the counterparty's
            // confirmation that counts. For example, take SuppDeptId A, DemanderDeptId B, and a
            // DemanderConfirmed that contains "Assay". Then (contract, A, "Assay") gives true. If
            // one organization is both parties, this branch wins.
            if (contract != null && contract.SuppDeptId==currentOrgId)
            {
                return contract.DemanderConfirmed != null && contract.DemanderConfirmed.Contains(modelName);
            }
            // A demander's check mirrors the supplier's: it reads SuppDeptConfirmed.
            if (contract != null && contract.DemanderDeptId==currentOrgId)
            {
                return contract.SuppDeptConfirmed != null && contract.SuppDeptConfirmed.Contains(modelName);
            }
            // Reached for a null contract, or for an organization that is neither the supplier nor
            // the demander.
            return false;
        }

        /// <summary>
        /// 获取合同所属机构的当前操作员
        /// </summary>
        /// <param name="contractId"></param>
        /// <returns></returns>
        public long GetContractUserId(Guid contractId, int businessType)
        {
            var contract = _ContractRepository.GetAll().AsNoTracking().Where(x => x.Id == contractId).FirstOrDefault();
            if (contract != null)
            {
                // businessType 1 selects the supplier's organization. Any other value, including 0
                // or 2, selects the demander's.
                Guid? orgId = businessType == 1 ? contract.SuppDeptId : contract.DemanderDeptId;
                if (orgId != null)
                {
                    // Takes the first authority row whose contract and organization both match.
                    // The row's permission flags are ignored here.
                    var contractAuth=_ConAuthorityREpository.GetAll().AsNoTracking().Where(x => x.ConId == contractId && x.OrgId == orgId).FirstOrDefault();
                    if (contractAuth!=null)
                    {
                        return contractAuth.UserId;
                    }
                    else
                    {
                        // Used only when the contract has no authority row for this organization.
                        // It returns the Id of the organization's main user.
                        return UserService.GetOrgMainUser(orgId.Value).Id;
                    }

                }
                else
                {
                    // Zero means no user could be determined. Callers get the same value when the
                    // contract itself is missing.
                    return 0;
                }
            }
            else
                return 0;
        }
    }
}
