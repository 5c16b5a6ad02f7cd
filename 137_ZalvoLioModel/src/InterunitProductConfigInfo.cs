/*
 * Exposes three yes/no switches on top of ConfigBaseInfo, keeping each in a bool field and passing
 * every assignment to the base class through UpdateConfigDicts as "1" or "0". GetParameterNames,
 * Init and the setters use the same three key strings, so a renamed key must change in all three
 * places. Init turns stored values into booleans, and the two constructors either start from these
 * key names alone or load a given dictionary.
 */
using System.Collections.Concurrent;

namespace ZalvoLio.Model
{
    public class InterunitProductConfigInfo : ConfigBaseInfo
    {
        private bool _InterunitProductAllowFromService;
        /// <summary>
        /// 是否允许从合同添加
        /// </summary>
        public bool InterunitProductAllowFromContract
        {
            get
            {
                return _InterunitProductAllowFromContract;
            }
            set
            {
                _InterunitProductAllowFromContract = value;
                UpdateConfigDicts("InterunitProductAllowFromContract", value?"1":"0");
            }
        }
        
        private bool _InterunitProductAllowFromSalesRegister;

        /// <summary>
        /// 是否允许从服务单添加
        /// </summary>
        public bool InterunitProductAllowFromService
        {
            get
            {
                return _InterunitProductAllowFromService;
            }
            set
            {
                _InterunitProductAllowFromService = value;
                UpdateConfigDicts("InterunitProductAllowFromService", value ? "1" : "0");
            }
        }

        private bool _InterunitProductAllowFromContract;
        /// <summary>
        /// 是否允许从交易登记添加
        /// </summary>
        public bool InterunitProductAllowFromSalesRegister
        {
            get
            {
                return _InterunitProductAllowFromSalesRegister;
            }
            set
            {
                _InterunitProductAllowFromSalesRegister = value;
                UpdateConfigDicts("InterunitProductAllowFromSalesRegister", value ? "1" : "0");
            }
        }

        public override string[] GetParameterNames()
        {
            return new string[] { "InterunitProductAllowFromService", "InterunitProductAllowFromSalesRegister", "InterunitProductAllowFromContract" };
        }

        public override void Init(ConcurrentDictionary<string, ConfigItemInfo> config)
        {
            base.Init(config);
            if (config != null)
            {
                // A missing key means true; a present key is true only when its Value is exactly
                // "1", so "0", "true" or "" all give false. Each assignment goes through the
                // setter, so Init also passes "1" or "0" back through UpdateConfigDicts.
                this.InterunitProductAllowFromService = config.ContainsKey("InterunitProductAllowFromService") ? config["InterunitProductAllowFromService"].Value == "1" : true;
                this.InterunitProductAllowFromSalesRegister = config.ContainsKey("InterunitProductAllowFromSalesRegister") ? config["InterunitProductAllowFromSalesRegister"].Value == "1" : true;
                this.InterunitProductAllowFromContract = config.ContainsKey("InterunitProductAllowFromContract") ? config["InterunitProductAllowFromContract"].Value == "1" : true;
            }
        }

        public InterunitProductConfigInfo()
        {
            // Hands the three key names to InitEmptyConfigList without calling Init, so each
            // switch here reads false, unlike Init's true for a missing key.
            this.InitEmptyConfigList(this.GetParameterNames());
        }
        public InterunitProductConfigInfo(ConcurrentDictionary<string, ConfigItemInfo> config)
            : base(config)
        {
            this.Init(config);
        }
    }
}
