/*
 * Supports <Seed:key:width> pieces. The interceptor parses the key and width and builds a
 * generator that shares the interceptor's ISeedStore. Each Generate call takes the next value for
 * that key from the store and left-pads it with zeros. A rule with two seed pieces therefore draws
 * from the store twice per code.
 */
using System;
using System.Text.RegularExpressions;
using ZalvoLio.Frame.CodeRule.ExtentionMethods;

namespace ZalvoLio.Frame.CodeRule.Generators
{
    /// <summary>
    /// 种子(流水号)代码生成器：每次生成从种子存储取下一个种子值，左补0到指定宽度，
    /// 如"&lt;Seed:Fee_0_20240501:3&gt;"的第7个号为"007"；超过宽度的值不截断
    /// </summary>
    public class SeedCodeGenerator : ICodeGenerator
    {
        private ISeedStore m_SeedStore;
        private string m_SeedKey;
        private int m_Width;

        public SeedCodeGenerator(ISeedStore seedStore, string seedKey, int width)
        {
            if (seedStore == null)
            {
                throw new ArgumentNullException("seedStore");
            }
            // "<Seed::3>" passes the regex but has an empty key, so Intercept throws
            // ArgumentException here.
            Check.MustNotNullAndNotWhiteSpace(seedKey, "种子键");
            m_SeedStore = seedStore;
            m_SeedKey = seedKey;
            m_Width = width;
        }

        #region ICodeGenerator 成员
        public string Generate(GenerateContext context)
        {
            // PadLeft only widens: 7 with width 3 gives "007", 1234 gives "1234", and width 0
            // leaves the number as it is.
            return m_SeedStore.NextSeed(m_SeedKey).ToString().PadLeft(m_Width, '0');
        }
        #endregion
    }

    /// <summary>
    /// 种子代码生成器拦截器："&lt;Seed:种子键:宽度&gt;"，未给宽度时为3
    /// </summary>
    public class SeedCodeGeneratorInterceptor : ICodeRuleInterceptor
    {
        /// <summary>
        /// The key stops at the first ':' and the width part is optional; "&lt;Seed:k:&gt;" gives
        /// an empty width, which becomes the default 3.
        /// </summary>
        private static readonly Regex _Regex = new Regex(@"<Seed:(?<SeedKey>[^<>:]*)(:(?<Width>\d*))?>");

        private ISeedStore m_SeedStore;

        public SeedCodeGeneratorInterceptor(ISeedStore seedStore)
        {
            if (seedStore == null)
            {
                throw new ArgumentNullException("seedStore");
            }
            m_SeedStore = seedStore;
        }

        #region ICodeRuleInterceptor 成员

        public ICodeGenerator Intercept(string codeRule)
        {
            Match match = _Regex.Match(codeRule);
            string strWidth = match.Groups["Width"].Value;
            // A digit string too large for int makes int.Parse throw OverflowException.
            int width = string.IsNullOrEmpty(strWidth) ? 3 : int.Parse(strWidth);
            return new SeedCodeGenerator(m_SeedStore, match.Groups["SeedKey"].Value, width);
        }

        public bool IsMatch(string codeRule)
        {
            return _Regex.IsMatch(codeRule);
        }

        #endregion
    }
}
