// Stand-in for the SMS host (cannot be had): records each message it is asked to send.
using System.Collections.Generic;
using System.Threading.Tasks;
using Abp.Dependency;

namespace DALREREL.TORNEVEL.Core.Message
{
    /// <summary>The SMS host's client interface.</summary>
    public interface ISMSService
    {
        Task<bool> SendMessageAsync(string phone, string content);
    }

    /// <summary>Records (phone, content) instead of sending; a run can read them from Sent.</summary>
    public class SmsServiceStandIn : ISMSService, ISingletonDependency
    {
        public List<(string Phone, string Content)> Sent { get; } = new List<(string Phone, string Content)>();

        public Task<bool> SendMessageAsync(string phone, string content)
        {
            lock (Sent) Sent.Add((phone, content));
            return Task.FromResult(true);
        }
    }
}
