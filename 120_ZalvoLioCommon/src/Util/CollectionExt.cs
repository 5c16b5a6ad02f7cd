/*
 * Adds a null-tolerant emptiness test to any sequence.
 */
using System.Collections.Generic;
using System.Linq;

namespace ZalvoLio.Common.Util
{
    /// <summary>
    /// 集合扩展
    /// </summary>
    public static class CollectionExt
    {
        /// <summary>
        /// 集合不为null且至少有一个元素
        /// </summary>
        public static bool IsNotNullOrEmpty<T>(this IEnumerable<T> source)
        {
            // Any() stops at the first element, so a lazy sequence is started, not counted.
            return source != null && source.Any();
        }
    }
}
