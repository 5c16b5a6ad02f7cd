/*
 * Holds two boolean settings on top of ConfigBaseInfo. Each setter also stores the value as "1" or
 * "0" in the base config entries. Built from a dictionary, Init reads both keys and treats a
 * missing key as true. The parameterless constructor instead prepares empty entries for the names
 * from GetParameterNames.
 */
using System.Collections.Concurrent;
using System.Data.SqlClient;
using ZalvoLio.Common;
using ZalvoLio.Common.DataReader;
namespace ZalvoLio.Model
{
    public class TaskAssessScoreConfigInfo : ConfigBaseInfo
    {
        public bool _kpiSaturday;
        public bool KpiSaturday
        {
            get { return this._kpiSaturday; }
            // Writing _kpiSaturday directly skips the UpdateConfigDicts call, so only this setter
            // keeps the stored entry in step with the flag.
            set { this._kpiSaturday = value; UpdateConfigDicts("KpiSaturday", this._kpiSaturday ? "1" : "0"); }
        }

        public bool _kpiSunday;
        public bool KpiSunday
        {
            get { return this._kpiSunday; }
            set { this._kpiSunday = value; UpdateConfigDicts("KpiSunday", this._kpiSunday ? "1" : "0"); }
        }

        public override string[] GetParameterNames()
        {
            return new string[] {
			    "KpiSaturday",
			    "KpiSunday",
            };
        }

        public override void Init(ConcurrentDictionary<string, ConfigItemInfo> config)
        {
            base.Init(config);
            if (config != null)
            {
                // A present key counts as true only when its value is exactly "1", so "true" reads
                // as false. A null config leaves both flags false.
                this.KpiSaturday = config.ContainsKey("KpiSaturday") ? config["KpiSaturday"].Value == "1" : true;
                this.KpiSunday = config.ContainsKey("KpiSunday") ? config["KpiSunday"].Value == "1" : true;
            }
        }

        public TaskAssessScoreConfigInfo()
        {
            this.InitEmptyConfigList(GetParameterNames());
        }

        public TaskAssessScoreConfigInfo(ConcurrentDictionary<string, ConfigItemInfo> config)
            : base(config)
        {
            this.Init(config);
        }
    }
}
