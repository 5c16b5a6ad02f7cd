/*
 * Holds two workflow SMS switches, each kept as a bool field and, through its setter, passed to
 * UpdateConfigDicts as "Yes" or "No" text. Init reads that text back case-insensitively and
 * assigns through the properties, so reading a config also sends each value on to
 * UpdateConfigDicts again.
 */
using System;
using System.Collections.Concurrent;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 工作流设置：签收与填写时是否发短信
    /// </summary>
    [Serializable]
    public class WorkFlowConfigInfo : ConfigBaseInfo
    {
        private bool _workFlowSignSMS;
        /// <summary>
        /// 工作流签收触发短信
        /// </summary>
        public bool WorkFlowSignSMS
        {
            get { return _workFlowSignSMS; }
            set { _workFlowSignSMS = value; UpdateConfigDicts("WorkFlowSignSMS", value ? "Yes" : "No"); }
        }

        private bool _workFlowWriteSMS;
        /// <summary>
        /// 工作流填写触发短信
        /// </summary>
        public bool WorkFlowWriteSMS
        {
            get { return _workFlowWriteSMS; }
            set { _workFlowWriteSMS = value; UpdateConfigDicts("WorkFlowWriteSMS", value ? "Yes" : "No"); }
        }

        public WorkFlowConfigInfo()
        {
            // Passes the same names GetParameterNames returns, so these names and the keys used in
            // the setters and in Init must stay identical.
            InitEmptyConfigList(GetParameterNames());
        }

        public override string[] GetParameterNames()
        {
            return new string[] { "WorkFlowSignSMS", "WorkFlowWriteSMS" };
        }

        public override void Init(ConcurrentDictionary<string, ConfigItemInfo> config)
        {
            base.Init(config);
            if (config != null)
            {
                // A missing key, a null value or any text other than "yes" in any letter case
                // gives false. For example, "YES" gives true and "1" gives false.
                WorkFlowSignSMS = config.ContainsKey("WorkFlowSignSMS") ? (config["WorkFlowSignSMS"].Value ?? "").ToLower() == "yes" : false;
                WorkFlowWriteSMS = config.ContainsKey("WorkFlowWriteSMS") ? (config["WorkFlowWriteSMS"].Value ?? "").ToLower() == "yes" : false;
            }
        }
    }
}
