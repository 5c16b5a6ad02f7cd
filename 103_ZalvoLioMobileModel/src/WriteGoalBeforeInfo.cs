using System;
using System.Runtime.Serialization;
using ZalvoLio.Mobile.Model.Domain;

namespace ZalvoLio.Mobile.Model {
    /// <summary>
    /// 单据配置
    /// </summary>
    public class WriteGoalBeforeInfo : EntityBase {
        /// <summary>
        /// 打开目标是否有审核、签署
        /// </summary>
        [DataMember]
        [Field("ShowSignAndCheckList", DataType.String, false, true)]
        public bool ShowSignAndCheckList { get; set; }

        /// <summary>
        /// 填写内查是否有内查列表
        /// </summary>
        [DataMember]
        [Field("ShowInterunitList", DataType.String, false, true)]
        public bool ShowInterunitList { get; set; }
    }
}
