/*
 * A serializable pair of nullable ints with no logic; callers set both.
 */
using System;
using System.Collections.Generic;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 实体信息（CustomReportRightInfo）
    /// </summary>
    [Serializable]
    public class CustomReportRightInfo
    {
        public int? IsTemplate { get; set; }

        public int? objectId { get; set; }
    }
}
