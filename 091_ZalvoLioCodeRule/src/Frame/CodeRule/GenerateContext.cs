namespace ZalvoLio.Frame.CodeRule
{
    /// <summary>
    /// 编码生成上下文
    /// </summary>
    public class GenerateContext
    {
        /// <summary>
        /// 目标对象，作为ICodeGenerator.Generate的参数传给各生成器(如员工内码从它的属性中读取)
        /// </summary>
        public object Target { get; set; }
    }
}
