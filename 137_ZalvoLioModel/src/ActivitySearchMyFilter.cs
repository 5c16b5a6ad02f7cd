/*
 * Extends the shared activity search conditions with a single extra field, the creator's type id.
 */
using System;
using System.Collections.Generic;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 列表查询条件（ActivitySearchMyFilter）
    /// </summary>
    [Serializable]
    public class ActivitySearchMyFilter : ActivityBaseFilter
    {
        public string CreatorTypeID { get; set; }
    }
}

