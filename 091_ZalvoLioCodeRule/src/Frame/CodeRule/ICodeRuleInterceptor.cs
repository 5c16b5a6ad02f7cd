namespace ZalvoLio.Frame.CodeRule
{
    /// <summary>
    /// 编码规则拦截器：识别规则中的一段，并返回生成这段编码的生成器
    /// </summary>
    public interface ICodeRuleInterceptor
    {
        /// <summary>
        /// 为规则返回代码生成器
        /// </summary>
        /// <param name="codeRule">规则(片段)</param>
        /// <returns></returns>
        ICodeGenerator Intercept(string codeRule);

        /// <summary>
        /// 本拦截器是否识别此规则(片段)
        /// </summary>
        /// <param name="codeRule">规则(片段)</param>
        /// <returns></returns>
        bool IsMatch(string codeRule);
    }
}
