/*
 * Paged full-text search conditions: object type, a keyword list, an optional time range and a
 * category id. KeyWords stays null until a list is assigned.
 */
using System;
using System.Collections.Generic;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 列表查询条件（FullSearchFilter）
    /// </summary>
    [Serializable]
    public class FullSearchFilter : FilterBaseWithPager
    {
        public string CobjectType { get; set; }

        public List<string> KeyWords { get; set; }

        public BbsTopicSearchTimeRange? SearchTimeRange { get; set; }

        /// <summary>
        /// 分类（类型）ID，全文检索存储过程的 @StyleTypeID 条件
        /// </summary>
        public string StyleTypeID { get; set; }
    }
}
