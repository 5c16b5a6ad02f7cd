using System;
using System.Collections.Concurrent;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 职员设置。The business layer reads no item of it yet, so it holds no config key.
    /// </summary>
    [Serializable]
    public class EmployeeConfigInfo : ConfigBaseInfo
    {
        public EmployeeConfigInfo()
        {
            InitEmptyConfigList(GetParameterNames());
        }

        public EmployeeConfigInfo(ConcurrentDictionary<string, ConfigItemInfo> config)
            : base(config)
        {
        }

        /// <summary>
        /// The config keys of this class.
        /// </summary>
        public override string[] GetParameterNames()
        {
            return new string[0];
        }
    }
}
