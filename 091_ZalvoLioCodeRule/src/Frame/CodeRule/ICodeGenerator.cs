namespace ZalvoLio.Frame.CodeRule
{
    /// <summary>
    /// 代码生成器：生成编码规则中一段的文本
    /// </summary>
    public interface ICodeGenerator
    {
        /// <summary>
        /// 生成一段编码
        /// </summary>
        /// <param name="context">生成上下文(Target为调用者传入的对象)</param>
        /// <returns></returns>
        string Generate(GenerateContext context);
    }
}
