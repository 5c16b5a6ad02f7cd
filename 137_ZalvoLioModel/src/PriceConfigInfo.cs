/*
 * Carries the price-list module's three Yes/No switches: form mode and the two SMS triggers. Each
 * setter stores its field and passes the key with "Yes" or "No" to UpdateConfigDicts; Init, after
 * base.Init, reads each key case-insensitively and defaults a missing one to false.
 */
using System;
using System.Collections.Concurrent;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 价格单模块配置类
    /// </summary>
    public class PriceConfigInfo : ConfigBaseInfo
    {
        #region public 属性

        private bool _formEnabled;
        /// <summary>
        /// 是否启用单据模式
        /// </summary>
        public bool FormEnabled
        {
            get { return _formEnabled; }
            set
            {
                _formEnabled = value;
                // The stored key is PriceUseForm, not the property name; GetParameterNames and
                // Init use the same key.
                UpdateConfigDicts("PriceUseForm", value ? "Yes" : "No");
            }
        }

        private bool _priceSignSMS;
        /// <summary>
        /// 价格单签收触发短信、邮件
        /// </summary>
        public bool PriceSignSMS
        {
            get { return _priceSignSMS; }
            set
            {
                _priceSignSMS = value;
                UpdateConfigDicts("PriceSignSMS", value ? "Yes" : "No");
            }
        }

        private bool _priceRecSMS;
        /// <summary>
        /// 价格单回单触发短信
        /// </summary>
        public bool PriceRecSMS
        {
            get { return _priceRecSMS; }
            set
            {
                _priceRecSMS = value;
                UpdateConfigDicts("PriceRecSMS", value ? "Yes" : "No");
            }
        }
        #endregion


        #region 覆写基类方法
        public override String[] GetParameterNames()
        {
            return new String[]
            {
                "PriceUseForm",
                "PriceSignSMS",
                "PriceRecSMS"
            };
        }

        public override void Init(ConcurrentDictionary<string, ConfigItemInfo> config)
        {
            base.Init(config);

            if (config != null)
            {
                // Example: "yes" or "YES" gives true, while "No", "1" or an empty string gives
                // false, and the setter then passes "No".
                FormEnabled = config.ContainsKey("PriceUseForm") ? config["PriceUseForm"].Value.ToLower() == "yes" : false;
                PriceSignSMS = config.ContainsKey("PriceSignSMS") ? config["PriceSignSMS"].Value.ToLower() == "yes" : false;
                PriceRecSMS = config.ContainsKey("PriceRecSMS") ? config["PriceRecSMS"].Value.ToLower() == "yes" : false;
            }
        }
        #endregion
        public PriceConfigInfo()
        {
            // Seeds empty entries for the three keys returned by GetParameterNames.
            InitEmptyConfigList(GetParameterNames());
        }
        /// <summary>
        /// 价格单模块配置信息类构造方法
        /// </summary>
        /// <param name="config">数据库中的原始配置集</param>
        public PriceConfigInfo(ConcurrentDictionary<String, ConfigItemInfo> config)
            : base(config)
        {
            // Fills the typed switches from the same dictionary that was handed to the base
            // constructor.
            Init(config);
        }
    }
}
