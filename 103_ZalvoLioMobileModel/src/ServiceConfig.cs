/*
 * Extends AddDataConfig with a service-form configuration, a list of detail field settings and a
 * string-to-string product field map, all plain properties without DataMember or Field tags.
 */
using ZalvoLio.Model;
using System.Collections.Generic;

namespace ZalvoLio.Mobile.Model
{
    public class ServiceConfig :AddDataConfig
    {
        /// <summary>
        /// 服务单的配置信息
        /// </summary>
        public ZalvoLio.Model.ServiceInfo ServiceInfo { get; set; }

        /// <summary>
        /// 'DetailField
        /// </summary>
        public List<ConstDefineCustomSettingInfo> DetailField { get; set; }

        /// <summary>
        /// 'ProductMapField
        /// </summary>
        public IDictionary<string, string> ProductMapField { get; set; }
    }
}
