/*
 * A serializable holder of three strings with no logic; OrderIndex is text here, not a number.
 */
using System;
using System.Collections.Generic;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 实体信息（CrmMQMesssageInfo）
    /// </summary>
    [Serializable]
    public class CrmMQMesssageInfo
    {
        public string ID { get; set; }

        public string OrderIndex { get; set; }

        public string Value { get; set; }
    }
}
