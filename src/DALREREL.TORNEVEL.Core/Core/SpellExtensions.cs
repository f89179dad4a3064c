/*
 * Turns Chinese text into the upper-case first letters of each character's pinyin. It encodes each
 * character as GB2312 and finds which letter's code range the two-byte code falls in. The static
 * constructor registers the code-pages provider, which GB2312 needs on .NET Core. The file also
 * declares the ICustomerService interface.
 */
using System.Text;

namespace DALREREL.TORNEVEL.Core
{
    public static class SpellExtensions
    {
        //GB2312 一级汉字按拼音排序，各首字母的起始区位码
        private static readonly int[] AreaCodes = { 0xB0A1, 0xB0C5, 0xB2C1, 0xB4EE, 0xB6EA, 0xB7A2, 0xB8C1, 0xB9FE, 0xBBF7, 0xBFA6, 0xC0AC, 0xC2E8,
            0xC4C3, 0xC5B6, 0xC5BE, 0xC6DA, 0xC8BB, 0xC8F6, 0xCBFA, 0xCDDA, 0xCEF4, 0xD1B9, 0xD4D1, 0xD7FA };
        /// <summary>
        /// Letters[i] covers codes from AreaCodes[i] up to just below AreaCodes[i+1]; the last
        /// AreaCodes entry only closes the final range.
        /// </summary>
        private const string Letters = "ABCDEFGHJKLMNOPQRSTWXYZ";

        static SpellExtensions()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        /// <summary>
        /// 取汉字拼音首字母（其他字符原样保留）
        /// </summary>
        public static string GetSimpleSpell(this string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;
            var gb2312 = Encoding.GetEncoding("GB2312");
            var result = new StringBuilder();
            foreach (var ch in text)
            {
                var bytes = gb2312.GetBytes(ch.ToString());
                // Single-byte results such as ASCII letters and digits are kept, upper-cased.
                if (bytes.Length < 2)
                {
                    result.Append(char.ToUpper(ch));
                    continue;
                }
                // The two bytes form the code high byte first; for example, bytes 0xB0 and 0xA1
                // give 0xB0A1, the start of the first range, so the letter is A.
                var code = bytes[0] * 256 + bytes[1];
                var letter = '\0';
                // Scans downward for the highest range start not above the code. Codes below the
                // first start, or at or above 0xD7FA, get no letter, and those characters are
                // dropped.
                for (var i = Letters.Length - 1; i >= 0; i--)
                {
                    if (code >= AreaCodes[i])
                    {
                        letter = code < 0xD7FA ? Letters[i] : '\0';
                        break;
                    }
                }
                if (letter != '\0')
                    result.Append(letter);
            }
            return result.ToString();
        }
    }

    /// <summary>
    /// 客户服务
    /// </summary>
    public interface ICustomerService
    {
        bool AddAssociated(System.Guid customerId);
    }
}
