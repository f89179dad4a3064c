/*
 * MVC output formatter that writes an HttpResponseMessage returned by an action as the actual HTTP
 * response instead of serializing it. It accepts the message either directly or as the Result of
 * ABP's AjaxResponse wrapper, and copies the status code, headers and body.
 */
using Abp.Web.Models;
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
            // Claims the result only when a message can be found, so every other result falls to
            // the remaining formatters.
            return GetMessage(context.Object) != null;
        }

        //ABP 把动作结果包装在 AjaxResponse 中
        private static HttpResponseMessage GetMessage(object result)
        {
            // A plain message is taken first, otherwise AjaxResponse.Result is unwrapped; anything
            // else yields null.
            return result as HttpResponseMessage ?? (result as AjaxResponse)?.Result as HttpResponseMessage;
        }

        public async Task WriteAsync(OutputFormatterWriteContext context)
        {
            var message = GetMessage(context.Object);
            var response = context.HttpContext.Response;
            response.StatusCode = (int)message.StatusCode;
            // Message headers come first, then content headers. Each assignment replaces earlier
            // values, so on a shared name the content header wins.
            foreach (var header in message.Headers.Concat(message.Content?.Headers ?? Enumerable.Empty<System.Collections.Generic.KeyValuePair<string, System.Collections.Generic.IEnumerable<string>>>()))
                response.Headers[header.Key] = header.Value.ToArray();
            // Content may be null; then only the status and headers are sent.
            if (message.Content != null)
                await message.Content.CopyToAsync(response.Body);
        }
    }
}
