// Stand-in for the mobile push host (cannot be had): records each push it is asked to send.
using System.Collections.Generic;
using System.Threading.Tasks;
using Abp.Dependency;

namespace DALREREL.TORNEVEL.MobilePush
{
    /// <summary>The push host's client interface: a message to the devices with these ids.</summary>
    public interface IMobilePushClient
    {
        Task PushAsync(string deviceId, string title, string content);
    }

    /// <summary>Records (device id, title, content) instead of pushing; a run can read them from Sent.</summary>
    public class MobilePushClientStandIn : IMobilePushClient, ISingletonDependency
    {
        public List<(string DeviceId, string Title, string Content)> Sent { get; } = new List<(string DeviceId, string Title, string Content)>();

        public Task PushAsync(string deviceId, string title, string content)
        {
            lock (Sent) Sent.Add((deviceId, title, content));
            return Task.CompletedTask;
        }
    }
}
