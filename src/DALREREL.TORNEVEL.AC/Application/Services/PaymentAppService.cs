/*
 * Serves payment and receipt bills that two organisations share, one as supplier and one as
 * demander, on top of ABP's generic CRUD service. The current user's organisation id from
 * userService scopes the lists, the reads, the updates and the audits. Create and Update both set
 * the bill state from whether the contract is confirmed for that organisation, link invoice rows
 * and any payment-apply bill, store attachments under the key "AC_Payment", and may send a
 * notification whose payload GetMsgCode builds. AuditPayment writes the review opinion that
 * GetEntity later reads back. The reporting methods add up state-2 amounts, converted through the
 * contract's first sub-line prices, and report them in units of ten thousand.
 */
using Abp;
using Abp.Application.Services;
using Abp.Application.Services.Dto;
using Abp.Auditing;
using Abp.Authorization;
using Abp.Domain.Repositories;
using Abp.EntityFrameworkCore.Repositories;
using Abp.Runtime.Session;
using AutoMapper.QueryableExtensions;
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DALREREL.TORNEVEL.AC.Application.Dtos;
using DALREREL.TORNEVEL.AC.Domain.Entities;
using DALREREL.TORNEVEL.Contract.Domain.Service;
using DALREREL.TORNEVEL.Contract.Application.Dtos;
using DALREREL.TORNEVEL.Contract.Domain.Entities;
using DALREREL.TORNEVEL.Core.Extension;
using DALREREL.TORNEVEL.Core.Application;
using DALREREL.TORNEVEL.AC.Domain.Service;
using DALREREL.TORNEVEL.Pub.Domain.Service;
using DALREREL.TORNEVEL.Pub.Domain.Entities;
using DALREREL.TORNEVEL.Pub.Application.Dtos;
using DALREREL.TORNEVEL.Core.DbConfig;
using Abp.Linq.Extensions;

namespace DALREREL.TORNEVEL.AC.Application.Services
{
    /// <summary>
    /// Every public method needs a logged-in user, and each method does its own per-bill
    /// organisation check on top of that.
    /// </summary>
    [AbpAuthorize]
    public class PaymentAppService : CrudAppService<Payment, PaymentDto, Guid, ACQueryDto>, IPaymentAppService
    {
        private readonly IRepository<PaymentInvoice, Guid> _piRespository;
        private readonly IRepository<PaymentApply, Guid> _paRespository;
        /// <summary>
        /// Used only to look up product names for the daily list.
        /// </summary>
        private IRepository<PubProduct, Guid> _pubProductRespository;

        /// <summary>
        /// These public settable properties are filled by ABP's property injection, not by the
        /// constructor, so they stay null if the class is built by hand.
        /// </summary>
        public AbpSessionExtension AbpSession { get; set; }
        public UserService userService { get; set; }

        public ACManage acManage { get; set; }
        public BillNumberManage billNumberManage { get; set; }
        public AttachmentManage _attachmentManage { get; set; }

        public ConConfirmedValidation contractValidation { get; set; }

        public PaymentAppService(IRepository<Payment, Guid> respository, IRepository<PaymentInvoice, Guid> piRespository,
            IRepository<PubProduct, Guid> pubProductRespository,
            IRepository<PaymentApply, Guid> paRespository
            ) : base(respository)
        {
            this._piRespository = piRespository;
            this._paRespository = paRespository;
            this._pubProductRespository = pubProductRespository;
        }
        #region 基础方法重写
        /// <summary>
        /// 列表查询条件（Flag 1:供方单据 2:需方单据，对方单据不含草稿）
        /// </summary>
        protected override IQueryable<Payment> CreateFilteredQuery(ACQueryDto input)
        {
            // For Flag 1 the current organisation must be the supplier, and it sees its own Flag 1
            // bills in any state plus the other side's bills once they leave state 0. For example,
            // a Flag 2 draft in state 0 is hidden from the supplier. The EndDate filter uses
            // "before EndDate plus one day", so payments made at any time on the end day are
            // included.
            return Repository.GetAll().Include(x => x.Contract).ThenInclude(m => m.ContractSubs)
                .WhereIf(input.Flag == 1, x => x.SuppDeptId == userService.OrgId && (x.Flag == 1 || x.PaymentState != 0))
                .WhereIf(input.Flag == 2, x => x.DemanderDeptId == userService.OrgId && (x.Flag == 2 || x.PaymentState != 0))
                .WhereIf(input.ContractId.HasValue, x => x.ContractId == input.ContractId)
                .WhereIf(!string.IsNullOrEmpty(input.ContractNo), x => x.ContractNo.Contains(input.ContractNo))
                .WhereIf(input.BillState.HasValue, x => x.PaymentState == input.BillState)
                .WhereIf(input.PaymentType.HasValue, x => x.PaymentType == input.PaymentType)
                .WhereIf(input.PaymentMode.HasValue, x => x.PaymentMode == input.PaymentMode)
                .WhereIf(input.StartDate.HasValue, x => x.PaymentDate >= input.StartDate)
                .WhereIf(input.EndDate.HasValue, x => x.PaymentDate < input.EndDate.Value.AddDays(1))
                .WhereIf(input.SuppDeptId.HasValue, x => x.SuppDeptId == input.SuppDeptId)
                .WhereIf(input.DemanderDeptId.HasValue, x => x.DemanderDeptId == input.DemanderDeptId);
        }

        public override PaymentDto Create(PaymentDto input)
        {
            // The same key is used for attachments and check opinions in GetEntity, Update and
            // AuditPayment, so it must stay identical in all of them.
            string tableName = "AC_Payment";

            var entity = ObjectMapper.Map<Payment>(input);
            // When the contract is not confirmed for this organisation in module "AC", a bill
            // submitted in state 1 moves straight to state 2, the state the lists below take as
            // approved. As a result the state-1 notification further down is not sent.
            if (!contractValidation.IsValidConfirmed(entity.ContractId, userService.OrgId.Value, "AC") && entity.PaymentState == 1) entity.PaymentState = 2;

            // The bill-number prefix depends on Flag: "SK" for Flag 1, and "FK" for every other
            // value.
            entity.PaymentCode = billNumberManage.GetNewBillNumber(entity.Flag == 1 ? "SK" : "FK", true);
            // The Id of the returned entity is what the invoice rows, the apply bill and the
            // attachments are linked to below.
            entity = Repository.Insert(entity);
            // Only invoice rows that carry a PaymentApplyId are explicitly pointed at the new
            // payment and updated.
            foreach (PaymentInvoice m in entity.PaymentInvoices)
            {
                if (m.PaymentApplyId != null)
                {
                    m.PaymentId = entity.Id;
                    _piRespository.Update(m);
                }
            }
            //绑定付款申请单
            if (entity.PaymentApplyId != null)
            {
                // Repository Get throws if the apply bill does not exist, which aborts the whole
                // create. SelPaymentId records which payment used the apply bill.
                PaymentApply pa = _paRespository.Get(entity.PaymentApplyId.Value);
                pa.SelPaymentId = entity.Id;
                _paRespository.Update(pa);
            }

            if (input.Attachmentss != null && input.Attachmentss.Count() > 0)
                _attachmentManage.BatchInsert(ObjectMapper.Map<List<Attachments>>(input.Attachmentss), tableName, entity.Id.ToString());

            // The notification goes out only if the bill is still in state 1 after the possible
            // move to state 2 above.
            if (entity.PaymentState == 1)
                acManage.SendNotification(entity.Id, GetMsgCode(entity.Id, entity.PaymentState, entity.Flag), entity.PaymentState, entity.DemanderDeptId, entity.SuppDeptId);

            // All inserts and updates are flushed together before the result is mapped.
            CurrentUnitOfWork.SaveChanges();
            return ObjectMapper.Map<PaymentDto>(entity);
        }

        [DisableAuditing]
        public async Task<PaymentDto> GetEntity(EntityDto<Guid> input, string isSee)
        {
            string tableName = "AC_Payment";

            // Returns null, not an exception, when the id is unknown or the current organisation
            // is neither supplier nor demander.
            Payment entity = Repository.GetAll()
                .Include(x => x.Contract)
                .ThenInclude(m => m.ContractSubs)
                .Where(x => x.Id == input.Id && (x.SuppDeptId == userService.OrgId || x.DemanderDeptId == userService.OrgId))
                .FirstOrDefault();
            PaymentDto dto = null;
            if (entity != null)
            {
                // Invoice rows are loaded separately with their Invoice navigation, so the DTO
                // carries invoice details.
                entity.PaymentInvoices = _piRespository.GetAllIncluding(x => x.Invoice).Where(x => x.PaymentId == input.Id).ToList();

                //查看时
                //判断 该记录 未查看过； 且 看自己相关的
                //首先判断当前用户ID ；
                if (isSee == "Y" && entity.SeeUserId == null)
                {
                    // Only the counterparty marks the bill as seen: the demander for a Flag 1
                    // bill, the supplier for a Flag 2 bill. For example, the supplier opening its
                    // own Flag 1 bill with isSee "Y" leaves SeeUserId empty. Only the first such
                    // view is recorded, because of the null check above.
                    if ((entity.Flag == 1 && entity.DemanderDeptId == userService.OrgId) || (entity.Flag == 2 && entity.SuppDeptId == userService.OrgId))
                    {
                        entity.SeeUserId = userService.UserId;
                        entity.SeeTime = DateTime.Now;
                        // No explicit SaveChanges is called here, so the change is written when
                        // ABP's unit of work for the call completes.
                        await Repository.UpdateAsync(entity);
                    }
                }

                dto = ObjectMapper.Map<PaymentDto>(entity);
                // Reads the opinion that AuditPayment stored through acManage.Add under the same
                // table key.
                dto.CheckOpinion = acManage.GetChekOpinion(tableName, entity.Id);
                dto.Attachmentss = ObjectMapper.Map<List<AttachmentsDto>>(_attachmentManage.GetList(tableName, entity.Id.ToString()));
            }
            return dto;
        }

        public override PaymentDto Update(PaymentDto input)
        {
            string tableName = "AC_Payment";

            // Get throws for an unknown id before the organisation check runs.
            Payment entity = Repository.Get(input.Id);
            if (entity.SuppDeptId != userService.OrgId && entity.DemanderDeptId != userService.OrgId) throw new AbpAuthorizationException("无权操作该单据");
            // The current invoice rows are loaded before mapping, so UpdateState can compare them
            // with the ids the client sent.
            entity.PaymentInvoices = _piRespository.GetAll().Where(x => x.PaymentId == input.Id).ToList();

            ObjectMapper.Map(input, entity);
            if (!contractValidation.IsValidConfirmed(entity.ContractId, userService.OrgId.Value, "AC") && entity.PaymentState == 1) entity.PaymentState = 2;
            // Clearing the view marks lets the counterparty's next view with isSee "Y" record a
            // new first view.
            entity.SeeTime = null; entity.SeeUserId = null;

            // Passes the invoice ids kept in the input together with the stored rows to the
            // UpdateState extension.
            _piRespository.UpdateState(input.PaymentInvoices.Select(x => x.Id).ToList(), entity.PaymentInvoices);
            // Marking the whole entity as Modified makes every scalar column be written, not only
            // the ones the change tracker detected.
            Repository.GetDbContext().Entry(entity).State = EntityState.Modified;

            // A null or empty attachment list deletes all stored attachments for this bill.
            if (input.Attachmentss != null && input.Attachmentss.Count > 0)
                _attachmentManage.BatchUpdate(ObjectMapper.Map<List<Attachments>>(input.Attachmentss), tableName, entity.Id.ToString());
            else
                _attachmentManage.BatchDelete(tableName, entity.Id.ToString());

            if (entity.PaymentState == 1)
                acManage.SendNotification(entity.Id, GetMsgCode(entity.Id, entity.PaymentState, entity.Flag), entity.PaymentState, entity.DemanderDeptId, entity.SuppDeptId);

            CurrentUnitOfWork.SaveChanges();
            return ObjectMapper.Map<PaymentDto>(entity);
        }
        #endregion
        #region 其他方法
        /// <summary>
        /// Builds the notification payload: an id, a message code, a title, the Flag of the list to
        /// open, whether that list is the adding side, and its URL. For example, flag 1 with state
        /// 3 gives msgCode "0505", title 收款 (receipt), flag "1", isAdd true and listUrl
        /// "/ac/payment1". Any flag other than 1 takes the else branch. States outside 0–3 leave
        /// only "id" in the dictionary.
        /// </summary>
        [DisableAuditing]
        private Dictionary<string, object> GetMsgCode(Guid id, int state, int flag)
        {
            Dictionary<string, object> list = new Dictionary<string, object>();
            list.Add("id", id);

            if (flag == 1)
                switch (state)
                {
                    // States 0 and 1 of a Flag 1 bill point the message at the Flag 2 payment
                    // list.
                    case 0:
                    case 1:
                        {
                            list.Add("msgCode", "0508");
                            list.Add("title", "付款");
                            list.Add("flag", "2");
                            list.Add("isAdd", false);
                            list.Add("listUrl", "/ac/payment2");
                        };
                        break;
                    case 2:
                    case 3:
                        {
                            list.Add("msgCode", state == 3 ? "0505" : "0506");
                            list.Add("title", "收款");
                            list.Add("flag", "1");
                            list.Add("isAdd", true);
                            list.Add("listUrl", "/ac/payment1");
                        };
                        break;
                }
            else
            {
                switch (state)
                {
                    // States 0 and 1 of a non-Flag-1 bill point the message at the Flag 1 receipt
                    // list.
                    case 0:
                    case 1:
                        {
                            list.Add("msgCode", "0506");
                            list.Add("title", "收款");
                            list.Add("flag", "1");
                            list.Add("isAdd", false);
                            list.Add("listUrl", "/ac/payment1");

                        };
                        break;
                    case 2:
                    case 3:
                        {
                            list.Add("msgCode", state == 3 ? "0507" : "0508");
                            list.Add("title", "付款");
                            list.Add("flag", "2");
                            list.Add("isAdd", true);
                            list.Add("listUrl", "/ac/payment2");

                        };
                        break;
                }
            }
            return list;

        }

        public async Task AuditPayment(PaymentDto input)
        {
            // Get throws for an unknown id, and the organisation check follows it.
            Payment entity = Repository.Get(input.Id);
            if (entity.SuppDeptId != userService.OrgId && entity.DemanderDeptId != userService.OrgId) throw new AbpAuthorizationException("无权操作该单据");

            // int.Parse throws on a state that is not numeric. The new state is taken from the
            // input as given.
            entity.PaymentState = int.Parse(input.PaymentState);
            // A check opinion is recorded only for states "2" and "3".
            if (input.PaymentState == "2" || input.PaymentState == "3") acManage.Add("AC_Payment", input.PaymentState, input.Id, input.CheckOpinion);
            // Here the notification is sent only when the contract is confirmed. This is the
            // reverse of Create and Update, which move unconfirmed bills to state 2.
            if (contractValidation.IsValidConfirmed(entity.ContractId, userService.OrgId.Value, "AC"))
                acManage.SendNotification(entity.Id, GetMsgCode(entity.Id, entity.PaymentState, entity.Flag), entity.PaymentState, entity.DemanderDeptId, entity.SuppDeptId);
            await CurrentUnitOfWork.SaveChangesAsync();
        }

        [DisableAuditing]
        public ListResultDto<PaymentDto> GetPaymentList(string keyWord, Guid? contractId)
        {
            // Only state-2 bills where the current organisation is supplier or demander are
            // returned, newest code first.
            var query = Repository.GetAll().Where(x => x.PaymentState == 2 && (x.SuppDeptId == userService.OrgId || x.DemanderDeptId == userService.OrgId));
            if (contractId != null) query = query.Where(x => x.ContractId == contractId);
            query = query.OrderByDescending(x => x.PaymentCode);

            return new ListResultDto<PaymentDto>(ObjectMapper.Map<List<PaymentDto>>(query.ToList()));
        }

        /// <summary>
        /// 获取当前合同已经审核通过的付款单/收款单
        /// </summary>
        [DisableAuditing]
        public object GetPaymentViewList(Guid? contractId, int flag)
        {
            // Returns state-2 bills of one contract and one Flag. The projection below reads only
            // Id, Flag and PaymentCode from the database.
            var query = Repository.GetAll().Where(x => x.PaymentState == 2 && x.ContractId == contractId && x.Flag == flag);
            query = query.OrderByDescending(x => x.PaymentCode);

            var list = query.Select(x => new { x.Id, x.Flag, x.PaymentCode}).ToList();

            return new
            {
                list = list,
            };
        }

        /// <summary>
        /// 获取当日收付款单列表及当月累计金额
        /// </summary>
        [DisableAuditing]
        public Dictionary<string, object> GetTodayPaymentList(int flag)
        {
            // The divisor reports money in units of ten thousand. For example, a monthly total of
            // 125000 becomes "12.50".
            int ymoney = 10000;
            var query = Repository.GetAll()
                .Where(x => x.PaymentState == 2);
            if (flag == 1) query = query.Where(x => x.SuppDeptId == userService.OrgId);
            else if (flag == 2) query = query.Where(x => x.DemanderDeptId == userService.OrgId);

            // The current month's bills are loaded together with their contract sub-lines, because
            // the amount conversion reads ContractSubs[0].
            var query2 = query.Include(x => x.Contract).ThenInclude(m => m.ContractSubs)
                .Where(x => x.PaymentDate.Year == DateTime.Now.Year && x.PaymentDate.Month == DateTime.Now.Month).ToList();
            decimal? monthMoney = getCumulativeMoney(query2);

            var plist = _pubProductRespository.GetAll().ToList();

            // The "today" filter runs in memory on the loaded month, by comparing yyyy-MM-dd
            // strings.
            var dlist = query2.Where(x => x.PaymentDate.ToString("yyyy-MM-dd") == DateTime.Now.ToString("yyyy-MM-dd")).OrderByDescending(x => x.PaymentCode).ToList();
            Guid[] cids = dlist.Select(y => y.ContractId).ToArray();
            // The running totals cover every state-2 bill of the same Flag on today's contracts,
            // whatever its date.
            List<Payment> cumulativeList = Repository.GetAll().Where(x => x.PaymentState == 2 && cids.Contains(x.ContractId) && x.Flag == flag)
                .ToList();

            // The Select is deferred, so these rows are built only when the result is enumerated.
            var temp = dlist.Select(x =>
            {
                decimal? moneys;

                // Amounts not in mode 2 are converted through the first sub-line: PaymentMoney /
                // AcceptancePrice * SpotPrice. For example, 9000 / 90 * 100 = 10000. Mode 2
                // amounts are used as they are. A null price makes the result null.
                if (x.PaymentMode != 2) moneys = x.PaymentMoney / x.Contract.ContractSubs[0].AcceptancePrice * x.Contract.ContractSubs[0].SpotPrice; else moneys = x.PaymentMoney;

                return new
                {
                    x.Id,
                    date = flag == 1 ? x.Contract.DemanderDeptName : x.Contract.SuppDeptName,
                    x.ContractNo,
                    productName = getProductName(x.Contract.ContractSubs[0].ProductId.Value, plist),

                    contractMoney = x.Contract.SpotAmt,
                    payMoney = moneys,
                    CumulativeMoney = getCumulativeMoney(cumulativeList.Where(y => y.ContractId == x.ContractId && y.Flag == flag).ToList()),
                };
            }
            );

            // The month total is divided by ymoney and formatted to two decimals.
            return new Dictionary<string, object>()
            {
                { "monthMoney", (monthMoney / ymoney).Value.ToString("0.00")},
                {"list",temp },
            };
        }

        /// <summary>
        /// 计算累计付款金额
        /// </summary>
        private decimal? getCumulativeMoney(IList<Payment> tempList)
        {
            // An empty list returns 0. Because the values are decimal? and lifted addition is
            // used, one null converted amount makes the whole sum null.
            decimal? sumMoney = 0;
            foreach (var item in tempList)
            {
                decimal? payMoney;
                // Uses the same mode-2 conversion as GetTodayPaymentList, so the totals and the
                // per-row amounts agree.
                if (item.PaymentMode != 2) payMoney = item.PaymentMoney / item.Contract.ContractSubs[0].AcceptancePrice * item.Contract.ContractSubs[0].SpotPrice; else payMoney = item.PaymentMoney;

                sumMoney += payMoney;
            }
            return sumMoney;
        }

        private string getProductName(Guid pid, IList<PubProduct> list)
        {
            // Searches the preloaded product list in memory and returns an empty string when the
            // id is not found.
            var m = list.Where(x => x.Id == pid).FirstOrDefault();
            return m == null ? "" : m.ProductName;
        }


        /// <summary>
        /// 获取首页付款统计
        /// </summary>
        [DisableAuditing]
        public Dictionary<string, object> GetTodayMoney()
        {
            int ymoney = 10000;

            // Loads today's state-2 bills of all organisations, then splits them in memory by the
            // current organisation's role.
            var temp = Repository.GetAll().Include(x => x.Contract).ThenInclude(m => m.ContractSubs)
                .Where(
               x => x.PaymentState == 2
                     && x.PaymentDate.Date == DateTime.Today
               )
                .ToList();
            // A bill where the organisation is both supplier and demander is counted in both
            // salePayment and purchasePayment.
            var dlist1 = temp.Where(x => x.SuppDeptId == userService.OrgId).ToList();
            var dlist2 = temp.Where(x => x.DemanderDeptId == userService.OrgId).ToList();
            return new Dictionary<string, object>()
                {
                    { "salePayment", (getCumulativeMoney(dlist1) / ymoney).Value.ToString("0.00")},
                    { "purchasePayment", (getCumulativeMoney(dlist2) / ymoney).Value.ToString("0.00")},

                };
           
        }
        #endregion
    }
}
