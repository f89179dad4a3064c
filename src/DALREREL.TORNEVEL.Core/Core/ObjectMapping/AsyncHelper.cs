/*
 * Runs an async delegate and turns any failure into a UserFriendlyException, so its message
 * reaches the client.
 */
using Abp.UI;
using System;
using System.Threading.Tasks;

namespace DALREREL.TORNEVEL.Core.ObjectMapping
{
    /// <summary>
    /// 异步执行帮助类
    /// </summary>
    public static class AsyncHelper
    {
        /// <summary>
        /// 执行异步方法，异常转为前端可见的提示
        /// </summary>
        public static async Task<T> TryCatchRun<T>(Func<Task<T>> func)
        {
            try
            {
                return await func();
            }
            catch (UserFriendlyException)
            {
                // Already user-facing, so it is rethrown as is, keeping its details and stack.
                throw;
            }
            catch (Exception ex)
            {
                // Any other exception keeps only its Message as the visible text; the original
                // becomes the inner exception.
                throw new UserFriendlyException(ex.Message, ex);
            }
        }
    }
}
