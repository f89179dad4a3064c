/*
 * Manages contract change records for a sub contract: it creates, updates and deletes them, builds
 * a display model that merges the sub contract, its main contract, its product and one change, and
 * moves a change between states 0, 1 and 2. CreateAsync sets the sub contract's ConChangesState
 * flag and DeleteAsync clears it. Creating a change already in state 2, or committing one, sends a
 * notification built by GetNotifyData; its code depends on whether the session organisation is the
 * supplier. ChangeConState records which party must confirm a committed change, and only that
 * party's organisation can confirm it.
 */
using Abp.Application.Services;
using Abp.Application.Services.Dto;
using Abp.Authorization;
using Abp.EntityFrameworkCore.Repositories;
using DALREREL.TORNEVEL.Contract.Domain.Entities;
using DALREREL.TORNEVEL.Core.Application;
using DALREREL.TORNEVEL.Core.Dto;
using DALREREL.TORNEVEL.Core.Extension;
using DALREREL.TORNEVEL.Notifications;
using DALREREL.TORNEVEL.Pub.Domain.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Abp.Domain.Repositories;
using Abp.Auditing;
using Microsoft.EntityFrameworkCore;

namespace DALREREL.TORNEVEL.Contract.Application.Dtos
{
    /// <summary>
    /// Every method of the service requires a logged-in user.
    /// </summary>
    [AbpAuthorize]
    public class ConChangeAppService:AsyncCrudAppService<ConChange,ConChangeDto,Guid, ContractInputDto>, IConChangeAppService
    {
        /// <summary>
        /// Repositories for sub contracts, main contracts and products come from the constructor;
        /// changes themselves go through the base class Repository.
        /// </summary>
        IRepository<ContractMain, Guid> _contractMainRespository;
        IRepository<ContractSub, Guid> _contractSubRespository;
        IRepository<PubProduct, Guid> _pubProductRespository;
        /// <summary>
        /// Set by property injection rather than the constructor. CreateAsync and ChangeConState
        /// read OrgId and UserId through .Value, so the session must carry both.
        /// </summary>
        public AbpSessionExtension AbpSession { get; set; }
        public NotificationService _notificationService { get; set; }
        /// <summary>
        /// Supplies the current user's organisation, id and name, plus the recipient list passed to
        /// the notification service.
        /// </summary>
        public UserService _userService { get; set; }
        public ConChangeAppService(IRepository<ConChange, Guid> respository,
            IRepository<PubProduct, Guid> pubProductRespository,
            IRepository<ContractMain, Guid> contractMainRespository,
            IRepository<ContractSub, Guid> contractSubRespository)
            : base(respository)
        {
            _pubProductRespository = pubProductRespository;
            _contractMainRespository = contractMainRespository;
            _contractSubRespository = contractSubRespository;
        }

        public async override Task<ConChangeDto> CreateAsync(ConChangeDto input)
        {
            // The insert and the flag change below are both written by the SaveChanges call at the
            // end of this method.
            var entity = MapToEntity(input);
            await Repository.InsertAsync(entity);
            // Loads the sub contract named by ConSubId together with its main contract, which
            // supplies the supplier id and contract name. Setting ConChangesState to 1 marks the
            // sub contract as having a change.
            ContractSub conMain = _contractSubRespository.GetAllIncluding(x => x.ContractMainInfo)
                .Where(x => x.Id == input.ConSubId).FirstOrDefault();
            conMain.ConChangesState = (short)1;
            // Only a change created directly in state 2 sends a notification here; a change
            // created in state 0 sends one later, when ChangeConState commits it.
            if (entity.ConState == 2)//立即生效
            {
                // If the session organisation equals the main contract's SuppDeptId, the code is
                // "0202" and GetNotifyData uses the sales list path; otherwise it is "0102" and
                // the purchase list path is used.
                string msgCode= AbpSession.OrgId.Value == conMain.ContractMainInfo.SuppDeptId ? "0202" : "0102";
                var notifyData = GetNotifyData(entity.Id, conMain.ContractMainInfo.ConName,entity.ConSubId, msgCode,"Commit");
                await _notificationService.SendMessageAsync(notifyData, _userService.GetSendUsersId());
            }
            CurrentUnitOfWork.SaveChanges();
            return input;
        }
        
        public async override Task<ConChangeDto> UpdateAsync(ConChangeDto input)
        {
            
            // Maps the DTO to a new, untracked entity and attaches it as Modified, so every mapped
            // column is written without first reading the row.
            var pla = base.ObjectMapper.Map<ConChange>(input);
            Repository.GetDbContext().Attach(pla);
            Repository.GetDbContext().Entry(pla).State = EntityState.Modified;
            await CurrentUnitOfWork.SaveChangesAsync();
            return input;
        }
        public async override Task DeleteAsync(EntityDto<Guid> input)
        {
            // Loads the change with its sub contract so the flag can be cleared. The tracked sub
            // contract is saved in the same unit of work as the base delete.
            ConChange conChange = Repository.GetAllIncluding(x=>x.ContractSubInfo, x=>x.ContractSubInfo.ContractMainInfo).Where(x => x.Id == input.Id).FirstOrDefault();
            conChange.ContractSubInfo.ConChangesState = default(short?);
            await base.DeleteAsync(input);
        }
        /// <summary>
        /// 获取变更合同信息
        /// </summary>
        /// <param name="input"></param>
        /// <param name="changeId"></param>
        /// <returns></returns>
        [DisableAuditing]
        public async Task<object> GetModel(EntityDto<Guid> input,string changeId)
        {
            // A read-only query with no tracking. It looks up the sub contract by input.Id, not by
            // a change id.
            var query= _contractSubRespository.GetAllIncluding(x => x.ContractMainInfo, x => x.ProductInfo, x => x.ConChanges)
                .Where(x => x.Id == input.Id).AsNoTracking();
          
            var entity =await query.FirstOrDefaultAsync();
            ConChange changeModel = null;
            // If changeId is given, the change with that id is used for editing; if none matches,
            // the model is built as for a new change. Without changeId, the first loaded change is
            // used, and no ordering is applied.
            if (!string.IsNullOrWhiteSpace(changeId))
            {
                //编辑
                changeModel= entity.ConChanges.Where(x => x.Id.ToString() == changeId).FirstOrDefault();
            }
            else if(entity.ConChanges.Count>0)
            {
                //列表工具栏的变更列表
                changeModel = entity.ConChanges[0];
            }
            // The totals start at the original prices and the mode strings start at "1". They are
            // overwritten only when a change is selected.
            decimal? acceptancePrice = entity.AcceptancePrice;
            decimal? spotPrice = entity.SpotPrice;
            string acceptanceChangeMode = "1";
            string spotChangeMode = "1";
            if (changeModel != null)
            {
                // A mode of true adds the change price and false subtracts it. For example, an
                // original price of 100 and a change price of 15 give 115 when the mode is true
                // and 85 when it is false. A null original price gives a null total.
                acceptancePrice = changeModel.AcceptanceChangeMode == true ? entity.AcceptancePrice + changeModel.AcceptanceChangePrice : entity.AcceptancePrice - changeModel.AcceptanceChangePrice;
                spotPrice = changeModel.SpotChangeMode == true ? entity.SpotPrice + changeModel.SpotChangePrice : entity.SpotPrice - changeModel.SpotChangePrice;
                acceptanceChangeMode = changeModel.AcceptanceChangeMode ? "1" : "0";
                spotChangeMode = changeModel.SpotChangeMode ? "1" : "0";
            }

            // When no change is selected, ConNo1 proposes the next change number: main ConNo
            // "HT01" with two existing changes gives "HT01-3". In that case ConState is -1 and the
            // change prices are 0.
            var model= new
            {
                Id= changeId,//本次变更Id ,
                ConId= entity.ConId,//合同主表Id ,
                Count= entity.Count,//数量 ,
                ConNo = entity.ContractMainInfo.ConNo,//合同编号 ,
                ConName = entity.ContractMainInfo.ConName,//合同名称 ,
                SigningDate = entity.ContractMainInfo.SigningDate.HasValue? entity.ContractMainInfo.SigningDate.Value.ToString("yyyy-MM-dd") : null,//签订日期 ,
                SpotAmt = entity.ContractMainInfo.SpotAmt,//原现货合同总金额 ,
                SpotAmtUpper = entity.ContractMainInfo.SpotAmtUpper,//原现货合同总金额大写 ,
                AcceptanceAmt = entity.ContractMainInfo.AcceptanceAmt,//原验收合同总金额 ,
                AcceptanceAmtUpper = entity.ContractMainInfo.AcceptanceAmtUpper,//原验收合同总金额大写 ,
                SuppDeptId = entity.ContractMainInfo.SuppDeptId,//供应商ID ,
                SuppDeptName = entity.ContractMainInfo.SuppDeptName,//供应商 ,
                SuppCustomerId = entity.ContractMainInfo.SuppCustomerId,//供应商经办人ID ,
                SuppHeadName = entity.ContractMainInfo.SuppHeadName,//供应商法人 ,
                SuppTelphone = entity.ContractMainInfo.SuppTelphone,//供应商电话 ,
                DemanderDeptId = entity.ContractMainInfo.DemanderDeptId,//采购方ID ,
                DemanderCustomerId = entity.ContractMainInfo.DemanderCustomerId,//采购方经办人ID ,
                DemanderDeptName = entity.ContractMainInfo.DemanderDeptName,//采购方企业名称 ,
                DemanderHeadName = entity.ContractMainInfo.DemanderHeadName,//采购方法人 ,
                DemanderTelphone = entity.ContractMainInfo.DemanderTelphone,//采购方联系电话 ,
                ProductId = entity.ProductId,//产品ID ,
                ProductName = entity.ProductInfo.ProductName,//装备名称 ,
                ProductCode = entity.ProductInfo.ProductCode,//产品型号 ,
                ProductModel = entity.ProductInfo.ProductModel,//产品规格 ,
                SpotPrice = entity.SpotPrice,//原现货单价 ,
                AcceptancePrice = entity.AcceptancePrice,//原验收单价 ,
                ConNo1= changeModel != null ? changeModel.ConNo : string.Format("{0}-{1}",entity.ContractMainInfo.ConNo, entity.ConChanges.Count+1),//合同变更编号 ,
                EffectiveDate= changeModel != null ? changeModel.EffectiveDate.ToString("yyyy-MM-dd") : null,//生效日期 ,
                ExpiryDate= changeModel != null ? changeModel.ExpiryDate.ToString("yyyy-MM-dd") : null,//失效日期 ,
                SigningDate1 = changeModel != null ? changeModel.SigningDate.ToString("yyyy-MM-dd") : null,//签订日期 ,
                SigningStation = changeModel != null ? changeModel.SigningStation : null,//签订地点 ,
                AcceptanceChangeMode = acceptanceChangeMode,//验收单价变更方式(0:减;1:增) ,
                AcceptanceChangePrice = changeModel != null ? changeModel.AcceptanceChangePrice : 0,//验收合同变更单价 ,
                SpotChangeMode = spotChangeMode,//现货单价变更方式(0:减;1:增) ,
                SpotChangePrice = changeModel != null ? changeModel.SpotChangePrice : 0,//现货合同变更单价 ,
                ConState =changeModel != null ? changeModel.ConState : -1,//变更合同状态(0:未提交;1:已提交;2:已生效) ,
                ConfirmedDeptId =changeModel != null ? changeModel.ConfirmedDeptId : default(Guid?),//已确认合同的公司Id ,
                CreatorUserId = changeModel != null ? changeModel.CreatorUserId : default(long?),
                acceptancePriceTotal = acceptancePrice,//验收单价合计 ,
                spotPriceTotal = spotPrice,//供应单价合计 ,
                IsOwnChange = changeModel != null ? changeModel.CreatorUserId == _userService.UserId : false

            };

            return model;
            
        }
        /// <summary>
        /// Chooses the other party as confirmer. If the user's organisation is the supplier, the
        /// demander must confirm; if it is the demander, the supplier must. If it is neither, the
        /// value created on the first line is returned unchanged.
        /// </summary>
        private Guid? GetConfirmedDeptId(Guid? demanderDeptId,Guid? suppDeptId)
        {
            Guid? confirmedDeptId =new Guid?(new Guid());
            if (suppDeptId == _userService.OrgId)
            {
                confirmedDeptId = demanderDeptId;//采购方
            }
            else if (demanderDeptId == _userService.OrgId)
            {
                confirmedDeptId = suppDeptId;//供应方
            }
            return confirmedDeptId;
        }
        /// <summary>
        /// The properties always hold id, conSubId and state 2. Only the codes "0102" and "0202"
        /// add a type, a list path and a title, and the content inserts the contract name.
        /// </summary>
        private NotifyData GetNotifyData(Guid id,string conName, Guid conSubId,string msgCode,string optType)
        {
            var notifyData = new NotifyData()
            {
                MsgCode = msgCode,
                SendUserId = AbpSession.UserId.Value,
                UserName = _userService.UserName
            };
            var model = notifyData;

            Dictionary<string, object> dic = new Dictionary<string, object>();
            dic.Add("id", id);
            dic.Add("conSubId", conSubId);
            dic.Add("state", 2);
            switch (msgCode)
            {
                case "0102":
                    dic.Add("type", 1);
                    dic.Add("listUrl", "/contract/prochangecon");
                    model.Title = "采购合同变更消息提醒";
                    break;
                case "0202":
                    dic.Add("type", 2);
                    dic.Add("listUrl", "/contract/saleschangecon");
                    model.Title = "销售合同变更消息提醒";
                    break;
            }
            model.Properties = dic;
            model.Content = string.Format("【{0}】合同变更已提交,请及时查看！", conName);
            return model;
        }

        /// <summary>
        /// 变更合同状态操作（提交，撤销， 确认）
        /// </summary>
        /// <param name="optType">commit:提交，revoke:撤销，confirm:确认</param>
        /// <returns></returns>
        public async Task<object> ChangeConState(EntityDto<Guid> input,string optType)
        {
            // A missing change or any exception returns Success false with an empty message, and
            // nothing is saved.
            try
            {
                var conChange = await Repository.GetAllIncluding(x => x.ContractSubInfo, x => x.ContractSubInfo.ContractMainInfo).Where(x => x.Id == input.Id).FirstOrDefaultAsync();
                if (conChange == null)
                    return new { Success = false, ErrorMsg = "" };

                // The allowed transitions are commit 0 to 1, revoke 1 to 0, and confirm 1 to 2,
                // which only the confirming organisation may do. Any other optType leaves result
                // true, so the method saves and reports success without changing the state.
                bool result = true;
                switch (optType)
                {
                    case "commit":
                        if (conChange.ConState == 0)
                        {
                            conChange.ConState = 1;
                            // ConfirmedDeptId is fixed at commit time from the committing user's
                            // organisation, and confirm later checks against it.
                            conChange.ConfirmedDeptId = GetConfirmedDeptId(conChange.ContractSubInfo.ContractMainInfo.DemanderDeptId, conChange.ContractSubInfo.ContractMainInfo.SuppDeptId);
                        }
                        else
                        {
                            result = false;
                        }
                        break;
                    case "revoke":
                        if (conChange.ConState == 1)
                        {
                            conChange.ConState = 0;
                        }
                        else
                        {
                            result = false;
                        }
                        break;
                    case "confirm":
                        if (conChange.ConState == 1 && conChange.ConfirmedDeptId == _userService.OrgId)
                        {
                            conChange.ConState = 2;
                        }
                        else
                        {
                            result = false;
                        }
                        break;
                }
                string errorMsg = string.Empty;
                // The notification is sent before saving, and only after a successful commit.
                if (result)
                {
                    if (optType == "commit")
                    {
                        string msgCode = AbpSession.OrgId.Value == conChange.ContractSubInfo.ContractMainInfo.SuppDeptId ? "0202" : "0102";
                        var notifyData = GetNotifyData(conChange.Id, conChange.ContractSubInfo.ContractMainInfo.ConName, conChange.ConSubId,msgCode, optType);
                        await _notificationService.SendMessageAsync(notifyData, _userService.GetSendUsersId());
                    }
                    await CurrentUnitOfWork.SaveChangesAsync();
                }
                else
                {
                    // On failure the state is left unchanged, so the message describes the current
                    // state. For example, revoking a change in state 2 returns the state-2
                    // message.
                    errorMsg = GetChangeStateErrorMsg(conChange.ConState);
                }
             
                return new { Success = result,ErrorMsg = errorMsg };
            }
            catch (Exception)
            {
                return new { Success = false, ErrorMsg = "" };
            }
        }

        /// <summary>
        /// Maps states 0, 1 and 2 to fixed messages; any other state returns an empty string.
        /// </summary>
        private string GetChangeStateErrorMsg(int state)
        {
            string msg = "";
            switch (state)
            {
                case 0:
                    msg = "变更合同未提交（对方已撤回）！";
                    break;
                case 1:
                    msg = "变更合同已提交！";
                    break;
                case 2:
                    msg = "变更合同已生效！";
                    break;
            }
            return msg;
        }

        /// <summary>
        /// 根据合同编号查询合同变更是否存在
        /// </summary>
        /// <param name="conNo"></param>
        /// <returns></returns>
        public bool GetConNoIsExit(string conNo)
        {
            try
            {
                // Loads every change row and counts the matches in memory. Any exception is
                // reported as the number not existing.
                return Repository.GetAllList().Where(x => x.ConNo == conNo).Count() > 0;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
