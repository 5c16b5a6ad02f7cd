/*
 * Evaluates an arithmetic expression string with DataTable.Compute, using a throwaway table that
 * is disposed after each call.
 */
using System.Data;

namespace ZalvoLio.Web
{
    /// <summary>
    /// 表达式计算：工作流数学字段的公式（表单字段值与常量、运算符拼成的算式）
    /// </summary>
    public static class Evaluator
    {
        /// <summary>
        /// 计算算式（+ - * / 与括号）的值
        /// </summary>
        public static object Eval(string expression)
        {
            using (DataTable table = new DataTable())
            {
                // The empty filter involves no rows. Text that Compute cannot parse makes it
                // throw.
                return table.Compute(expression, "");
            }
        }
    }
}
