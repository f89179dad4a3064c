/*
 * Integration tests for the administration services: users, passwords, roles and permissions,
 * organizations and their customers, departments, menus, session data and settings. Each test
 * calls the resolved application services and checks the outcome by reading back through the same
 * services or the database context. Run and RunAsync put every service call in its own unit of
 * work, so what one call writes is stored before the next call reads it. Helpers create users, log
 * in through SysLogInManager, register organizations and attach a contract to a customer. A
 * created user's initial password is its login name unless a default password setting exists. Some
 * tests switch the signed-in user with LoginAs to check what a non-admin account sees or may do.
 */
using Abp.Application.Services.Dto;
using Abp.Authorization;
using Abp.Domain.Repositories;
using Abp.Net.Mail;
using DALREREL.TORNEVEL.Admin.Application.Dtos;
using DALREREL.TORNEVEL.Admin.Application.Services;
using DALREREL.TORNEVEL.Admin.Dtos;
using DALREREL.TORNEVEL.Authorization;
using DALREREL.TORNEVEL.Configuration;
using DALREREL.TORNEVEL.Contract.Domain.Entities;
using DALREREL.TORNEVEL.Core.Message;
using DALREREL.TORNEVEL.Organizations;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace DALREREL.TORNEVEL.Tests.Admin
{
    public class AdminTests : TORNEVELTestBase
    {
        /// <summary>
        /// The OrgId expected on roles created by the signed-in platform account, and the org
        /// passed to GetOrgSettingValue.
        /// </summary>
        private static readonly Guid PlatformOrgId = Guid.Parse("8A0D3C6E-1F2B-4C5D-9E7F-000000000001");

        //each call in its own unit of work, as each request of the program
        private T Run<T>(Func<T> func) { var result = default(T); WithUnitOfWork(() => result = func()); return result; }
        private void Run(Action action) => WithUnitOfWork(action);
        /// <summary>
        /// The unit-of-work callbacks return nothing, so the awaited result is kept in a local and
        /// returned after the unit completes.
        /// </summary>
        private async Task<T> RunAsync<T>(Func<Task<T>> func) { var result = default(T); await WithUnitOfWorkAsync(async () => result = await func()); return result; }
        private Task RunAsync(Func<Task> func) => WithUnitOfWorkAsync(func);

        private CreateUserDto CreateUser(string loginName, params string[] roleIds)
        {
            return Run(() => Resolve<UserAppService>().Create(new CreateUserDto
            {
                LoginName = loginName, UserName = loginName, EmailAddress = loginName + "@mail.cn", PhoneNumber = "139" + loginName.Length,
                RoleIds = roleIds.ToList()
            }));
        }

        /// <summary>
        /// Calls LoginAsync outside Run and relies on its own [UnitOfWork] attribute. Any result
        /// other than Success counts as false. Each failing call also raises the user's failure
        /// count, so five false checks in a row would lock the account.
        /// </summary>
        private async Task<bool> CanLogin(string loginName, string password)
        {
            return (await Resolve<SysLogInManager>().LoginAsync(loginName, password)).Result == LoginResultType.Success;
        }

        /// <summary>
        /// Creates the organization, then looks it up by name keyword. Single fails unless exactly
        /// one organization matches. The default type 1001 is the one the registration test seeds
        /// with a template role.
        /// </summary>
        private async Task<Guid> CreateOrg(string name, string loginName, string typeIds = "1001")
        {
            var orgs = Resolve<OrgAppService>();
            await RunAsync(() => orgs.CreateAsync(new OrgInfoDto
            {
                OrgName = name, LoginName = loginName, TypeIds = typeIds, Enabled = true,
                Banks = new List<CustomerBankDto> { new CustomerBankDto { BankName = "工行", BankAccount = "6222" } },
                Contacts = new List<CustomerContactDto> { new CustomerContactDto { LinkManName = "李四", PhoneNum = "139" } }
            }));
            return Run(() => orgs.GetAll(new AdminQueryDto { KeyWord = name, MaxResultCount = 10 }).Items.Single().Id);
        }

        /// <summary>客户被合同使用</summary>
        private void AddContract(Guid customerId)
        {
            // Inserts a minimal contract with the customer as demander, which is what makes the
            // customer count as used.
            Run(() => Resolve<IRepository<ContractMain, Guid>>().Insert(new ContractMain { ConNo = "HT", ConName = "合同", DemanderCustomerId = customerId }));
        }

        [Fact]
        public async Task Users_are_created_with_a_number_and_the_default_password_then_read_updated_listed_and_deleted()
        {
            // Sets the system default password first, so the new user's initial password is init1
            // instead of the login name.
            Run(() => Resolve<SettingAppService>().Save(new List<Setting> { new Setting { Name = "Sys.DefaultPassword", Value = "init1" } }));
            var dept = Run(() => Resolve<DepartmentAppService>().Create(new DepartmentDto { DeptName = "销售部", Enabled = true }));
            var users = Resolve<UserAppService>();

            var created = Run(() => users.Create(new CreateUserDto { LoginName = "zhang", UserName = "张三", DeptId = dept.Id.ToString(), RoleIds = new List<string>() }));
            // User codes are generated as U followed by digits.
            Assert.Matches("^U\\d+$", created.UserCode);
            Assert.True(await CanLogin("zhang", "init1"));
            var got = Run(() => users.Get(new EntityDto<long>(created.Id)));
            Assert.Equal(dept.Id.ToString(), got.DeptId);
            // A user created by the platform account is expected to carry the platform
            // organization's name.
            Assert.Equal("平台", got.OrgName);
            // Id 0 is expected to resolve to the Admin account rather than fail.
            Assert.Equal("Admin", Run(() => users.Get(new EntityDto<long>(0))).LoginName);

            got.UserName = "张三丰";
            Run(() => users.Update(got));
            Assert.Equal("张三丰", Run(() => users.Get(new EntityDto<long>(created.Id))).UserName);
            // GetOrgUserList with Guid.Empty and a name fragment finds the user by part of its
            // name.
            Assert.Contains(Run(() => users.GetOrgUserList(Guid.Empty, true, "张三")).Items, x => x.Id == created.Id);
            // Giving DeptId at creation makes the user the department's only member.
            Assert.Single(Run(() => Resolve<DepartmentAppService>().GetUserList(dept.Id)).Items);

            Run(() => users.Delete(new EntityDto<long>(created.Id)));
            Assert.DoesNotContain(Run(() => users.GetAll(new AdminQueryDto { MaxResultCount = 100 })).Items, x => x.Id == created.Id);
        }

        [Fact]
        public void Login_name_email_and_phone_must_be_unique_except_for_the_user_itself()
        {
            var users = Resolve<UserAppService>();
            // CreateUser's derived email and phone are the values the checks below reuse.
            var zhang = CreateUser("zhang");

            // The check methods return true when a value is free. An existing name counts as taken
            // unless the input carries the owner's own Id.
            Assert.False(Run(() => users.CheckLoginName(new CreateUserDto { LoginName = "zhang" })));
            Assert.True(Run(() => users.CheckLoginName(new CreateUserDto { Id = zhang.Id, LoginName = "zhang" })));
            Assert.True(Run(() => users.CheckLoginName(new CreateUserDto { LoginName = "li" })));
            Assert.False(Run(() => users.CheckEmailAddress(new CreateUserDto { EmailAddress = "zhang@mail.cn" })));
            Assert.False(Run(() => users.CheckPhoneNumber(new CreateUserDto { PhoneNumber = zhang.PhoneNumber })));
            Assert.True(Run(() => users.CheckPhoneNumber(new CreateUserDto { PhoneNumber = "000" })));
        }

        [Fact]
        public async Task Password_change_checks_the_old_one_and_reset_falls_back_to_the_login_name()
        {
            var users = Resolve<UserAppService>();
            var zhang = CreateUser("zhang");

            // The old password must match. No default password setting exists in this test, so the
            // initial password is the login name.
            Assert.False(Run(() => users.UpdatePwd(new UpdatePwdDto { Id = zhang.Id, OldPassword = "wrong", NewPassword = "n1" })));
            Assert.True(Run(() => users.UpdatePwd(new UpdatePwdDto { Id = zhang.Id, OldPassword = "zhang", NewPassword = "n1" })));
            Assert.True(await CanLogin("zhang", "n1"));
            // The old password stops working after the change. This failed attempt raises the
            // failure count by one, far below the lockout.
            Assert.False(await CanLogin("zhang", "zhang"));

            // With no reset password setting present, reset sets the password back to the login
            // name.
            await RunAsync(() => users.ResetPwd(new EntityDto<long>(zhang.Id)));
            Assert.True(await CanLogin("zhang", "zhang"));
        }

        [Fact]
        public async Task Roles_are_created_updated_granted_functions_assigned_and_deleted_only_when_nobody_holds_them()
        {
            var roles = Resolve<RoleAppService>();
            var role = await RunAsync(() => roles.CreateAsync(new RoleDto { RoleName = "业务员" }));
            // Role codes are R followed by digits, and the role belongs to the creator's
            // organization.
            Assert.Matches("^R\\d+$", role.RoleCode);
            Assert.Equal(PlatformOrgId, role.OrgId);
            role.RoleName = "业务主管";
            await RunAsync(() => roles.UpdateAsync(role));
            Assert.Equal("业务主管", (await RunAsync(() => roles.GetAsync(new EntityDto<string>(role.Id)))).RoleName);
            Assert.Contains((await RunAsync(() => roles.GetAllAsync(new AdminQueryDto { MaxResultCount = 10 }))).Items, x => x.Id == role.Id);

            // Granting replaces the role's function list. The read-back is sorted because its
            // order isn't guaranteed.
            await RunAsync(() => roles.SetPermissionAsync(new RoleDto { Id = role.Id, FuncIds = new List<string> { "Admin", "Admin_UserManager" } }));
            Assert.Equal(new[] { "Admin", "Admin_UserManager" }, Run(() => roles.GetPermissionAsync(role.Id)).OrderBy(x => x));
            // The function tree has one root, whose children are compared by key after sorting.
            var tree = Run(() => roles.GetFunTree(true)).Items.Single();
            Assert.Equal(new[] { "Admin_RoleManager", "Admin_UserManager" }, tree.Children.Select(x => x.Key).OrderBy(x => x));

            var users = Resolve<UserAppService>();
            var zhang = CreateUser("zhang");
            // UpdateRole replaces the user's role list. GetList with the user id and 0 then lists
            // exactly that role.
            Run(() => users.UpdateRole(new CreateUserDto { Id = zhang.Id, RoleIds = new List<string> { role.Id } }));
            Assert.Equal(new[] { role.Id }, Run(() => users.GetUserRoles(zhang.Id.ToString())));
            Assert.Equal(role.Id, Run(() => roles.GetList(zhang.Id.ToString(), 0)).Items.Single().Id);

            // Deletion is refused while any user holds the role. After the assignment is cleared
            // it succeeds, and the role's permissions are removed with it.
            Assert.False(Run(() => roles.DeleteRole(new EntityDto<string>(role.Id))));
            Run(() => users.UpdateRole(new CreateUserDto { Id = zhang.Id, RoleIds = new List<string>() }));
            Assert.True(Run(() => roles.DeleteRole(new EntityDto<string>(role.Id))));
            Assert.Empty(Run(() => roles.GetPermissionAsync(role.Id)));
            Assert.DoesNotContain(Run(() => roles.GetList(null, 1)).Items, x => x.Id == role.Id);
        }

        [Fact]
        public async Task An_organization_is_registered_with_its_main_account_roles_and_customer_record_then_updated_and_deleted()
        {
            var role = await RunAsync(() => Resolve<RoleAppService>().CreateAsync(new RoleDto { RoleName = "贸易商模板" }));
            // Type 1001 is linked to the template role, so an organization registered with that
            // type gets this role on its main account.
            UsingDbContext(db => { db.OrganizationTypes.Add(new OrganizationType { Id = "1001", TypeName = "贸易商", RoleId = role.Id }); return db.SaveChanges(); });
            var orgs = Resolve<OrgAppService>();

            var orgId = await CreateOrg("甲公司", "jia");
            // The organization's main account is created with a password equal to its login name.
            Assert.True(await CanLogin("jia", "jia"));
            var main = Run(() => Resolve<SessionAppService>().GetMainUser(orgId));
            Assert.Equal("jia", main.LoginName);
            Assert.Equal(new[] { role.Id }, Run(() => Resolve<UserAppService>().GetUserRoles(main.Id.ToString())));
            var org = Run(() => orgs.Get(new EntityDto<Guid>(orgId)));
            // Organization codes end in digits and are expected to differ from 0001.
            Assert.Matches("^\\w*\\d+$", org.OrgCode);
            Assert.NotEqual("0001", org.OrgCode);
            Assert.Equal("李四", org.Contacts.Single().LinkManName);

            // An update with an empty bank list removes the stored bank, while the contacts passed
            // back keep their single row.
            await RunAsync(() => orgs.UpdateAsync(new CustomerDto { Id = orgId, OrgName = "甲公司2", TypeIds = "1001", Banks = new List<CustomerBankDto>(), Contacts = org.Contacts }));
            org = Run(() => orgs.Get(new EntityDto<Guid>(orgId)));
            Assert.Equal("甲公司2", org.OrgName);
            Assert.Empty(org.Banks);
            Assert.Single(org.Contacts);

            // The type list starts with an entry whose id is empty, followed by the seeded type.
            Assert.Equal(new[] { "", "1001" }, Run(() => orgs.GetListOrgTypeDto(null, true, true)).Items.Select(x => x.Id));
            Run(() => orgs.Delete(new EntityDto<Guid>(orgId)));
            Assert.Empty(Run(() => orgs.GetAll(new AdminQueryDto { KeyWord = "甲公司", MaxResultCount = 10 })).Items);
        }

        [Fact]
        public async Task Customers_of_the_organization_are_created_updated_disabled_and_deleted_unless_a_contract_uses_them()
        {
            var customers = Resolve<CustomerAppService>();
            var input = new CustomerDto
            {
                CustomerName = "乙客户", TypeIds = "1001",
                Banks = new List<CustomerBankDto> { new CustomerBankDto { BankName = "农行" } }, Contacts = new List<CustomerContactDto>()
            };
            // CreateAsync returns 0 on success. The same input again returns 1, and, as the Single
            // lookup below shows, adds no second customer.
            Assert.Equal(0, Run(() => customers.CreateAsync(input)));
            Assert.Equal(1, Run(() => customers.CreateAsync(input)));
            var customer = Run(() => customers.GetListResultDto(null, null, "乙", null)).Items.Single();
            // Spell holds the initials of the customer name, YKH here.
            Assert.Equal("YKH", customer.Spell);
            Assert.Equal("农行", Run(() => customers.GetListBankDto(customer.Id, null)).Items.Single().BankName);

            // Update returns 0 and replaces the child lists: the empty bank list removes the bank
            // and the new contact is stored.
            Assert.Equal(0, Run(() => customers.UpdateAsync(new CustomerDto
            {
                Id = customer.Id, CustomerName = "乙客户", ShortName = "乙",
                Banks = new List<CustomerBankDto>(), Contacts = new List<CustomerContactDto> { new CustomerContactDto { LinkManName = "王五" } }
            })));
            Assert.Equal("乙", Run(() => customers.Get(new EntityDto<Guid>(customer.Id))).ShortName);
            Assert.Empty(Run(() => customers.GetListBankDto(customer.Id, null)).Items);
            Assert.Equal("王五", Run(() => customers.GetListContactsDto(customer.Id, null)).Items.Single().LinkManName);

            // EnabledAssociated toggles the enabled flag. The first call disables the customer and
            // hides it from the list; the second enables it again, so the delete check below runs
            // on an enabled customer.
            await RunAsync(() => customers.EnabledAssociated(new EntityDto<Guid>(customer.Id)));
            Assert.Empty(Run(() => customers.GetListResultDto(null, null, "乙", null)).Items);
            await RunAsync(() => customers.EnabledAssociated(new EntityDto<Guid>(customer.Id)));

            AddContract(customer.Id);
            // A customer referenced by a contract can't be deleted, while an unused one can and
            // then drops out of the list.
            Assert.False(Run(() => customers.DeleteCustomer(new EntityDto<Guid>(customer.Id))));
            Run(() => customers.CreateAsync(new CustomerDto { CustomerName = "丙客户", Banks = new List<CustomerBankDto>(), Contacts = new List<CustomerContactDto>() }));
            var other = Run(() => customers.GetListResultDto(null, null, "丙", null)).Items.Single();
            Assert.True(Run(() => customers.DeleteCustomer(new EntityDto<Guid>(other.Id))));
            Assert.Empty(Run(() => customers.GetListResultDto(null, null, "丙", null)).Items);
        }

        [Fact]
        public void A_customer_edit_that_drops_a_bank_and_adds_a_contact_stores_the_new_contact()
        {
            var customers = Resolve<CustomerAppService>();
            Run(() => customers.CreateAsync(new CustomerDto
            {
                CustomerName = "丁客户",
                Banks = new List<CustomerBankDto> { new CustomerBankDto { BankName = "农行" }, new CustomerBankDto { BankName = "工行" } },
                Contacts = new List<CustomerContactDto> { new CustomerContactDto { LinkManName = "王五" } }
            }));
            // Reads the stored customer, with its bank and contact lists, as the edit input.
            var input = Run(() => customers.Get(new EntityDto<Guid>(Run(() => customers.GetListResultDto(null, null, "丁", null)).Items.Single().Id)));
            // Removing one existing bank and adding a contact without an id in the same update
            // must keep the remaining bank and store both contacts.
            input.Banks.RemoveAll(x => x.BankName == "工行");
            input.Contacts.Add(new CustomerContactDto { LinkManName = "赵六" });

            Assert.Equal(0, Run(() => customers.UpdateAsync(input)));
            Assert.Equal("农行", Run(() => customers.GetListBankDto(input.Id, null)).Items.Single().BankName);
            Assert.Equal(new[] { "王五", "赵六" }, Run(() => customers.GetListContactsDto(input.Id, null)).Items.Select(x => x.LinkManName).OrderBy(x => x));
        }

        [Fact]
        public async Task A_platform_organization_is_linked_as_customer_and_notified_and_others_are_invited_by_sms_and_mail()
        {
            var orgId = await CreateOrg("甲公司", "jia");
            var customers = Resolve<CustomerAppService>();

            // Linking a platform organization as a customer returns 0 and a second link returns 1.
            // The link is then listed under the organization's own id.
            Assert.Equal(0, Run(() => customers.AddCustomer(new CustomerDto { Id = orgId })));
            Assert.Equal(1, Run(() => customers.AddCustomer(new CustomerDto { Id = orgId })));
            Assert.Equal(orgId, Run(() => customers.GetListResultDto(null, null, "甲", false)).Items.Single().Id);
            // SendNotification stores exactly one notification for the organization's main user.
            Run(() => customers.SendNotification(orgId));
            var main = Run(() => Resolve<SessionAppService>().GetMainUser(orgId));
            Assert.Equal(1, UsingDbContext(db => db.UserNotifications.Count(x => x.UserId == main.Id)));

            // The SMS and mail services resolved in tests record each message in Sent, so the
            // tests can read back the text and subject of each invitation.
            Assert.True(Run(() => customers.InvitationMobile(new EntityDto<string>("13900000000"))));
            Assert.Contains("平台机构的admin邀请您加入", Resolve<SmsServiceStandIn>().Sent.Single(x => x.Phone == "13900000000").Content);
            Assert.True(Run(() => customers.InvitationEmail(new EntityDto<string>("a@b.cn"))));
            Assert.Equal("入驻邀请", ((EmailSenderStandIn)Resolve<IEmailSender>()).Sent.Single(x => x.To[0].Address == "a@b.cn").Subject);
        }

        [Fact]
        public async Task Departments_and_their_members_are_managed_within_the_organization()
        {
            var departments = Resolve<DepartmentAppService>();
            var sales = Run(() => departments.Create(new DepartmentDto { DeptCode = "D1", DeptName = "销售部", Enabled = true }));
            var buying = Run(() => departments.Create(new DepartmentDto { DeptCode = "D2", DeptName = "采购部", Enabled = true }));
            sales.DeptName = "销售一部";
            Run(() => departments.Update(sales));
            Assert.Equal("销售一部", Run(() => departments.Get(new EntityDto<Guid>(sales.Id))).DeptName);
            // GetDepartmentList with an id leaves that department out, so only the other one is
            // listed.
            Assert.Equal(new[] { buying.Id }, Run(() => departments.GetDepartmentList(sales.Id)).Items.Select(x => x.Id));
            // EnabledAssociated flips the department's enabled flag, here from enabled to
            // disabled.
            await RunAsync(() => departments.EnabledAssociated(new EntityDto<Guid>(sales.Id)));
            Assert.False(Run(() => departments.Get(new EntityDto<Guid>(sales.Id))).Enabled);

            var zhang = CreateUser("zhang");
            // The user joins both departments, and each membership row gets its own Id, which
            // Member reads.
            Run(() => departments.addUser(new DepartmentDto { Id = buying.Id, UserIds = new[] { zhang.Id } }));
            Run(() => departments.addUser(new DepartmentDto { Id = sales.Id, UserIds = new[] { zhang.Id } }));
            //成员列表是匿名对象
            Newtonsoft.Json.Linq.JToken Member(Guid deptId, string name) => Run(() => Newtonsoft.Json.Linq.JObject.FromObject(departments.GetUserList(deptId).Items.Single())[name]);
            // Main is exclusive per user: once the sales membership is marked main, the buying one
            // is no longer main, and the user's DeptId follows the main department. Leader is a
            // separate flag that stays set.
            await RunAsync(() => departments.MainAssociated(new EntityDto<Guid>((Guid)Member(buying.Id, "Id"))));
            await RunAsync(() => departments.LeaderAssociated(new EntityDto<Guid>((Guid)Member(sales.Id, "Id"))));
            await RunAsync(() => departments.MainAssociated(new EntityDto<Guid>((Guid)Member(sales.Id, "Id"))));
            Assert.False((bool)Member(buying.Id, "IsMain"));
            Assert.True((bool)Member(sales.Id, "IsMain") && (bool)Member(sales.Id, "IsLeader"));
            Assert.Equal(sales.Id.ToString(), Run(() => Resolve<UserAppService>().Get(new EntityDto<long>(zhang.Id))).DeptId);

            Run(() => departments.DeleteUserDepartment(new UserDepartmentDto { UserId = zhang.Id, DepartmentId = buying.Id }));
            // The membership row is removed outright: even with query filters ignored, no row for
            // the department remains.
            Assert.False(UsingDbContext(db => db.Set<DALREREL.TORNEVEL.Departments.UserDepartment>().IgnoreQueryFilters().Any(x => x.DepartmentId == buying.Id)));
            Assert.Empty(Run(() => departments.GetUserList(buying.Id)).Items);
            // Deleting a department empties its member list, and the list with null shows only the
            // remaining department.
            Run(() => departments.Delete(new EntityDto<Guid>(sales.Id)));
            Assert.Empty(Run(() => departments.GetUserList(sales.Id)).Items);
            Assert.Equal(new[] { buying.Id }, Run(() => departments.GetDepartmentList(null)).Items.Select(x => x.Id));
        }

        [Fact]
        public async Task The_menu_tree_shows_the_granted_functions_and_is_cached_until_the_caches_are_cleared()
        {
            var roles = Resolve<RoleAppService>();
            var role = await RunAsync(() => roles.CreateAsync(new RoleDto { RoleName = "业务员" }));
            await RunAsync(() => roles.SetPermissionAsync(new RoleDto { Id = role.Id, FuncIds = new List<string> { "Admin", "Admin_UserManager" } }));
            // The new user holds the role, and LoginAs makes the following menu calls run as that
            // user.
            CreateUser("zhang", role.Id);
            await LoginAs("zhang", "zhang");
            var session = Resolve<SessionAppService>();

            Assert.Equal(new[] { "Admin_UserManager" }, (await RunAsync(() => session.GetMenus())).Single().Child.Select(x => x.Id));
            await RunAsync(() => roles.SetPermissionAsync(new RoleDto { Id = role.Id, FuncIds = new List<string> { "Admin", "Admin_UserManager", "Admin_RoleManager" } }));
            // Granting a new function doesn't change the menu yet because the earlier result is
            // cached. DeleteCache makes the next call rebuild it with both children.
            Assert.Single((await RunAsync(() => session.GetMenus())).Single().Child);
            Run(() => session.DeleteCache());
            Assert.Equal(new[] { "Admin_RoleManager", "Admin_UserManager" }, (await RunAsync(() => session.GetMenus())).Single().Child.Select(x => x.Id).OrderBy(x => x));
        }

        [Fact]
        public async Task Session_gives_login_info_main_and_platform_accounts_and_stores_the_push_device()
        {
            var session = Resolve<SessionAppService>();
            // The default session is the platform Admin, whose login info shows the platform
            // organization and the user management permission.
            var login = await RunAsync(() => session.GetLoginUser());
            Assert.Equal("平台", login.OrgName);
            Assert.Contains("Admin_UserManager", login.Permits);
            // Flags user 1 as admin directly in the database so GetPlatFormUser can find it.
            UsingDbContext(db => { db.Users.Single(x => x.Id == 1).IsAdmin = true; return db.SaveChanges(); });
            Assert.Equal("Admin", Run(() => session.GetPlatFormUser()).LoginName);

            // The device id is returned and stored on user 1. Posting the literal value empty
            // stores no text.
            Assert.Equal("dev1", Run(() => session.PostRegisterDeviceId("dev1")));
            Assert.Equal("dev1", UsingDbContext(db => db.Users.Single(x => x.Id == 1).DeviceId));
            Run(() => session.PostRegisterDeviceId("empty"));
            Assert.Equal("", UsingDbContext(db => db.Users.Single(x => x.Id == 1).DeviceId));
        }

        [Fact]
        public async Task Settings_are_kept_per_application_organization_and_user()
        {
            var settings = Resolve<SettingAppService>();
            // System settings are saved and then read back by name.
            Assert.True(Run(() => settings.Save(new List<Setting> { new Setting { Name = "Sys.ResetPassword", Value = "r1" } })));
            Assert.Equal("r1", Run(() => settings.GetSysAllSetting()).Single(x => x.Name == "Sys.ResetPassword").Value);

            // Organization settings are stored for the current organization and can be read by
            // name plus org id.
            Assert.True(Run(() => settings.UpdateOrgSetting(new List<Setting> { new Setting { Name = "Org.Print", Value = "1" } })));
            Assert.Equal("1", Run(() => settings.GetOrgAllSetting()).Single(x => x.Name == "Org.Print").Value);
            Assert.Equal("1", Run(() => settings.GetOrgSettingValue("Org.Print", PlatformOrgId)));

            // The user notification setting takes comma-separated ids and is read back as a split
            // list.
            Run(() => settings.SetUserNotifications(new EntityDto<string>("10,11")));
            Assert.Equal(new[] { "10", "11" }, Run(() => settings.GetUserNotifications()));

            //系统参数只有后台管理的用户可以保存
            CreateUser("zhang");
            await LoginAs("zhang", "zhang");
            // Runs the authorization check for Save as the non-admin user, which must throw
            // AbpAuthorizationException.
            await Assert.ThrowsAsync<AbpAuthorizationException>(() => Resolve<IAuthorizationHelper>().AuthorizeAsync(typeof(SettingAppService).GetMethod("Save"), typeof(SettingAppService)));
        }
    }
}
