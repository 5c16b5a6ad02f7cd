/*
 * Exposes service-request settings as typed properties mirrored in a string dictionary held by the
 * base class. Each setter stores its field and passes the key and its text to UpdateConfigDicts,
 * and Init reads the keys back into the properties through those setters.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using ZalvoLio.Model;

namespace ZalvoLio.Plugin.LorleVik
{
    /// <summary>
    /// 客服信息的实体类
    /// </summary>
    public class ServiceRequestConfigInfo : ConfigBaseInfo
    {
        public ServiceRequestConfigInfo()
            : base()
        {
            // GetParameterNames is virtual, so this call already gets the four names of the
            // override below.
            base.InitEmptyConfigList(this.GetParameterNames());
        }
        public ServiceRequestConfigInfo(ConcurrentDictionary<string, ConfigItemInfo> config)
            : base(config)
        {
            this.Init(config);
        }

        private Boolean _ServiceRequestIsUpdateProduct;
        private Boolean _ServiceRequestIsUpdateQuestion;
        private int _DefaultServiceQuality;
        private Boolean _ServiceRequestIsUseProgress;

        public Boolean ServiceRequestIsUseProgress
        {
            get { return _ServiceRequestIsUseProgress; }
            // True is written as "1" and false as "0", the same text Init compares against.
            set { _ServiceRequestIsUseProgress = value; base.UpdateConfigDicts("ServiceRequestIsUseProgress", value ? "1" : "0"); }
        }

        public int DefaultServiceQuality
        {
            get { return _DefaultServiceQuality; }
            set { _DefaultServiceQuality = value; base.UpdateConfigDicts("DefaultServiceQuality", value.ToString()); }
        }

        public Boolean ServiceRequestIsUpdateProduct
        {
            get { return _ServiceRequestIsUpdateProduct; }
            set { _ServiceRequestIsUpdateProduct = value; base.UpdateConfigDicts("ServiceRequestIsUpdateProduct", value ? "1" : "0"); }
        }

        public Boolean ServiceRequestIsUpdateQuestion
        {
            get { return _ServiceRequestIsUpdateQuestion; }
            set { _ServiceRequestIsUpdateQuestion = value; base.UpdateConfigDicts("ServiceRequestIsUpdateQuestion", value ? "1" : "0"); }
        }

        public override string[] GetParameterNames()
        {
            return new string[] { "ServiceRequestIsUpdateProduct", 
            "ServiceRequestIsUpdateQuestion", 
            "DefaultServiceQuality", 
            "ServiceRequestIsUseProgress" };
        }

        public override void Init(ConcurrentDictionary<string, ConfigItemInfo> config)
        {
            base.Init(config);
            // A null dictionary leaves every field at false or 0, unlike a missing key, which
            // gives true for booleans.
            if (config != null)
            {
                // Only "1" counts as true; "0", "true" or "" give false. The assignment also goes
                // through the setter, so the value is passed on to UpdateConfigDicts.
                this.ServiceRequestIsUpdateProduct = config.ContainsKey("ServiceRequestIsUpdateProduct") ? config["ServiceRequestIsUpdateProduct"].Value == "1" : true;
                this.ServiceRequestIsUpdateQuestion = config.ContainsKey("ServiceRequestIsUpdateQuestion") ? config["ServiceRequestIsUpdateQuestion"].Value == "1" : true;
                // A missing key gives 0; a present but non-numeric value such as "" makes
                // int.Parse throw FormatException.
                this.DefaultServiceQuality = config.ContainsKey("DefaultServiceQuality") ? int.Parse(config["DefaultServiceQuality"].Value) : 0;
                this.ServiceRequestIsUseProgress = config.ContainsKey("ServiceRequestIsUseProgress") ? config["ServiceRequestIsUseProgress"].Value == "1" : true;
            }
        }
    }

    /// <summary>
    /// 服务请求审批阶段对象类型
    /// </summary>
    public enum ServiceRequestFieldType
    {
        /// <summary>
        /// GetEnumDescription turns ServiceDepartment into 服务部门.
        /// </summary>
        [Description("服务部门")]
        ServiceDepartment = 1,
        [Description("服务处理人")]
        ServiceEmployee = 2,
    }
}
