/*
 * Turns a code rule string into a bill code through one shared interceptor chain. The private
 * constructor builds a CodeRuleInterceptor and registers five interceptors on it, the seed one
 * backed by a DBSeedStore. Intance creates that object once and returns it afterwards. GetBillCode
 * wraps the caller's target in a GenerateContext, asks the chain for a generator for the rule and
 * returns what that generator produces.
 */
using ZalvoLio.Frame.CodeRule;
using ZalvoLio.Frame.CodeRule.Generators;

namespace ZalvoLio.CodeRule
{
    /// <summary>
    /// 代码生成器
    /// </summary>
    public class CodeGenerate
    {
        #region 定义一个代码生成器单件
        private static object m_object = new object();
        private static CodeGenerate _CodeGenerate = null;
        private CodeRuleInterceptor m_CodeRuleInterceptor;
        private CodeGenerate()
        {
            m_CodeRuleInterceptor = new CodeRuleInterceptor();
            m_CodeRuleInterceptor
                .RegisterInterceptor(new DateTimeCodeGeneratorInterceptor())
                 .RegisterInterceptor(new LiteralCodeGeneratorInterceptor())
                 .RegisterInterceptor(new SeedCodeGeneratorInterceptor(new DBSeedStore()))
                 .RegisterInterceptor(new DepCodeGeneratorInterceptor())
                 .RegisterInterceptor(new EmployeeCodeGeneratorInterceptor())
                ;
        }
        public static CodeGenerate Intance
        {
            get
            {
                if (_CodeGenerate == null)
                {
                    lock (m_object)
                    {
                        if (_CodeGenerate == null)
                        {
                            CodeGenerate cGenerate = new CodeGenerate();
                            // The generator is fully constructed before Interlocked.Exchange
                            // publishes it, so a thread reading the field outside the lock sees
                            // either null or a finished instance.
                            System.Threading.Interlocked.Exchange(ref _CodeGenerate, cGenerate);
                        }
                    }
                }
                return _CodeGenerate;
            }
        }
        #endregion
        /// <summary>
        /// 取得单据编码,用于Interceptor返回结果
        /// </summary>
        /// <param name="CodeRuler"></param>
        /// <returns></returns>
        public string GetBillCode(string CodeRuler, GenerateContextTarget contextob)
        {
            //定义一个上下文对象
            GenerateContext context = new GenerateContext();
            //注意：这个Target将作为ICodeGenerator.Generate的参数传进去
            context.Target = contextob;
            return m_CodeRuleInterceptor.Intercept(CodeRuler).Generate(context);
        }
    }
}
