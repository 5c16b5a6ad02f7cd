/*
 * Holds forum settings of mixed types (an int, an enum, two strings and four flags), each mirrored
 * into the shared ConfigBaseInfo dictionary as text when its setter runs. Flags are stored as
 * "Yes"/"No", the int as its decimal string, and DefaultMethod as its integer value. The
 * dictionary constructor runs Init, which parses each entry, substitutes a default for absent or
 * blank values and writes the result back through the setters. Two experience-point values are
 * fixed constants and never enter the dictionary.
 */
namespace ZalvoLio.Model
{
    using System;
    using System.Collections.Concurrent;

    [Serializable]
    public class BbsConfigInfo : ConfigBaseInfo
    {
        /// <summary>
        /// Backing fields; the strings start null and the rest hold their type defaults until Init
        /// or a setter assigns them.
        /// </summary>
        private int _MaxVoteChooseSize;
        private bool _IPShowInArtical;
        private BBSMethodType _defaultMethod;
        private bool _bbsSignSMS;
        private bool _bbsRecSMS;
        private string _bbsShowDay;
        private bool _bbsShowAnnex;
        private string _bbsHotStartTime;

        /// <summary>
        /// Only seeds empty items per name and skips Init, so MaxVoteChooseSize stays 0 and the
        /// strings stay null rather than taking Init's defaults of 5, "1" and the empty string.
        /// </summary>
        public BbsConfigInfo()
        {
            this.InitEmptyConfigList(this.GetParameterNames());
        }

        public BbsConfigInfo(ConcurrentDictionary<string, ConfigItemInfo> config)
            : base(config)
        {
            this.Init(config);
        }

        public int MaxVoteChooseSize
        {
            get
            {
                return this._MaxVoteChooseSize;
            }
            set
            {
                this._MaxVoteChooseSize = value;
                this.UpdateConfigDicts("MaxVoteChooseSize", this._MaxVoteChooseSize.ToString());
            }
        }

        public bool IPShowInArtical
        {
            get
            {
                return this._IPShowInArtical;
            }
            set
            {
                this._IPShowInArtical = value;
                this.UpdateConfigDicts("IPShowInArtical", this._IPShowInArtical ? "Yes" : "No");
            }
        }

        public BBSMethodType DefaultMethod
        {
            get
            {
                return this._defaultMethod;
            }
            set
            {
                this._defaultMethod = value;
                // Stored as the enum's underlying integer, which is the form Init reads back
                // through ConvertToInt32.
                this.UpdateConfigDicts("DefaultMethod", Convert.ToInt32(value).ToString());
            }
        }

        public bool BBSSignSMS
        {
            get
            {
                return this._bbsSignSMS;
            }
            set
            {
                this._bbsSignSMS = value;
                this.UpdateConfigDicts("BBSSignSMS", value ? "Yes" : "No");
            }
        }

        public bool BBSRecSMS
        {
            get
            {
                return this._bbsRecSMS;
            }
            set
            {
                this._bbsRecSMS = value;
                this.UpdateConfigDicts("BBSRecSMS", value ? "Yes" : "No");
            }
        }

        public string BBSShowDay
        {
            get
            {
                return this._bbsShowDay;
            }
            set
            {
                this._bbsShowDay = value;
                this.UpdateConfigDicts("BBSShowDay", value);
            }
        }

        public bool BBSShowAnnex
        {
            get
            {
                return this._bbsShowAnnex;
            }
            set
            {
                this._bbsShowAnnex = value;
                this.UpdateConfigDicts("BBSShowAnnex", value ? "Yes" : "No");
            }
        }

        public string BBSHotStartTime
        {
            get
            {
                return this._bbsHotStartTime;
            }
            set
            {
                this._bbsHotStartTime = value;
                this.UpdateConfigDicts("BBSHotStartTime", value);
            }
        }

        public override string[] GetParameterNames()
        {
            return new string[] { "MaxVoteChooseSize", "IPShowInArtical", "DefaultMethod", "BBSSignSMS", "BBSRecSMS", "BBSShowAnnex", "BBSShowDay", "BBSHotStartTime" };
        }

        /// <summary>
        /// Fixed at 3 here and at 1 below. These are plain getters with no entry, so
        /// GetParameterNames does not list them and they cannot be configured.
        /// </summary>
        public int BBS_ADD_EXP
        {
            get
            {
                return 3;
            }
        }

        public int BBS_REPLY_EXP
        {
            get
            {
                return 1;
            }
        }

        public override void Init(ConcurrentDictionary<string, ConfigItemInfo> config)
        {
            // Stores config first so that the setters below update it in place; a null config
            // skips all parsing.
            base.Init(config);
            if (config != null)
            {
                // ConvertToInt32 returns 0 for text that does not parse, so a present but
                // unparsable value such as "five" yields 0, not 5; the default 5 applies only when
                // the key is missing.
                if (config.ContainsKey("MaxVoteChooseSize"))
                {
                    this.MaxVoteChooseSize = base.ConvertToInt32(config["MaxVoteChooseSize"].Value);
                }
                else
                {
                    this.MaxVoteChooseSize = 5;
                }
                if (config.ContainsKey("IPShowInArtical"))
                {
                    this.IPShowInArtical = config["IPShowInArtical"].Value.ToLower() == "yes";
                }
                else
                {
                    this.IPShowInArtical = true;
                }
                if (config.ContainsKey("DefaultMethod"))
                {
                    // The parsed number is cast to BBSMethodType without a range check. Unparsable
                    // text becomes (BBSMethodType)0, while an absent key gives BBSMethodType.Old.
                    this.DefaultMethod = (BBSMethodType)base.ConvertToInt32(config["DefaultMethod"].Value);
                }
                else
                {
                    this.DefaultMethod = BBSMethodType.Old;
                }
                if (config.ContainsKey("BBSSignSMS"))
                {
                    this.BBSSignSMS = config["BBSSignSMS"].Value.ToLower() == "yes";
                }
                else
                {
                    this.BBSSignSMS = false;
                }
                if (config.ContainsKey("BBSRecSMS"))
                {
                    this.BBSRecSMS = config["BBSRecSMS"].Value.ToLower() == "yes";
                }
                else
                {
                    this.BBSRecSMS = false;
                }
                if (config.ContainsKey("BBSShowAnnex"))
                {
                    this.BBSShowAnnex = config["BBSShowAnnex"].Value.ToLower() == "yes";
                }
                else
                {
                    this.BBSShowAnnex = false;
                }
                if (config.ContainsKey("BBSShowDay"))
                {
                    // Null, empty or whitespace values fall back to "1", so "  " is stored as "1";
                    // any other text, numeric or not, is kept as it is.
                    this.BBSShowDay = string.IsNullOrWhiteSpace(config["BBSShowDay"].Value) ? "1" : config["BBSShowDay"].Value;
                }
                else
                {
                    this.BBSShowDay = "1";
                }
                if (config.ContainsKey("BBSHotStartTime"))
                {
                    // Blank values become the empty string, so a whitespace-only entry is
                    // rewritten as "" in the dictionary.
                    this.BBSHotStartTime = string.IsNullOrWhiteSpace(config["BBSHotStartTime"].Value) ? "" : config["BBSHotStartTime"].Value;
                }
                else
                {
                    this.BBSHotStartTime = "";
                }
            }
        }
    }
}
