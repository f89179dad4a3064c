/*
 * Runs the real host from Program.CreateHostBuilder in a fresh temporary content root on a free
 * loopback port, then drives it over HTTP and SignalR. The test logs in through TokenAuth and
 * calls one endpoint per module with the bearer token. It checks that an anonymous call is
 * rejected and that the export endpoint returns an Excel content type. It then registers a device
 * id, connects to the hub with the encrypted token and waits until the online client manager lists
 * the connection. Finally it sends a notification in a unit of work and expects it both on the hub
 * and in the mobile push client's Sent record.
 */
using Abp.Dependency;
using Abp.Domain.Uow;
using DALREREL.TORNEVEL.MobilePush;
using DALREREL.TORNEVEL.Notifications;
using DALREREL.TORNEVEL.Web.Host.Startup;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.Hosting;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace DALREREL.TORNEVEL.Tests.Web
{
    /// <summary>
    /// The program runs on ABP's static IocManager.Instance, which some ABP parts share: alone, after the other tests.
    /// </summary>
    [CollectionDefinition("Program", DisableParallelization = true)]
    public class ProgramCollection
    {
    }

    /// <summary>
    /// The program itself, started as the README starts it, on a free port and a fresh folder.
    /// </summary>
    [Collection("Program")]
    public class ProgramTests : IAsyncLifetime
    {
        /// <summary>
        /// Built and started in InitializeAsync, then stopped and disposed in DisposeAsync.
        /// </summary>
        private IHost _host;
        private string _url;
        /// <summary>
        /// One client serves every request in the test, including the export download.
        /// </summary>
        private readonly HttpClient _client = new HttpClient();

        public async Task InitializeAsync()
        {
            var root = Path.Combine(Path.GetTempPath(), "tornevel-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(root, "wwwroot"));
            File.Copy(Path.Combine(AppContext.BaseDirectory, "appsettings.json"), Path.Combine(root, "appsettings.json"));
            // Binding to port 0 lets the operating system pick a free port. The listener is
            // stopped straight away so the host can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            _url = "http://localhost:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // --contentRoot and --urls are read as host configuration, which points the program at
            // the temporary folder and the chosen port.
            _host = Program.CreateHostBuilder(new[] { "--contentRoot", root, "--urls", _url }).Build();
            await _host.StartAsync();
        }

        public async Task DisposeAsync()
        {
            await _host.StopAsync();
            _host.Dispose();
        }

        private async Task<JObject> Call(HttpMethod method, string path, string token, string json = null)
        {
            var request = new HttpRequestMessage(method, _url + path);
            if (token != null)
                request.Headers.Add("Authorization", "Bearer " + token);
            if (json != null)
                request.Content = new StringContent(json, Encoding.UTF8, "application/json");
            var response = await _client.SendAsync(request);
            // Every body is parsed as a JSON object whatever the status code; JObject.Parse throws
            // otherwise. The callers read success, result or unAuthorizedRequest from it.
            return JObject.Parse(await response.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task The_program_serves_every_module_and_hands_a_notification_to_the_hub_and_the_push_stand_in()
        {
            // The login result supplies accessToken for headers, encryptedAccessToken for the hub
            // and userId as the notification recipient.
            var login = (JObject)(await Call(HttpMethod.Post, "/api/TokenAuth/Authenticate", null,
                "{\"userNameOrEmailAddress\":\"Admin\",\"password\":\"123qwe\"}"))["result"];
            var token = (string)login["accessToken"];

            foreach (var path in new[] { "Pub/Dict/GetAllList", "Admin/Session/GetLoginUser", "CBM/Contract/GetAll",
                         "TM/Plan/GetAll?Sorting=Id", "SI/AssaySub/GetAll?Sorting=Id", "AC/Invoice/GetAll" })
                Assert.True((bool)(await Call(HttpMethod.Get, "/api/services/" + path, token))["success"], path);
            // The same endpoint without a token must report unAuthorizedRequest.
            Assert.True((bool)(await Call(HttpMethod.Get, "/api/services/AC/Invoice/GetAll", null))["unAuthorizedRequest"]);
            var export = await _client.GetAsync(_url + "/api/UpLoad/Export");
            Assert.Equal("application/vnd.ms-excel", export.Content.Headers.ContentType.MediaType);

            // The response is not checked. The registered device-1 is what the final push
            // assertion looks for.
            await Call(HttpMethod.Post, "/api/services/Admin/Session/PostRegisterDeviceId?deviceId=device-1", token);
            // TrySetResult keeps the first content and ignores any further messages instead of
            // throwing.
            var received = new TaskCompletionSource<string>();
            var connection = new HubConnectionBuilder()
                .WithUrl(_url + "/signalr?enc_auth_token=" + WebUtility.UrlEncode((string)login["encryptedAccessToken"]))
                .Build();
            connection.On<System.Text.Json.JsonElement>("getNotification", n => received.TrySetResult(n.GetProperty("notification").GetProperty("data").GetProperty("content").GetString()));
            await connection.StartAsync();
            //the hub registers the client after the handshake
            var onlineClients = IocManager.Instance.Resolve<Abp.RealTime.IOnlineClientManager>();
            // This polls up to 50 times at 100 ms, about 5 s. If no client appears, the test goes
            // on and fails later at the 10 s wait.
            for (var i = 0; i < 50 && (await onlineClients.GetAllClientsAsync()).Count == 0; i++)
                await Task.Delay(100);

            // SendMessageAsync runs inside a unit of work that CompleteAsync commits before
            // delivery is checked.
            using (var uow = IocManager.Instance.Resolve<IUnitOfWorkManager>().Begin())
            {
                await IocManager.Instance.Resolve<NotificationService>().SendMessageAsync(
                    new NotifyData { MsgCode = "0701", Title = "预付款", Content = "合同需支付预付款" }, (long)login["userId"]);
                await uow.CompleteAsync();
            }

            // WhenAny returns whichever task finished first, so received.Task is returned only if
            // the message arrived within 10 s.
            Assert.Same(received.Task, await Task.WhenAny(received.Task, Task.Delay(10000)));
            // The task has completed by now, so Result returns without blocking.
            Assert.Equal("合同需支付预付款", received.Task.Result);
            // The push record is matched as a device id, title and content tuple.
            Assert.Contains(("device-1", "预付款", "合同需支付预付款"), IocManager.Instance.Resolve<MobilePushClientStandIn>().Sent);
            await connection.DisposeAsync();
        }
    }
}
