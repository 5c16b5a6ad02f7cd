/*
 * Holds SMS settings, the TengXun credentials and the expiry-reminder switches as typed properties
 * that mirror a keyed configuration dictionary. Each persisted setter updates its backing field
 * and also calls UpdateConfigDicts with a fixed key, so the typed view and the dictionary change
 * together. Init reads each key from a ConcurrentDictionary of ConfigItemInfo and falls back to a
 * default when a key is absent. It assigns through those same setters, so the resolved values are
 * written back. GetParameterNames lists the same keys, and the parameterless constructor passes
 * that list to InitEmptyConfigList.
 */
using System;
using  System.Collections.Concurrent;

namespace ZalvoLio.Model
{   
    [Serializable]
    public class SmsConfigInfo : ConfigBaseInfo
    {
        #region 成员变量
        /// <summary>
        /// These backing fields hold the typed values. Writing a field directly skips
        /// UpdateConfigDicts, so the dictionary entry would no longer match. Assign through the
        /// property instead.
        /// </summary>
        private bool _SmsEnabled;
        private string _mobileUserName;
        private string _mobileUserPassword;
        private string _mobileUserLinkname;
        private string _mobileUserMobile;
        private string _mobileUserEntname;
        private string _mobileUserPhone;
        private string _mobileUserEmail;

        private string _tengXunAppId;
        private string _tengXunAppKey;
        private string _tengXunSmsSignId;
        private string _tengXunSmsSign;

        private bool _isFeeWarningToCustomer;
        private bool _isWeixinFirst;
        private bool _isFeeWarningToCustomerManager;
        private string _feeWarningToC_date;
        private string _feeWarningToCM_date;
        private SMSProviderType _smsprovidertype;
        #endregion


        public string TengXunAppId
        {
            get { return _tengXunAppId; }
            // Stores the raw string under the key "TengXunAppId" with no conversion. Every string
            // property below follows the same write-through pattern with its own key.
            set { _tengXunAppId = value; UpdateConfigDicts("TengXunAppId", value); }
        }

        public string TengXunAppKey
        {
            get { return _tengXunAppKey; }
            set { _tengXunAppKey = value; UpdateConfigDicts("TengXunAppKey", value); }
        }
        /// <summary>
        /// 腾讯短信签名ID
        /// </summary>
        public string TengXunSmsSignId
        {
            get { return _tengXunSmsSignId; }
            set { _tengXunSmsSignId = value; UpdateConfigDicts("TengXunSmsSignId", value); }
        }
        /// <summary>
        /// 腾讯短信签名
        /// </summary>
        public string TengXunSmsSign
        {
            get { return _tengXunSmsSign; }
            set { _tengXunSmsSign = value; UpdateConfigDicts("TengXunSmsSign", value); }
        }

        /// <summary>
        /// 腾讯短信签名状态
        /// </summary>
        public int TengXunSmsSignState { get; set; }

        public bool SmsEnabled
        {
            get { return _SmsEnabled; }
            // Persisted under the key "IfAllowUseMobileMsg", not under the property name, as the
            // text "Yes" or "No". Init turns that text back into a bool.
            set { _SmsEnabled = value; UpdateConfigDicts("IfAllowUseMobileMsg", value ? "Yes" : "No"); }
        }

        /// <summary>
        /// SMS短信服务商
        /// </summary>
        public SMSProviderType SMSProviderType
        {
            get { return _smsprovidertype; }
            // The enum is stored as its underlying integer in text. For example, a value whose
            // underlying number is 2 is stored as "2", which Init parses back with
            // Convert.ToInt32.
            set { _smsprovidertype = value; UpdateConfigDicts("SMSProviderType", ((int)value).ToString()); }
        }

        /// <summary>
        /// 手机短信服务商
        /// </summary>
        public string MobileUserName
        {
            get { return _mobileUserName; }
            set { _mobileUserName = value; UpdateConfigDicts("MobileUserName", value); }
        }

        /// <summary>
        /// 手机短信服务商密钥
        /// </summary>
        public string MobileUserPassword
        {
            get { return _mobileUserPassword; }
            set { _mobileUserPassword = value; UpdateConfigDicts("MobileUserPassword", value); }
        }

        public string MobileUserLinkname
        {
            get { return _mobileUserLinkname; }
            set { _mobileUserLinkname = value; UpdateConfigDicts("MobileUserLinkname", value); }
        }

        public string MobileUserMobile
        {
            get { return _mobileUserMobile; }
            set { _mobileUserMobile = value; UpdateConfigDicts("MobileUserMobile", value); }
        }

        public string MobileUserEntname
        {
            get { return _mobileUserEntname; }
            set { _mobileUserEntname = value; UpdateConfigDicts("MobileUserEntname", value); }
        }

        public string MobileUserPhone
        {
            get { return _mobileUserPhone; }
            set { _mobileUserPhone = value; UpdateConfigDicts("MobileUserPhone", value); }
        }

        public string MobileUserEmail
        {
            get { return _mobileUserEmail; }
            set { _mobileUserEmail = value; UpdateConfigDicts("MobileUserEmail", value); }
        }

        /// <summary>
        /// 发送套餐系统到期提醒短信给客户（true:发送;false:不发送）
        /// </summary>
        public bool IsFeeWarningToCustomer
        {
            get { return _isFeeWarningToCustomer; }
            // Booleans are written as "Yes" or "No". Init reads them back by comparing the
            // lowercased text with "yes", so "YES" reads as true while "1" or "true" read as
            // false.
            set { _isFeeWarningToCustomer = value; UpdateConfigDicts("IsFeeWarningToCustomer", value ? "Yes" : "No"); }
        }

        /// <summary>
        /// 短信 是否微信优先
        /// </summary>
        public bool IsWeixinFirst
        {
            get { return _isWeixinFirst; }
            set { _isWeixinFirst = value; UpdateConfigDicts("IsWeixinFirst", value ? "Yes" : "No"); }
        }

        /// <summary>
        /// 发送套餐系统到期提醒短信给业务员（true:发送;false:不发送）
        /// </summary>
        public bool IsFeeWarningToCustomerManager
        {
            get { return _isFeeWarningToCustomerManager; }
            set { _isFeeWarningToCustomerManager = value; UpdateConfigDicts("IsFeeWarningToCustomerManager", value ? "Yes" : "No"); }
        }

        /// <summary>
        /// 系统到期短信提醒给客户-到期日前几天（date:几天；DayAfterExptDate：过期几天）
        /// </summary>
        public string FeeWarningToC_date
        {
            get { return _feeWarningToC_date; }
            // Kept as free text rather than a number. Nothing here parses or range-checks it, so
            // any string, including an empty one, is stored and written to the dictionary as
            // given.
            set { _feeWarningToC_date = value; UpdateConfigDicts("FeeWarningToC_date", value.ToString()); }
        }

        /// <summary>
        ///系统到期短信提醒给业务员-到期日前几天（date:几天；DayAfterExptDate：过期几天）
        /// </summary>
        public string FeeWarningToCM_date
        {
            get { return _feeWarningToCM_date; }
            set { _feeWarningToCM_date = value; UpdateConfigDicts("FeeWarningToCM_date", value.ToString()); }
        }


        /// <summary>
        /// Returns the 18 dictionary keys this class writes, in a fixed order. Each key matches
        /// exactly one setter's UpdateConfigDicts call. TengXunSmsSignState has no key here and no
        /// write-through, so it never reaches the dictionary. A new persisted property needs its
        /// key added here too, because the parameterless constructor builds its empty entries from
        /// this list.
        /// </summary>
        public override string[] GetParameterNames()
        {
            return new string[] { 
                "IfAllowUseMobileMsg"
                ,"MobileUserName"
                ,"MobileUserPassword"
                ,"MobileUserLinkname"
                ,"MobileUserMobile"
                ,"MobileUserEntname"
                ,"MobileUserPhone"
                ,"MobileUserEmail"
                ,"SMSProviderType"

                ,"TengXunAppId"
                ,"TengXunAppKey"
                ,"TengXunSmsSignId"
                ,"TengXunSmsSign"

                , "IsFeeWarningToCustomer"              
                , "IsWeixinFirst"              
                , "IsFeeWarningToCustomerManager" 
                , "FeeWarningToC_date"
                , "FeeWarningToCM_date"
            };
        }
        /// <summary>
        /// Calls base.Init first. When config is null it does nothing more and leaves every
        /// property as it was. Otherwise each key is looked up: a missing key yields an empty
        /// string, false, or SMSProviderType.CustormSMS. Every value, found or defaulted, goes
        /// through its setter, so the dictionary receives it as well.
        /// </summary>
        public override void Init(ConcurrentDictionary<string, ConfigItemInfo> config)
        {
            base.Init(config);

            if (config != null)
            {
                #region 腾讯云短信参数
                if (config.ContainsKey("TengXunAppId"))
                {
                    this.TengXunAppId = config["TengXunAppId"].Value;
                }
                else
                {
                    this.TengXunAppId = string.Empty;
                }
                if (config.ContainsKey("TengXunAppKey"))
                {
                    this.TengXunAppKey = config["TengXunAppKey"].Value;
                }
                else
                {
                    this.TengXunAppKey = string.Empty;
                }
                if (config.ContainsKey("TengXunSmsSignId"))
                {
                    this.TengXunSmsSignId = config["TengXunSmsSignId"].Value;
                }
                else
                {
                    this.TengXunSmsSignId = string.Empty;
                }
                if (config.ContainsKey("TengXunSmsSign"))
                {
                    this.TengXunSmsSign = config["TengXunSmsSign"].Value;
                }
                else
                {
                    this.TengXunSmsSign = string.Empty;
                }
                // Reset to -1 on every Init with a non-null config. It is never read from config
                // and never written back, so it lives only on this object.
                TengXunSmsSignState = -1;
                #endregion

                if (config.ContainsKey("IfAllowUseMobileMsg"))
                {
                    // Only the key's presence is checked before the lowercase comparison. "Yes"
                    // and "YES" both give true, and any other text, such as "No" or "true", gives
                    // false.
                    this.SmsEnabled = (config["IfAllowUseMobileMsg"].Value.ToLower() == "yes");
                }
                else
                {
                    this.SmsEnabled = false;
                }

                if (config.ContainsKey("MobileUserName"))
                {
                    this.MobileUserName = config["MobileUserName"].Value;
                }
                else
                {
                    this.MobileUserName = string.Empty;
                }

                if (config.ContainsKey("MobileUserPassword"))
                {
                    this.MobileUserPassword = config["MobileUserPassword"].Value;
                }
                else
                {
                    this.MobileUserPassword = string.Empty;
                }

                if (config.ContainsKey("MobileUserLinkname"))
                {
                    this.MobileUserLinkname = config["MobileUserLinkname"].Value;
                }
                else
                {
                    this.MobileUserLinkname = string.Empty;
                }

                if (config.ContainsKey("MobileUserMobile"))
                {
                    this.MobileUserMobile = config["MobileUserMobile"].Value;
                }
                else
                {
                    this.MobileUserMobile = string.Empty;
                }

                if (config.ContainsKey("MobileUserEntname"))
                {
                    this.MobileUserEntname = config["MobileUserEntname"].Value;
                }
                else
                {
                    this.MobileUserEntname = string.Empty;
                }

                if (config.ContainsKey("MobileUserPhone"))
                {
                    this.MobileUserPhone = config["MobileUserPhone"].Value;
                }
                else
                {
                    this.MobileUserPhone = string.Empty;
                }

                if (config.ContainsKey("MobileUserEmail"))
                {
                    this.MobileUserEmail = config["MobileUserEmail"].Value;
                }
                else
                {
                    this.MobileUserEmail = string.Empty;
                }

                if (config.ContainsKey("SMSProviderType"))
                {
                    // Convert.ToInt32 throws FormatException for non-numeric text. The enum cast
                    // accepts any integer, even one that matches no named member.
                    this.SMSProviderType = (SMSProviderType)(Convert.ToInt32(config["SMSProviderType"].Value));
                }
                else
                {
                    this.SMSProviderType = SMSProviderType.CustormSMS;//默认使用手机短信发送
                }

                //是否短信发送系统到期提醒给客户
                if (config.ContainsKey("IsFeeWarningToCustomer"))
                {
                    IsFeeWarningToCustomer = (config["IsFeeWarningToCustomer"].Value.ToLower() == "yes");
                }
                else
                {
                    IsFeeWarningToCustomer = false;
                }

                //微信优先
                if (config.ContainsKey("IsWeixinFirst"))
                {
                    IsWeixinFirst = (config["IsWeixinFirst"].Value.ToLower() == "yes");
                }
                else
                {
                    IsWeixinFirst = false;
                }

                //是否短信发送系统到期提醒给业务员
                if (config.ContainsKey("IsFeeWarningToCustomerManager"))
                {
                    IsFeeWarningToCustomerManager = (config["IsFeeWarningToCustomerManager"].Value.ToLower() == "yes");
                }
                else
                {
                    IsFeeWarningToCustomerManager = false;
                }

                //到期前几天
                if (config.ContainsKey("FeeWarningToC_date"))
                {
                    // Copied as text without parsing. When the key is absent, the property becomes
                    // an empty string, and the setter writes that empty string back to the
                    // dictionary.
                    FeeWarningToC_date = config["FeeWarningToC_date"].Value;
                }
                else
                {
                    FeeWarningToC_date = string.Empty;
                }
                //到期前几天
                if (config.ContainsKey("FeeWarningToCM_date"))
                {
                    FeeWarningToCM_date = config["FeeWarningToCM_date"].Value;
                }
                else
                {
                    FeeWarningToCM_date = string.Empty;
                }
            }
        }
        /// <summary>
        /// Creates an empty entry for every key in GetParameterNames but does not call Init. The
        /// backing fields therefore keep their type defaults: null strings, false flags and the
        /// enum's zero value, not the fallbacks Init would assign.
        /// </summary>
        public SmsConfigInfo()
        {
            this.InitEmptyConfigList(GetParameterNames());
        }
        /// <summary>
        /// Passes config to the base constructor and then runs this class's Init on it. Init loads
        /// every property and writes each resolved value back through UpdateConfigDicts.
        /// </summary>
        public SmsConfigInfo(ConcurrentDictionary<string, ConfigItemInfo> config)
            : base(config)
        {
            this.Init(config);
        }
    }
}
