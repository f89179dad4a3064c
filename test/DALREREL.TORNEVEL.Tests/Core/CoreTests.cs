/*
 * Exercises the core web-host features end to end against the test database: token login and
 * account lockout, the authorization check, file upload and download through the upload
 * controller, notification storage and layered settings. Each test resolves real services from the
 * container, calls them inside units of work where writes must be committed, and then reads rows
 * back with UsingDbContext to check what was stored. The session's UserId and OrgId identify the
 * signed-in test user, and several assertions compare against them.
 */
using Abp.Authorization;
using Abp.Domain.Repositories;
using Abp.Notifications;
using Abp.UI;
using DALREREL.TORNEVEL.Configuration;
using DALREREL.TORNEVEL.Controllers;
using DALREREL.TORNEVEL.Core;
using DALREREL.TORNEVEL.Models.TokenAuth;
using DALREREL.TORNEVEL.Notifications;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Primitives;
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace DALREREL.TORNEVEL.Tests.Core
{
    public class CoreTests : TORNEVELTestBase
    {
        [Fact]
        public async Task Login_returns_a_token_with_user_and_organization_and_refuses_a_wrong_password()
        {
            // The first login must succeed with the seeded password, because its token is needed
            // for the claim checks below.
            var controller = Resolve<TokenAuthController>();
            var result = await controller.Authenticate(new AuthenticateModel { UserNameOrEmailAddress = "Admin", Password = "123qwe" });

            // The token is only parsed, not validated, so these assertions cover the claims
            // written into it and not its signature.
            var token = new JwtSecurityTokenHandler().ReadJwtToken(result.AccessToken);
            Assert.Equal(result.UserId.ToString(), token.Claims.First(c => c.Type == System.Security.Claims.ClaimTypes.NameIdentifier).Value);
            // The custom "OrgId" claim must match the session's organization, which ties the
            // issued token to the same organization the other tests run under.
            Assert.Equal(Session.OrgId.ToString(), token.Claims.First(c => c.Type == "OrgId").Value);
            var error = await Assert.ThrowsAsync<UserFriendlyException>(() =>
                controller.Authenticate(new AuthenticateModel { UserNameOrEmailAddress = "Admin", Password = "wrong" }));
            // The error text sits in Details rather than Message, so a change in where the
            // controller puts it breaks this assertion.
            Assert.Equal("用户名或密码错误", error.Details);

            //启用锁定的账号连续输错密码后被锁定
            UsingDbContext(db => { db.Users.Single(x => x.LoginName == "Admin").IsLockoutEnabled = true; return db.SaveChanges(); });
            // Five wrong passwords are enough to lock the account once lockout is enabled; the
            // counter may trip earlier, and the test does not check for that.
            for (int i = 0; i < 5; i++)
                await Assert.ThrowsAsync<UserFriendlyException>(() => controller.Authenticate(new AuthenticateModel { UserNameOrEmailAddress = "Admin", Password = "wrong" }));
            // The correct password is refused here, so the lock takes priority over the password
            // check.
            error = await Assert.ThrowsAsync<UserFriendlyException>(() => controller.Authenticate(new AuthenticateModel { UserNameOrEmailAddress = "Admin", Password = "123qwe" }));
            Assert.Equal("用户已锁定，请稍后再试", error.Details);
        }

        [Fact]
        public async Task AbpAuthorize_passes_a_logged_in_user_and_refuses_an_anonymous_one()
        {
            var attributes = new[] { new AbpAuthorizeAttribute() };
            // With the default test principal this call must complete without throwing.
            await Resolve<IAuthorizationHelper>().AuthorizeAsync(attributes);

            // Clearing the principal makes the same attributes fail, so the refusal comes from the
            // missing user and not from the attribute.
            Resolve<TestPrincipalAccessor>().Principal = null;
            await Assert.ThrowsAsync<AbpAuthorizationException>(() => Resolve<IAuthorizationHelper>().AuthorizeAsync(attributes));
        }

        [Fact]
        public void Uploaded_files_are_stored_under_the_web_root_and_can_be_deleted()
        {
            var controller = Resolve<UpLoadController>();
            var files = new FormFileCollection();
            var content = Encoding.UTF8.GetBytes("hello");
            // The form field is named "file" and the file name's extension is what the
            // controller's type check sees.
            files.Add(new FormFile(new MemoryStream(content), 0, content.Length, "file", "a.txt"));
            var form = new FormCollection(new Dictionary<string, StringValues> { ["folder"] = "/Contract" }, files);

            var result = controller.Post(null, form);
            // The result is read through reflection, so renaming LocalFileName fails here at run
            // time with a null reference and not at compile time.
            var url = (string)result.GetType().GetProperty("LocalFileName").GetValue(result);
            // Plain concatenation is used because url starts with "/"; Path.Combine would treat it
            // as rooted and drop the web root.
            var path = Resolve<IWebHostEnvironment>().WebRootPath + url;
            Assert.StartsWith("/Contract/", url);
            Assert.Equal("hello", File.ReadAllText(path));

            // Delete takes the same relative url that Post returned, not the full disk path.
            Assert.True(controller.Delete(url));
            Assert.False(File.Exists(path));

            //网页文件不保存
            var page = new FormFileCollection { new FormFile(new MemoryStream(content), 0, content.Length, "file", "b.html") };
            // An .html upload is refused with a bare BadRequestResult and nothing is written.
            Assert.IsType<BadRequestResult>(controller.Post(null, new FormCollection(new Dictionary<string, StringValues> { ["folder"] = "/Contract" }, page)));
        }

        [Fact]
        public async Task Excel_download_and_export_return_an_xls_file()
        {
            var controller = Resolve<UpLoadController>();
            // DownLoad returns a file stream, while Export below returns an HTTP message whose
            // content has to be read asynchronously.
            var download = Assert.IsType<FileStreamResult>(controller.DownLoad());
            Assert.Equal("application/vnd.ms-excel", download.ContentType);

            var export = controller.Export();
            Assert.Equal("application/vnd.ms-excel", export.Content.Headers.ContentType.MediaType);
            var bytes = await export.Content.ReadAsByteArrayAsync();
            Assert.Equal(new byte[] { 0xD0, 0xCF, 0x11, 0xE0 }, bytes.Take(4).ToArray()); // OLE2 (.xls) header
        }

        [Fact]
        public async Task A_notification_for_a_seeded_message_code_is_stored_as_the_users_unread_notification()
        {
            WithUnitOfWork(() =>
            {
                // Message code "9001" links to type 90, so the stored notification name has to be
                // resolved through the link's TypeCode.
                Resolve<IRepository<NotificationType>>().Insert(new NotificationType { Id = 90, NotificationName = "Test" });
                Resolve<IRepository<NotificationLink, string>>().Insert(new NotificationLink { Id = "9001", TypeCode = 90, Url = "/test" });
            });
            var userId = Session.UserId.Value;

            // Sending runs in its own unit of work so the user notification rows are committed
            // before the direct database reads below.
            await WithUnitOfWorkAsync(() => Resolve<NotificationService>().SendMessageAsync(
                new NotifyData { MsgCode = "9001", Title = "t", Content = "c", SendUserId = userId }, userId));

            var unread = UsingDbContext(db => db.UserNotifications.Where(x => x.UserId == userId && x.State == UserNotificationState.Unread).ToList());
            Assert.Single(unread);
            // The tenant notification is found through the user row's TenantNotificationId, and
            // its name shows that the type lookup succeeded.
            var stored = UsingDbContext(db => db.TenantNotifications.Single(x => x.Id == unread[0].TenantNotificationId));
            Assert.Equal("Test", stored.NotificationName);
        }

        [Fact]
        public void Settings_are_read_back_at_application_organization_and_user_level_and_passwords_are_encrypted()
        {
            var orgId = Session.OrgId.Value;
            var userId = Session.UserId.Value;
            WithUnitOfWork(() =>
            {
                var settings = Resolve<SettingService>();
                // Application, organization and user values are written in one unit of work; the
                // reads happen in a second one so they come from committed data.
                settings.ChangeSettingForApplication("Sys.DefaultPassword", "init123");
                settings.ChangeSettingForOrgization("Org.Name", "org-value", orgId);
                settings.ChangeSettingForUser("User.Notifications", "1,2", userId);
            });
            //机构继承的密码参数：与应用程序级读到同一明文
            UsingDbContext(db => db.Settings.Single(x => x.Name == "Sys.DefaultPassword").Inheritable = 1);

            WithUnitOfWork(() =>
            {
                var settings = Resolve<SettingService>();
                Assert.Equal("init123", settings.GetSettingValueForApplication("Sys.DefaultPassword"));
                Assert.Equal("org-value", settings.GetSettingValueForOrgization("Org.Name", orgId));
                // No organization value was written for this name, so the application value is
                // returned through inheritance.
                Assert.Equal("init123", settings.GetSettingValueForOrgization("Sys.DefaultPassword", orgId));
                // The application value is read again after the organization read, so that read
                // must leave it unchanged.
                Assert.Equal("init123", settings.GetSettingValueForApplication("Sys.DefaultPassword"));
                Assert.Equal("1,2", settings.GetSettingValueForUser("User.Notifications", userId));
            });
            // AsNoTracking reads the raw stored column; because it differs from "init123", the
            // plaintext is not stored as is.
            var stored = UsingDbContext(db => db.Settings.AsNoTracking().Single(x => x.Name == "Sys.DefaultPassword").Value);
            Assert.NotEqual("init123", stored);
        }
    }
}
