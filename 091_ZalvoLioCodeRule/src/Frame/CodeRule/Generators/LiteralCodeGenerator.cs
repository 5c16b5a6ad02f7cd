/*
 * Supports the plain-text pieces of a code rule: the interceptor accepts any non-empty piece that
 * is not a single whole <...> token, and the generator returns that text unchanged on every call.
 */
using System.Text.RegularExpressions;

namespace ZalvoLio.Frame.CodeRule.Generators
{
    /// <summary>
    /// 常量代码生成器：原样输出规则中的普通文本(如前缀"FY"、连接符"-")
    /// </summary>
    public class LiteralCodeGenerator : ICodeGenerator
    {
        private string m_Literal;

        public LiteralCodeGenerator(string literal)
        {
            // Null becomes empty, so Generate never returns null.
            m_Literal = literal ?? string.Empty;
        }

        #region ICodeGenerator 成员
        public string Generate(GenerateContext context)
        {
            return m_Literal;
        }
        #endregion
    }

    /// <summary>
    /// 常量代码生成器拦截器：识别不是"&lt;...&gt;"标记的片段
    /// </summary>
    public class LiteralCodeGeneratorInterceptor : ICodeRuleInterceptor
    {
        /// <summary>
        /// Anchored at both ends, so "a&lt;b&gt;" taken as a whole counts as plain text while
        /// "&lt;b&gt;" does not.
        /// </summary>
        private static readonly Regex _TokenRegex = new Regex(@"^<[^<>]*>$");

        #region ICodeRuleInterceptor 成员

        public ICodeGenerator Intercept(string codeRule)
        {
            return new LiteralCodeGenerator(codeRule);
        }

        public bool IsMatch(string codeRule)
        {
            return !string.IsNullOrEmpty(codeRule) && !_TokenRegex.IsMatch(codeRule);
        }

        #endregion
    }
}
