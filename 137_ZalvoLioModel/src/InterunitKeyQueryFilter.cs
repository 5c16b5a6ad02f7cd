/*
 * Keyword lookup conditions: Keywords and User as text, plus five nullable bool switches
 * (InterName, Intertel, LinkMobile, LinkName, LinkTel), each of which can be true, false or unset.
 */
using System;
using System.Collections.Generic;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 列表查询条件（InterunitKeyQueryFilter）
    /// </summary>
    [Serializable]
    public class InterunitKeyQueryFilter
    {
        public bool? InterName { get; set; }

        public bool? Intertel { get; set; }

        public string Keywords { get; set; }

        public bool? LinkMobile { get; set; }

        public bool? LinkName { get; set; }

        public bool? LinkTel { get; set; }

        public string User { get; set; }
    }
}
