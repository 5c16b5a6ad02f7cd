/*
 * Produces a fixed-width code from a property of the generation target.
 * EmployeeCodeGeneratorInterceptor parses <Employee:Path> or <Employee:Path:Width> tokens,
 * ignoring case, into an EmployeeCodeGenerator. Its Generate follows the dotted path from
 * context.Target by reflection and pads or cuts the value to the width.
 */
using System;
using ZalvoLio.Frame.CodeRule;
using ZalvoLio.Common;
using System.Reflection;
using ZalvoLio.Frame.CodeRule.ExtentionMethods;
using System.Text.RegularExpressions;

namespace ZalvoLio.CodeRule
{
    /// <summary>
    /// 员工内码生成器
    /// </summary>
    public class EmployeeCodeGenerator : ICodeGenerator
    {
        private string m_PropertyName;
        private int m_Width;

        public EmployeeCodeGenerator(string PropertyName, int Width)
        {
            Check.MustNotNullAndNotWhiteSpace(PropertyName, "TypeID");
            m_PropertyName = PropertyName;
            m_Width = Width;
        }
        public string Generate(GenerateContext context)
        {
            // A null context or target, or any null or missing step on the path, yields Width
            // zeros, e.g. "000" for width 3.
            if (context != null && context.Target != null)
            {
                string[] properties = m_PropertyName.Split(new char[] { '.' });

                object target = context.Target;
                foreach (var property in properties)
                {
                    target = GetProperty(target, property);
                    if (target == null)
                    {
                        break;
                    }
                }
                if (target == null)
                {
                    return new string('0', m_Width);
                }
                else
                {
                    // Short values are left-padded with '0', and long ones keep their first Width
                    // characters: value 7 with width 3 gives "007", and "12345" gives "123".
                    if (target.ToString().Length <= m_Width)
                    {
                        return target.ToString().PadLeft(m_Width, '0');
                    }
                    else
                    {
                        return target.ToString().Substring(0, m_Width);
                    }
                }
            }
            else
            {
                return new string('0', m_Width);
            }
        }
        private object GetProperty(object o, string property)
        {
            // Public instance properties are matched ignoring case, so "serialnumber" finds
            // SerialNumber; a property that does not exist returns null, the same as a null value.
            PropertyInfo pi = o.GetType().GetProperty(property, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            if (pi != null)
                return pi.GetValue(o, null);
            return null;
        }
    }

    /// <summary>
    /// 员工内码生成器拦截器
    /// </summary>
    public class EmployeeCodeGeneratorInterceptor : ICodeRuleInterceptor
    {
        /// <summary>
        /// Same shape as the department pattern, but IgnoreCase. BuildRuleString emits tokens such
        /// as "&lt;Employee:CurUserLoginInfo.SerialNumber:4&gt;", whose path resolves against
        /// GenerateContextTarget.
        /// </summary>
        private static readonly Regex _Regex = new Regex(@"<Employee:(?<PropertyName>.*?)(:(?<Width>\d*?))?>", RegexOptions.IgnoreCase);

        #region ICodeRuleInterceptor 成员

        public ICodeGenerator Intercept(string codeRule)
        {
            Match match = _Regex.Match(codeRule);
            //属性名
            string PropertyName = match.Groups["PropertyName"].Value;
            //员工内码长度
            string strWidth = match.Groups["Width"].Value;
            //员工内码长度
            int Width = string.IsNullOrEmpty(strWidth) ? 2 : int.Parse(strWidth);
            //返回员工内码生成器
            return new EmployeeCodeGenerator(PropertyName, Width);
        }

        public bool IsMatch(string codeRule)
        {
            return _Regex.IsMatch(codeRule);
        }

        #endregion
    }
}
