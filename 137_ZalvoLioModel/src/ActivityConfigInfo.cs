/*
 * Holds eleven on/off settings for activity messages and SMS as bool fields, each mirrored into a
 * shared ConfigBaseInfo dictionary as the text "Yes" or "No". Every setter writes the field and
 * then the dictionary entry, so the typed value and the stored text change together. The default
 * constructor only seeds empty entries. The dictionary constructor goes through Init, which reads
 * each key, uses a default when a key is absent and assigns through the setters. That pass
 * rewrites the caller's dictionary in place, normalizing values and adding missing keys.
 */
namespace ZalvoLio.Model
{
    using System;
    using System.Collections.Concurrent;

    /// <summary>
    /// Derives from ConfigBaseInfo, so these properties share one dictionary with
    /// GetConfigItemList, GetConfigItem and Count.
    /// </summary>
    public class ActivityConfigInfo : ConfigBaseInfo
    {
        /// <summary>
        /// Backing fields for the properties below; each starts false until Init or a setter
        /// changes it.
        /// </summary>
        private bool _activityMsgCtrRecOKOP;
        private bool _activityMsgCtrRecOP;
        private bool _activityMsgCtrSignOKOP;
        private bool _activityMsgCtrSignOP;
        private bool _activityMsgRecOKSignOP;
        private bool _activityMsgRecOP;
        private bool _activityMsgSignOKSignOP;
        private bool _activityMsgSignOP;
        private bool _activitySignSMS;
        private bool _activityRecSMS;
        private bool _activityAfterApproval;

        /// <summary>
        /// Seeds the dictionary with one empty item per name in GetParameterNames and does not call
        /// Init, so every flag stays false here, including the eight message flags that Init would
        /// default to true.
        /// </summary>
        public ActivityConfigInfo()
        {
            this.InitEmptyConfigList(this.GetParameterNames());
        }

        /// <summary>
        /// The base constructor stores config, and Init stores it again before assigning each
        /// property, so the dictionary passed in is itself updated; with a null config no property
        /// is set and the setters' dictionary writes do nothing.
        /// </summary>
        public ActivityConfigInfo(ConcurrentDictionary<string, ConfigItemInfo> config)
            : base(config)
        {
            this.Init(config);
        }

        /// <summary>
        /// Each setter below follows this pattern: store the bool, then write "Yes" or "No" under
        /// the property's own name, adding the entry if it is not there yet.
        /// </summary>
        public bool ActivityMsgCtrRecOKOP
        {
            get
            {
                return this._activityMsgCtrRecOKOP;
            }
            set
            {
                this._activityMsgCtrRecOKOP = value;
                this.UpdateConfigDicts("ActivityMsgCtrRecOKOP", value ? "Yes" : "No");
            }
        }

        public bool ActivityMsgCtrRecOP
        {
            get
            {
                return this._activityMsgCtrRecOP;
            }
            set
            {
                this._activityMsgCtrRecOP = value;
                this.UpdateConfigDicts("ActivityMsgCtrRecOP", value ? "Yes" : "No");
            }
        }

        public bool ActivityMsgCtrSignOKOP
        {
            get
            {
                return this._activityMsgCtrSignOKOP;
            }
            set
            {
                this._activityMsgCtrSignOKOP = value;
                this.UpdateConfigDicts("ActivityMsgCtrSignOKOP", value ? "Yes" : "No");
            }
        }

        public bool ActivityMsgCtrSignOP
        {
            get
            {
                return this._activityMsgCtrSignOP;
            }
            set
            {
                this._activityMsgCtrSignOP = value;
                this.UpdateConfigDicts("ActivityMsgCtrSignOP", value ? "Yes" : "No");
            }
        }

        public bool ActivityMsgRecOKSignOP
        {
            get
            {
                return this._activityMsgRecOKSignOP;
            }
            set
            {
                this._activityMsgRecOKSignOP = value;
                this.UpdateConfigDicts("ActivityMsgRecOKSignOP", value ? "Yes" : "No");
            }
        }

        public bool ActivityMsgRecOP
        {
            get
            {
                return this._activityMsgRecOP;
            }
            set
            {
                this._activityMsgRecOP = value;
                this.UpdateConfigDicts("ActivityMsgRecOP", value ? "Yes" : "No");
            }
        }

        public bool ActivityMsgSignOKSignOP
        {
            get
            {
                return this._activityMsgSignOKSignOP;
            }
            set
            {
                this._activityMsgSignOKSignOP = value;
                this.UpdateConfigDicts("ActivityMsgSignOKSignOP", value ? "Yes" : "No");
            }
        }

        public bool ActivityMsgSignOP
        {
            get
            {
                return this._activityMsgSignOP;
            }
            set
            {
                this._activityMsgSignOP = value;
                this.UpdateConfigDicts("ActivityMsgSignOP", value ? "Yes" : "No");
            }
        }

        public bool ActivitySignSMS
        {
            get
            {
                return this._activitySignSMS;
            }
            set
            {
                this._activitySignSMS = value;
                this.UpdateConfigDicts("ActivitySignSMS", value ? "Yes" : "No");
            }
        }

        public bool ActivityRecSMS
        {
            get
            {
                return this._activityRecSMS;
            }
            set
            {
                this._activityRecSMS = value;
                this.UpdateConfigDicts("ActivityRecSMS", value ? "Yes" : "No");
            }
        }

        public bool ActivityAfterApproval
        {
            get
            {
                return this._activityAfterApproval;
            }
            set
            {
                this._activityAfterApproval = value;
                this.UpdateConfigDicts("ActivityAfterApproval", value ? "Yes" : "No");
            }
        }

        /// <summary>
        /// Lists the keys this class owns, in the order Init reads them, and the default
        /// constructor seeds entries from it. A new setting needs its name here as well as a
        /// property and a branch in Init.
        /// </summary>
        public override string[] GetParameterNames()
        {
            return new string[] { "ActivityMsgRecOP", "ActivityMsgCtrRecOP", "ActivityMsgCtrRecOKOP", "ActivityMsgRecOKSignOP", "ActivityMsgSignOP", "ActivityMsgSignOKSignOP", "ActivityMsgCtrSignOP", "ActivityMsgCtrSignOKOP", "ActivitySignSMS", "ActivityRecSMS", "ActivityAfterApproval" };
        }

        /// <summary>
        /// Compares each value case-insensitively with "yes": for a stored "YES", ToLower gives
        /// "yes", the setter receives true and writes "Yes" back; for "1" or "true" the result is
        /// false and the entry is rewritten as "No".
        /// </summary>
        public override void Init(ConcurrentDictionary<string, ConfigItemInfo> config)
        {
            // Runs first so that the setters below write into the newly stored dictionary rather
            // than into a previous one.
            base.Init(config);
            // With a null config, base.Init has just cleared the stored dictionary and no field is
            // touched.
            if (config != null)
            {
                if (config.ContainsKey("ActivityMsgRecOP"))
                {
                    this.ActivityMsgRecOP = config["ActivityMsgRecOP"].Value.ToLower() == "yes";
                }
                else
                {
                    // When its key is absent, each of the eight message flags is turned on and a
                    // "Yes" entry is added for it through the setter.
                    this.ActivityMsgRecOP = true;
                }
                if (config.ContainsKey("ActivityMsgCtrRecOP"))
                {
                    this.ActivityMsgCtrRecOP = config["ActivityMsgCtrRecOP"].Value.ToLower() == "yes";
                }
                else
                {
                    this.ActivityMsgCtrRecOP = true;
                }
                if (config.ContainsKey("ActivityMsgCtrRecOKOP"))
                {
                    this.ActivityMsgCtrRecOKOP = config["ActivityMsgCtrRecOKOP"].Value.ToLower() == "yes";
                }
                else
                {
                    this.ActivityMsgCtrRecOKOP = true;
                }
                if (config.ContainsKey("ActivityMsgRecOKSignOP"))
                {
                    this.ActivityMsgRecOKSignOP = config["ActivityMsgRecOKSignOP"].Value.ToLower() == "yes";
                }
                else
                {
                    this.ActivityMsgRecOKSignOP = true;
                }
                if (config.ContainsKey("ActivityMsgSignOP"))
                {
                    this.ActivityMsgSignOP = config["ActivityMsgSignOP"].Value.ToLower() == "yes";
                }
                else
                {
                    this.ActivityMsgSignOP = true;
                }
                if (config.ContainsKey("ActivityMsgSignOKSignOP"))
                {
                    this.ActivityMsgSignOKSignOP = config["ActivityMsgSignOKSignOP"].Value.ToLower() == "yes";
                }
                else
                {
                    this.ActivityMsgSignOKSignOP = true;
                }
                if (config.ContainsKey("ActivityMsgCtrSignOP"))
                {
                    this.ActivityMsgCtrSignOP = config["ActivityMsgCtrSignOP"].Value.ToLower() == "yes";
                }
                else
                {
                    this.ActivityMsgCtrSignOP = true;
                }
                if (config.ContainsKey("ActivityMsgCtrSignOKOP"))
                {
                    this.ActivityMsgCtrSignOKOP = config["ActivityMsgCtrSignOKOP"].Value.ToLower() == "yes";
                }
                else
                {
                    this.ActivityMsgCtrSignOKOP = true;
                }
                if (config.ContainsKey("ActivitySignSMS"))
                {
                    this.ActivitySignSMS = config["ActivitySignSMS"].Value.ToLower() == "yes";
                }
                else
                {
                    // The two SMS flags and ActivityAfterApproval default to off instead, so a
                    // missing key is stored as "No".
                    this.ActivitySignSMS = false;
                }
                if (config.ContainsKey("ActivityRecSMS"))
                {
                    this.ActivityRecSMS = config["ActivityRecSMS"].Value.ToLower() == "yes";
                }
                else
                {
                    this.ActivityRecSMS = false;
                }
                if (config.ContainsKey("ActivityAfterApproval"))
                {
                    this.ActivityAfterApproval = config["ActivityAfterApproval"].Value.ToLower() == "yes";
                }
                else
                {
                    this.ActivityAfterApproval = false;
                }
            }
        }
    }
}
