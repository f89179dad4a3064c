/*
 * Helpers that shorten text and strip markup from strings.
 */
using System;
using System.Text.RegularExpressions;

namespace DALREREL.TORNEVEL.Core
{
    /// <summary>
    /// C#字符串扩展方法
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// 大于指定长度时，截断并在尾部加后缀
        /// </summary>
        /// <param name="str"></param>
        /// <param name="length"></param>
        /// <param name="suffix"></param>
        /// <returns></returns>
        public static string Ellipsis(this string str, int length, string suffix = "…")
        {
            // Length counts UTF-16 chars: "abcdef" with length 4 gives "abcd…", while "abcd" is
            // returned unchanged.
            if (str.Length > length)
            {
                return str.Substring(0, length) + suffix;
            }
            else
            {
                return str;
            }
        }


        /// <summary>
        /// By default this removes every angle-bracket tag and each "&amp;nbsp;", then trims:
        /// "&lt;p&gt; Hi&amp;nbsp;&lt;/p&gt;" gives "Hi".
        /// </summary>
        public static string CleanFormat(this string str, string regex = @"<[^>]+>", string replaceData = "")
            => Regex.Replace(str, regex, replaceData).Replace("&nbsp;", "").Trim();
    }
}
