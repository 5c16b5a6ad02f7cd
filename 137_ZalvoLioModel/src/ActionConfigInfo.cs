using System;
using System.Collections.Concurrent;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 任务（目标）设置。ConfigUpdater always saves TaskDUsed and TaskWUsed as "1" (day and week
    /// tasks cannot be switched off).
    /// </summary>
    [Serializable]
    public class ActionConfigInfo : ConfigBaseInfo
    {
        public ActionConfigInfo()
        {
            InitEmptyConfigList(GetParameterNames());
        }

        public ActionConfigInfo(ConcurrentDictionary<string, ConfigItemInfo> config)
            : base(config)
        {
        }

        /// <summary>
        /// The config keys of this class.
        /// </summary>
        public override string[] GetParameterNames()
        {
            return new[] { "TaskDUsed", "TaskWUsed" };
        }
    }
}
