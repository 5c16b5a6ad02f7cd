/*
 * Holds three service flags mirrored into the shared ConfigBaseInfo dictionary under two text
 * encodings: FormEnable uses "Yes"/"No", while the other two use "1"/"0". The dictionary
 * constructor runs Init, which reads each key, sets a flag to false when its key is absent and
 * writes the normalized text back through the setters.
 */
using System;
using System.Collections.Concurrent;

namespace ZalvoLio.Model
{
    public class ServiceConfigInfo : ConfigBaseInfo
    {
        private bool _FormEnable;
        private bool _serviceCreateInLeafStyle;
        private bool _ServiceUseSignature;

        /// <summary>
        /// Leaves all three flags false and their entries without values, because Init is not
        /// called.
        /// </summary>
        public ServiceConfigInfo()
        {
            InitEmptyConfigList(GetParameterNames());
        }

        public ServiceConfigInfo(ConcurrentDictionary<string, ConfigItemInfo> config)
            : base(config)
        {
            Init(config);
        }

        /// <summary>
        /// Stored under the key "ServiceUseForm" rather than the property's own name, so
        /// GetConfigItem lookups must use that key.
        /// </summary>
        public bool FormEnable
        {
            get
            {
                return _FormEnable;
            }
            set
            {
                _FormEnable = value;
                UpdateConfigDicts("ServiceUseForm", _FormEnable ? "Yes" : "No");
            }
        }

        public bool ServiceUseSignature
        {
            get
            {
                return _ServiceUseSignature;
            }
            set
            {
                _ServiceUseSignature = value;
                UpdateConfigDicts("ServiceUseSignature", _ServiceUseSignature ? "1" : "0");
            }
        }

        public bool ServiceCreateInLeafStyle
        {
            get
            {
                return _serviceCreateInLeafStyle;
            }
            set
            {
                _serviceCreateInLeafStyle = value;
                UpdateConfigDicts("ServiceCreateInLeafStyle", value ? "1" : "0");
            }
        }

        public override string[] GetParameterNames()
        {
            return new[] { "ServiceUseForm", "ServiceCreateInLeafStyle", "ServiceUseSignature" };
        }

        public override void Init(ConcurrentDictionary<string, ConfigItemInfo> config)
        {
            base.Init(config);
            if (config != null)
            {
                if (config.ContainsKey("ServiceUseSignature"))
                {
                    // Lowercasing does not change "1", so only an exact "1" turns this flag on; a
                    // stored "Yes" reads as false and is rewritten as "0".
                    ServiceUseSignature = config["ServiceUseSignature"].Value.ToLower() == "1";
                }
                else
                {
                    ServiceUseSignature = false;
                }
                if (config.ContainsKey("ServiceUseForm"))
                {
                    FormEnable = config["ServiceUseForm"].Value.ToLower() == "yes";
                }
                else
                {
                    FormEnable = false;
                }
                if (config.ContainsKey("ServiceCreateInLeafStyle"))
                {
                    // Compared without lowercasing, so any value other than "1", such as "true",
                    // leaves the flag off.
                    ServiceCreateInLeafStyle = config["ServiceCreateInLeafStyle"].Value == "1";
                }
                else
                {
                    ServiceCreateInLeafStyle = false;
                }
            }
        }
    }
}
