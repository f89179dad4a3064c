/*
 * Manages the customers of the current organization through the generic CRUD base. A customer is
 * visible to an organization only through a CustomerAssociated row. That row links the customer id
 * to the organization id from _userService and carries Enabled and IsSelf flags. Creation,
 * listing, deletion and the duplicate checks all filter through these rows. Create and update
 * return numeric codes after CheckCustomerName runs twice: once against the caller's own links,
 * once against IsSelf links. AssociatedCustomer copies bank, contact and profile data from a
 * platform customer into a local one, and invitations go out by SMS or email.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Abp.Application.Services;
using Abp.Application.Services.Dto;
using Abp.Domain.Repositories;
using Abp.AutoMapper;
using Abp.Collections.Extensions;
using Abp.Dapper.Repositories;
using Microsoft.EntityFrameworkCore;

using DALREREL.TORNEVEL.Core.DbConfig;
using DALREREL.TORNEVEL.Admin.Dtos;
using DALREREL.TORNEVEL.Organizations;
using DALREREL.TORNEVEL.Admin.Application.Dtos;
using DALREREL.TORNEVEL.Core.Application;
using DALREREL.TORNEVEL.Core;
using DALREREL.TORNEVEL.Authorization.Users;
using Abp.Net.Mail;
using DALREREL.TORNEVEL.Core.Message;
using Abp.Auditing;
using DALREREL.TORNEVEL.Notifications;

namespace DALREREL.TORNEVEL.Admin.Application.Services
{
    /// <summary>
    /// The int-returning CreateAsync and UpdateAsync carry the duplicate-name checks, while the
    /// inherited Create and Update are marked below as not remote services.
    /// </summary>
    public class CustomerAppService : CrudAppService<Customer, CustomerDto, Guid, AdminQueryDto>, ICustomerAppService
    {
        private readonly SysUserManager _userManager;
        private readonly IRepository<CustomerAssociated, Guid> _associated;
        private readonly IRepository<CustomerBank, Guid> _customerBank;
        private readonly IRepository<CustomerContacts, Guid> _customerContacts;
        private readonly IRepository<SysUser, long> _userRepoistory;
        private readonly ISMSService _iSMSService;
        private readonly IEmailSender _emailSender;
        private readonly IDapperRepository<Customer, Guid> _dapperRepository;


        /// <summary>
        /// Property-injected; OrgId is nullable, so every OrgId.Value read below throws when the
        /// current user has no organization.
        /// </summary>
        public UserService _userService { get; set; }

        public NotificationService _notificationService { get; set; }
        /// <summary>
        /// Read only by GetListResultDto, which takes a comma-separated list of type ids per module
        /// from it.
        /// </summary>
        public SettingService settingService { get; set; }

        public CustomerAppService(
            IRepository<Customer, Guid> repoistory,
            SysUserManager userManager,
            IRepository<CustomerAssociated, Guid> associated,
            IRepository<CustomerBank, Guid> orgInfoBank,
            IRepository<CustomerContacts, Guid> orgInfoContacts,
            IRepository<OrganizationType, string> orgInfoType,
            IRepository<SysUser, long> userRepoistory,
            IDapperRepository<Customer, Guid> dapperRepository,
            ISMSService iSMSService,
            IEmailSender emailSender)
        : base(repoistory)
        {
            _associated = associated;
            _customerBank = orgInfoBank;
            _customerContacts = orgInfoContacts;
            _userManager = userManager;
            _userRepoistory = userRepoistory;
            _emailSender = emailSender;
            _iSMSService = iSMSService;
            _dapperRepository = dapperRepository;
        }

        /// <summary>
        /// 添加客户
        /// </summary>
        /// <param name="input"></param>
        /// <returns>0 成功 1：客户名称已经存在 2：客户名称已被其他企业使用</returns>
        public int CreateAsync(CustomerDto input)
        {
            // Returns 1 when a customer already linked to the caller's organization has this name;
            // passing null as the id means no record is excluded from the check.
            if (CheckCustomerName(input.CustomerName, null))
                return 1;
            // With isSelf true the check covers every customer that any organization marked as its
            // own, whatever the organization, giving code 2.
            if (CheckCustomerName(input.CustomerName, null, true))
                return 2;

            var entity = ObjectMapper.Map<Customer>(input);
            // The inserted entity's Id is used just below to build the link row.
            var customerDto = Repository.Insert(entity);

            // Without this link the new customer would not appear in the caller's lists, since
            // every query joins through CustomerAssociated; it starts enabled and not self.
            var re = new CustomerAssociated();
            re.CustomerId = customerDto.Id;
            re.Enabled = true;
            re.IsSelf = false;
            re.OrgId =_userService.OrgId.Value;
            _associated.Insert(re);

            return 0;
        }
        [RemoteService(false)]
        public override CustomerDto Create(CustomerDto input) => base.Create(input);
        [RemoteService(false)]
        public override CustomerDto Update(CustomerDto input) => base.Update(input);

        /// <summary>
        /// 关闭/启用客户
        /// </summary>
        /// <param name="input"></param>

        public async Task EnabledAssociated(EntityDto<Guid> input)
        {
            // SingleOrDefault throws if the same customer and organization pair has more than one
            // link row; no row means nothing is toggled.
            var associated =   _associated.GetAll()
                .Where(x => x.CustomerId == input.Id && x.OrgId == _userService.OrgId).SingleOrDefault();
            if (associated != null)
            {
                associated.Enabled = !associated.Enabled;
                await _associated.UpdateAsync(associated);
            }
        }

        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="input"></param>
        public int UpdateAsync(CustomerDto input)
        {
            // Passing input.Id excludes the record being edited, so keeping its current name is
            // not counted as a duplicate.
            if (CheckCustomerName(input.CustomerName, input.Id))
                return 1;
            if (CheckCustomerName(input.CustomerName, input.Id, true))
                return 2;
            // Banks and Contacts are loaded here because the UpdateState calls below receive these
            // tracked collections.
            var entity = Repository.GetAll().Include(x => x.Contacts).Include(x => x.Banks).Where(x => x.Id == input.Id).SingleOrDefault();
            ObjectMapper.Map(input, entity);

            // Each call gets the ids still present in the input plus the loaded child collection,
            // before the parent is saved.
            _customerBank.UpdateState(input.Banks.Select(x => x.Id).ToList(), entity.Banks);
            _customerContacts.UpdateState(input.Contacts.Select(x => x.Id).ToList(), entity.Contacts);
            Repository.Update(entity);

            return 0;
        }

        /// <summary>
        /// 覆盖基类返回客户详细信息
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [DisableAuditing]
        public override CustomerDto Get(EntityDto<Guid> input)
        {
            // An empty Guid selects the caller's own organization id as the customer id, so
            // Guid.Empty returns the record whose Id equals OrgId.
            var orgId = input.Id == default(Guid) ? _userService.OrgId.Value : input.Id;
            var entity = Repository.GetAll().Where(x => x.Id == orgId).FirstOrDefault();
            // Child collections are loaded onto the tracked entity so the mapped DTO includes
            // banks and contacts.
            Repository.EnsureCollectionLoaded(entity, x => x.Banks);
            Repository.EnsureCollectionLoaded(entity, x => x.Contacts);

            return ObjectMapper.Map<CustomerDto>(entity);
        }
        [DisableAuditing]
        public ListResultDto<CustomerDto> GetListResultDto(string typeId, string module, string keyWord, bool? isLoginOrg)
        {
            // Read-only query; results are only mapped to DTOs.
            var query = Repository.GetAll()
                .AsNoTracking();
            var querya = _associated.GetAll();

            if (!string.IsNullOrEmpty(module))
            {
                // The setting is named after the module, e.g. module "Sales" reads
                // "Sales.Customer"; its comma-separated items are ORed onto a False start, so a
                // setting with no non-empty items matches no customer.
                var groupName = settingService.GetSettingValueForApplication(module + ".Customer");
                Expression<Func<Customer, bool>> configPridicate = PredicateExtensions.False<Customer>();
                var array = groupName.Split(',');
                foreach (var item in array)
                {
                    if (item != "")
                        configPridicate = configPridicate.Or(p => p.TypeIds.Contains(item));
                }
                query = query.Where(configPridicate);
            }


            if (!string.IsNullOrEmpty(typeId))
                query = query.Where(x => x.TypeIds.Contains(typeId));
            // Only enabled links of the caller's organization count; a null isLoginOrg keeps both
            // own and other customers.
            querya = querya.Where(x => x.OrgId == _userService.OrgId && x.Enabled == true);
            if (isLoginOrg.HasValue && isLoginOrg.Value)
                querya = querya.Where(x => x.IsSelf == true);
            else if (isLoginOrg.HasValue && !isLoginOrg.Value)
                querya = querya.Where(x => x.IsSelf == false);

            // The join keeps only Customer rows, and Distinct below removes repeats when several
            // link rows match one customer.
            query = query.Join(querya, x => x.Id, y => y.CustomerId, (x, y) => x);

            // The keyword matches name, spell or short name as a substring.
            if (!string.IsNullOrEmpty(keyWord))
                query = query.Where(x => x.CustomerName.Contains(keyWord) || x.Spell.Contains(keyWord) || x.ShortName.Contains(keyWord));
            query = query.OrderBy(x => x.CustomerName);

            var list = query.Distinct().ToList();
            return new ListResultDto<CustomerDto>(ObjectMapper.Map<List<CustomerDto>>(list));
        }

        [DisableAuditing]
        public ListResultDto<CustomerContactDto> GetListContactsDto(Guid customerId, string keyWord)
        {
            // Deleted contacts are filtered explicitly here.
            var query = _customerContacts.GetAll().Where(x => x.CustomerId == customerId && !x.IsDeleted);
            if (!string.IsNullOrEmpty(keyWord))
                query = query.Where(x => x.LinkManName.Contains(keyWord) || x.PhoneNum.Contains(keyWord));
            query = query.OrderBy(x => x.LinkManName);
            var list = query.ToList();
            return new ListResultDto<CustomerContactDto>(ObjectMapper.Map<List<CustomerContactDto>>(list));
        }
        [DisableAuditing]
        public ListResultDto<CustomerBankDto> GetListBankDto(Guid customerId, string keyWord)
        {
            var query = _customerBank.GetAll().Where(x => x.CustomerId == customerId && !x.IsDeleted);
            if (!string.IsNullOrEmpty(keyWord))
                query = query.Where(x => x.BankName.Contains(keyWord) || x.BankAccount.Contains(keyWord) || x.TaxNum.Contains(keyWord));
            query = query.OrderBy(x => x.BankName);
            var list = query.ToList();
            return new ListResultDto<CustomerBankDto>(ObjectMapper.Map<List<CustomerBankDto>>(list));
        }
        /// <summary>
        /// 删除客户-删除时候先判断当前客户是否被合同引用，如果被引用则不允许删除
        /// </summary>
        /// <param name="input"></param>
        public bool DeleteCustomer(EntityDto<Guid> input)
        {
            // False when the caller's organization has no link to this customer at all.
            if (!_associated.GetAll().Any(x => x.CustomerId == input.Id && x.OrgId == _userService.OrgId))
                return false;
            // Counts non-deleted contracts where the customer is either demander or supplier; the
            // count is read as a string and only "0" allows deletion.
            string sql = @"select COUNT(*) from Con_ContractMain where (DemanderCustomerId=@customerId or SuppCustomerId=@customerId) and IsDeleted=0";
            var count = _dapperRepository.Query<string>(sql, new { customerId = input.Id }).FirstOrDefault();
            if (count == "0")
            {
                //删除基本客户信息
                Repository.Delete(input.Id);
                // Only the customer record is deleted here; the link rows are not touched by this
                // method.
                return true;
            }
            else return false;
        }

        /// <summary>
        /// 平台添加客户
        /// </summary>
        /// <param name="input"></param>
        public int AddCustomer(CustomerDto input)
        {
            // Code 1 when one of the caller's linked customers already points at this id through
            // its OrgId.
            if (CheckCustomer(input.Id))
                return 1;
            // Repository.Get throws when no customer has this id.
            var customerName = Repository.Get(input.Id).CustomerName;
            if (CheckCustomerName(customerName, null))
                return 2;


            // Two link rows are written, caller to customer and customer to caller, so each side
            // lists the other.
            var re = new CustomerAssociated();
            re.CustomerId = input.Id;
            re.IsSelf = false;
            re.OrgId = _userService.OrgId.Value;
            _associated.Insert(re);

            var re2 = new CustomerAssociated();
            re2.OrgId = input.Id;
            re2.IsSelf = false;
            re2.CustomerId = _userService.OrgId.Value;
            _associated.Insert(re2);
            return 0;
        }
        /// <summary>
        /// 客户关系通知
        /// </summary>
        /// <param name="customerId"></param>
        public void SendNotification(Guid customerId)
        {
            // Nothing is sent when the customer organization has no main user.
            var user = _userService.GetOrgMainUser(customerId);
            if (user != null)
            {
                // The content names the caller's organization, sent from the current user to the
                // customer's main user.
                var notifyData = new NotifyData()
                {
                    MsgCode = "",
                    Target = "",
                    SendUserId = _userService.UserId,
                    UserName = _userService.UserName,
                    Title = "客户关系",
                    Content = string.Format("{0}是你的客户了", _userService.OrgInfo.OrgName)
                };
                _notificationService.SendMessage(notifyData, user.Id);

            }
        }

        /// <summary>
        /// Builds the names of customers reachable through the chosen link set, minus customerId,
        /// and loads them before comparing; an input of " Acme " is trimmed to "Acme" and matches a
        /// stored "Acme".
        /// </summary>
        private bool CheckCustomerName(string customerName, Guid? customerId = null, bool isSelf = false)
        {
            var query = _associated.GetAll();
            if (isSelf)
                query = query.Where(x => x.IsSelf);
            else
                query = query.Where(x => x.OrgId == _userService.OrgId);
            var queryCustomer = Repository.GetAll();
            if (customerId.HasValue)
                queryCustomer = queryCustomer.Where(x => x.Id != customerId.Value);
            var list = query.Join(queryCustomer, x => x.CustomerId, y => y.Id, (x, y) => y.CustomerName).ToList();
            return list.Contains(customerName.Trim());
        }
        /// <summary>
        /// 检查客户企业是否平台存在
        /// </summary>
        /// <param name="orgId"></param>
        /// <returns></returns>
        private bool CheckCustomer(Guid orgId)
        {
            // Projects the OrgId of each customer linked to the caller, so a match means that
            // organization is already a customer.
            var list = _associated.GetAll().Where(x => x.OrgId == _userService.OrgId).Join(Repository.GetAll(), x => x.CustomerId, y => y.Id, (x, y) => y.OrgId).ToList();
            return list.Contains(orgId);
        }

        /// <summary>
        /// 绑定客户企业
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public int AssociatedCustomer(CustomerDto input)
        {
            // input.OrgId is required here; .Value throws when it is null.
            if (CheckCustomer(input.OrgId.Value))
                return 1;
            if (CheckCustomerName(input.CustomerName, input.Id))
                return 2;
            var customer = Repository.GetAll().Where(x => x.Id == input.Id).Include(x => x.Banks).Include(x => x.Contacts).SingleOrDefault();
            // The Customer record whose Id equals the bound organization id supplies the profile
            // fields copied below.
            var org = Repository.Get(input.OrgId.Value);
            // Existing banks and contacts are cleared and replaced with new copies of the rows
            // stored under the bound organization id.
            customer.Banks.Clear();
            customer.Contacts.Clear();
            foreach (var item in _customerBank.GetAll().Where(x => x.CustomerId == input.OrgId.Value).ToList())
            {
                var orgInfoBank = new CustomerBank();
                orgInfoBank.Address = item.Address;
                orgInfoBank.AccountName = item.AccountName;
                orgInfoBank.BankAccount = item.BankAccount;
                orgInfoBank.BankName = item.BankName;
                orgInfoBank.CustomerId = customer.Id;
                orgInfoBank.TaxNum = item.TaxNum;
                orgInfoBank.Telephone = item.Telephone;
                orgInfoBank.LegalPerson = item.LegalPerson;
                customer.Banks.Add(orgInfoBank);
            }

            foreach (var item in _customerContacts.GetAll().Where(x => x.CustomerId == input.OrgId.Value).ToList())
            {
                var orgInfoContacts = new CustomerContacts();
                orgInfoContacts.CustomerId = customer.Id;
                orgInfoContacts.Email = item.Email;
                orgInfoContacts.LinkManName = item.LinkManName;
                orgInfoContacts.PhoneNum = item.PhoneNum;
                orgInfoContacts.PostName = item.PostName;
                orgInfoContacts.Remark = item.Remark;
                customer.Contacts.Add(orgInfoContacts);
            }

            // Profile fields, including CustomerName, are overwritten from the organization
            // record, so the name passed in is only used for the check above.
            customer.OrgId = input.OrgId;
            customer.Abbreviation = org.Abbreviation;
            customer.Address = org.Address;
            customer.CompanyTel = org.CompanyTel;
            customer.CustomerName = org.CustomerName;
            customer.PostCode = org.PostCode;
            customer.ShortName = org.ShortName;
            customer.SiteUrl = org.SiteUrl;
            customer.Spell = org.Spell;
            customer.TypeIds = org.TypeIds;
            customer.TypeNames = org.TypeNames;
            Repository.Update(customer);

            // Only the reverse link is added here, making the caller's organization a customer of
            // the bound organization.
            var re = new CustomerAssociated();
            re.OrgId = input.OrgId.Value;
            re.IsSelf = false;
            re.CustomerId = _userService.OrgId.Value;
            _associated.Insert(re);

            return 0;
        }


        /// <summary>
        /// 手机邀请客户注册系统
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public bool InvitationMobile(EntityDto<string> input)
        {
            try
            {
                // Blocks on the task result; any exception, including one wrapped by the task,
                // yields false.
                var result = _iSMSService.SendMessageAsync(input.Id, GetSendContent());
                return result.Result;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// 获取短信和邮件的内容
        /// </summary>
        /// <returns></returns>
        private string GetSendContent()
        {
            // Shared by the SMS and email invitations; filled with the caller's organization name
            // and user name.
            return string.Format("{0}机构的{1}邀请您加入供应链可视化平台，可实时在线监管线下业务，更多高效实用功能，请点击下方链接注册后使用。注册链接：http://wwww.baidu.com", _userService.OrgInfo.OrgName, _userService.UserName);
        }


        /// <summary>
        /// 邮件邀请客户注册系统
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public bool InvitationEmail(EntityDto<string> input)
        {
            try
            {
                // input.Id is the recipient address, and the final argument sends the body as
                // HTML; any send exception yields false.
                _emailSender.Send(input.Id, "入驻邀请", GetSendContent(), true);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

    }

}
