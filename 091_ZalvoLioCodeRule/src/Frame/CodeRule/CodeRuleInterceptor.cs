/*
 * Combines several code-rule interceptors into one. A rule string is cut into <...> tokens and the
 * plain text around them, each piece goes to the first registered interceptor that accepts it, and
 * the resulting generators are wrapped in one composite that concatenates their output.
 * Interceptors must be registered before Intercept or IsMatch is used. IsMatch runs the same split
 * and lookup, so a rule it accepts yields a generator for every piece as long as the registrations
 * stay the same. A null or empty rule has no pieces, so it matches and generates an empty code.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace ZalvoLio.Frame.CodeRule
{
    /// <summary>
    /// 组合编码规则拦截器
    /// 规则串由标记"&lt;名称:参数...&gt;"和标记之间的普通文本组成，如"&lt;Date:yyyyMM&gt;-FY-&lt;Seed:Fee_0_202405:3&gt;"；
    /// 每一段交给第一个识别它的已注册拦截器(按注册顺序)，生成的编码按段的顺序连接起来。
    /// </summary>
    public class CodeRuleInterceptor : ICodeRuleInterceptor
    {
        /// <summary>
        /// 一个标记：尖括号括起、中间不含尖括号的一段
        /// </summary>
        private static readonly Regex _TokenRegex = new Regex(@"<[^<>]*>");

        /// <summary>
        /// The search follows registration order, so an earlier interceptor takes every piece it
        /// accepts, even when a later one would also accept it.
        /// </summary>
        private readonly List<ICodeRuleInterceptor> m_Interceptors = new List<ICodeRuleInterceptor>();

        /// <summary>
        /// 注册拦截器(先注册的先试)
        /// </summary>
        /// <param name="interceptor"></param>
        /// <returns>本对象，可连续注册</returns>
        public CodeRuleInterceptor RegisterInterceptor(ICodeRuleInterceptor interceptor)
        {
            if (interceptor == null)
            {
                // Rejecting null here keeps Find from ever calling IsMatch on a null entry.
                throw new ArgumentNullException("interceptor");
            }
            m_Interceptors.Add(interceptor);
            return this;
        }

        #region ICodeRuleInterceptor 成员

        public ICodeGenerator Intercept(string codeRule)
        {
            List<ICodeGenerator> generators = new List<ICodeGenerator>();
            foreach (string segment in Split(codeRule))
            {
                ICodeRuleInterceptor interceptor = Find(segment);
                if (interceptor == null)
                {
                    // One unknown piece fails the whole rule; e.g. "<Foo:1>" fails when only the
                    // date, literal and seed interceptors are registered.
                    throw new NotSupportedException(string.Format("编码规则中的“{0}”无法识别", segment));
                }
                generators.Add(interceptor.Intercept(segment));
            }
            return new CompositeCodeGenerator(generators);
        }

        public bool IsMatch(string codeRule)
        {
            foreach (string segment in Split(codeRule))
            {
                if (Find(segment) == null)
                {
                    return false;
                }
            }
            return true;
        }

        #endregion

        private ICodeRuleInterceptor Find(string segment)
        {
            foreach (ICodeRuleInterceptor interceptor in m_Interceptors)
            {
                if (interceptor.IsMatch(segment))
                {
                    return interceptor;
                }
            }
            return null;
        }

        /// <summary>
        /// 把规则串切成标记和普通文本段(空规则没有段)
        /// </summary>
        private static List<string> Split(string codeRule)
        {
            List<string> segments = new List<string>();
            if (string.IsNullOrEmpty(codeRule))
            {
                return segments;
            }
            int pos = 0;
            // Example: "<Date:yyyyMM>-FY-<Seed:Fee:3>" yields "<Date:yyyyMM>", "-FY-" and
            // "<Seed:Fee:3>". A '<' without a closing '>' stays inside plain text, because the
            // pattern needs both brackets.
            foreach (Match m in _TokenRegex.Matches(codeRule))
            {
                // Zero-length gaps are skipped, so two adjacent tokens produce no empty text piece
                // between them.
                if (m.Index > pos)
                {
                    segments.Add(codeRule.Substring(pos, m.Index - pos));
                }
                segments.Add(m.Value);
                pos = m.Index + m.Length;
            }
            // Text after the last token, or the whole rule when it has no token, becomes the final
            // piece.
            if (pos < codeRule.Length)
            {
                segments.Add(codeRule.Substring(pos));
            }
            return segments;
        }

        /// <summary>
        /// 依次执行各段的生成器并连接结果
        /// </summary>
        private class CompositeCodeGenerator : ICodeGenerator
        {
            private readonly List<ICodeGenerator> m_Generators;

            public CompositeCodeGenerator(List<ICodeGenerator> generators)
            {
                m_Generators = generators;
            }

            /// <summary>
            /// Pieces run in rule order with the same context, so each call advances every seed in
            /// the rule once.
            /// </summary>
            public string Generate(GenerateContext context)
            {
                StringBuilder code = new StringBuilder();
                foreach (ICodeGenerator generator in m_Generators)
                {
                    code.Append(generator.Generate(context));
                }
                return code.ToString();
            }
        }
    }
}
