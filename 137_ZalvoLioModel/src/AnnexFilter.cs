/*
 * Holds search conditions for the attachments of one business object, given by type and id, plus a
 * keyword and paging. PageIndex and PageSize both default to 0.
 */
using System;
using System.Collections.Generic;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 列表查询条件（AnnexFilter）
    /// </summary>
    [Serializable]
    public class AnnexFilter
    {
        public CrmBizObjectType CobjectType { get; set; }

        public string CobjectTypeID { get; set; }

        public string Keywords { get; set; }

        public int PageIndex { get; set; }

        public int PageSize { get; set; }
    }
}
