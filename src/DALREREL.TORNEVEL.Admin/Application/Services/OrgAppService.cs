/*
 * Exposes administration operations for organizations (account sets) together with the customer
 * records and login accounts that belong to them. Each organization shares its Guid with exactly
 * one Customer row. CreateAsync builds the organization, a main user account and the Customer plus
 * its self link. UpdateAsync and Get then find the customer by that same id, and Delete removes
 * both rows by it. GetAll joins organizations to customers on that shared id for paged listing.
 * GetListOrgTypeDto lists organization types, which also drive role assignment at creation.
 */
using Abp.Application.Services;
using Abp.Application.Services.Dto;
using Abp.AutoMapper;
using Abp.Authorization;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DALREREL.TORNEVEL.Admin.Application.Dtos;
using DALREREL.TORNEVEL.Admin.Dtos;
using DALREREL.TORNEVEL.Authorization.Roles;
using DALREREL.TORNEVEL.Authorization.Users;
using DALREREL.TORNEVEL.Core;
using DALREREL.TORNEVEL.Core.Application;
using DALREREL.TORNEVEL.Core.DbConfig;
using DALREREL.TORNEVEL.Organizations;
using DALREREL.TORNEVEL.Pub.Domain.Service;
using Abp.Domain.Entities;
using Abp.Auditing;

namespace DALREREL.TORNEVEL.Admin.Application.Services
{
    /// <summary>
    /// Generic CRUD base bound to OrganizationUnit entities, OrgInfoDto as the transfer type, Guid
    /// keys and AdminQueryDto for list queries; the organization repository passed to base is
    /// reachable as Repository.
    /// </summary>
    public class OrgAppService : CrudAppService<OrganizationUnit, OrgInfoDto, Guid, AdminQueryDto>, IOrgAppService
    {
        private readonly SysUserManager _userManager;
        /// <summary>
        /// Customer-side repositories are keyed by the same Guid as the organization, so one id
        /// locates the org, its Customer and the bank and contact rows whose CustomerId matches.
        /// </summary>
        private readonly IRepository<CustomerAssociated, Guid> _associated;
        private readonly IRepository<Customer, Guid> _customerInfo;

        private readonly IRepository<CustomerBank, Guid> _customerBank;
        private readonly IRepository<CustomerContacts, Guid> _customerContacts;
        private readonly IRepository<OrganizationType, string> _orgInfoType;
        private readonly IRepository<SysUser, long> _userRepoistory;
        private readonly IRepository<UserOrganizationUnit, Guid> _userOrgRepository;
        /// <summary>
        /// These public settable properties are not assigned in the constructor, so they must be
        /// populated before any method that uses them runs.
        /// </summary>
        public OrganizationUnitManager orgInfoManage { get; set; }
        public BillNumberManage billNumberManage { get; set; }
        public SettingService settingService { get; set; }
        /// <summary>
        /// 当前登录人信息
        /// </summary>
        public UserService _userService { get; set; }
        public OrgAppService(
            IRepository<OrganizationUnit, Guid> repoistory,
            SysUserManager userManager,
            IRepository<CustomerAssociated, Guid> associated,
            IRepository<CustomerBank, Guid> orgInfoBank,
            IRepository<CustomerContacts, Guid> orgInfoContacts,
            IRepository<OrganizationType, string> orgInfoType,
            IRepository<SysUser, long> userRepoistory,
            IRepository<UserOrganizationUnit, Guid> userOrgRepository,
            IRepository<Customer, Guid> customerInfo) : base(repoistory)
        {
            _associated = associated;
            _customerBank = orgInfoBank;
            _customerContacts = orgInfoContacts;
            _orgInfoType = orgInfoType;
            _userManager = userManager;
            _userRepoistory = userRepoistory;
            _userOrgRepository = userOrgRepository;
            _customerInfo = customerInfo;
        }
        /// <summary>
        /// The steps are ordered: the organization is created first, because its Id, OrgCode,
        /// LoginName and TypeIds feed the user, roles and customer built afterwards.
        /// </summary>
        public async Task CreateAsync(OrgInfoDto input)
        {
            OrganizationUnit entity = ObjectMapper.Map<OrganizationUnit>(input);
            entity.OrgCode = billNumberManage.GetNewBillNumber("OrgCode", true);
            entity.AllowType = 1;
            var org = await orgInfoManage.CreateAsync(entity);
            //创建对应账号
            SysUser user = new SysUser();
            user.UserCode = billNumberManage.GetNewBillNumber("userCode", true);
            user.UserName = entity.OrgName;
            user.LoginName = org.LoginName;
            user.Sex = 0;
            user.IsEnabled = true;
            user.IsMainAccount = true;
            user.IsActive = true;
            user.IsAdmin = false;
            var defaultPwd = settingService.GetSettingValueForApplication("Sys.DefaultPassword");
            // If the configured default password comes back empty, the login name is used as the
            // initial password instead.
            user.LoginPassword = defaultPwd == "" ? user.LoginName : defaultPwd;
            user.AliasName = user.UserName;
            user.IsEmailConfirmed = false;
            user.IsPhoneConfirmed = false;
            user.AccessFailedCount = 0;
            user.IsLockoutEnabled = false;
            List<UserOrganizationUnit> userOrgs = new List<UserOrganizationUnit>();
            userOrgs.Add(new UserOrganizationUnit { OrgId = org.Id, OrgCode = org.OrgCode });
            user.Orgs = userOrgs;
            var userRoles = new List<SysUserRole>();
            // Roles come from the organization's types: every OrganizationType whose Id appears in
            // org.TypeIds contributes its RoleId, so an org with types A and B gets one user role
            // per matching type.
            List<string> roles = _orgInfoType.GetAll().Where(x => org.TypeIds.Contains(x.Id)).Select(x => x.RoleId).ToList();
            foreach (var item in roles)
                userRoles.Add(new SysUserRole { RoleId = item });
            user.Roles = userRoles;
            await _userManager.CreateAsync(user);//创建用户

            //创建 客户基本信息
            Customer customer = new Customer();
            ObjectMapper.Map((OrgInfoDto)input, customer);
            // The customer reuses the organization's Id, and this is the link Get, UpdateAsync,
            // Delete and the GetAll join rely on.
            customer.Id = org.Id;
            customer.OrgId = org.Id;
            _customerInfo.Insert(customer);
            CustomerAssociated customerAssociated = new CustomerAssociated();
            customerAssociated.CustomerId = customer.Id;
            // A self association marks the new customer as tied to its own organization, with
            // OrgId equal to CustomerId.
            customerAssociated.IsSelf = true;
            customerAssociated.OrgId = customer.Id;
            customerAssociated.Enabled = true;
            _associated.Insert(customerAssociated);
            // Inserts above are synchronous repository calls; saving here flushes the customer and
            // association along with the other changes in the current unit of work.
            CurrentUnitOfWork.SaveChanges();
        }
        /// <summary>
        /// Hidden from remote exposure so callers use CreateAsync and UpdateAsync, which keep the
        /// organization, user and customer in step.
        /// </summary>
        [RemoteService(false)]
        public override OrgInfoDto Create(OrgInfoDto input) => base.Create(input);
        [RemoteService(false)]
        public override OrgInfoDto Update(OrgInfoDto input) => base.Update(input);
        /// <summary>
        /// Because customer and organization share one Id, a single input id removes both.
        /// </summary>
        public override void Delete(EntityDto<Guid> input)
        {
            _customerInfo.Delete(input.Id);
            orgInfoManage.Delete(input.Id);
            CurrentUnitOfWork.SaveChanges();
        }

        /// <summary>
        /// 更新账套
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public async Task UpdateAsync(CustomerDto input)
        {
            var customer = _customerInfo.Get(input.Id); //账套基本信息
            // Existing bank and contact rows are attached before mapping so the mapped input and
            // UpdateState below work against the currently stored collections.
            customer.Banks = _customerBank.GetAll().Where(x => x.CustomerId == input.Id).ToList();
            customer.Contacts = _customerContacts.GetAll().Where(x => x.CustomerId == input.Id).ToList();
            ObjectMapper.Map(input, customer);
            customer.CustomerName = input.OrgName;

            // UpdateState receives the ids still present in the input together with the stored
            // rows, which lets it reconcile the stored collection against what the caller sent.
            _customerBank.UpdateState(input.Banks.Select(x => x.Id).ToList(), customer.Banks);
            _customerContacts.UpdateState(input.Contacts.Select(x => x.Id).ToList(), customer.Contacts);


            await _customerInfo.UpdateAsync(customer); //账套

            // Only name and type fields of the organization are copied from the input; its other
            // fields stay as stored.
            var org = Repository.Get(input.Id);

            org.OrgName = input.OrgName;
            org.TypeIds = input.TypeIds;
            org.TypeNames = input.TypeNames;
            await orgInfoManage.UpdateAsync(org);

            CurrentUnitOfWork.SaveChanges();
        }
        [DisableAuditing]
        public override OrgInfoDto Get(EntityDto<Guid> input)
        {
            // An empty Guid means the caller's own organization; _userService.OrgId.Value then
            // throws if the current user has no OrgId.
            var orgId = input.Id == default(Guid) ? _userService.OrgId.Value : input.Id;
            var o = Repository.Get(orgId);
            var o_dto = ObjectMapper.Map<OrgInfoDto>(o);
            //添加账套数据
            var customer = _customerInfo.Get(orgId);
            o_dto.Abbreviation = customer.Abbreviation;
            o_dto.Address = customer.Address;
            o_dto.Banks = ObjectMapper.Map<List<CustomerBankDto>>(_customerBank.GetAll().Where(x => x.CustomerId == orgId).ToList());
            o_dto.CompanyTel = customer.CompanyTel;
            o_dto.Contacts = ObjectMapper.Map<List<CustomerContactDto>>(_customerContacts.GetAll().Where(x => x.CustomerId == orgId).ToList());
            o_dto.ShortName = customer.ShortName;
            o_dto.SiteUrl = customer.SiteUrl;
            o_dto.PostCode = customer.PostCode;
            return o_dto;
        }

        [DisableAuditing]
        public override PagedResultDto<OrgInfoDto> GetAll(AdminQueryDto input)
        {
            var result = Repository.GetAll();
            if (!string.IsNullOrEmpty(input.TypeId)) result = result.Where(x => x.TypeIds.Contains(input.TypeId));

            if (!string.IsNullOrEmpty(input.KeyWord)) result = result.Where(x => x.OrgCode.Contains(input.KeyWord) || x.OrgName.Contains(input.KeyWord));
            // The total is counted after the type and keyword filters but before the customer join
            // and paging.
            var total = result.Count();

            // The inner join keeps only organizations with a Customer row of the same Id; results
            // are ordered by OrgCode, then SkipCount rows are skipped and up to MaxResultCount
            // returned, so SkipCount 20 with MaxResultCount 10 yields rows 21 to 30.
            var q = (from x in result
                     join y in _customerInfo.GetAll() on x.Id equals y.Id
                     select new OrgInfoDto
                     {
                         Id = x.Id,
                         TypeIds = x.TypeIds,
                         OrgCode = x.OrgCode,
                         OrgName = x.OrgName,
                         LoginName = x.LoginName,
                         ShortName = y.ShortName,
                         Enabled = x.Enabled,
                         TypeNames = x.TypeNames,
                         Abbreviation = y.Abbreviation,
                         Address = y.Address,
                         CompanyTel = y.CompanyTel
                     }).OrderBy(u => u.OrgCode).Skip(input.SkipCount).Take(input.MaxResultCount);
            return new PagedResultDto<OrgInfoDto>(total, q.ToList());

        }
        [DisableAuditing]
        public ListResultDto<OrgInfoTypeDto> GetListOrgTypeDto(string keyWord, bool isAll, bool isCustomer = false)
        {
            var result = _orgInfoType.GetAll();
            // The keyword matches either the type name or the remark.
            if (!string.IsNullOrEmpty(keyWord)) result = result.Where(x => x.TypeName.Contains(keyWord) || x.Remark.Contains(keyWord));
            // When isCustomer is set, the type whose Id is "1000" is left out.
            if (isCustomer) result = result.Where(x => x.Id != "1000");
            result = result.OrderBy(x => x.Id);
            var list = result.ToList();
            if (isAll)
            {
                // The catch-all entry with an empty Id is inserted after sorting and loading, so
                // it always sits first regardless of the Id order.
                list.Insert(0, new OrganizationType() { Id = "", TypeName = "全部" });
            }
            return new ListResultDto<OrgInfoTypeDto>(ObjectMapper.Map<List<OrgInfoTypeDto>>(list));
        }

    }
}
