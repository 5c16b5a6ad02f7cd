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
    }
}
