using System;
using System.Collections.Generic;

namespace ZalvoLio.Model.Mobile
{
    /// <summary>
    /// A form field setting as sent to the mobile app: the field setting (copied property by property from
    /// ConstDefineCustomSettingInfo) plus the entity property it binds to, its tree type and its value range.
    /// </summary>
    [Serializable]
    public class ConstDefineCustomSettingInfoMobile : ConstDefineCustomSettingInfo
    {
        public string EntityPropertyName { get; set; }

        public string EntityDisplayPropertyName { get; set; }

        public TreeType? TreeType { get; set; }

        public List<KeyValuePair<string, string>> ValueRangeWithKeyValue { get; set; }

        public List<object> ValueRangeWithObject { get; set; }

        public ConstDefineCustomSettingInfoMobile()
        {
        }

        /// <summary>
        /// True when the phone must show the field read-only (its CanEdit is 0).
        /// </summary>
        public bool IsReadonly { get; set; }
    }
}
