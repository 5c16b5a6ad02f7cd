/*
 * A serializable holder of three text values, Auditor, Interunit and Signed, with no behaviour of
 * its own.
 */
using System;
using System.Collections.Generic;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 实体信息（RelationInfo）
    /// </summary>
    [Serializable]
    public class RelationInfo
    {
        public string Auditor { get; set; }

        public string Interunit { get; set; }

        public string Signed { get; set; }
    }
}
