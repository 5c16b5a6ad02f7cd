/*
 * Holds two on/off settings for sending SMS messages about leave requests. Each setter stores the
 * flag in its own field and also writes it to the base class's config store as "Yes" or "No". The
 * parameterless constructor seeds empty base entries for both parameter names. The dictionary
 * constructor passes the dictionary to the base and then reads both flags from it through Init.
 */
using ZalvoLio.Model;
using System;
using System.Collections.Concurrent;

namespace ZalvoLio.Plugin.WorkAttendance
{
    /// <summary>
    /// 假单配置
    /// </summary>
    [Serializable]
    public class WorkLeaveConfigInfo:ConfigBaseInfo
    {
        /// <summary>
        /// Backing field for the setting sent after entry. Assign through the property, not this
        /// field, so the base config store gets the same value.
        /// </summary>
        private bool _workLeaveSignSMS;
        /// <summary>
        /// 录入后发送签收短信
        /// </summary>
        public bool WorkLeaveSignSMS { get { return _workLeaveSignSMS; } set { _workLeaveSignSMS = value; base.UpdateConfigDicts("WorkLeaveSignSMS", value ? "Yes" : "No", value); } }

        /// <summary>
        /// Backing field for the setting sent after approval. The same rule holds: only the
        /// property setter keeps the base store in step.
        /// </summary>
        private bool _workLeaveRecSMS;
        /// <summary>
        /// 批准后发送签收短信
        /// </summary>
        public bool WorkLeaveRecSMS { get { return _workLeaveRecSMS; } set { _workLeaveRecSMS = value; base.UpdateConfigDicts("WorkLeaveRecSMS", value ? "Yes" : "No", value); } }

        public override string[] GetParameterNames()
        {
            // These names must match the keys used in the setters and in Init, because the
            // parameterless constructor seeds base entries from this list.
            return new string[] { "WorkLeaveSignSMS", "WorkLeaveRecSMS" };
        }

        public override void Init(System.Collections.Concurrent.ConcurrentDictionary<string, ConfigItemInfo> config)
        {
            // The base initialisation runs before the setters below, and those setters call back
            // into the base through UpdateConfigDicts.
            base.Init(config);
            if (config != null)
            {
                // The match ignores case. A stored "YES" gives true, while "No", "1" or a missing
                // key give false.
                WorkLeaveSignSMS = config.ContainsKey("WorkLeaveSignSMS") ? (config["WorkLeaveSignSMS"].Value.ToLower() == "yes") : false;
                WorkLeaveRecSMS = config.ContainsKey("WorkLeaveRecSMS") ? (config["WorkLeaveRecSMS"].Value.ToLower() == "yes") : false;
            }
        }
        public WorkLeaveConfigInfo()
        {
            // Only this constructor seeds the empty entries, and both flags keep their default of
            // false.
            InitEmptyConfigList(GetParameterNames());
        }

        public WorkLeaveConfigInfo(ConcurrentDictionary<string, ConfigItemInfo> config)
            : base(config)
        {
            // The base constructor gets the dictionary first, and Init then reads both flags from
            // it.
            Init(config);
        }
    }
}
