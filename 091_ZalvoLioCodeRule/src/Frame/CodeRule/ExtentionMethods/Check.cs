/*
 * Argument guard: a null, empty or whitespace-only string throws ArgumentException, whose message
 * is the name followed by "不能为空" and whose ParamName is that name; any other value returns
 * silently.
 */
using System;

namespace ZalvoLio.Frame.CodeRule.ExtentionMethods
{
    /// <summary>
    /// 参数检查
    /// </summary>
    public static class Check
    {
        /// <summary>
        /// 参数不能为null、空串或全是空白，否则抛出ArgumentException
        /// </summary>
        /// <param name="value">参数值</param>
        /// <param name="name">参数名称(用于提示)</param>
        public static void MustNotNullAndNotWhiteSpace(string value, string name)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                throw new ArgumentException(string.Format("{0}不能为空", name), name);
            }
        }
    }
}
