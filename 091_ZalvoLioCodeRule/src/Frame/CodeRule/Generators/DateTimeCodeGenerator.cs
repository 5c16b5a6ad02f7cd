/*
 * Supports <Date:format> pieces of a code rule. The interceptor pulls out the format, and the
 * generator formats the current local time with it on every call, ignoring the context, so the
 * same rule gives a new value once the date changes.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace ZalvoLio.Frame.CodeRule.Generators
{
    /// <summary>
    /// 日期代码生成器：按格式输出当前日期，如"&lt;Date:yyyyMMdd&gt;"得"20240501"
    /// </summary>
    public class DateTimeCodeGenerator : ICodeGenerator
    {
        private string m_Format;

        public DateTimeCodeGenerator(string format)
        {
            // 未给格式时按年月日
            m_Format = string.IsNullOrEmpty(format) ? "yyyyMMdd" : format;
        }

        #region ICodeGenerator 成员
        public string Generate(GenerateContext context)
        {
            // 固定区域性，格式中的"/"、":"原样输出，不随系统的日期分隔符变化
            return DateTime.Now.ToString(m_Format, CultureInfo.InvariantCulture);
        }
        #endregion
    }

    /// <summary>
    /// 日期代码生成器拦截器
    /// </summary>
    public class DateTimeCodeGeneratorInterceptor : ICodeRuleInterceptor
    {
        /// <summary>
        /// "&lt;Date:&gt;" also matches, with an empty Format, which the generator turns into
        /// yyyyMMdd.
        /// </summary>
        private static readonly Regex _Regex = new Regex(@"<Date:(?<Format>[^<>]*)>");

        #region ICodeRuleInterceptor 成员

        public ICodeGenerator Intercept(string codeRule)
        {
            // Relies on IsMatch having passed; on a non-matching string the group value is empty
            // and the default format is used.
            Match match = _Regex.Match(codeRule);
            return new DateTimeCodeGenerator(match.Groups["Format"].Value);
        }

        public bool IsMatch(string codeRule)
        {
            return _Regex.IsMatch(codeRule);
        }

        #endregion
    }
}
