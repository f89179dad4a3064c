using Microsoft.AspNetCore.Mvc.Formatters;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace DALREREL.TORNEVEL.Controllers
{
    /// <summary>
    /// 按 HttpResponseMessage 的状态、头和内容输出（UpLoadController.Export 返回 HttpResponseMessage）
    /// </summary>
    public class HttpResponseMessageOutputFormatter : IOutputFormatter
    {
        public bool CanWriteResult(OutputFormatterCanWriteContext context)
        {
            return context.Object is HttpResponseMessage;
        }

        public async Task WriteAsync(OutputFormatterWriteContext context)
        {
            var message = (HttpResponseMessage)context.Object;
            var response = context.HttpContext.Response;
            response.StatusCode = (int)message.StatusCode;
            foreach (var header in message.Headers.Concat(message.Content?.Headers ?? Enumerable.Empty<System.Collections.Generic.KeyValuePair<string, System.Collections.Generic.IEnumerable<string>>>()))
                response.Headers[header.Key] = header.Value.ToArray();
            if (message.Content != null)
                await message.Content.CopyToAsync(response.Body);
        }
    }
}
