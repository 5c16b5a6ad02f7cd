/*
 * Supplies the context target passed to the generators, and handles department tokens.
 * DepCodeGeneratorInterceptor recognises <Department:Name> or <Department:Name:Width> tokens,
 * parses the name and width, and builds a DepCodeGenerator. That generator's Generate returns the
 * parsed name text as it is.
 */
using ZalvoLio.Frame.CodeRule;
using ZalvoLio.Common;
using ZalvoLio.Frame.CodeRule.ExtentionMethods;
using System.Text.RegularExpressions;

namespace ZalvoLio.CodeRule
{
    /// <summary>
    /// 用户上下文目标类(引用)
    /// </summary>
    public class GenerateContextTarget
    {
        /// <summary>
        /// 当前用户登录信息(引用)
        /// </summary>
        public Model.LoginUserInfo CurUserLoginInfo { get; set;}

        /// <summary>
        /// 用户部门类别(引用)
        /// </summary>
        public string DepartmentTypeID { get; set; }
    }

    /// <summary>
    /// 部门代码生成器
    /// </summary>
    public class DepCodeGenerator : CrmDalBase, ICodeGenerator
    {
        private string m_PropertyName;
        private int m_Width;

        public DepCodeGenerator(string PropertyName,int Width)
        {
            Check.MustNotNullAndNotWhiteSpace(PropertyName, "部门属性");
            m_PropertyName = PropertyName;
            m_Width = Width;
        }
        #region ICodeGenerator 成员
        public string Generate(GenerateContext context)
        {
            return m_PropertyName;
        }
        #endregion
    }

    /// <summary>
    /// 部门简码生成器拦截器
    /// </summary>
    public class DepCodeGeneratorInterceptor : ICodeRuleInterceptor
    {
        /// <summary>
        /// Case-sensitive pattern in which the lazy name stops at the first optional :digits before
        /// '&gt;'. For example, "&lt;Department:Code:3&gt;" gives PropertyName "Code" and Width
        /// "3", while "&lt;Department:Code&gt;" gives an empty Width.
        /// </summary>
        private static readonly Regex _Regex = new Regex(@"<Department:(?<PropertyName>.*?)(:(?<Width>\d*?))?>");
        #region ICodeRuleInterceptor 成员

        public ICodeGenerator Intercept(string codeRule)
        {
            // Intercept does not check that the match succeeded; on a failed match both groups are
            // empty strings, giving an empty PropertyName and the default width 2.
            Match match = _Regex.Match(codeRule);
            //属性名
            string PropertyName = match.Groups["PropertyName"].Value;
            //部门简码长度
            string strWidth = match.Groups["Width"].Value;
            //部门简码长度
            int Width = string.IsNullOrEmpty(strWidth) ? 2 : int.Parse(strWidth);
            //返回DepCode生成器
            return new DepCodeGenerator(PropertyName, Width);
        }

        public bool IsMatch(string codeRule)
        {
            return _Regex.IsMatch(codeRule);
        }

        #endregion
    }
}
