/*
 * Holds the commission module's settings: eight message switches, two SMS switches and an
 * input-format enum, each of whose setters passes the key and a string form to UpdateConfigDicts.
 * Init runs base.Init, then looks each key up by name in the raw dictionary and assigns it through
 * the setters. Defaults for missing keys differ by group: the eight message switches default to
 * true, the two SMS switches to false and the input format to MultiLine. The class is marked
 * Serializable, so its fields take part in binary serialization.
 */
using System;
using System.Collections.Concurrent;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 提成模块配置类
    /// </summary>
    [Serializable]
    public class FeeConfigInfo : ConfigBaseInfo
    {
        #region public 属性

        /// <summary>
        /// Message switches are stored as "Yes"/"No"; each setter builds the string from the field,
        /// which already equals value at that point.
        /// </summary>
        private Boolean _FeeMsgSignOP;
        /// <summary>
        /// 业务员对提成签收消息开关
        /// </summary>
        public Boolean FeeMsgSignOP
        {
            get { return _FeeMsgSignOP; }
            set
            {
                _FeeMsgSignOP = value;
                UpdateConfigDicts("FeeMsgSignOP", _FeeMsgSignOP ? "Yes" : "No");
            }
        }

        private Boolean _FeeMsgSignOKSignOP;
        /// <summary>
        /// 业务员对收到提成签收完成消息开关
        /// </summary>
        public Boolean FeeMsgSignOKSignOP
        {
            get { return _FeeMsgSignOKSignOP; }
            set
            {
                _FeeMsgSignOKSignOP = value;
                UpdateConfigDicts("FeeMsgSignOKSignOP", _FeeMsgSignOKSignOP ? "Yes" : "No");
            }
        }

        private Boolean _FeeMsgCtrSignOP;
        /// <summary>
        /// 客户对提成签收消息开关
        /// </summary>
        public Boolean FeeMsgCtrSignOP
        {
            get { return _FeeMsgCtrSignOP; }
            set
            {
                _FeeMsgCtrSignOP = value;
                UpdateConfigDicts("FeeMsgCtrSignOP", _FeeMsgCtrSignOP ? "Yes" : "No");
            }
        }


        private Boolean _FeeMsgCtrSignOKOP;
        /// <summary>
        /// 客户对收到提成签收完成消息开关
        /// </summary>
        public Boolean FeeMsgCtrSignOKOP
        {
            get { return _FeeMsgCtrSignOKOP; }
            set
            {
                _FeeMsgCtrSignOKOP = value;
                UpdateConfigDicts("FeeMsgCtrSignOKOP", _FeeMsgCtrSignOKOP ? "Yes" : "No");
            }
        }

        private Boolean _FeeMsgRecOKSignOP;
        /// <summary>
        /// 业务员对收到提成回单完成消息开关
        /// </summary>
        public Boolean FeeMsgRecOKSignOP
        {
            get { return _FeeMsgRecOKSignOP; }
            set
            {
                _FeeMsgRecOKSignOP = value;
                UpdateConfigDicts("FeeMsgRecOKSignOP", _FeeMsgRecOKSignOP ? "Yes" : "No");
            }
        }

        private Boolean _FeeMsgRecOP;
        /// <summary>
        /// 业务员对提成回单消息开关
        /// </summary>
        public Boolean FeeMsgRecOP
        {
            get { return _FeeMsgRecOP; }
            set
            {
                _FeeMsgRecOP = value;
                UpdateConfigDicts("FeeMsgRecOP", _FeeMsgRecOP ? "Yes" : "No");
            }
        }

        private Boolean _FeeMsgCtrRecOP;
        /// <summary>
        /// 客户对提成回单消息开关
        /// </summary>
        public Boolean FeeMsgCtrRecOP
        {
            get { return _FeeMsgCtrRecOP; }
            set
            {
                _FeeMsgCtrRecOP = value;
                UpdateConfigDicts("FeeMsgCtrRecOP", _FeeMsgCtrRecOP ? "Yes" : "No");
            }
        }

        private Boolean _FeeMsgCtrRecOKOP;
        /// <summary>
        /// 客户对收到提成回单完成消息开关
        /// </summary>
        public Boolean FeeMsgCtrRecOKOP
        {
            get { return _FeeMsgCtrRecOKOP; }
            set
            {
                _FeeMsgCtrRecOKOP = value;
                UpdateConfigDicts("FeeMsgCtrRecOKOP", _FeeMsgCtrRecOKOP ? "Yes" : "No");
            }
        }

        /// <summary>
        /// FeeInputFormat is the only setting here that is not a bool; it is stored as the decimal
        /// text of its underlying integer.
        /// </summary>
        private FeeInputFormat _FeeInputFormat;
        /// <summary>
        /// 提成录入格式
        /// </summary>
        public FeeInputFormat FeeInputFormat
        {
            get { return _FeeInputFormat; }
            set
            {
                _FeeInputFormat = value;
                // Example: a member whose underlying value is 1 is passed as "1", and Init turns
                // that text back into the enum through ConvertToInt32.
                UpdateConfigDicts("FeeInputFormat", ((Int32)_FeeInputFormat).ToString());
            }
        }

        /// <summary>
        /// Unlike the message switches, a missing FeeSignSMS or FeeRecSMS key leaves the switch
        /// off.
        /// </summary>
        private Boolean _feeSignSMS;
        /// <summary>
        /// 提成签收触发短信、邮件
        /// </summary>
        public Boolean FeeSignSMS
        {
            get { return _feeSignSMS; }
            set
            {
                _feeSignSMS = value;
                UpdateConfigDicts("FeeSignSMS", value ? "Yes" : "No");
            }
        }

        private Boolean _feeRecSMS;
        /// <summary>
        /// 提成回单触发短信
        /// </summary>
        public Boolean FeeRecSMS
        {
            get { return _feeRecSMS; }
            set
            {
                _feeRecSMS = value;
                UpdateConfigDicts("FeeRecSMS", value ? "Yes" : "No");
            }
        }


        #endregion


        #region 覆写基类方法
        /// <summary>
        /// Lists all eleven keys in an order different from the properties; Init does not use this
        /// array and looks each key up by name.
        /// </summary>
        public override String[] GetParameterNames()
        {
            return new String[]
            {   
                "FeeMsgCtrRecOKOP",
                "FeeMsgCtrRecOP" ,
                "FeeMsgCtrSignOKOP",
                "FeeMsgCtrSignOP",
                "FeeMsgRecOKSignOP",
                "FeeMsgRecOP",
                "FeeMsgSignOKSignOP",
                "FeeMsgSignOP",
                "FeeInputFormat",
                "FeeSignSMS",
                "FeeRecSMS"
            };
        }

        public override void Init(ConcurrentDictionary<string, ConfigItemInfo> config)
        {
            // base.Init runs first, so the setters below pass their values to UpdateConfigDicts
            // only after the base has handled the dictionary.
            base.Init(config);

            // With a null dictionary no setter runs and every field keeps its current value.
            if (config != null)
            {
                // A present key is true only when its text lowercases to "yes"; an absent key
                // turns the switch on, and the setter then passes "Yes" for it.
                if (config.ContainsKey("FeeMsgCtrRecOKOP"))
                {
                    FeeMsgCtrRecOKOP = config["FeeMsgCtrRecOKOP"].Value.ToLower() == "yes";
                }
                else
                {
                    FeeMsgCtrRecOKOP = true;
                }

                if (config.ContainsKey("FeeMsgCtrRecOP"))
                {
                    FeeMsgCtrRecOP = config["FeeMsgCtrRecOP"].Value.ToLower() == "yes";
                }
                else
                {
                    FeeMsgCtrRecOP = true;
                }

                if (config.ContainsKey("FeeMsgCtrSignOKOP"))
                {
                    FeeMsgCtrSignOKOP = config["FeeMsgCtrSignOKOP"].Value.ToLower() == "yes";
                }
                else
                {
                    FeeMsgCtrSignOKOP = true;
                }

                if (config.ContainsKey("FeeMsgCtrSignOP"))
                {
                    FeeMsgCtrSignOP = config["FeeMsgCtrSignOP"].Value.ToLower() == "yes";
                }
                else
                {
                    FeeMsgCtrSignOP = true;
                }

                if (config.ContainsKey("FeeMsgRecOKSignOP"))
                {
                    FeeMsgRecOKSignOP = config["FeeMsgRecOKSignOP"].Value.ToLower() == "yes";
                }
                else
                {
                    FeeMsgRecOKSignOP = true;
                }

                if (config.ContainsKey("FeeMsgRecOP"))
                {
                    FeeMsgRecOP = config["FeeMsgRecOP"].Value.ToLower() == "yes";
                }
                else
                {
                    FeeMsgRecOP = true;
                }
                if (config.ContainsKey("FeeMsgSignOKSignOP"))
                {
                    FeeMsgSignOKSignOP = config["FeeMsgSignOKSignOP"].Value.ToLower() == "yes";
                }
                else
                {
                    FeeMsgSignOKSignOP = true;
                }
                if (config.ContainsKey("FeeMsgSignOP"))
                {
                    FeeMsgSignOP = config["FeeMsgSignOP"].Value.ToLower() == "yes";
                }
                else
                {
                    FeeMsgSignOP = true;
                }
                // The SMS switches break the pattern above: an absent key gives false and the
                // setter passes "No".
                if (config.ContainsKey("FeeSignSMS"))
                {
                    FeeSignSMS = config["FeeSignSMS"].Value.ToLower() == "yes";
                }
                else
                {
                    FeeSignSMS = false;
                }
                if (config.ContainsKey("FeeRecSMS"))
                {
                    FeeRecSMS = config["FeeRecSMS"].Value.ToLower() == "yes";
                }
                else
                {
                    FeeRecSMS = false;
                }
                if (config.ContainsKey("FeeInputFormat"))
                {
                    // The parsed integer is cast without a range check, so a number that matches
                    // no FeeInputFormat member is kept as an enum value with no name.
                    this.FeeInputFormat = (FeeInputFormat)ConvertToInt32(config["FeeInputFormat"].Value);
                }
                else
                {
                    // A missing key selects MultiLine, and the setter passes its integer text on.
                    this.FeeInputFormat = FeeInputFormat.MultiLine;
                }
            }
        }
        #endregion
        public FeeConfigInfo()
        {
            // Calls the virtual GetParameterNames, so the empty entries cover all eleven
            // commission keys.
            InitEmptyConfigList(GetParameterNames());
        }
        /// <summary>
        /// 提成模块配置信息类构造方法
        /// </summary>
        /// <param name="config">数据库中的原始配置集</param>
        public FeeConfigInfo(ConcurrentDictionary<String, ConfigItemInfo> config)
            : base(config)
        {
            // Re-reads the supplied dictionary into the typed properties after the base
            // constructor has run.
            Init(config);
        }
    }
}
