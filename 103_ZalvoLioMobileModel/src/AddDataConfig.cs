/*
 * Bundles configuration data: a list of ConstDefineCustomSettingInfo field settings, three
 * string-keyed dictionaries and an EnableFlow flag. Every [Field] tag passes isUpdate false except
 * EnableFlow's, which passes true.
 */
using ZalvoLio.Mobile.Model.Domain;
using ZalvoLio.Model;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ZalvoLio.Mobile.Model
{
    public class AddDataConfig: AnnexBase
    {
        [DataMember()]
        [Field("Cdcsi", DataType.String, false, false)]
        public List<ConstDefineCustomSettingInfo> Cdcsi { get; set; }

        /// <summary>
        /// Maps a string key to a TreeType, and stays null until assigned, because no collection is
        /// created here.
        /// </summary>
        [DataMember()]
        [Field("MapTreeCode", DataType.String, false, false)]
        public IDictionary<string, TreeType> MapTreeCode { get; set; }
        
        [DataMember()]
        [Field("MapField", DataType.String, false, false)]
        public IDictionary<string, string> MapField { get; set; }

        /// <summary>
        /// 所有枚举值
        /// </summary>
        [DataMember()]
        [Field("EnumDic", DataType.String, false, false)]
        public IDictionary<string, List<EnumInfo>> EnumDic { get; set; }

        /// <summary>
        /// 是否启用流程
        /// </summary>
        [DataMember()]
        [Field("EnableFlow", DataType.Boolean, false, true)]
        public bool EnableFlow { get; set; }
    }
}
